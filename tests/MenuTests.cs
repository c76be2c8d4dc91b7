/*
 * Tests the main menu scene through the shared GameTest helpers. The first test seeds the settings
 * file, checks that the menu controls show its values, changes them and confirms they take effect
 * at once and survive a reload. The second cycles the language button and checks texts, fonts and
 * the title sprite. The third checks the start fade into course select and that the Menu key
 * closes the About panel before it requests quit.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// Written before the scene loads, so the menu reads these values at startup rather than its
    /// defaults.
    /// </summary>
    static string SettingsFile => Path.Combine(Application.persistentDataPath, "settings.json");

    [Fact]
    public void SettingsShowSavedValuesAndAreSavedWhenThePanelIsLeft()
    {
        // Music and SFX get different values, so a swapped slider binding fails the asserts.
        File.WriteAllText(SettingsFile, "{ \"MusicVolume\": 0.6, \"SfxVolume\": 0.3, \"Fullscreen\": false, \"CurrentLanguage\": \"en\" }");
        Load("Scene-MainMenu");
        var menu = Find<MainMenu>();
        Assert.Equal(0.3f, menu.SfxSlider.value);
        Assert.Equal(0.6f, menu.MusicSlider.value);
        Assert.False(menu.FullscreenOption.isOn);
        Assert.True(menu.WindowedOption.isOn);
        Assert.False(Screen.fullScreen);

        Run(0.5f);
        Click("Settings Button");
        // The Settings button stays disabled while its panel is open and is enabled again once
        // Menu leaves it.
        Assert.False(Named("Settings Button").GetComponent<Button>().interactable);
        menu.SfxSlider.value = 0.5f;
        // The SFX slider drives AudioListener.volume directly and plays the click sound as
        // feedback.
        Assert.Equal(0.5f, AudioListener.volume);
        Assert.True(Named("Click").GetComponent<AudioSource>().isPlaying);
        menu.FullscreenOption.isOn = true;
        Assert.True(Screen.fullScreen);
        Assert.False(menu.WindowedOption.isOn);
        Tap("Menu");
        Assert.True(Named("Settings Button").GetComponent<Button>().interactable);
        // The first Menu tap only closes the panel; it must not ask the host to quit.
        Assert.False(Host.QuitRequested);

        // Reloading from a reset host shows that the 0.5 volume and fullscreen choice came back
        // from disk.
        Host.Reset();
        Scenes.Register(Courses);
        Load("Scene-MainMenu");
        Assert.Equal(0.5f, Find<MainMenu>().SfxSlider.value);
        Assert.True(Find<MainMenu>().FullscreenOption.isOn);
    }

    [Fact]
    public void TheLanguageButtonCyclesLanguagesWithTheirTextsFontsAndTitle()
    {
        Load("Scene-MainMenu");
        var menu = Find<MainMenu>();
        // A text created by the test outside the menu; each cycle checks that it keeps Arial.
        var arial = Scenes.Ui("Arial Text", null, typeof(Text)).GetComponent<Text>();
        Click("Settings Button");
        Assert.Equal("Default Font", menu.SettingsTitle.font.name);

        // Each click advances one language from English, so the third click returns to English,
        // the default font and the plain title sprite.
        var expected = new[]
        {
            ("简体中文", "设置", "Simplified Chinese Font", "Title zh-s"),
            ("繁體中文", "設定", "Traditional Chinese Font", "Title zh-t"),
            ("English", "Settings", "Default Font", "Title")
        };
        foreach (var (language, settings, font, title) in expected)
        {
            Click("Language Button");
            Assert.Equal(language, menu.CurrentLanguage.text);
            Assert.Equal(settings, menu.SettingsTitle.text);
            Assert.Equal(font, menu.SettingsTitle.font.name);
            Assert.Equal(title, menu.Title.sprite.name);
            Assert.Equal("Arial", arial.font.name);
        }
        // An unknown key comes back wrapped in brackets rather than failing.
        Assert.Equal("[no_such_key]", Find<TextAssetManager>().GetString("no_such_key"));
    }

    [Fact]
    public void StartFadesOutIntoCourseSelectAndMenuLeavesAboutThenTheGame()
    {
        Load("Scene-MainMenu");
        var fade = Named("Fade").GetComponent<Image>();
        Click("Start Button");
        Run(0.5f);
        // Half a second into the fade the alpha is near 0.5 and the scene has not changed yet; by
        // 1.1 s course select is active.
        Assert.InRange(fade.color.a, 0.4f, 0.6f);
        Assert.Equal("Scene-MainMenu", SceneManager.GetActiveScene().name);
        Run(0.6f);
        Assert.Equal("Scene-CourseSelect", SceneManager.GetActiveScene().name);

        Load("Scene-MainMenu");
        Click("About Button");
        Tap("Menu");
        Assert.True(Named("About Button").GetComponent<Button>().interactable);
        Assert.False(Host.QuitRequested);
        // With the About panel already closed, the next Menu tap requests quit.
        Tap("Menu");
        Assert.True(Host.QuitRequested);
    }
}
