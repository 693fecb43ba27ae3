// Replacement for the SmartLocalization plug-in: a language manager that loads the plain text language files ("key=value" lines) shipped under Resources/Localization.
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

	public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

	/// <summary>
	/// Lives on a DontDestroyOnLoad object and starts with "en" loaded. A language is supported when its file
	/// &lt;Engine.DataPath&gt;/Localization/&lt;code&gt;.txt exists. Lines starting with # are comments; \n in a value is a line break.
	/// </summary>
	public class LanguageManager : MonoBehaviour {
		static LanguageManager instance;
		Dictionary<string, string> texts;

		public event ChangeLanguageEventHandler OnChangeLanguage;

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
			return !string.IsNullOrEmpty(code) && File.Exists(FileOf(code));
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

		/// <summary>The key itself when the loaded language lacks it.</summary>
		public string GetTextValue(string key) {
			string value;
			return texts.TryGetValue(key, out value) ? value : key;
		}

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
