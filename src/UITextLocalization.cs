using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

/// <summary>
/// UI text localization. Used to update the UI Text components with the value from the localization manager.
/// When the localization updates the UI text gets updates automatically
/// </summary>
[RequireComponent(typeof(Text))]
public class UITextLocalization : MonoBehaviour
{
	private Text _text;

	public string LocalizationKey = "Placeholder";

	// Use this for initialization
	void Start ()
	{
		_text = GetComponent<Text>();

		// Subscribed before ChangeLanguage so the change requested next can reach this handler.
		LanguageManager.Instance.OnChangeLanguage += OnChangeLanguage;
		LanguageManager.Instance.ChangeLanguage(SaveManager.User.Language);
	}
	
	void OnChangeLanguage(LanguageManager languageManager)
	{
		// The key is looked up again on every language change.
		_text.text = languageManager.GetTextValue(LocalizationKey);
	}

	void OnDestroy()
	{
		// Checked first so teardown does not go through Instance when no manager exists.
		if (LanguageManager.HasInstance) 
		{
			LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
		}
	}
}
