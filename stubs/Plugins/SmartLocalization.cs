// Replacement for the SmartLocalization plug-in: a language manager that loads the plain text language files ("key=value" lines) shipped under Resources/Localization.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace SmartLocalization {
	public class SmartCultureInfo {
		public string languageCode;

		public SmartCultureInfo(string languageCode) {
			this.languageCode = languageCode;
		}
	}

	/// <summary>Lives on a DontDestroyOnLoad object with "en" loaded. A language is supported when DataPath/Localization/&lt;code&gt;.txt exists.</summary>
	public class LanguageManager : MonoBehaviour {
		static LanguageManager instance;
		Dictionary<string, string> texts;

		public event Action<LanguageManager> OnChangeLanguage;

		public SmartCultureInfo CurrentlyLoadedCulture { get; private set; }

		public static bool HasInstance {
			get { return instance != null; }
		}

		public static LanguageManager Instance {
			get {
				if (instance == null) {
					var go = new GameObject("LanguageManager");
					DontDestroyOnLoad(go);
					instance = go.AddComponent<LanguageManager>();
					instance.Load("en");
				}
				return instance;
			}
		}

		static string FileOf(string code) {
			return Path.Combine(Engine.DataPath, "Localization", code + ".txt");
		}

		static bool IsSupported(string code) {
			return File.Exists(FileOf(code));
		}

		public bool IsLanguageSupported(SmartCultureInfo culture) {
			return IsSupported(culture.languageCode);
		}

		/// <summary>The system's UI language if a file exists for it, else null.</summary>
		public SmartCultureInfo GetSupportedSystemLanguage() {
			string code = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
			return IsSupported(code) ? new SmartCultureInfo(code) : null;
		}

		/// <summary>Loads a supported language (an unsupported one leaves the loaded one), then always raises OnChangeLanguage.</summary>
		public void ChangeLanguage(string languageCode) {
			if (languageCode != CurrentlyLoadedCulture.languageCode && IsSupported(languageCode))
				Load(languageCode);
			OnChangeLanguage?.Invoke(this);
		}

		public string GetTextValue(string key) {
			return texts.GetValueOrDefault(key, key);
		}

		/// <summary>"key=value" lines; # starts a comment; \n in a value is a line break.</summary>
		void Load(string code) {
			texts = new Dictionary<string, string>();
			foreach (string line in File.ReadAllLines(FileOf(code))) {
				int i = line.IndexOf('=');
				if (i > 0 && !line.StartsWith("#"))
					texts[line.Substring(0, i).Trim()] = line.Substring(i + 1).Replace("\\n", "\n");
			}
			CurrentlyLoadedCulture = new SmartCultureInfo(code);
		}
	}
}
