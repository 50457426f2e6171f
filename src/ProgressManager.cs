/*
 * Scrolls the progress path to a pressed entry by setting its ScrollRect's horizontal position
 * from WeaponManager.ListPositionOfEntry; callers reach it through the static instance set in
 * Awake.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The progress path of the menu.
/// </summary>
public class ProgressManager : MonoBehaviour {

	public static ProgressManager instance;
	public GameObject progressPathContentHolder;
	public ScrollRect progressPathScrollRect;

	void Awake () {
		instance = this;
	}

	public void PressedProgressPathElement(int entryIndex) {
		progressPathScrollRect.horizontalNormalizedPosition = WeaponManager.instance.ListPositionOfEntry(progressPathContentHolder, entryIndex);
	}
}
