/*
 * Localization front end. SetLanguage records a language code and swaps the font on UI Text
 * components. GetString looks keys up in Settings.Current.Languages under
 * Settings.Current.CurrentLanguage, not under the code stored here. Awake applies the settings
 * language in play mode. Any missing data makes GetString return the key in brackets rather than
 * throw. GetCourseName turns chapter numbers into localized names.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TextAssetManager : MonoBehaviour
{
    string currentLanguage;
    Font currentFont;

    void Awake()
    {
        // In the editor outside play mode, no language or font is applied.
        if (Application.isEditor && !Application.isPlaying)
            return;

        if (Settings.Current != null)
        {
            SetLanguage(Settings.Current.CurrentLanguage);
        }
    }

    /// <summary>
    /// Unloads previous language localization and loads new
    /// </summary>
    /// <param name="languageCode">Name/Code of new language to load</param>
    public void SetLanguage(string languageCode)
    {
        // Setting the same code again changes nothing, including fonts.
        if (currentLanguage == languageCode)
            return;

        this.currentLanguage = languageCode;

        SetFonts(languageCode);

        Debug.Log("Current language set to '" + languageCode + "'", this);
    }

    /// <summary>
    /// Globally used method for getting current language localization
    /// </summary>
    /// <param name="key">Localization ID</param>
    /// <returns>Localization in current language</returns>
    public string GetString(string key)
    {
        // Missing data yields the key in brackets instead of throwing.
        if (Settings.Current != null && Settings.Current.CurrentLanguage == null)
        {
            Debug.LogError("Language not set!", this);
            return "[" + key + "]";
        }

        // This catches missing Settings, a missing language table, or a table without the current
        // language.
        if (Settings.Current == null ||
            Settings.Current.Languages == null ||
            !Settings.Current.Languages.ContainsKey(Settings.Current.CurrentLanguage))
        {
            Debug.LogError("Localizations have not been loaded!", this);
            return "[" + key + "]";
        }

        var language = Settings.Current.Languages[Settings.Current.CurrentLanguage];
        
        if (!language.Localizations.ContainsKey(key))
        {
            Debug.LogWarning("Localization not found for key '" + key + "' in language [" + Settings.Current.CurrentLanguage + "]", this);
            return "[" + key + "]";
        }

        string localization = language.Localizations[key];

        // Every successful lookup is also logged.
        Debug.Log("[" + key + "] -> " + localization, this);
        return localization;
    }

    void SetFonts(string language)
    {
        Text[] texts = FindObjectsOfType<Text>();
        
        Font font = Settings.Current.DefaultFont;
        // Only "zh-t" and "zh-s" select the Chinese fonts. Any other code uses the default font.
        if (language == "zh-t")
            font = Settings.Current.TraditionalChineseFont;
        else if (language == "zh-s")
            font = Settings.Current.SimplifiedChineseFont;

        // Switching between two codes that share a font leaves the Text components untouched.
        if (currentFont == font)
            return;

        this.currentFont = font;

        for (int i = 0; i < texts.Length; i++)
        {
            var text = texts[i];

            // Text components whose font is named "Arial" keep their font.
            if (text.font.name == "Arial")
                continue;

            text.font = font;
        }
    }

    public string GetCourseName(int chapter, int course)
    {
        var chapters = new Dictionary<int, string>()
        {
            { 1, "chapter_awakening" },
            { 2, "chapter_plutoids" },
            { 3, "chapter_neptune" },
            { 4, "chapter_uranus" },
            { 5, "chapter_saturn" },
            { 6, "chapter_jupiter" },
            { 7, "chapter_asteroid_belt" },
            { 8, "chapter_mars" },
            { 9, "chapter_earth" },
            { 10, "chapter_venus" },
            { 11, "chapter_mercury" },
            { 12, "chapter_sun" }
        };

        // Chapters outside 1..12 return "?". Example: chapter 3, course 2 gives the localized
        // "chapter_neptune" text followed by " - 2".
        if (!chapters.ContainsKey(chapter))
            return "?";

        return GetString(chapters[chapter]) + " - " + course;
    }
}
