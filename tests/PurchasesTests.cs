using GooglePlayGames;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class PurchasesTests : SceneTest {

	[Fact]
	public void StartInitialisesTheStoreAndFillsEveryPriceFromTheCatalogue () {
		UnityPurchasing.catalogue["silodiamondthree"] = new ProductMetadata (9.99m, "EUR");
		UnityPurchasing.catalogue["siloweapontwo"] = new ProductMetadata (1.99m, "EUR");
		Start ();
		Assert.Contains ("OnInitialized: PASS", log.ToString ());
		Assert.Equal (9.99f, ShopManager.iapPriceDiamondPack3);
		Assert.Equal (1.99f, ShopManager.iapPriceWeapon2);
		Assert.Equal (0f, ShopManager.iapPriceCoinPack1);
		Assert.Equal ("EUR", ShopManager.currencyOfPlayer);
	}

	[Fact]
	public void BuyButtonsOnAnUnpaidStoreFailAndGrantNothing () {
		// storePays stays false here, so each InitiatePurchase ends in OnPurchaseFailed.
		Start ();
		scene.purchases.Purchase1000diamonds ();
		scene.purchases.PurchaseWeaponSlot ();
		scene.purchases.PurchaseDoubleXp ();
		Assert.Contains ("OnPurchaseFailed: FAIL. Product: 'silodiamondthree'", log.ToString ());
		Assert.Contains ("OnPurchaseFailed: FAIL. Product: 'siloweapontwo'", log.ToString ());
		Assert.Contains ("OnPurchaseFailed: FAIL. Product: 'silodoublexp'", log.ToString ());
		Assert.Equal ("0", scene.gameManager.specialCurrencyText.text);
		Assert.False (PlayerPrefs.HasKey ("HasPurchasedWeaponSlot2"));
		Assert.False (scene.gameManager.doubleXpBoostIcon.activeSelf);
	}

	[Fact]
	public void BeforeTheStoreIsInitialisedBuyingAndRestoringFail () {
		// A scene that is never started has no initialised store, so buying and restoring must
		// both stop before reaching it. The last assertion shows that the not-initialised check
		// runs ahead of the platform check.
		scene = new GameScene ();
		scene.purchases.PurchaseCoinPack1 ();
		scene.purchases.RestorePurchases ();
		Assert.Contains ("BuyProductID FAIL. Not initialized.", log.ToString ());
		Assert.Contains ("RestorePurchases FAIL. Not initialized.", log.ToString ());
		Assert.DoesNotContain ("Purchasing product", log.ToString ());
		Assert.DoesNotContain ("Not supported", log.ToString ());
	}

	[Fact]
	public void PaidSlotsAndBoostsAreOwnedShownAndCloseThePurchaseScreen () {
		Start ();
		UnityPurchasing.storePays = true;
		foreach (string upgrade in new string[] { "WeaponSlot2", "WeaponSlot3", "WeaponSlot4", "ItemSlot2", "ItemSlot3", "ItemSlot4", "DoubleXp", "DoubleCoins" }) {
			scene.gameManager.OpenPurchaseScreen (upgrade);
			// The product name drops "Slot", so "WeaponSlot2" is bought as "Weapon2", while the
			// ownership key keeps the full name "HasPurchasedWeaponSlot2".
			scene.purchases.PurchaseGlobal (upgrade.Replace ("Slot", ""));
			Assert.Equal (1, PlayerPrefs.GetInt ("HasPurchased" + upgrade));
			Assert.False (scene.gameManager.purchaseScreen.activeSelf);
			// Each boost icon turns on once its own key exists. With this loop order, the DoubleXp
			// icon comes on in the seventh pass and the DoubleCoins icon in the eighth.
			Assert.Equal (PlayerPrefs.HasKey ("HasPurchasedDoubleXp"), scene.gameManager.doubleXpBoostIcon.activeSelf);
			Assert.Equal (PlayerPrefs.HasKey ("HasPurchasedDoubleCoins"), scene.gameManager.doubleCoinsBoostIcon.activeSelf);
		}
	}

	[Fact]
	public void PaidPacksAreAddedAndBackedUpAndAnUnknownProductFails () {
		Start ();
		UnityPurchasing.storePays = true;
		scene.purchases.Purchase50diamonds ();
		scene.purchases.Purchase250diamonds ();
		scene.purchases.Purchase1000diamonds ();
		scene.purchases.PurchaseCoinPack1 ();
		scene.purchases.PurchaseCoinPack2 ();
		scene.purchases.PurchaseCoinPack3 ();
		// A hand-built product with null metadata goes straight to ProcessPurchase, bypassing the
		// store, to exercise the unknown-product branch.
		scene.purchases.ProcessPurchase (new PurchaseEventArgs (new Product (new ProductDefinition ("silohat", ProductType.Consumable), null)));
		Assert.Equal ("650", scene.gameManager.specialCurrencyText.text);
		Assert.Equal ("6750", scene.gameManager.currencyText.text);
		Assert.Equal (26, PlayGamesPlatform.Instance.GetAchievement ("CgkIs5rzwI8fEAIQEA").CurrentSteps);
		Assert.Equal (135, PlayGamesPlatform.Instance.GetAchievement ("CgkIs5rzwI8fEAIQEQ").CurrentSteps);
		Assert.Contains ("ProcessPurchase: FAIL. Unrecognized product: 'silohat'", log.ToString ());
	}

	[Fact]
	public void PurchaseScreenForTenDiamondsWatchesAnAdForThem () {
		Start ();
		scene.gameManager.OpenPurchaseScreen ("Diamonds10");
		scene.purchases.PurchaseFromPurchaseScreen ();
		Assert.Equal ("10", scene.gameManager.specialCurrencyText.text);
		Assert.DoesNotContain ("Purchasing product", log.ToString ());
	}

	[Fact]
	public void PurchaseScreenWatchesAdsForCoinsAndKey1TradesOtherKeysAndBuysTheRest () {
		// Five Key3 keys are stored before Start. The checks below expect them to be gone after
		// the Key1 screen, while Key1 and Key4 each end at one.
		PlayerPrefs.SetInt ("Key3", 5);
		Start ();
		foreach (string id in new string[] { "Coins0", "Key1", "Key4", "Diamonds250" }) {
			scene.gameManager.OpenPurchaseScreen (id);
			scene.purchases.PurchaseFromPurchaseScreen ();
		}
		Assert.Equal ("40", scene.gameManager.currencyText.text);
		Assert.Equal (1, scene.mapManager.RequestKeyAmount (1));
		Assert.Equal (0, scene.mapManager.RequestKeyAmount (3));
		Assert.Equal (1, scene.mapManager.RequestKeyAmount (4));
		// Diamonds250 goes to the store, which declines it, so the diamond count stays at 0.
		Assert.Contains ("Purchasing product asychronously: 'silodiamondtwo'", log.ToString ());
		Assert.Equal ("0", scene.gameManager.specialCurrencyText.text);
	}

	[Fact]
	public void SlotPurchaseScreensBuyTheNextTierNotOwned () {
		// ItemSlot3 is already owned, so the ItemSlot screen buys tier 2. The two WeaponSlot
		// screens buy tiers 2 and then 3, and tier 4 must remain unbought.
		PlayerPrefs.SetInt ("HasPurchasedItemSlot3", 1);
		Start ();
		UnityPurchasing.storePays = true;
		foreach (string id in new string[] { "WeaponSlot", "WeaponSlot", "ItemSlot" }) {
			scene.gameManager.OpenPurchaseScreen (id);
			scene.purchases.PurchaseFromPurchaseScreen ();
		}
		Assert.Equal (1, PlayerPrefs.GetInt ("HasPurchasedWeaponSlot3"));
		Assert.False (PlayerPrefs.HasKey ("HasPurchasedWeaponSlot4"));
		Assert.Equal (1, PlayerPrefs.GetInt ("HasPurchasedItemSlot2"));
		Assert.False (PlayerPrefs.HasKey ("HasPurchasedItemSlot4"));
	}

	[Fact]
	public void SlotButtonsBuyTheLowestTierNotOwnedAndNothingOnceAllAreOwned () {
		// With WeaponSlot3 and ItemSlot2 owned, the buttons must pick siloweapontwo and
		// siloitemthree.
		PlayerPrefs.SetInt ("HasPurchasedWeaponSlot3", 1);
		PlayerPrefs.SetInt ("HasPurchasedItemSlot2", 1);
		Start ();
		scene.purchases.PurchaseWeaponSlot ();
		scene.purchases.PurchaseItemSlot ();
		Assert.Contains ("'siloweapontwo'", log.ToString ());
		Assert.Contains ("'siloitemthree'", log.ToString ());
		PlayerPrefs.SetInt ("HasPurchasedWeaponSlot2", 1);
		PlayerPrefs.SetInt ("HasPurchasedWeaponSlot4", 1);
		// The log is emptied so that only the last call, made once all weapon tiers are owned, is
		// checked.
		log.GetStringBuilder ().Clear ();
		scene.purchases.PurchaseWeaponSlot ();
		Assert.DoesNotContain ("Purchasing product", log.ToString ());
	}

	[Fact]
	public void RestoreFromSettingsIsNotSupportedOnThisPlatform () {
		Start ();
		scene.purchases.ClickRestoreFromSettings ();
		Assert.Contains ("RestorePurchases FAIL. Not supported on this platform. Current = Linux", log.ToString ());
	}
}
