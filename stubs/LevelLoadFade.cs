// Stand-in for LevelLoadFade, a screen fade: nothing is drawn, so the fade writes one Debug.Log line.
using UnityEngine;

public class LevelLoadFade : MonoBehaviour
{
    public void FadeAndLoadLevel(Color fadeColor, float fadeLength, bool fadeIn)
    {
        Debug.Log("LevelLoadFade: fade over " + fadeLength + " s");
    }
}
