/*
 * Keeps one persistent scene object that, when play starts, loads a settings asset and initializes
 * the wrapper with the running platform's game and secret keys. Show requests pass a weakly held
 * user callback that stays registered until a status of 1 arrives, and while it lives further
 * requests are refused.
 */
using UnityEngine;
using System;
using AOT;

namespace OrbitSDK {
	[ExecuteInEditMode]
	public class Orbit : MonoBehaviour {
		private static Settings _settings = null;

		/// <summary>
		/// Loads on first read; if the load fails the field stays null, so each later read tries
		/// the load again.
		/// </summary>
		public static Settings SettingsGA {
			get {
				if (_settings == null) {
					InitAPI();
				}
				return _settings;
			}

			private set {
				_settings = value;
			}
		}

		#region Unity methods
		static Orbit _instance;

		public void Awake() {
			if (!Application.isPlaying) {
				return;
			}

			// The first instance wins and survives scene loads; a later one destroys its own game
			// object, so Initialize runs once.
			if (_instance != null) {
				Debug.LogWarning("Destroying dublicate GameAnalytics object - only one is allowed per scene!");
				UnityEngine.Object.Destroy(gameObject);				
				return;
			}

			_instance = this;
			UnityEngine.Object.DontDestroyOnLoad(gameObject);

			Initialize();
		}

		private void OnDestroy() {
			if (!Application.isPlaying) {
				return;
			}

			if (_instance == this) {
				_instance = null;
			}
		}
		#endregion

		private static void InitAPI() {
			try {
				_settings = (Settings)Resources.Load("Orbit/Settings", typeof(Settings));
			} catch (Exception e) {
				Debug.Log("Error getting Settings in InitAPI: " + e.Message);
			}
		}

		private static void Initialize() {			
			if (!Application.isPlaying) {
				return;
			}

			if (SettingsGA.InfoLogBuild) {
				Orbit_Wrapper.SetInfoLog(true);
			}

			if (SettingsGA.TestMode) {
				Orbit_Wrapper.EnableTestMode();
			}
			
			OrbitPlatform platform = GetPlatform();
			Orbit_Wrapper.SetOrbitWrapperVersion("orbit_unity_mvp " + Settings.VERSION);

			if (platform != OrbitPlatform.None) {
				int platformIndex = (int) platform;
				// The enum value minus one selects the key slot, and None is kept out by the check
				// above.
				Orbit_Wrapper.Initialize(SettingsGA.GetGameKey(platformIndex - 1), SettingsGA.GetSecretKey(platformIndex - 1));
			} else {
				Debug.LogWarning("Unsupported platform: " + Application.platform);
			}
		}

		public static void ShowOrbit() {
			if (GetUserCallback() != null) {
				Debug.LogWarning("Orbit view already in progress");
				return;
			}

			Orbit_Wrapper.ShowOrbit(null);
		}

		public static void ShowOrbit(Action<int> callback) {
			if (GetUserCallback() != null) {
				Debug.LogWarning("Orbit view already in progress");
				return;
			}

			// Held weakly, so if the caller keeps no other reference the delegate can be collected
			// and the in-progress guard lifts.
			_weakUserCallback = new WeakReference(callback);
			Orbit_Wrapper.ShowOrbit(ShowOrbitCallback);
		}

		static WeakReference _weakUserCallback = null;
		private static Action<int> GetUserCallback() {
			if (_weakUserCallback != null && _weakUserCallback.IsAlive) {
				return _weakUserCallback.Target as Action<int>;
			}
			
			return null;
		}

		/// <summary>
		/// Static with this attribute so native code can call into it under AOT compilation; any
		/// status other than 1 keeps the callback registered.
		/// </summary>
		[MonoPInvokeCallback(typeof(Action<int>))]
		private static void ShowOrbitCallback(int status) {
			var callback = GetUserCallback();
			if (callback != null) {
				callback(status);

				// only clear callback when finished
				if (status == 1) {
					_weakUserCallback = null;
				}
			}
		}

		/// <summary>
		/// Only the Android and iPhone players are mapped; the editor and every other runtime yield
		/// None.
		/// </summary>
		private static OrbitPlatform GetPlatform() {
			OrbitPlatform platform = OrbitPlatform.None;
			switch (Application.platform) {
				case RuntimePlatform.Android:
					platform = OrbitPlatform.Android;
					break;
				case RuntimePlatform.IPhonePlayer:
					platform = OrbitPlatform.iOS;
					break;
			}

			return platform;
		}
	}
}
