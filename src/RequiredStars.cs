using System;
using UnityEngine;
using UnityEngine.UI;

public class RequiredStars : MonoBehaviour {
	private void Start() {
		Refresh();
		EventManager.GlobalEvents.OnStarCountChanged += GlobalEvents_OnStarCountChanged;
	}

	private void OnDestroy() {
		EventManager.GlobalEvents.OnStarCountChanged -= GlobalEvents_OnStarCountChanged;
	}

	private void GlobalEvents_OnStarCountChanged(int count) {
	}

	private void Refresh() {
		var graphic = GetComponent<SvgNumber>();
		var chapter = GetComponentInParent<Chapter>();
		if (chapter == null) {
			return;
		}

		// Negative required-star values show as 0. Without a parent Chapter, the number is left as
		// it was.
		graphic.SetValue(Math.Max(0, chapter.RequiredStars));
	}
}
