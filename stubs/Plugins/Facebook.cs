// Stand-in for the Facebook sign-in service: a local player logs in and out; its friends and their levels are empty unless the host or a test adds some.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity {
	public class FBFriend {
		public string Name;
		public int Level;
	}

	public static class FB {
		static readonly Texture2D picture = new Texture2D(1, 1);

		static FB() {
			Engine.Resetting += () => {
				IsLoggedIn = false;
				Friends.Clear();
			};
		}

		public static bool IsLoggedIn { get; private set; }

		/// <summary>"Player" while logged in, else null.</summary>
		public static string UserName {
			get { return IsLoggedIn ? "Player" : null; }
		}

		/// <summary>A blank texture while logged in, else null.</summary>
		public static Texture2D ProfilePicture {
			get { return IsLoggedIn ? picture : null; }
		}

		public static List<FBFriend> Friends { get; } = new List<FBFriend>();

		/// <summary>Logs the local player in and answers true on a later frame.</summary>
		public static void LogIn(Action<bool> callback) {
			Debug.Log("FB: log in");
			Engine.Later(() => {
				IsLoggedIn = true;
				callback?.Invoke(true);
			});
		}

		public static void LogOut() {
			IsLoggedIn = false;
			Debug.Log("FB: logged out");
		}

		/// <summary>For the host's friend command and tests.</summary>
		public static void AddFriend(string name, int level) {
			Friends.Add(new FBFriend { Name = name, Level = level });
		}

		public static void AppRequest(string message, string title) {
			Debug.Log("FB: app request \"" + title + "\": " + message);
		}

		public static void PostScore(int score) {
			Debug.Log("FB: score posted " + score);
		}
	}
}
