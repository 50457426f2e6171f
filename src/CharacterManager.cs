using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The character's gear: the head, body and leg lists, the pieces worn, and item marks.
/// </summary>
public class CharacterManager : MonoBehaviour {

	public static CharacterManager instance;
	public static int highlightedHeadPieceIndex;
	public static int highlightedBodyPieceIndex;
	public static int highlightedLegPieceIndex;
	public GameObject headGearContentHolder;
	public GameObject bodyGearContentHolder;
	public GameObject legGearContentHolder;
	public ScrollRect headGearScrollRect;
	public ScrollRect bodyGearScrollRect;
	public ScrollRect legGearScrollRect;
	public SpriteRenderer characterHeadRenderer;
	public SpriteRenderer characterBodyRenderer;
	public SpriteRenderer characterLegRenderer;

	void Awake () {
		instance = this;
	}

	// The character wears a piece by taking the sprite of its entry in the gear list.
	public void EquipHeadGear(int pieceIndex) {
		characterHeadRenderer.sprite = headGearContentHolder.transform.GetChild(pieceIndex).GetComponent<Image>().sprite;
	}

	public void EquipBodyGear(int pieceIndex) {
		characterBodyRenderer.sprite = bodyGearContentHolder.transform.GetChild(pieceIndex).GetComponent<Image>().sprite;
	}

	public void EquipLegGear(int pieceIndex) {
		characterLegRenderer.sprite = legGearContentHolder.transform.GetChild(pieceIndex).GetComponent<Image>().sprite;
	}

	public void PressedCharacterElement(int entryIndex, string gearType) {
		if (gearType == "Head") {
			headGearScrollRect.horizontalNormalizedPosition = WeaponManager.instance.ListPositionOfEntry(headGearContentHolder, entryIndex);
		}
		if (gearType == "Body") {
			bodyGearScrollRect.horizontalNormalizedPosition = WeaponManager.instance.ListPositionOfEntry(bodyGearContentHolder, entryIndex);
		}
		if (gearType == "Leg") {
			legGearScrollRect.horizontalNormalizedPosition = WeaponManager.instance.ListPositionOfEntry(legGearContentHolder, entryIndex);
		}
	}

	/// <summary>
	/// Saves the mark for the item selected in the item list.
	/// </summary>
	public void SetMarkToItem(int markIndex) {
		PlayerPrefs.SetInt("ItemMark" + ItemManager.currentSelectetItemInList, markIndex);
	}
}
