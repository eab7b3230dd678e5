// Stand-in for the StartApp ads SDK: no ad is shown; the call writes one Debug.Log line.
using UnityEngine;

namespace StartApp
{
    public static class StartAppWrapper
    {
        // Shows no exit ad, so the back press is not taken.
        public static bool onBackPressed(string gameObjectName)
        {
            Debug.Log("StartApp: back pressed, no exit ad");
            return false;
        }
    }
}
