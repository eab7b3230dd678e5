// Stand-in for the Chartboost ads SDK: no ad is shown; each call writes one Debug.Log line. A shown
// rewarded video completes the frame after showRewardedVideo, then closes.
using System;
using UnityEngine;

namespace ChartboostSDK
{
    public enum CBLocation { Default, GameOver }

    public static class Chartboost
    {
        public static event Action<CBLocation, int> didCompleteRewardedVideo;
        public static event Action<CBLocation> didCloseRewardedVideo;

        public static void cacheRewardedVideo(CBLocation location)
        {
            Debug.Log("Chartboost: cache rewarded video at " + location);
        }

        public static void cacheInterstitial(CBLocation location)
        {
            Debug.Log("Chartboost: cache interstitial at " + location);
        }

        public static void showInterstitial(CBLocation location)
        {
            Debug.Log("Chartboost: show interstitial at " + location);
        }

        public static void showRewardedVideo(CBLocation location)
        {
            Debug.Log("Chartboost: show rewarded video at " + location);
            new GameObject("Chartboost").AddComponent<RewardedVideo>().location = location;
        }

        // Brings the video's end on the next frame, as the SDK's callback object would.
        class RewardedVideo : MonoBehaviour
        {
            public CBLocation location;

            void Update()
            {
                Destroy(gameObject);
                didCompleteRewardedVideo?.Invoke(location, 1);
                didCloseRewardedVideo?.Invoke(location);
            }
        }
    }
}
