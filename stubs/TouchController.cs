// Stand-in for the touch-controls kit: its zones and their axis scale; no touch is read here.
using UnityEngine;

public class TouchController : MonoBehaviour
{
    public TouchZone[] touchZones;
}

public class TouchZone
{
    public float axisValScale;
}
