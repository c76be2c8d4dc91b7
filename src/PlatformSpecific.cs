/*
 * Marks objects with the platforms they belong to. The static DisableIncompatibleItems deactivates
 * every marked object whose flag is false for the running platform, which only happens on iOS and
 * Android players.
 */
using UnityEngine;

public class PlatformSpecific : MonoBehaviour {
	public bool Desktop;
	public bool iOS;
	public bool Android;

	public static void DisableIncompatibleItems() {
		PlatformSpecific[] platformSpecifics = FindObjectsOfType<PlatformSpecific>();
		RuntimePlatform platform = Application.platform;

		foreach (var item in platformSpecifics) {
			if (platform == RuntimePlatform.IPhonePlayer && !item.iOS) {
				item.gameObject.SetActive(false);
			}
			if (platform == RuntimePlatform.Android && !item.Android) {
				item.gameObject.SetActive(false);
			}
		}
	}
}
