/*
 * Runs the in-game pause panel: the course title, a score bar, and volume sliders that write to
 * Settings.Current. Start resolves the scene's state objects and subscribes to turn, collection,
 * launch and modal-dialog events. OnDestroy unsubscribes from them. The dialog event shows or
 * hides the panel, and the other three events refresh the score.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PauseMenu : MonoBehaviour {
	public Slider SfxVolume;
	public Slider MusicVolume;

	private Text timeText, candyText;
	private InGameStateManager state;
	private CourseProperties course;
	private BackgroundMusic backgroundMusic;
	private AudioSource audioSource;
	private float sfxLastPlayed;
	private bool isMenuOpen;

	private void Start() {
		PlatformSpecific.DisableIncompatibleItems();

		course = FindObjectOfType<CourseProperties>();
		state = FindObjectOfType<InGameStateManager>();
		backgroundMusic = FindObjectOfType<BackgroundMusic>();
		audioSource = GetComponent<AudioSource>();
		var textAssets = FindObjectOfType<TextAssetManager>();

		var courseName = SceneManager.GetActiveScene().name;
		// The default title is kept for scenes whose name doesn't match the course-name pattern.
		var title = "Test - 1";
		if (GlobalConstants.Courses.CourseNameRegex.IsMatch(courseName)) {
			title = textAssets.GetCourseName(course.ChapterNumber, course.CourseNumber);
		}
		transform.Find("Title").GetComponent<Text>().text = title;

		timeText = transform.Find("Score Bar").Find("Time").GetComponentInChildren<Text>();
		candyText = transform.Find("Score Bar").Find("Candy").GetComponentInChildren<Text>();

		EventManager.GlobalEvents.OnTurnStart += GlobalEvents_OnTurnStart;
		EventManager.GlobalEvents.OnPhotonCollected += GlobalEvents_OnPhotonCollected;
		EventManager.GlobalEvents.OnModalDialogOpened += GlobalEvents_OnModalDialogOpened;
		EventManager.GlobalEvents.OnLaunch += GlobalEvents_OnLaunch;
	}

	private void OnDestroy() {
		EventManager.GlobalEvents.OnModalDialogOpened -= GlobalEvents_OnModalDialogOpened;
		EventManager.GlobalEvents.OnTurnStart -= GlobalEvents_OnTurnStart;
		EventManager.GlobalEvents.OnPhotonCollected -= GlobalEvents_OnPhotonCollected;
		EventManager.GlobalEvents.OnLaunch -= GlobalEvents_OnLaunch;
	}

	public void UpdateSfxVolume() {
		Settings.Current.SfxVolume = SfxVolume.value;
		AudioListener.volume = Settings.Current.SfxVolume;

		if (!isMenuOpen) {
			return;
		}
		// Avoid penalty from overlapping sfx
		if (Time.unscaledTime - sfxLastPlayed > 0.3f) {
			sfxLastPlayed = Time.unscaledTime;
			audioSource.Play();
		}
	}

	public void UpdateMusicVolume() {
		Settings.Current.MusicVolume = MusicVolume.value;
		backgroundMusic.Volume = Settings.Current.MusicVolume;
	}

	public void SaveSettings() {
		Settings.Current.Save();
		isMenuOpen = false;
	}

	private void GlobalEvents_OnModalDialogOpened(ModalDialogType dialog) {
		if (dialog == ModalDialogType.PauseMenu) {
			// The panel is shown by resetting its position and scale, and hidden by scaling it to
			// zero.
			transform.localPosition = Vector3.zero;
			transform.localScale = Vector3.one;

			SfxVolume.value = Settings.Current.SfxVolume;
			MusicVolume.value = Settings.Current.MusicVolume;

			// Set only after the sliders are loaded, so any UpdateSfxVolume call during that load
			// plays no preview sound.
			isMenuOpen = true;

		} else {
			transform.localScale = Vector3.zero;
		}
	}

	private void GlobalEvents_OnTurnStart(int turn, Team team) {
		UpdateScore();
	}

	private void GlobalEvents_OnPhotonCollected(int count) {
		UpdateScore();
	}

	private void GlobalEvents_OnLaunch(Vector3 direction, float force) {
		UpdateScore();
	}

	private void UpdateScore() {
		// Shows shots relative to par: PAR 4 with 6 shots shows "+2", 3 shots shows "-1" (the
		// minus comes from the number), and 4 shots shows "0". Candy shows as collected/total,
		// e.g. "2/5".
		timeText.text = string.Format("{0}{1}",
			state.Shots > course.PAR ? "+" : string.Empty,
			state.Shots - course.PAR);
		candyText.text = string.Format("{0}/{1}",
			state.Collectibles, state.CollectiblesTotal);
	}
}
