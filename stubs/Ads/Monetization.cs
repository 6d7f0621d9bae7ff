// Stand-in for the Unity Ads service (UnityEngine.Monetization): no ads are served here. After
// Initialize every placement holds a test ad and Show answers at once; AdsReady and TestResult are
// the host's and the tests' settings for an ad that isn't ready and for what the viewer does.
using UnityEngine;

namespace UnityEngine.Monetization
{
    public enum ShowResult
    {
        Finished,
        Skipped,
        Failed
    }

    public delegate void ShowAdFinishCallback(ShowResult finishState);

    public class ShowAdCallbacks
    {
        public ShowAdFinishCallback finishCallback;
    }

    public class PlacementContent
    {
        public string placementId;
    }

    public class ShowAdPlacementContent : PlacementContent
    {
        public void Show(ShowAdCallbacks showAdCallbacks)
        {
            Debug.Log("video ad " + placementId + ": " + Monetization.TestResult);
            if (showAdCallbacks != null && showAdCallbacks.finishCallback != null)
                showAdCallbacks.finishCallback(Monetization.TestResult);
        }
    }

    public static class Monetization
    {
        public static bool AdsReady = true;
        public static ShowResult TestResult = ShowResult.Finished;
        public static bool isInitialized;

        public static void Initialize(string gameId, bool testMode)
        {
            isInitialized = true;
        }

        public static bool IsReady(string placementId)
        {
            return isInitialized && AdsReady;
        }

        public static PlacementContent GetPlacementContent(string placementId)
        {
            return IsReady(placementId) ? new ShowAdPlacementContent { placementId = placementId } : null;
        }
    }
}
