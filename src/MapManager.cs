using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The map list and the saved keys of tiers 1 to 4 shown in the menu.
/// </summary>
public class MapManager : MonoBehaviour {

	public static MapManager instance;
	public static int currentSelectedMapInlist;
	public Animation menuUiKey1AddAnim;
	public Animation menuUiKey2AddAnim;
	public Animation menuUiKey3AddAnim;
	public Animation menuUiKey4AddAnim;
	public Text menuUiKey1AmountText;
	public Text menuUiKey2AmountText;
	public Text menuUiKey3AmountText;
	public Text menuUiKey4AmountText;
	public GameObject mapContentHolder;
	public ScrollRect mapScrollRect;

	void Awake () {
		instance = this;
	}

	public void ModifyKeyAmount(int keyTier, int amount) {
		PlayerPrefs.SetInt("Key" + keyTier, RequestKeyAmount(keyTier) + amount);
	}

	public int RequestKeyAmount(int keyTier) {
		return PlayerPrefs.GetInt("Key" + keyTier);
	}

	/// <summary>
	/// changedTier is the tier that just changed, 0 for none; every count is written.
	/// </summary>
	public void UpdateMenuKeyAmounts(int changedTier) {
		menuUiKey1AmountText.text = RequestKeyAmount(1) + string.Empty;
		menuUiKey2AmountText.text = RequestKeyAmount(2) + string.Empty;
		menuUiKey3AmountText.text = RequestKeyAmount(3) + string.Empty;
		menuUiKey4AmountText.text = RequestKeyAmount(4) + string.Empty;
	}

	public void PressedMapElementOnList(int entryIndex) {
		mapScrollRect.horizontalNormalizedPosition = WeaponManager.instance.ListPositionOfEntry(mapContentHolder, entryIndex);
	}
}
