// Stand-in for the rewarded-ads package (UnityEngine.Advertisements). No ad is shown: an ad is
// always ready, and Show answers at once with result (Finished unless a test sets another).
using System;

namespace UnityEngine.Advertisements {

	public enum ShowResult { Skipped, Finished }

	public class ShowOptions {
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement {
		public static ShowResult result = ShowResult.Finished;

		public static bool IsReady (string placementId) {
			return true;
		}

		public static void Show (string placementId, ShowOptions options) {
			options.resultCallback (result);
		}
	}
}
