/*
 * Pauses or resumes the game while showing or hiding the HUD by its animator's Visible flag. Each
 * coroutine then waits 0.5 s in real time, since scaled time stops when timeScale is 0.
 */
using System.Collections;
using UnityEngine;

public class MenuAnimationHelper {
	private GameObject hud;

	public MenuAnimationHelper() {
		hud = GameObject.FindGameObjectWithTag("HUD");
	}

	public void Dispose() {
	}

	public IEnumerator ShowModalDialog() {
		Time.timeScale = 0;
		hud.GetComponent<Animator>().SetBool("Visible", true);
		yield return new WaitForSecondsRealtime(.5f);
	}

	public IEnumerator HideModalDialog() {
		Time.timeScale = 1;
		hud.GetComponent<Animator>().SetBool("Visible", false);
		yield return new WaitForSecondsRealtime(.5f);
	}
}
