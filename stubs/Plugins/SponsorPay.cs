// Stand-in for the SponsorPay ad service: every request is answered on a later frame and filled; a started video ends finished, a shown interstitial closes.
using System;
using UnityEngine;

namespace SponsorPay {
	public enum SPLogLevel { Off }

	public class SponsorPayPlugin {
		public event Action<string> OnNativeExceptionReceived;
		public event Action<bool> OnBrandEngageRequestResponseReceived;
		public event Action<string> OnBrandEngageRequestErrorReceived;
		public event Action<string> OnBrandEngageResultReceived;
		public event Action<bool> OnInterstitialRequestResponseReceived;
		public event Action<string> OnInterstitialRequestErrorReceived;
		public event Action<string> OnInterstitialStatusCloseReceived;
		public event Action<string> OnInterstitialStatusErrorReceived;

		/// <summary>
		/// userId and securityToken are ignored, and no connection to the service is made.
		/// </summary>
		public void Start(string appId, string userId, string securityToken) {
			Log("started for app " + appId);
		}

		public void EnableLogging(bool enabled) {
			Log("logging " + enabled);
		}

		public void SetLogLevel(SPLogLevel level) {
			Log("log level " + level);
		}

		/// <summary>
		/// The answer is always true. No error event is ever raised, unlike the live service, which
		/// can have no offers to fill.
		/// </summary>
		public void RequestBrandEngageOffers(string currencyName, bool queryVCS) {
			Log("video offers requested");
			Engine.Later(() => OnBrandEngageRequestResponseReceived?.Invoke(true));
		}

		public void StartBrandEngage() {
			Log("video started");
			Engine.Later(() => OnBrandEngageResultReceived?.Invoke("CLOSE_FINISHED"));
		}

		public void RequestInterstitialAds() {
			Log("interstitial requested");
			Engine.Later(() => OnInterstitialRequestResponseReceived?.Invoke(true));
		}

		public void ShowInterstitialAd() {
			Log("interstitial shown");
			Engine.Later(() => OnInterstitialStatusCloseReceived?.Invoke("CLOSE"));
		}

		static void Log(string message) {
			Debug.Log("SponsorPay: " + message);
		}
	}

	public static class SponsorPayPluginMonoBehaviour {
		static SponsorPayPlugin plugin;

		static SponsorPayPluginMonoBehaviour() {
			Engine.Resetting += () => plugin = null;
		}

		/// <summary>Never null; a reset world gets a fresh plug-in with no handlers.</summary>
		public static SponsorPayPlugin PluginInstance {
			get { return plugin ?? (plugin = new SponsorPayPlugin()); }
		}
	}
}
