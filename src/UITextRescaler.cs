using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

/// <summary>
/// UI text rescaler. Used to rescale the text on UI text elements. This is useful for dealing with
/// languages with larger than usual characters or characters that takes up a lot of space.
/// </summary>
[RequireComponent(typeof(Text))]
public class UITextRescaler : MonoBehaviour
{
	[System.Serializable]
	public struct ScaleToLanguage
	{
		public string language;
		public int fontSize;
	}
	
	public ScaleToLanguage[] scaleToLanguage;

	private Text _text;

	private int originalFontSize;

	// Use this for initialization
	void Start ()
	{
		_text = GetComponent<Text>();
		
		// Captured before subscribing, so languages without an entry get the inspector size back.
		originalFontSize = _text.fontSize;

		LanguageManager.Instance.OnChangeLanguage += OnChangeLanguage;
		LanguageManager.Instance.ChangeLanguage(SaveManager.User.Language);
	}
	
	void OnChangeLanguage(LanguageManager languageManager)
	{
		if(scaleToLanguage != null)
		{
			if(scaleToLanguage.Length > 0)
			{
				for(int i = 0; i < scaleToLanguage.Length; i++)
				{
					// Matched on the loaded culture's language code; the first matching entry
					// wins.
					if(scaleToLanguage[i].language == languageManager.CurrentlyLoadedCulture.languageCode)
					{
						_text.fontSize = scaleToLanguage[i].fontSize;
						return;
					}
				}
			}
		}
		
		// Reached when no entry matches or the list is null or empty.
		_text.fontSize = originalFontSize;
	}
	
	void OnDestroy()
	{
		if (LanguageManager.HasInstance) 
		{
			LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
		}
	}
}
