// Plain stand-in for the Unity engine's ad service (UnityEngine.Advertisements).
// No ad is ever shown: Show logs a line and reports Finished at once.
using System;

namespace UnityEngine.Advertisements
{
    /// <summary>How an ad ended.</summary>
    public enum ShowResult
    {
        Finished
    }

    /// <summary>Options passed to Advertisement.Show.</summary>
    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    /// <summary>Ad service without ads: ready once initialized, every show finishes at once.</summary>
    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId)
        {
            isInitialized = true;
            Debug.Log("[Ads] Initialize " + gameId);
        }

        public static bool IsReady()
        {
            return isInitialized;
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Debug.Log("[Ads] Show " + placementId + " (no ad here): Finished");
            if (showOptions != null && showOptions.resultCallback != null)
            {
                showOptions.resultCallback(ShowResult.Finished);
            }
        }
    }
}
