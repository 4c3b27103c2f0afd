using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The language of the texts, kept in PlayerPrefs (English when none is saved), and the strings
/// of its folder.
/// </summary>
public static class Localization
{
    private const string PP_LANGUAGE = "PP_LANGUAGE";

    private static Dictionary<string, string> strings;
    private static string stringsLanguage;

    /// <summary>
    /// A SystemLanguage name: "English" or "Japanese".
    /// </summary>
    public static string CurrentLanguage
    {
        get { return PlayerPrefs.GetString(PP_LANGUAGE, SystemLanguage.English.ToString()); }
    }

    /// <summary>
    /// The Resources folder of the current language's texts, for example "Texts/English".
    /// </summary>
    public static string ResourcePath
    {
        get { return "Texts/" + CurrentLanguage; }
    }

    public static void Change(SystemLanguage language)
    {
        PlayerPrefs.SetString(PP_LANGUAGE, language.ToString());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Reads KEY=value lines of ResourcePath/strings. An unknown key gives the key itself.
    /// </summary>
    public static string Get(string key)
    {
        if (stringsLanguage != CurrentLanguage)
        {
            stringsLanguage = CurrentLanguage;
            strings = new Dictionary<string, string>();
            var resource = Resources.Load<TextAsset>(ResourcePath + "/strings");
            foreach (var line in resource.text.Split('\n'))
            {
                int index = line.IndexOf('=');
                if (index > 0)
                {
                    strings[line.Substring(0, index)] = line.Substring(index + 1).TrimEnd('\r');
                }
            }
        }

        string value;
        return strings.TryGetValue(key, out value) ? value : key;
    }
}
