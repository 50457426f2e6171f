using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The weapon menu: slot ownership, unlocks by level, the weapon list and the weapon in hand.
/// </summary>
public class WeaponManager : MonoBehaviour {

	public static WeaponManager instance;
	// -10 is the grenade; any other value is a weapon's index in the weapon list.
	public static int currentWeaponInHand;
	// 0 fires one shot on release of the aim stick; other types fire while it is held.
	public static int currentWeaponFireRateType;
	public static bool playerMinigunIsActive;
	public GameObject grenadeHands;
	public Animator ingameWeaponSlot1animator;
	public GameObject weaponContentHolder;
	public ScrollRect weaponScrollRect;
	public GameObject weaponSlot2lock;
	public GameObject weaponSlot3lock;
	public GameObject weaponSlot4lock;
	public List<int> weaponFireRateTypes;
	public List<float> weaponFireRates;
	public int minigunWeaponIndex;

	void Awake () {
		instance = this;
	}

	/// <summary>
	/// Slot 1 is always owned; slots 2 to 4 once purchased.
	/// </summary>
	public bool HasAccessToWeaponSlot(int slot) {
		return slot == 1 || PlayerPrefs.GetInt("HasPurchasedWeaponSlot" + slot) == 1;
	}

	public void UpdateWeaponSelection(bool highlightSelected) {
		weaponSlot2lock.SetActive(!HasAccessToWeaponSlot(2));
		weaponSlot3lock.SetActive(!HasAccessToWeaponSlot(3));
		weaponSlot4lock.SetActive(!HasAccessToWeaponSlot(4));
		if (highlightSelected) {
			weaponContentHolder.transform.GetChild(GameManager.currentSelectetWeaponInList).GetComponent<UiElementScript>().playAnim = true;
		}
	}

	public int ActiveObjectsInList(GameObject contentHolder) {
		int retval = 0;
		foreach (Transform child in contentHolder.transform) {
			if (child.gameObject.activeSelf) {
				retval++;
			}
		}
		return retval;
	}

	/// <summary>
	/// The 0 to 1 scroll position that brings a list entry to the centre, counted as in
	/// ShopManager.PressedShopElement.
	/// </summary>
	public float ListPositionOfEntry(GameObject contentHolder, int entryIndex) {
		return (float)(entryIndex - ShopManager.instance.DeactivatedItemsBeforeEntry(contentHolder, contentHolder.transform.GetChild(entryIndex).gameObject)) / ActiveObjectsInList(contentHolder);
	}

	/// <summary>
	/// Weapons count list entries from 0.
	/// </summary>
	public bool IsRequestedWeaponUnlocked(int weaponIndex) {
		return GameManager.playerLevel >= weaponContentHolder.transform.GetChild(weaponIndex).GetComponent<UiElementScript>().backgroundRequirementAmount;
	}

	public void PressedWeaponElement(int entryIndex) {
		weaponScrollRect.horizontalNormalizedPosition = ListPositionOfEntry(weaponContentHolder, entryIndex);
	}

	/// <summary>
	/// Slot 1 holds the weapon selected in the list.
	/// </summary>
	public void ChooseWeapon1() {
		currentWeaponInHand = GameManager.currentSelectetWeaponInList;
		currentWeaponFireRateType = weaponFireRateTypes[currentWeaponInHand];
		playerMinigunIsActive = currentWeaponInHand == minigunWeaponIndex;
	}
}
