/*
 * Drives the title screen: settings sliders and toggles, language cycling, the localized title
 * image, the back/menu button, and the fade into course selection. Start fills the UI from
 * Settings.Current. Control changes write straight into Settings.Current, and SaveSettings
 * persists them. The settingsOpen and aboutOpen flags decide what the Menu button does and whether
 * volume changes play a sample sound.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;

public class MainMenu : MonoBehaviour {
	public Text SettingsTitle;
	public Text CurrentLanguage;
	public Button LanguageButton;
	public Slider SfxSlider;
	public Slider MusicSlider;

	public Transform SettingsPanel;
	public Toggle FullscreenOption;
	public Toggle WindowedOption;

	public Image Title;

	private TextAssetManager textAssets;
	private AudioSource audioSource;
	private float sfxLastPlayed;

	private bool settingsOpen;
	private bool aboutOpen;

	private SupportedLanguages supportedLanguages;

	public void Start() {
		PlatformSpecific.DisableIncompatibleItems();

		textAssets = FindObjectOfType<TextAssetManager>();
		audioSource = GetComponentInChildren<AudioSource>();

		CurrentLanguage.text = textAssets.GetString("language_name");
		SettingsTitle.text = textAssets.GetString("settings");

		SfxSlider.value = Settings.Current.SfxVolume;
		MusicSlider.value = Settings.Current.MusicVolume;
		FullscreenOption.isOn = Settings.Current.Fullscreen;
		WindowedOption.isOn = !Settings.Current.Fullscreen;

		LocalizeTitle();
	}

	public void Update() {
		// On Android, this triggers when the user presses the back button
		if (Input.GetButtonUp("Menu")) {
			// The Menu button closes whichever panel is open, saving if it is settings. With no
			// panel open, it quits the app.
			if (settingsOpen) {
				GetComponent<Animator>().SetTrigger("Title");
				SaveSettings();

				GameObject.Find("Settings Button").GetComponent<Button>().interactable = true;
			} else if (aboutOpen) {
				GetComponent<Animator>().SetTrigger("Title");
				CloseAbout();

				GameObject.Find("About Button").GetComponent<Button>().interactable = true;
			} else {
				Exit();
			}
		}
	}

	private void LocalizeTitle() {
		// The SupportedLanguages component is fetched once and cached. If it is missing, the title
		// sprite is left unchanged.
		if (supportedLanguages == null) {
			supportedLanguages = Settings.Current.LanguageFiles.GetComponent<SupportedLanguages>();
		}
		if (supportedLanguages == null) {
			return;
		}

		switch (Settings.Current.CurrentLanguage) {
			case "zh-s" :
				Title.sprite = supportedLanguages.SimplifiedChineseTitle;
				break;
			case "zh-t" :
				Title.sprite = supportedLanguages.TraditionalChineseTitle;
				break;
			default :
				Title.sprite = supportedLanguages.DefaultTitle;
				break;
		}
	}

	public void StartGame() {
		StartCoroutine(FadeOutAndStartGame());
	}

	public void Exit() {
		Debug.Log("Exiting app");
		Application.Quit();
	}

	public void OpenSettings() {
		settingsOpen = true;
	}

	public void OpenAbout() {
		aboutOpen = true;
	}

	public void CloseAbout() {
		aboutOpen = false;
	}

	public void MusicVolumeChanged(float volume) {
		Settings.Current.MusicVolume = volume;
	}

	public void SfxVolumeChanged(float volume) {
		// The SFX slider drives the global AudioListener volume, so it scales every sound.
		AudioListener.volume = volume;
		Settings.Current.SfxVolume = volume;

		if (!settingsOpen) {
			return;
		}

		// Avoid penalty from overlapping sfx
		if (Time.unscaledTime - sfxLastPlayed > 0.3f) {
			audioSource.Play();
			sfxLastPlayed = Time.unscaledTime;
		}
	}

	public void SaveSettings() {
		settingsOpen = false;
		Settings.Current.Save();
		LocalizeTitle();
	}

	public void SetFullscreen() {
		Settings.Current.Fullscreen = FullscreenOption.isOn;
		Settings.ChangeViewMode(Settings.Current.Fullscreen);
	}

	public void ToggleLanguage() {
		LanguageButton.interactable = false;

		var keys = Settings.Current.Languages.Keys.ToList();
		var index = keys.IndexOf(Settings.Current.CurrentLanguage);
		// Cycles forward and wraps: with 3 languages at index 2, the next is 0. A current language
		// not in the list gives -1, which also leads to index 0.
		var nextLang = (index + 1) % keys.Count;

		CurrentLanguage.text = "...";
		SettingsTitle.text = "...";
		Settings.Current.ChangeLanguage(keys[nextLang], false);
		// The labels are read again after ChangeLanguage so they show strings from the new
		// language.
		CurrentLanguage.text = textAssets.GetString("language_name");
		SettingsTitle.text = textAssets.GetString("settings");

		LanguageButton.interactable = true;
		LocalizeTitle();
	}

	private IEnumerator FadeOutAndStartGame() {
		Object.FindObjectOfType<FadeController>().BeginFadeOut();
		// A realtime wait still runs if timeScale is 0. Afterwards the scale is reset to 1 so the
		// loaded scene is not frozen.
		yield return new WaitForSecondsRealtime(1f);
		Time.timeScale = 1;
		SceneManager.LoadScene("Scene-CourseSelect");
	}
}
