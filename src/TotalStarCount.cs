/*
 * Shows the saved total star count on a sibling SvgNumber at start, and again whenever the
 * star-count event fires. It always reads SaveState and ignores the event's argument.
 */
using UnityEngine;
using UnityEngine.UI;

public class TotalStarCount : MonoBehaviour {
	private void Start() {
		Refresh();
		EventManager.GlobalEvents.OnStarCountChanged += GlobalEvents_OnStarCountChanged;
	}

	private void OnDestroy() {
		EventManager.GlobalEvents.OnStarCountChanged -= GlobalEvents_OnStarCountChanged;
	}

	private void GlobalEvents_OnStarCountChanged(int count) {
		Refresh();
	}

	private void Refresh() {
		var graphic = GetComponent<SvgNumber>();
		graphic.SetValue(SaveState.Current.TotalStars);
	}
}
