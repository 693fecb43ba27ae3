/*
 * Stands in for the Orbit calls: each public method forwards to a private stub whose only effect
 * is a debug log when the settings enable editor logging.
 */
using System;
using UnityEngine;

namespace OrbitSDK {
	public class Orbit_Wrapper {
		private static void setLoggingEnabled(bool enabled) {
			// Reads SettingsGA, which loads the settings asset on first access.
			if (Orbit.SettingsGA.InfoLogEditor) {
				Debug.Log("setLoggingWithEnabled(" + enabled + ")");
			}
		}
		
		private static void initializeOrbit(string gameKey, string gameSecret) {
			if (Orbit.SettingsGA.InfoLogEditor) {
				// The secret is masked in the log line.
				Debug.Log("initializeOrbit(" + gameKey + ", ***)");
			}
		}
		
		private static void showOrbit() {
			if (Orbit.SettingsGA.InfoLogEditor) {
				Debug.Log("showOrbit()");
			}
		}

		/// <summary>
		/// The callback runs with status 1 only when editor logging is on, which lets Orbit's
		/// callback clear its registration; with logging off the callback never fires and the view
		/// stays marked in progress.
		/// </summary>
		private static void showOrbitWithCallback(Action<int> callback) {
			if (Orbit.SettingsGA.InfoLogEditor) {
				Debug.Log("showOrbitWithCallback(callback(1))");
				if (callback != null) {
					callback(1);
				}
			}
		}
		
		private static void enableTestMode() {
			if (Orbit.SettingsGA.InfoLogEditor) {
				Debug.Log("enableTestMode()");
			}
		}

		private static void configureOrbitWrapperVersion(string orbitWrapperVersion) {
			if (Orbit.SettingsGA.InfoLogEditor) {
				Debug.Log("configureOrbitWrapperVersion(" + orbitWrapperVersion + ")");
			}
		}
		
		// MARK: - API
		
		public static void SetInfoLog(bool enabled) {
			setLoggingEnabled(enabled);
		}

		public static void Initialize(string gameKey, string gameSecret) {
			initializeOrbit(gameKey, gameSecret);
		}
		
		public static void ShowOrbit() {
			showOrbit();
		}

		public static void ShowOrbit(Action<int> callback) {
			showOrbitWithCallback(callback);
		}
		
		public static void EnableTestMode() {
			enableTestMode();
		}

		public static void SetOrbitWrapperVersion(string orbitWrapperVersion) {
			configureOrbitWrapperVersion(orbitWrapperVersion);
		}
	}
}
