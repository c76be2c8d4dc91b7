/*
 * Plays a music track on the main camera's AudioSource, using the course's track when none is
 * assigned. FadeIn and FadeOut only set a flag, and Update moves a 0 to 1 multiplier toward it at
 * 0.5 per second of unscaled time, so the music starts silent and reaches full volume after two
 * seconds.
 */
using UnityEngine;

public class BackgroundMusic : MonoBehaviour
{
  /// <summary>
  /// The music track to play. If null, will be selected from CourseProperties.
  /// </summary>
  public AudioClip Music;

  [Range(0f, 1f)]
  public float Volume;

  AudioSource audioSource;
  bool shouldFadeOut;
  float volumeMultiplier;
  
  void Start()
  {
    var music = Music ? Music : FindObjectOfType<CourseProperties>().Music;
    audioSource = Camera.main.GetComponent<AudioSource>();
    audioSource.clip = music;
    audioSource.volume = 0;
    audioSource.Play();
    // This source ignores the listener volume, so the sound-effect setting applied below leaves
    // the music alone.
    audioSource.ignoreListenerVolume = true;
    volumeMultiplier = 0f;

    // Overrides any inspector Volume, so the music volume setting always wins.
    Volume = Settings.Current.MusicVolume * 0.75f;
    AudioListener.volume = Settings.Current.SfxVolume;
  }

  void Update()
  {
    if (shouldFadeOut && volumeMultiplier > 0)
    {
      volumeMultiplier = Mathf.Clamp01(volumeMultiplier - Time.unscaledDeltaTime * 0.5f);
    }
    else if (!shouldFadeOut && volumeMultiplier < 1)
    {
      volumeMultiplier = Mathf.Clamp01(volumeMultiplier + Time.unscaledDeltaTime * 0.5f);
    }

    audioSource.volume = Volume * volumeMultiplier;
  }

  public void FadeIn() {
    shouldFadeOut = false;
  }

  public void FadeOut() {
    shouldFadeOut = true;
  }
}
