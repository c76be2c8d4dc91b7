/*
 * Keeps one Settings object alive across scene loads, holding the volume, fullscreen and language
 * choices plus each language's text table. Awake lets a later copy remove itself; the first
 * becomes Current, parses every language file into Languages, then replaces the defaults with
 * settings.json when it exists. Save writes the four choices back.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// The player's settings and the loaded languages. The first Settings to wake survives scene loads;
/// a later one removes itself.
/// </summary>
public class Settings : MonoBehaviour
{
    public class Language
    {
        /// <summary>
        /// Text key to translated text, read from one language file.
        /// </summary>
        public Dictionary<string, string> Localizations;
    }

    public static Settings Current { get; private set; }

    public GameObject LanguageFiles;

    public float MusicVolume { get; set; } = 1f;
    public float SfxVolume { get; set; } = 1f;
    public bool Fullscreen { get; set; } = true;
    public string CurrentLanguage { get; set; } = "en";
    public Dictionary<string, Language> Languages { get; private set; }

    public Font DefaultFont { get { return supportedLanguages.DefaultFont; } }
    public Font TraditionalChineseFont { get { return supportedLanguages.TraditionalChineseFont; } }
    public Font SimplifiedChineseFont { get { return supportedLanguages.SimplifiedChineseFont; } }

    private SupportedLanguages supportedLanguages;

    private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "settings.json"); } }

    private void Awake()
    {
        // A copy arriving with a reloaded scene leaves before touching anything, so Current and
        // Languages stay the first object's.
        if (Current != null && Current != this)
        {
            Destroy(gameObject);
            return;
        }

        Current = this;
        DontDestroyOnLoad(gameObject);

        // Each language file is a JSON object of key to text, named by its language code.
        supportedLanguages = LanguageFiles.GetComponent<SupportedLanguages>();
        Languages = new Dictionary<string, Language>();
        foreach (var file in supportedLanguages.LanguageFiles)
        {
            // Keyed by the asset's name, so a file named "en" fills Languages["en"]; a repeated
            // name keeps the last file.
            Languages[file.name] = new Language { Localizations = JsonConvert.DeserializeObject<Dictionary<string, string>>(file.text) };
        }

        if (File.Exists(FilePath))
        {
            var saved = JObject.Parse(File.ReadAllText(FilePath));
            // A key missing from the file reads as 0, false or null, not as the defaults above.
            MusicVolume = saved.Value<float>("MusicVolume");
            SfxVolume = saved.Value<float>("SfxVolume");
            Fullscreen = saved.Value<bool>("Fullscreen");
            CurrentLanguage = saved.Value<string>("CurrentLanguage");
        }
    }

    public void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
        var saved = new { MusicVolume, SfxVolume, Fullscreen, CurrentLanguage };
        File.WriteAllText(FilePath, JsonConvert.SerializeObject(saved, Formatting.Indented));
    }

    /// <summary>
    /// Sets the language and hands it to the scene's TextAssetManager.
    /// </summary>
    public void ChangeLanguage(string code, bool save)
    {
        CurrentLanguage = code;
        var textAssets = FindObjectOfType<TextAssetManager>();
        // Without a TextAssetManager in the scene only the stored code changes.
        if (textAssets != null)
            textAssets.SetLanguage(code);

        if (save)
            Save();
    }

    /// <summary>
    /// Changes only the screen; the Fullscreen property and the file stay as they were.
    /// </summary>
    public static void ChangeViewMode(bool fullscreen)
    {
        Screen.fullScreen = fullscreen;
    }
}
