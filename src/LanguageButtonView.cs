/*
 * Cycles the game language through the children of a child named "List", each named after a
 * language. Only the selected child is left active, and the choice is saved on the user and
 * applied to localization.
 */
using System.Collections.Generic;
using UnityEngine;

public class LanguageButtonView : MonoBehaviour
{
    private List<GameObject> _list;
    private int _index;

    private void Start()
    {
        _list = new List<GameObject>();

        foreach (Transform child in transform.Find("List"))
        {
            _list.Add(child.gameObject);
        }

        SetLanguage(SaveManager.User.Language);
    }

    public void OnClick()
    {
        // Wraps around: with 3 children and _index 2, n becomes 3 and resets to 0.
        var n = _index + 1;

        if (n >= _list.Count)
        {
            n = 0;
        }

        var language = _list[n];

        SetLanguage(language.name);
    }

    public void SetLanguage(string language = "en")
    {
        SaveManager.User.Language = language;

        SmartLocalization.LanguageManager.Instance.ChangeLanguage(language);

        // If no child name matches, every child is deactivated and _index keeps its old value.
        for (int i = 0; i < _list.Count; i++)
        {
            var obj = _list[i];
            
            obj.SetActive(obj.name == language);

            if (obj.name == language)
            {
                _index = i;
            }
        }
    }
}
