// Stand-in for the Unity Ads plug-in (UnityEngine.Advertisements): there is no ad network here;
// Show shows nothing and reports the ad as watched to its end.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public static class Advertisement
	{
		public static void Show(Action<ShowResult> resultCallback) { resultCallback(ShowResult.Finished); }
	}
}
