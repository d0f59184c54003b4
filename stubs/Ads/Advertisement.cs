// Stand-in for Unity Ads (UnityEngine.Advertisements): always ready; Show prints "[Ads] show <placement>"
// and at once calls the result callback with ShowResult.Finished.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Finished = 2 }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public static void Initialize(string gameId, bool testMode = false)
		{
			Debug.Log("[Ads] initialized " + gameId + (testMode ? " (test mode)" : ""));
		}

		public static bool IsReady(string placementId = null) { return true; }

		public static void Show(string placementId, ShowOptions options)
		{
			Debug.Log("[Ads] show " + (string.IsNullOrEmpty(placementId) ? "default" : placementId));
			if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Finished);
		}
	}
}
