using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The item menu: slot ownership, unlocks by level and the item list.
/// </summary>
public class ItemManager : MonoBehaviour {

	public static ItemManager instance;
	public static int currentSelectetItemInList;
	public GameObject itemContentHolder;
	public ScrollRect itemScrollRect;
	public GameObject itemSlot2lock;
	public GameObject itemSlot3lock;
	public GameObject itemSlot4lock;

	void Awake () {
		instance = this;
	}

	public bool HasAccessToItemSlot(int slot) {
		return slot == 1 || PlayerPrefs.GetInt("HasPurchasedItemSlot" + slot) == 1;
	}

	public void UpdateItemSelection() {
		itemSlot2lock.SetActive(!HasAccessToItemSlot(2));
		itemSlot3lock.SetActive(!HasAccessToItemSlot(3));
		itemSlot4lock.SetActive(!HasAccessToItemSlot(4));
	}

	/// <summary>
	/// Items count from 1, so item n is list entry n - 1.
	/// </summary>
	public bool IsRequestedItemUnlocked(int itemNumber) {
		return GameManager.playerLevel >= itemContentHolder.transform.GetChild(itemNumber - 1).GetComponent<UiElementScript>().backgroundRequirementAmount;
	}

	public void PressedItemElement(int entryIndex) {
		itemScrollRect.horizontalNormalizedPosition = WeaponManager.instance.ListPositionOfEntry(itemContentHolder, entryIndex);
	}
}
