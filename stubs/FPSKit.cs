// Stand-in for the FPS controller kit: the player's hit points; its other behaviours do nothing here.
using UnityEngine;

public class FPSPlayer : MonoBehaviour
{
    public float hitPoints = 100;
}

public class FPSRigidBodyWalker : MonoBehaviour { }

public class Ironsights : MonoBehaviour { }

public class InputControl : MonoBehaviour { }

public class SmoothMouseLook : MonoBehaviour { }

public class CameraKick : MonoBehaviour { }
