/*
 * Fills a button label with localized text whose placeholder receives the store price of one
 * product. Start makes sure a language is saved, defaulting to "en", subscribes to language
 * changes and switches to the saved language, then polls for the price. Both paths format the same
 * key and use DefaultPrice when the store price is empty.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using SmartLocalization;


[RequireComponent (typeof (Text))]
public class PurchaseButtonView : MonoBehaviour 
{
	private Text _text;

	public string LocalizationKey = string.Empty;
	public string ProductSKU = string.Empty;
	public string DefaultPrice = string.Empty;
	
	private void Start()
	{
		_text = GetComponent<Text>();
		
		if(string.IsNullOrEmpty(SaveManager.User.Language))
		{
			SaveManager.User.Language = "en";
			SaveManager.Save();
		}
		
		LanguageManager.Instance.OnChangeLanguage += OnChangeLanguage;
		LanguageManager.Instance.ChangeLanguage(SaveManager.User.Language);
		
		StartCoroutine(UpdatePrice());
	}

	IEnumerator UpdatePrice()
	{		
		float startTime = Time.timeSinceLevelLoad;
		float timeout = 15.0f;
		// Polls every 0.25 seconds; if 15 seconds pass without a price, the coroutine ends and the
		// label keeps whatever text it had.
		while (PurchaseManager.GetLocalizedPrice (ProductSKU) == string.Empty) 
		{
			if(Time.timeSinceLevelLoad - startTime > timeout)
				yield break;
			yield return new WaitForSeconds(0.25f);
		}
				
		string price = PurchaseManager.GetLocalizedPrice(ProductSKU);
			// The localized text for LocalizationKey serves as the format string, with the price
			// as argument {0}.
			_text.text = string.Format (LanguageManager.Instance.GetTextValue (LocalizationKey), (price != string.Empty) ? price : DefaultPrice);
	}
	
	private void OnChangeLanguage (LanguageManager languageManager) 
	{		
		string price = PurchaseManager.GetLocalizedPrice(ProductSKU);
		
		_text.text = string.Format(languageManager.GetTextValue(LocalizationKey), (price != string.Empty) ? price : DefaultPrice);
	}
	
	private void OnDestroy()
	{
		// Checked first so the handler is only removed while a language manager instance exists.
		if(LanguageManager.HasInstance)
			LanguageManager.Instance.OnChangeLanguage -= OnChangeLanguage;
	}

}
