// Stand-in for the Unity engine: Application, Screen, Input, Debug, Resources, WWW, Social and the other static services and attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine {
	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }

	public static class Application {
		/// <summary>
		/// Always Android here, and isMobilePlatform, isEditor and isWebPlayer are fixed too, while
		/// Unity reports the platform the player actually runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isMobilePlatform { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static bool isWebPlayer { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; }
		public static string loadedLevelName { get { return Engine.levelName; } }

		public static string persistentDataPath {
			get {
				Directory.CreateDirectory(Engine.PersistentDataPath);
				return Engine.PersistentDataPath;
			}
		}

		/// <summary>Loads at once outside a frame, else at the end of the frame.</summary>
		public static void LoadLevel(string name) {
			Engine.Load(name, false);
		}

		public static void LoadLevelAdditive(string name) {
			Engine.Load(name, true);
		}

		/// <summary>Sends OnApplicationQuit and sets Engine.QuitCalled.</summary>
		public static void Quit() {
			Engine.Quit();
		}
	}

	public static class Screen {
		/// <summary>
		/// A fixed 1080 by 1920 screen, where Unity gives the current resolution of the device or
		/// window.
		/// </summary>
		public static int width { get { return 1080; } }
		public static int height { get { return 1920; } }
	}

	public enum KeyCode { Escape = 27 }

	public static class Input {
		/// <summary>True while the host holds the key (Engine.PressKey).</summary>
		public static bool GetKey(KeyCode key) {
			return Engine.keys.ContainsKey(key);
		}

		/// <summary>True in the first frame the key is held.</summary>
		public static bool GetKeyDown(KeyCode key) {
			return Engine.keys.TryGetValue(key, out int frame) && frame == Engine.FrameCount;
		}
	}

	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message);
		}

		public static void LogWarning(object message) {
			Console.WriteLine("Warning: " + message);
		}

		public static void LogError(object message) {
			Console.WriteLine("Error: " + message);
		}
	}

	public enum AndroidActivityIndicatorStyle { Small = 2 }

	public static class Handheld {
		/// <summary>
		/// Ignores the style, where Unity sets the style the activity indicator uses.
		/// </summary>
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) {
		}

		public static void StartActivityIndicator() {
			Debug.Log("Handheld: activity indicator on");
		}

		public static void StopActivityIndicator() {
			Debug.Log("Handheld: activity indicator off");
		}
	}

	public static class Gizmos {
		public static Color color { get; set; }

		public static void DrawLine(Vector3 from, Vector3 to) {
		}

		public static void DrawWireCube(Vector3 center, Vector3 size) {
		}

		public static void DrawWireSphere(Vector3 center, float radius) {
		}
	}

	public static class Resources {
		public static Object Load(string path, Type systemTypeInstance) {
			return Engine.LoadResource(path, systemTypeInstance);
		}

		/// <summary>Inactive objects and assets included.</summary>
		public static Object[] FindObjectsOfTypeAll(Type type) {
			return Engine.Find(type, true);
		}
	}

	/// <summary>Reads file:// paths at once; nothing goes over the network.</summary>
	public class WWW {
		public WWW(string url) {
			bytes = url.StartsWith("file://") ? File.ReadAllBytes(url.Substring(7)) : new byte[0];
		}

		public bool isDone { get { return true; } }
		public byte[] bytes { get; private set; }

		public AudioClip GetAudioClip(bool threeD, bool stream) {
			// Both flags and the read bytes are ignored and a new AudioClip is returned, while
			// Unity builds the clip from the downloaded data.
			return new AudioClip();
		}
	}

	/// <summary>A sign-in stand-in: the local user signs in on a later frame; each call logs one line.</summary>
	public static class Social {
		sealed class LocalUser : ILocalUser {
			public bool authenticated;

			public void Authenticate(Action<bool> callback) {
				Debug.Log("Social: authenticate the local user");
				Engine.Later(() => {
					authenticated = true;
					callback(true);
				});
			}
		}

		sealed class Achievement : IAchievement {
			public string id { get; set; }
			public bool completed { get; set; }
		}

		static LocalUser user = new LocalUser();
		static readonly Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>();

		public static ILocalUser localUser { get { return user; } }

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) {
			Debug.Log("Social: report progress " + achievementID + " " + progress);
			bool ok = user.authenticated;
			if (ok) achievements[achievementID] = new Achievement { id = achievementID, completed = progress >= 100 };
			Engine.Later(() => callback?.Invoke(ok));
		}

		public static void ReportScore(long score, string board, Action<bool> callback) {
			Debug.Log("Social: report score " + score + " to " + board);
			bool ok = user.authenticated;
			Engine.Later(() => callback?.Invoke(ok));
		}

		public static void LoadAchievements(Action<IAchievement[]> callback) {
			Debug.Log("Social: load achievements");
			var list = achievements.Values.ToArray<IAchievement>();
			Engine.Later(() => callback(list));
		}

		public static void ShowLeaderboardUI() {
			Debug.Log("Social: show the leaderboard");
		}

		internal static void Clear() {
			user = new LocalUser();
			achievements.Clear();
		}
	}

	public class UnityException : Exception {
		public UnityException(string message) : base(message) {
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute {
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class TooltipAttribute : Attribute {
		public TooltipAttribute(string tooltip) {
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute {
		public Type m_Type0;

		public RequireComponent(Type requiredComponent) {
			m_Type0 = requiredComponent;
		}
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute {
	}
}

namespace UnityEngine.SocialPlatforms {
	public interface ILocalUser {
		void Authenticate(Action<bool> callback);
	}

	public interface IAchievement {
		string id { get; }
		bool completed { get; }
	}
}

namespace UnityEngine.iOS {
	public enum DeviceGeneration { Unknown }
}

namespace AOT {
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class MonoPInvokeCallbackAttribute : System.Attribute {
		public MonoPInvokeCallbackAttribute(System.Type type) {
		}
	}
}
