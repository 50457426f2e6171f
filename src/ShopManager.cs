/*
 * Runs the in-game shop screen. It switches between three shop tabs and fills the price labels
 * from static prices and the player's currency code. It sells consumables and keys for diamonds,
 * credits bought diamonds and coins, and lights the bottom tab button that matches the horizontal
 * scroll position. It also picks a random upsell for the end screen. The static instance is set in
 * Awake. The two scroll methods only set GameManager's target position and in-progress flag.
 * currentItemSelectedToMonetisationAd is written by SetRandomEndScreenMonetisationAd and read by
 * ClickEndScreenMonetisationAd, so a pick has to be made before a click routes anywhere.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Advertisements;

public class ShopManager : MonoBehaviour {

	/// <summary>
	/// Singleton reference assigned in Awake; if more than one ShopManager wakes, the last one to
	/// run Awake is the one kept, and reading it before any Awake yields null.
	/// </summary>
	public static ShopManager instance;
	/// <summary>
	/// Parent whose children are the scrollable shop entries; child order and active state drive
	/// the scroll maths in Update, PressedShopElement and IapStoreJumpTo.
	/// </summary>
	public GameObject shopContentHolder;
	public GameObject shopIapMasterHolder;
	public GameObject shopItemMasterHolder;
	public GameObject shopDiamondMasterHolder;
	/// <summary>
	/// Slot background colours for the different tiers; none of the methods here read them.
	/// </summary>
	public Color shopItemSlotBackgroundGreen;
	public Color shopItemSlotBackgroundBlue;
	public Color shopItemSlotBackgroundPurple;
	public Color shopItemSlotBackgroundGold;
	public Color shopItemSlotBackgroundGrey;
	
	/// <summary>
	/// Static prices start at 0 until assigned, and RequestPriceWithItemId turns any price at or
	/// below 0.01 into "N/A", so every label reads "N/A" until these are filled in.
	/// </summary>
	public static float iapPriceWeapon2;
	public static float iapPriceWeapon3;
	public static float iapPriceWeapon4;
	public static float iapPriceItem2;
	public static float iapPriceItem3;
	public static float iapPriceItem4;
	public static float iapPriceDoubleCoins;
	public static float iapPriceDoubleXp;
	public static float iapPriceDiamondPack1;
	public static float iapPriceDiamondPack2;
	public static float iapPriceDiamondPack3;
	public static float iapPriceCoinPack1;
	public static float iapPriceCoinPack2;
	public static float iapPriceCoinPack3;
	/// <summary>
	/// Only "USD", "EUR" and "GBP" map to a symbol in RequestPriceWithItemId; any other code, or
	/// null, yields a bare number with no symbol.
	/// </summary>
	public static string currencyOfPlayer;
	public static string currentItemSelectedForIapPurchase;

	public GameObject purchasesHolder;
	public Image shopIapButtonImage;
	public Image shopDiamondButtonImage;
	public Image shopConsumableButtonImage;
	public Image shopChestButtonImage;
	public GameObject shopFirstDiamondItem;
	public GameObject shopFirstCoinItem;
	public GameObject shopFirstKeyItem;
	/// <summary>
	/// Child index into shopContentHolder used by HighlightSelectedStoreElemtn; it must be a valid
	/// index there or GetChild throws.
	/// </summary>
	public static int currentSelectedShopItem = 0;
	public Text menuCoinAdTemptingBallCoinAmountText;
	public Text shopCoinPack0coinAmountText;

	/// <summary>
	/// The reward for watching a coin ad is coinPack0base plus coinPack0upgrade for every level
	/// counting from zero, capped at 150 in GetCurrentAdCoinAmount.
	/// </summary>
	public static int coinPack0base = 30;
	public static int coinPack0upgrade = 10;

	/// <summary>
	/// Diamond costs checked and deducted by PurchaseMedkit, PurchaseGrenade and PurchaseMine;
	/// being instance fields, they can differ per scene object, unlike the static coin-pack values.
	/// </summary>
	public int medkitDiamondPrice = 2;
	public int grenadeDiamondPrice = 3;
	public int mineDiamondPrice = 5;

	/// <summary>
	/// Each boost or slot has a purchase button, a purchased button and an element holder;
	/// UpdateShopSelection shows one button of each pair and hides the holder once the boost is
	/// owned.
	/// </summary>
	public GameObject doubleCoinsPurchaseButton;
	public GameObject doubleCoinsPurchasedButton;
	public GameObject doubleCoinsElementHolder;
	public GameObject doubleXpPurchaseButton;
	public GameObject doubleXpPurchasedButton;
	public GameObject doubleXpElementHolder;
	public GameObject weaponSlotPurchaseButton;
	public GameObject weaponSlotPurchasedButton;
	public GameObject weaponSlotElementHolder;
	public GameObject itemSlotPurchaseButton;
	public GameObject itemSlotPurchasedButton;
	public GameObject itemSlotElementHolder;

	public Text doubleCoinsPriceText;
	public Text doubleXpPriceText;
	public Text diamond50priceText;
	public Text diamond250priceText;
	public Text diamond1000priceText;
	public Text coinPack1priceText;
	public Text coinPack2priceText;
	public Text coinPack3priceText;
	public Text weaponSlotPriceText;
	public Text itemSlotPriceText;
	public Text weaponSlotTitleText;
	public Text weaponSlotDescText;
	public Text itemSlotTitleText;
	public Text itemSlotDescText;
	/// <summary>
	/// Image groups for each slot tier; UpdateShopSelection hides all six and then shows the single
	/// one that matches the next slot to buy.
	/// </summary>
	public GameObject weaponSlot2imagesHolder;
	public GameObject weaponSlot3imagesHolder;
	public GameObject weaponSlot4imagesHolder;
	public GameObject itemSlot2imagesHolder;
	public GameObject itemSlot3imagesHolder;
	public GameObject itemSlot4imagesHolder;
	public GameObject diamondsStoreHolder1;
	public GameObject diamondsStoreHolder2;
	public GameObject diamondsStoreHolder3;

	/// <summary>
	/// Bottom tab buttons; Update sets "State" to 1 on exactly one of them and 0 on the rest.
	/// </summary>
	public Animator shopBottomButtonAnimator1;
	public Animator shopBottomButtonAnimator2;
	public Animator shopBottomButtonAnimator3;
	public Animator shopBottomButtonAnimator4;

	public ScrollRect storeScrollRect;
	public GameObject shopScreen;

	/// <summary>
	/// End-screen upsell containers; SetRandomEndScreenMonetisationAd turns the four inner holders
	/// off and then enables the pair that fits the chosen suggestion.
	/// </summary>
	public GameObject endScreenMonetisationAdHolder;
	public GameObject endScreenMonetisationDiamondHolder;
	public GameObject endScreenMonetisationIapHolder;
	public GameObject endScreenMonetisationAdTypeHolder;
	public GameObject endScreenMonetisationIapTypeHolder;
	public Image endScreenIapItemImage;
	public Image endScreenDiamondItemImage;
	public Text endScreenIapItemTitleText;
	public Text endScreenIapItemDescriptionText;
	public Text endScreenDiamondItemTitleText;
	public Text endScreenDiamondItemDescriptionText;
	public Sprite weaponSlot2sprite;
	public Sprite weaponSlot3sprite;
	public Sprite weaponSlot4sprite;
	public Sprite itemSlot2sprite;
	public Sprite itemSlot3sprite;
	public Sprite itemSlot4sprite;
	public Sprite doubleCoinsSprite;
	public Sprite doubleXpSprite;
	public Sprite diamonds10sprite;
	public Sprite chestSprite;

	/// <summary>
	/// Last suggestion picked for the end screen; it is excluded from the next pick and decides
	/// where a click on the upsell leads.
	/// </summary>
	public string currentItemSelectedToMonetisationAd;

	void Awake () {
		instance = this;
	}

	/// <summary>
	/// Example: playerLevel 4 gives 30 + (4 + 1) * 10 = 80 coins. Level 11 gives 30 + 120 = 150.
	/// Level 12 would give 160 and is clamped to 150, so every level from 11 up pays the same.
	/// </summary>
	public int GetCurrentAdCoinAmount() {
		int retval = coinPack0base + ((GameManager.playerLevel + 1) * ShopManager.coinPack0upgrade);
		if (retval > 150) {
			retval = 150;
		}
		return retval;
	}

	/// <summary>
	/// Needs the selected child to carry a UiElementScript; otherwise GetComponent returns null and
	/// the assignment throws.
	/// </summary>
	public void HighlightSelectedStoreElemtn() {
		shopContentHolder.transform.GetChild(ShopManager.currentSelectedShopItem).GetComponent<UiElementScript>().playAnim = true;
	}

	/// <summary>
	/// Exactly one of the three master holders ends up active and only its tab button gets the
	/// selected colour; the chest button is set to the unselected colour by all three tab methods.
	/// The labels are then refreshed.
	/// </summary>
	public void OpenShopItemsView() {
		shopIapMasterHolder.SetActive(false);
		shopItemMasterHolder.SetActive(true);
		shopDiamondMasterHolder.SetActive(false);
		shopIapButtonImage.color = GameManager.instance.notSelectedButtonColor;
		shopDiamondButtonImage.color = GameManager.instance.notSelectedButtonColor;
		shopConsumableButtonImage.color = GameManager.instance.selectedButtonColor;
		shopChestButtonImage.color = GameManager.instance.notSelectedButtonColor;
		UpdateShopSelection();
	}

	/// <summary>
	/// Same pattern as OpenShopItemsView, with the IAP boost holder and button as the selected
	/// pair.
	/// </summary>
	public void OpenShopIapBoostView() {
		shopIapMasterHolder.SetActive(true);
		shopItemMasterHolder.SetActive(false);
		shopDiamondMasterHolder.SetActive(false);
		shopIapButtonImage.color = GameManager.instance.selectedButtonColor;
		shopDiamondButtonImage.color = GameManager.instance.notSelectedButtonColor;
		shopConsumableButtonImage.color = GameManager.instance.notSelectedButtonColor;
		shopChestButtonImage.color = GameManager.instance.notSelectedButtonColor;
		UpdateShopSelection();
	}

	/// <summary>
	/// Same pattern, with the diamond holder and button as the selected pair.
	/// </summary>
	public void OpenShopIapDiamondView() {
		shopIapMasterHolder.SetActive(false);
		shopItemMasterHolder.SetActive(false);
		shopDiamondMasterHolder.SetActive(true);
		shopIapButtonImage.color = GameManager.instance.notSelectedButtonColor;
		shopDiamondButtonImage.color = GameManager.instance.selectedButtonColor;
		shopConsumableButtonImage.color = GameManager.instance.notSelectedButtonColor;
		shopChestButtonImage.color = GameManager.instance.notSelectedButtonColor;
		UpdateShopSelection();
	}

	/// <summary>
	/// Turns an entry id into a display string. The id checks are separate ifs with distinct
	/// literals, so at most one matches, and an unknown id leaves the price at 0.
	/// </summary>
	public string RequestPriceWithItemId(string entryId) {
		float price = 0f;
		if (entryId == "Weapon2") {
			price = iapPriceWeapon2;
		}
		if (entryId == "Weapon3") {
			price = iapPriceWeapon3;
		}
		if (entryId == "Weapon4") {
			price = iapPriceWeapon4;
		}
		if (entryId == "Item2") {
			price = iapPriceItem2;
		}
		if (entryId == "Item3") {
			price = iapPriceItem3;
		}
		if (entryId == "Item4") {
			price = iapPriceItem4;
		}
		if (entryId == "DoubleXp") {
			price = iapPriceDoubleXp;
		}
		if (entryId == "DoubleCoins") {
			price = iapPriceDoubleCoins;
		}
		if (entryId == "Diamonds50") {
			price = iapPriceDiamondPack1;
		}
		if (entryId == "Diamonds250") {
			price = iapPriceDiamondPack2;
		}
		if (entryId == "Diamonds1000") {
			price = iapPriceDiamondPack3;
		}
		if (entryId == "Coins1") {
			price = iapPriceCoinPack1;
		}
		if (entryId == "Coins2") {
			price = iapPriceCoinPack2;
		}
		if (entryId == "Coins3") {
			price = iapPriceCoinPack3;
		}

		// The symbol is placed before the number; for example EUR with a price of 1.99 gives
		// "€1.99". price.ToString() follows the current culture's number format.
		string currencyString = string.Empty;
		if (currencyOfPlayer == "USD") {
			currencyString =  "$";
		}
		if (currencyOfPlayer == "EUR") {
			currencyString =  "€";
		}
		if (currencyOfPlayer == "GBP") {
			currencyString =  "£";
		}
		string retval = currencyString + price.ToString();
		// A zero price means the value was never loaded, so it shows "N/A". The threshold also
		// hides a real price of exactly 0.01.
		if (price <= 0.01f) {
			retval = "N/A";
		}

		return retval;
	}

	/// <summary>
	/// No diamond check here; the reward flow for the ad sits behind GameManager.ShowAdForDiamonds.
	/// </summary>
	public void PurchaseDiamonds10() {
		GameManager.instance.ShowAdForDiamonds();
	}

	public void PurchaseCoinPack0() {
		GameManager.instance.ShowAdForCoins();
	}

	/// <summary>
	/// The balance check comes before the deduction, so the balance never goes below zero here; a
	/// balance equal to the price passes and leaves 0. On a shortfall nothing is deducted, and the
	/// 10-diamond purchase screen opens instead.
	/// </summary>
	public void PurchaseMedkit() {
		if (GameManager.specialCurrencyAmount >= medkitDiamondPrice) {
			GameManager.instance.ModifySpecialCurrency(-medkitDiamondPrice);
			GameManager.instance.ConsumeItem("MedKit", 1);
			AudioManager.instance.PurchaseSound();
			// Refreshes the arsenal counts after ConsumeItem so the store shows the new amount.
			GameManager.instance.UpdateConsumableItemAmountsToStoreArsenal();
			AudioManager.instance.MedKitPickSound();
		} else {
			AudioManager.instance.ErrorSound2();
			GameManager.instance.OpenPurchaseScreen("Diamonds10");
		}
	}

	/// <summary>
	/// Same flow as PurchaseMedkit, using grenadeDiamondPrice and the "Grenade" id.
	/// </summary>
	public void PurchaseGrenade() {
		if (GameManager.specialCurrencyAmount >= grenadeDiamondPrice) {
			GameManager.instance.ModifySpecialCurrency(-grenadeDiamondPrice);
			GameManager.instance.ConsumeItem("Grenade", 1);
			AudioManager.instance.PurchaseSound();
			GameManager.instance.UpdateConsumableItemAmountsToStoreArsenal();
			AudioManager.instance.GrenadePickSound();
		} else {
			AudioManager.instance.ErrorSound2();
			GameManager.instance.OpenPurchaseScreen("Diamonds10");
		}
	}

	/// <summary>
	/// Same flow as PurchaseMedkit, using mineDiamondPrice and the "Mine" id.
	/// </summary>
	public void PurchaseMine() {
		if (GameManager.specialCurrencyAmount >= mineDiamondPrice) {
			GameManager.instance.ModifySpecialCurrency(-mineDiamondPrice);
			GameManager.instance.ConsumeItem("Mine", 1);
			AudioManager.instance.PurchaseSound();
			GameManager.instance.UpdateConsumableItemAmountsToStoreArsenal();
			AudioManager.instance.MinePickSound();
		} else {
			AudioManager.instance.ErrorSound2();
			GameManager.instance.OpenPurchaseScreen("Diamonds10");
		}
	}

	/// <summary>
	/// Tier 1 costs 5 diamonds; tiers 2 to 4 each trade 5 keys of the tier below for one key of the
	/// asked tier. Example: with 12 tier-1 keys, buying tier 2 leaves 7 tier-1 keys and adds one
	/// tier-2 key. Only a diamond shortfall opens the diamond purchase screen; a key shortfall just
	/// plays the error sound.
	/// </summary>
	public void PurchaseKey(int keyTier) {
		int resultTier = 0;
		bool notEnough = false;
		if (keyTier == 1) {
			if (GameManager.specialCurrencyAmount >= 5) {
				GameManager.instance.ModifySpecialCurrency(-5);
				MapManager.instance.ModifyKeyAmount(1, 1);
				AudioManager.instance.KeyPickUpSound();
				// Stop then Play restarts the add animation from its start even if it is still
				// running.
				MapManager.instance.menuUiKey1AddAnim.Stop();
				MapManager.instance.menuUiKey1AddAnim.Play();
				resultTier = 1;
			} else {
				AudioManager.instance.ErrorSound2();
				GameManager.instance.OpenPurchaseScreen("Diamonds10");
				notEnough = true;
			}
		}
		if (keyTier == 2) {
			if (MapManager.instance.RequestKeyAmount(1) >= 5) {
				MapManager.instance.ModifyKeyAmount(1, -5);
				MapManager.instance.ModifyKeyAmount(2, 1);
				AudioManager.instance.KeyPickUpSound();
				MapManager.instance.menuUiKey2AddAnim.Stop();
				MapManager.instance.menuUiKey2AddAnim.Play();
				resultTier = 2;
			} else {
				AudioManager.instance.ErrorSound2();
				notEnough = true;
			}
		}
		if (keyTier == 3) {
			if (MapManager.instance.RequestKeyAmount(2) >= 5) {
				MapManager.instance.ModifyKeyAmount(2, -5);
				MapManager.instance.ModifyKeyAmount(3, 1);
				AudioManager.instance.KeyPickUpSound();
				MapManager.instance.menuUiKey3AddAnim.Stop();
				MapManager.instance.menuUiKey3AddAnim.Play();
				resultTier = 3;
			} else {
				AudioManager.instance.ErrorSound2();
				notEnough = true;
			}
		}
		if (keyTier == 4) {
			if (MapManager.instance.RequestKeyAmount(3) >= 5) {
				MapManager.instance.ModifyKeyAmount(3, -5);
				MapManager.instance.ModifyKeyAmount(4, 1);
				AudioManager.instance.KeyPickUpSound();
				MapManager.instance.menuUiKey4AddAnim.Stop();
				MapManager.instance.menuUiKey4AddAnim.Play();
				resultTier = 4;
			} else {
				AudioManager.instance.ErrorSound2();
				notEnough = true;
			}
		}
		// Skips the refresh after a failed buy. A keyTier outside 1–4 matches no branch, so
		// notEnough stays false and UpdateMenuKeyAmounts is still called with 0.
		if (!notEnough) {
			MapManager.instance.UpdateMenuKeyAmounts(resultTier);
		}
	}

	/// <summary>
	/// The same amount is added to the balance and passed to SocialManager.SaveDiamonds.
	/// </summary>
	public void HandleDiamondPurchase(int amountOfDiamonds) {
		GameManager.instance.ModifySpecialCurrency(amountOfDiamonds);
		SocialManager.instance.SaveDiamonds(amountOfDiamonds);
	}

	/// <summary>
	/// Coin counterpart of HandleDiamondPurchase, with ModifyCurrency and SaveCoins.
	/// </summary>
	public void HandleCoinPurchase(int amountOfCoins) {
		GameManager.instance.ModifyCurrency(amountOfCoins);
		SocialManager.instance.SaveCoins(amountOfCoins);
	}
	
	/// <summary>
	/// Rebuilds every shop label and button from current ownership. All slot image holders are
	/// hidden first, so only the one enabled in the ladders below stays visible.
	/// </summary>
	public void UpdateShopSelection() {
		shopCoinPack0coinAmountText.text = GetCurrentAdCoinAmount() + string.Empty;
		weaponSlot2imagesHolder.SetActive(false);
		weaponSlot3imagesHolder.SetActive(false);
		weaponSlot4imagesHolder.SetActive(false);
		itemSlot2imagesHolder.SetActive(false);
		itemSlot3imagesHolder.SetActive(false);
		itemSlot4imagesHolder.SetActive(false);
		// PlayerPrefs.GetInt returns 0 for a missing key, so a player who never bought the boost
		// sees the purchase button.
		if (PlayerPrefs.GetInt("HasPurchasedDoubleXp") == 1) {
			doubleXpPurchaseButton.SetActive(false);
			doubleXpPurchasedButton.SetActive(true);
			doubleXpElementHolder.SetActive(false);
		} else {
			doubleXpPurchaseButton.SetActive(true);
			doubleXpPurchasedButton.SetActive(false);
		}
		if (PlayerPrefs.GetInt("HasPurchasedDoubleCoins") == 1) {
			doubleCoinsPurchaseButton.SetActive(false);
			doubleCoinsPurchasedButton.SetActive(true);
			doubleCoinsElementHolder.SetActive(false);
		} else {
			doubleCoinsPurchaseButton.SetActive(true);
			doubleCoinsPurchasedButton.SetActive(false);
		}
		if (WeaponManager.instance.HasAccessToWeaponSlot(4)) {
			weaponSlotPurchaseButton.SetActive(false);
			weaponSlotPurchasedButton.SetActive(true);
			weaponSlotElementHolder.SetActive(false);
		} else {
			weaponSlotPurchaseButton.SetActive(true);
			weaponSlotPurchasedButton.SetActive(false);
		}
		if (ItemManager.instance.HasAccessToItemSlot(4)) {
			itemSlotPurchaseButton.SetActive(false);
			itemSlotPurchasedButton.SetActive(true);
			itemSlotElementHolder.SetActive(false);
		} else {
			itemSlotPurchaseButton.SetActive(true);
			itemSlotPurchasedButton.SetActive(false);
		}

		// Price labels are refetched on every refresh, so changes to the static prices or
		// currencyOfPlayer show up the next time a tab is opened.
		doubleCoinsPriceText.text = RequestPriceWithItemId("DoubleCoins");
		doubleXpPriceText.text = RequestPriceWithItemId("DoubleXp");
		diamond50priceText.text = RequestPriceWithItemId("Diamonds50");
		diamond250priceText.text = RequestPriceWithItemId("Diamonds250");
		diamond1000priceText.text = RequestPriceWithItemId("Diamonds1000");
		coinPack1priceText.text = RequestPriceWithItemId("Coins1");
		coinPack2priceText.text = RequestPriceWithItemId("Coins2");
		coinPack3priceText.text = RequestPriceWithItemId("Coins3");
		// The first slot the player lacks decides the price, title and images. Example: slot 2
		// owned and slot 3 not gives the Weapon3 price and the "3rd weapon" text. When all four
		// are owned, the price label is left as it was and the 4th-slot text is shown.
		if (WeaponManager.instance.HasAccessToWeaponSlot(2)) {
			if (WeaponManager.instance.HasAccessToWeaponSlot(3)) {
				if (WeaponManager.instance.HasAccessToWeaponSlot(4)) {
					weaponSlot4imagesHolder.SetActive(true);
					weaponSlotTitleText.text = "4th weapon";
					weaponSlotDescText.text = "equip four weapons";
				} else {
					weaponSlotPriceText.text = RequestPriceWithItemId("Weapon4");
					weaponSlot4imagesHolder.SetActive(true);
					weaponSlotTitleText.text = "4th weapon";
					weaponSlotDescText.text = "equip four weapons";
				}
			} else {
				weaponSlotPriceText.text = RequestPriceWithItemId("Weapon3");
				weaponSlot3imagesHolder.SetActive(true);
				weaponSlotTitleText.text = "3rd weapon";
				weaponSlotDescText.text = "equip three weapons";
			}
		} else {
			weaponSlotPriceText.text = RequestPriceWithItemId("Weapon2");
			weaponSlot2imagesHolder.SetActive(true);
			weaponSlotTitleText.text = "2nd weapon";
			weaponSlotDescText.text = "equip two weapons";
		}
		// Same ladder as the weapon slots, using ItemManager and the Item2–Item4 prices.
		if (ItemManager.instance.HasAccessToItemSlot(2)) {
			if (ItemManager.instance.HasAccessToItemSlot(3)) {
				if (ItemManager.instance.HasAccessToItemSlot(4)) {
					itemSlotTitleText.text = "4th item";
					itemSlotDescText.text = "equip four items";
					itemSlot4imagesHolder.SetActive(true);
				} else {
					itemSlotPriceText.text = RequestPriceWithItemId("Item4");
					itemSlot4imagesHolder.SetActive(true);
					itemSlotTitleText.text = "4th item";
					itemSlotDescText.text = "equip four items";
				}
			} else {
				itemSlotPriceText.text = RequestPriceWithItemId("Item3");
				itemSlot3imagesHolder.SetActive(true);
				itemSlotTitleText.text = "3rd item";
				itemSlotDescText.text = "equip three items";
			}
		} else {
			itemSlotPriceText.text = RequestPriceWithItemId("Item2");
			itemSlot2imagesHolder.SetActive(true);
			itemSlotTitleText.text = "2nd item";
			itemSlotDescText.text = "equip two items";
		}

		// Runs last, after every holder has its final active state.
		HighlightSelectedStoreElemtn();
	}

	/// <summary>
	/// Runs only in the menu, with the shop screen visible. Each section start is turned into a
	/// normalized position, and a 0.03 margin lets the next button light slightly before the scroll
	/// reaches that entry.
	/// </summary>
	void Update() {
		if (!GameManager.gameOn && shopScreen.activeInHierarchy == true) {
			// Section start = (sibling index − inactive siblings before it) / active children.
			// Example: coin entry at sibling 6 with 1 hidden entry before it and 20 active gives 5
			// / 20 = 0.25, so the threshold is 0.22 and a position of 0.1 lights button 1. The
			// chain assumes the coin, diamond and key sections come in that order.
			if (storeScrollRect.horizontalNormalizedPosition < ((float)shopFirstCoinItem.transform.GetSiblingIndex() - DeactivatedItemsBeforeEntry(shopContentHolder, shopFirstCoinItem)) / WeaponManager.instance.ActiveObjectsInList(shopContentHolder) - 0.03f) {
				shopBottomButtonAnimator1.SetInteger("State", 1);
				shopBottomButtonAnimator2.SetInteger("State", 0);
				shopBottomButtonAnimator3.SetInteger("State", 0);
				shopBottomButtonAnimator4.SetInteger("State", 0);
			} else if (storeScrollRect.horizontalNormalizedPosition < ((float)shopFirstDiamondItem.transform.GetSiblingIndex() - DeactivatedItemsBeforeEntry(shopContentHolder, shopFirstDiamondItem)) / WeaponManager.instance.ActiveObjectsInList(shopContentHolder) - 0.03f) {
				shopBottomButtonAnimator1.SetInteger("State", 0);
				shopBottomButtonAnimator2.SetInteger("State", 1);
				shopBottomButtonAnimator3.SetInteger("State", 0);
				shopBottomButtonAnimator4.SetInteger("State", 0);
			} else if (storeScrollRect.horizontalNormalizedPosition < ((float)shopFirstKeyItem.transform.GetSiblingIndex() - DeactivatedItemsBeforeEntry(shopContentHolder, shopFirstKeyItem)) / WeaponManager.instance.ActiveObjectsInList(shopContentHolder) - 0.03f) {
				shopBottomButtonAnimator1.SetInteger("State", 0);
				shopBottomButtonAnimator2.SetInteger("State", 0);
				shopBottomButtonAnimator3.SetInteger("State", 1);
				shopBottomButtonAnimator4.SetInteger("State", 0);
			} else {
				shopBottomButtonAnimator1.SetInteger("State", 0);
				shopBottomButtonAnimator2.SetInteger("State", 0);
				shopBottomButtonAnimator3.SetInteger("State", 0);
				shopBottomButtonAnimator4.SetInteger("State", 1);
			}
		}
	}

	/// <summary>
	/// Records the current position, raises the adjust flag, and sets the target to the entry's
	/// place among visible children. Example: entryIndex 4 with 1 hidden entry before it and 10
	/// active gives (4 − 1) / 10 = 0.3. entryIndex must be a valid child index.
	/// </summary>
	public void PressedShopElement(int entryIndex) {
		GameManager.currentIapScrollRectX = GameManager.instance.iapSelectionScrollRect.horizontalNormalizedPosition;
		GameManager.iapScrollRectAdjustInProgress = true;
		GameManager.wantedIapScrollRectX = ((float)entryIndex - DeactivatedItemsBeforeEntry(shopContentHolder, shopContentHolder.transform.GetChild(entryIndex).gameObject)) / WeaponManager.instance.ActiveObjectsInList(shopContentHolder);
	}

	/// <summary>
	/// The current position is always recorded. "Iap" targets 0, the start of the list; the other
	/// ids use the same section-start formula as Update, without the 0.03 margin. An unknown id
	/// sets neither the flag nor a target.
	/// </summary>
	public void IapStoreJumpTo(string id) {
		GameManager.currentIapScrollRectX = GameManager.instance.iapSelectionScrollRect.horizontalNormalizedPosition;
		if (id == "Iap") {
			GameManager.iapScrollRectAdjustInProgress = true;
			GameManager.wantedIapScrollRectX = 0f;
		}
		if (id == "Diamonds") {
			GameManager.iapScrollRectAdjustInProgress = true;
			GameManager.wantedIapScrollRectX = ((float)shopFirstDiamondItem.transform.GetSiblingIndex() - DeactivatedItemsBeforeEntry(shopContentHolder, shopFirstDiamondItem)) / WeaponManager.instance.ActiveObjectsInList(shopContentHolder);
		}
		if (id == "Coin") {
			GameManager.iapScrollRectAdjustInProgress = true;
			GameManager.wantedIapScrollRectX = ((float)shopFirstCoinItem.transform.GetSiblingIndex() - DeactivatedItemsBeforeEntry(shopContentHolder, shopFirstCoinItem)) / WeaponManager.instance.ActiveObjectsInList(shopContentHolder);
		}
		if (id == "Key") {
			GameManager.iapScrollRectAdjustInProgress = true;
			GameManager.wantedIapScrollRectX = ((float)shopFirstKeyItem.transform.GetSiblingIndex() - DeactivatedItemsBeforeEntry(shopContentHolder, shopFirstKeyItem)) / WeaponManager.instance.ActiveObjectsInList(shopContentHolder);
		}
	}

	/// <summary>
	/// Turns a sibling index into a position among visible entries. It counts children before the
	/// entry whose activeSelf is false. Example: children 0–4 with 1 and 3 inactive and the entry
	/// at index 4 gives 2.
	/// </summary>
	public int DeactivatedItemsBeforeEntry(GameObject entryContentHolder, GameObject entryElement) {
		int retval = 0;
		foreach (Transform child in entryContentHolder.transform) {
			if (child.GetSiblingIndex() < entryElement.transform.GetSiblingIndex() && child.gameObject.activeSelf == false) {
				retval++;
			}
		}
		
		return retval;
	}

	/// <summary>
	/// Builds the list of things the player could still get. That is the next missing item slot and
	/// the next missing weapon slot, each boost not yet bought, and, only when an ad is available,
	/// the 10-diamond reward plus the crate while the chest is not ready.
	/// </summary>
	public void SetRandomEndScreenMonetisationAd() {
		List<string> itemsToUpgrade = new List<string>();

		if (ItemManager.instance.HasAccessToItemSlot(2)) {
			if (ItemManager.instance.HasAccessToItemSlot(3)) {
				if (ItemManager.instance.HasAccessToItemSlot(4)) {

				} else {
					itemsToUpgrade.Add("ItemSlot4");
				}
			} else {
				itemsToUpgrade.Add("ItemSlot3");
			}
		} else {
			itemsToUpgrade.Add("ItemSlot2");
		}
		if (WeaponManager.instance.HasAccessToWeaponSlot(2)) {
			if (WeaponManager.instance.HasAccessToWeaponSlot(3)) {
				if (WeaponManager.instance.HasAccessToWeaponSlot(4)) {
					
				} else {
					itemsToUpgrade.Add("WeaponSlot4");
				}
			} else {
				itemsToUpgrade.Add("WeaponSlot3");
			}
		} else {
			itemsToUpgrade.Add("WeaponSlot2");
		}
		if (PlayerPrefs.GetInt("HasPurchasedDoubleCoins") == 0) {
			itemsToUpgrade.Add("DoubleCoins");
		}
		if (PlayerPrefs.GetInt("HasPurchasedDoubleXp") == 0) {
			itemsToUpgrade.Add("DoubleXp");
		}
		
		if(GameManager.instance.RequestAdAvailability()) {
			itemsToUpgrade.Add("Diamonds10");
			
			if (!GameManager.instance.chestIsReady) {
				itemsToUpgrade.Add("Chest");
			}
		}
		// The suggestion shown last time is dropped so the same one does not come up twice in a
		// row.
		if (itemsToUpgrade.Contains(currentItemSelectedToMonetisationAd)) {
			itemsToUpgrade.Remove(currentItemSelectedToMonetisationAd);
		}

		if (itemsToUpgrade.Count > 0) {
			// Random.Range with int arguments excludes the upper bound, so the roll is 0–100 and
			// the upsell shows on 33 of 101 outcomes, about 32.7%. When it is hidden, the previous
			// pick stays stored.
			int monetisationPopUpTemptRandomRoll = Random.Range(0, 101);
			if (monetisationPopUpTemptRandomRoll < 33) {
				endScreenMonetisationAdHolder.SetActive(true);
				// A uniform pick across the remaining candidates; the int Range covers index 0 to
				// Count − 1.
				currentItemSelectedToMonetisationAd = itemsToUpgrade[Random.Range(0, itemsToUpgrade.Count)];
				// All four inner holders are switched off first, so exactly one content holder and
				// one type holder remain on after the matching branch below.
				endScreenMonetisationDiamondHolder.SetActive(false);
				endScreenMonetisationIapHolder.SetActive(false);
				endScreenMonetisationAdTypeHolder.SetActive(false);
				endScreenMonetisationIapTypeHolder.SetActive(false);
				if (currentItemSelectedToMonetisationAd == "ItemSlot4") {
					endScreenMonetisationIapHolder.SetActive(true);
					endScreenMonetisationIapTypeHolder.SetActive(true);
					endScreenIapItemImage.sprite = itemSlot4sprite;
					endScreenIapItemTitleText.text = "4th item slot";
					endScreenIapItemDescriptionText.text = "equip four items";
				} 
				if (currentItemSelectedToMonetisationAd == "ItemSlot3") {
					endScreenMonetisationIapHolder.SetActive(true);
					endScreenMonetisationIapTypeHolder.SetActive(true);
					endScreenIapItemImage.sprite = itemSlot3sprite;
					endScreenIapItemTitleText.text = "3rd item slot";
					endScreenIapItemDescriptionText.text = "equip three items";
				} 
				if (currentItemSelectedToMonetisationAd == "ItemSlot2") {
					endScreenMonetisationIapHolder.SetActive(true);
					endScreenMonetisationIapTypeHolder.SetActive(true);
					endScreenIapItemImage.sprite = itemSlot2sprite;
					endScreenIapItemTitleText.text = "2nd item slot";
					endScreenIapItemDescriptionText.text = "equip two items";
				} 
				if (currentItemSelectedToMonetisationAd == "WeaponSlot4") {
					endScreenMonetisationIapHolder.SetActive(true);
					endScreenMonetisationIapTypeHolder.SetActive(true);
					endScreenIapItemImage.sprite = weaponSlot4sprite;
					endScreenIapItemTitleText.text = "4th weapon slot";
					endScreenIapItemDescriptionText.text = "equip four weapons";
				} 
				if (currentItemSelectedToMonetisationAd == "WeaponSlot3") {
					endScreenMonetisationIapHolder.SetActive(true);
					endScreenMonetisationIapTypeHolder.SetActive(true);
					endScreenIapItemImage.sprite = weaponSlot3sprite;
					endScreenIapItemTitleText.text = "3rd weapon slot";
					endScreenIapItemDescriptionText.text = "equip three weapons";
				} 
				if (currentItemSelectedToMonetisationAd == "WeaponSlot2") {
					endScreenMonetisationIapHolder.SetActive(true);
					endScreenMonetisationIapTypeHolder.SetActive(true);
					endScreenIapItemImage.sprite = weaponSlot2sprite;
					endScreenIapItemTitleText.text = "2nd weapon slot";
					endScreenIapItemDescriptionText.text = "equip two weapons";
				} 
				if (currentItemSelectedToMonetisationAd == "DoubleCoins") {
					endScreenMonetisationIapHolder.SetActive(true);
					endScreenMonetisationIapTypeHolder.SetActive(true);
					endScreenIapItemImage.sprite = doubleCoinsSprite;
					endScreenIapItemTitleText.text = "Double Coins";
					endScreenIapItemDescriptionText.text = "earn double coins!";
				}
				if (currentItemSelectedToMonetisationAd == "DoubleXp") {
					endScreenMonetisationIapHolder.SetActive(true);
					endScreenMonetisationIapTypeHolder.SetActive(true);
					endScreenIapItemImage.sprite = doubleXpSprite;
					endScreenIapItemTitleText.text = "Double XP";
					endScreenIapItemDescriptionText.text = "earn double XP!";
				}
				// The diamond reward is the only pick that uses the diamond holder; every other
				// pick uses the IAP holder.
				if (currentItemSelectedToMonetisationAd == "Diamonds10") {
					endScreenMonetisationDiamondHolder.SetActive(true);
					endScreenMonetisationAdTypeHolder.SetActive(true);
					endScreenDiamondItemImage.sprite = diamonds10sprite;
					endScreenDiamondItemTitleText.text = "diamonds";
					endScreenDiamondItemDescriptionText.text = "10";
				}
				// The crate reuses the IAP content holder but pairs it with the ad-type holder,
				// the same type holder as the diamond reward.
				if (currentItemSelectedToMonetisationAd == "Chest") {
					endScreenMonetisationIapHolder.SetActive(true);
					endScreenMonetisationAdTypeHolder.SetActive(true);
					endScreenIapItemImage.sprite = chestSprite;
					endScreenIapItemTitleText.text = "Open crate";
					endScreenIapItemDescriptionText.text = "open crate for rewards!";
				}
				// Both images are resized every time, whichever holder is visible.
				GameManager.instance.FixImageSize(endScreenDiamondItemImage, 200, 65);
				GameManager.instance.FixImageSize(endScreenIapItemImage, 200, 65);
			} else {
				// Hidden when the roll fails; the 653 branch hides it when no candidate is left
				// after removing the previous pick.
				endScreenMonetisationAdHolder.SetActive(false);
			}
		} else {
			endScreenMonetisationAdHolder.SetActive(false);
		}
	}

	/// <summary>
	/// Routes a click on the upsell. Every slot tier opens the generic "ItemSlot" or "WeaponSlot"
	/// purchase screen, boosts and diamonds open their own screen, and "Chest" opens the chest
	/// screen. An empty or unknown value does nothing.
	/// </summary>
	public void ClickEndScreenMonetisationAd() {
		if (currentItemSelectedToMonetisationAd == "ItemSlot4") {
			GameManager.instance.OpenPurchaseScreen("ItemSlot");
		}
		if (currentItemSelectedToMonetisationAd == "ItemSlot3") {
			GameManager.instance.OpenPurchaseScreen("ItemSlot");
		}
		if (currentItemSelectedToMonetisationAd == "ItemSlot2") {
			GameManager.instance.OpenPurchaseScreen("ItemSlot");
		}
		if (currentItemSelectedToMonetisationAd == "WeaponSlot4") {
			GameManager.instance.OpenPurchaseScreen("WeaponSlot");
		}
		if (currentItemSelectedToMonetisationAd == "WeaponSlot3") {
			GameManager.instance.OpenPurchaseScreen("WeaponSlot");
		}
		if (currentItemSelectedToMonetisationAd == "WeaponSlot2") {
			GameManager.instance.OpenPurchaseScreen("WeaponSlot");
		}
		if (currentItemSelectedToMonetisationAd == "DoubleCoins") {
			GameManager.instance.OpenPurchaseScreen("DoubleCoins");
		}
		if (currentItemSelectedToMonetisationAd == "DoubleXp") {
			GameManager.instance.OpenPurchaseScreen("DoubleXp");
		}
		if (currentItemSelectedToMonetisationAd == "Diamonds10") {
			GameManager.instance.OpenPurchaseScreen("Diamonds10");
		}
		if (currentItemSelectedToMonetisationAd == "Chest") {
			GameManager.instance.OpenChestScreen();
		}
	}
}
