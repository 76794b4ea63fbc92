/*
 * Fills a dropdown with the supported language names, preselects the current language, and
 * switches the app language when the user picks another entry.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(Dropdown))]
public class DebugConsoleLanguageDropdown : MonoBehaviour {
    [SerializeField]
    Dropdown dropdown;

    void Start ()
    {
        Dictionary<string, SystemLanguage> langs = LocalizationManager.SupportedLanguages;
        dropdown.AddOptions(langs.Keys.ToList());

        string currentLangName = LocalizationManager.LanguageName;
        // FindIndex returns -1 when the current language name is not among the options.
        int curLangIndex = dropdown.options.FindIndex(opt => opt.text == currentLangName);
        dropdown.value = curLangIndex;

        // The listener is added after the initial value is set, so preselecting the current
        // language does not trigger a language change.
        dropdown.onValueChanged.AddListener(OnValueChanged);
    }

    public void OnValueChanged(int index)
    {
        string newLangName = dropdown.options[index].text;
        LocalizationManager.Language = LocalizationManager.SupportedLanguages[newLangName];
    }

    /// <summary>
    /// Fills the serialized reference in the editor when it is empty.
    /// </summary>
    void OnValidate()
    {
        if(dropdown == null)
        {
            dropdown = GetComponent<Dropdown>();
        }
    }
}
