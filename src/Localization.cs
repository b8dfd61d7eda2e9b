/*
 * Merges built-in JSON translations into NGUI's Localization dictionary and picks the startup
 * language. The dictionary is a table: the "KEY" row lists language names, and every other key
 * maps to an array with one string per language column in that order. ExtendLocalization walks the
 * top-level language objects, and ExtendLanguage finds or adds a column, pads every row, then
 * writes values. LocalizationManager runs the load in Awake and then sets the language from the
 * device.
 */
using System;
using System.Collections.Generic;
using ArabicSupport;
using JsonFx.Json;
using UnityEngine;
using UnityHelpers;

public static class LocalizationExtension
{
    public const string jsonFileName = "BuildInLocalization";

    public static void LoadJSONLocalization()
    {
        var build_in = Resources.Load<TextAsset>(jsonFileName);

        if (build_in != null)
            LoadJSONLocalization(build_in.text);
    }

    public static void LoadJSONLocalization(string text)
    {
        // The JSON's top level maps each language name to an object of key/value pairs.
        var deserialized = JsonReader.Deserialize<Dictionary<string, object>>(text);

        var dict = Localization.mDictionary;
        ExtendLocalization(dict, deserialized);

        // Read after merging, so it includes any columns just added; if no language is set yet,
        // the first column becomes current.
        Localization.knownLanguages = dict["KEY"];
        Localization.localizationHasBeenSet = true;

        if (string.IsNullOrEmpty(Localization.language))
            Localization.language = Localization.knownLanguages[0];
    }
    
    private static void ExtendLocalization(Dictionary<string, string[]> dict, Dictionary<string, object> deserialized)
    {
        foreach (var languagePair in deserialized)
        {
            var languageName = languagePair.Key;

            // A top-level "restrictions" entry, in any letter case, is not a language and is
            // skipped.
            if (string.IsNullOrEmpty(languageName) || languageName.ToLower() == "restrictions")
                continue;

            var keyvalues = languagePair.Value as Dictionary<string, object>;
            ExtendLanguage(dict, languageName, keyvalues);
        }
    }


    private static void ExtendLanguage(Dictionary<string, string[]> dict, string languageName, Dictionary<string, object> languageKeys)
    {
        // Finds or creates this language's column. Example: with KEY = [English, Polish], loading
        // Thai grows KEY to three entries and gives Thai index 2, while loading Polish again
        // reuses index 1.
        int languageInd = -1;
        string[] keys = null;
        if (dict.TryGetValue("KEY", out keys))
        {
            for (int i=0; i<keys.Length; i++)
                if (keys[i] == languageName)
                {
                    languageInd = i;
                    break;
                }

            if (languageInd == -1)
            {
                Array.Resize(ref keys, keys.Length + 1);
                dict["KEY"] = keys;

                languageInd = keys.Length - 1; keys[languageInd] = languageName;
            }
        }
        else
        {
            keys = new string[1];
            languageInd = 0; keys[languageInd] = languageName;
            dict.Add("KEY", keys);
        }

        var count = keys.Length;
        // Key names are copied first because the loop reassigns dict entries, which would break an
        // enumerator over dict itself. Rows shorter than the new width are resized, and the new
        // last slot holds the key name as fallback text.
        var allKeys = new List<string>(dict.Count);
        foreach (var pair in dict) allKeys.Add(pair.Key);
        foreach (var key in allKeys)
        {
            var languages = dict[key];
            if (languages.Length < count)
            {
                Array.Resize(ref languages, count);
                languages[count - 1] = key; dict[key] = languages;
            }
        }

        foreach (var keyPair in languageKeys)
        {
            var key = keyPair.Key;
            var value = keyPair.Value.ToString();

            if (dict.ContainsKey(key))
            {
                var languageValues = dict[key];
                languageValues[languageInd] = ParseValue(value);
            }
            else
            {
                // A key new to the table gets its own name in every column, then this language's
                // value in its own column.
                var values = new string[count];
                for (int i=0; i<count; i++)
                    values[i] = key;

                values[languageInd] = ParseValue(value);
                dict.Add(key, values);
            }
        }
    }


    private static string ParseValue(string value)
    {
        // Turns the two-character sequences backslash-n and backslash-quote from the JSON text
        // into a real newline and a quote.
        var newValue = value.Replace(@"\n", "\n");
        newValue = newValue.Replace(@"\""", "\"");
        return newValue;
    }
}


public class LocalizationManager : MonoSingleton<LocalizationManager>
{
    private UILabel label;
    // Use this for initialization
    void Awake ()
    {
        LocalizationExtension.LoadJSONLocalization();

        // Enum names match the dictionary's language names, e.g. SystemLanguage.Russian gives
        // "Russian". Any device language outside the seven listed falls back to "English",
        // overriding the default picked during loading.
        var systemLanguage = Application.systemLanguage.ToString();

        if (Application.systemLanguage != SystemLanguage.Polish &&
            Application.systemLanguage != SystemLanguage.Thai &&
            Application.systemLanguage != SystemLanguage.Spanish &&
            Application.systemLanguage != SystemLanguage.Portuguese &&
            Application.systemLanguage != SystemLanguage.Russian &&
            Application.systemLanguage != SystemLanguage.French &&
            Application.systemLanguage != SystemLanguage.Arabic)
        {
            systemLanguage = "English";
        }

        Localization.language = systemLanguage;
    }

    void Start()
    {
        label = GetComponent<UILabel>();
    }

    /// <summary>
    /// Reads the font of the UILabel fetched in Start, so Start must have run first.
    /// </summary>
    public Font GetSystemFont()
    {
        return label.trueTypeFont;
    }

    /// <summary>
    /// These context menu entries let the language be switched from the component's menu in the
    /// Unity editor.
    /// </summary>
    [ContextMenu("English")]
    public void SetEnglish()
    {
        Localization.language = "English";
    }

    [ContextMenu("Polish")]
    public void SetPolish()
    {
        Localization.language = "Polish";
    }

    [ContextMenu("Thai")]
    public void SetThai()
    {
        Localization.language = "Thai";
    }

    [ContextMenu("Spanish")]
    public void SetSpanish()
    {
        Localization.language = "Spanish";
    }

    [ContextMenu("Portuguese")]
    public void SetPortuguese()
    {
        Localization.language = "Portuguese";
    }

    [ContextMenu("Russian")]
    public void SetRussian()
    {
        Localization.language = "Russian";
    }

    [ContextMenu("French")]
    public void SetFrench()
    {
        Localization.language = "French";
    }

    [ContextMenu("Arabic")]
    public void SetArabic()
    {
        Localization.language = "Arabic";
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }
}
