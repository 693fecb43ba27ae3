// Stand-in for the GameAnalytics service: each event call logs one line with the event and its values.
using UnityEngine;

namespace GameAnalyticsSDK {
	public class GA_Progression {
		public enum GAProgressionStatus { GAProgressionStatusStart, GAProgressionStatusComplete, GAProgressionStatusFail }
	}

	public class GA_Error {
		public enum GAErrorSeverity { GAErrorSeverityWarning }
	}

	public static class GameAnalytics {
		public static void NewProgressionEvent(GA_Progression.GAProgressionStatus status, string progression01) {
			Log("progression", status, progression01);
		}

		public static void NewProgressionEvent(GA_Progression.GAProgressionStatus status, string progression01, string progression02) {
			Log("progression", status, progression01, progression02);
		}

		public static void NewProgressionEvent(GA_Progression.GAProgressionStatus status, string progression01, string progression02, string progression03, int score) {
			Log("progression", status, progression01, progression02, progression03, score);
		}

		public static void NewDesignEvent(string eventName, float value) {
			Log("design", eventName, value);
		}

		public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType) {
			Log("business", currency, amount, itemType, itemId, cartType);
		}

		public static void NewErrorEvent(GA_Error.GAErrorSeverity severity, string message) {
			Log("error", severity, message);
		}

		/// <summary>
		/// This only writes to the Unity log. The GameAnalytics SDK queues each event and sends it
		/// to its servers, which never happens here.
		/// </summary>
		static void Log(string kind, params object[] values) {
			Debug.Log("GameAnalytics " + kind + ": " + string.Join(" ", values));
		}
	}
}
