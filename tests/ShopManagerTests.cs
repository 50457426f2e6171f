/*
 * Drives the shop of a started scene and checks what it shows and does: view holders, price
 * labels, diamond and key spending, ad rewards, scroll tabs and end-screen offers. Each test seeds
 * PlayerPrefs and the purchasing catalogue before Start, because the shop reads them while the
 * scene is built. It then calls ShopManager methods directly and reads back UI text, PlayerPrefs
 * and GameManager statics. The helpers read the last clip given to the sound source and the lit
 * bottom tab; TabAt runs one frame so that the shop's per-frame tab update sees the new scroll
 * position.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using Xunit;

public class ShopManagerTests : SceneTest {

	/// <summary>
	/// Read through scene on every use, so after a second Start it follows the new scene.
	/// </summary>
	ShopManager shop { get { return scene.shopManager; } }

	bool Played (Func<AudioManager, AudioClip> clip) {
		// Compares only the clip assigned last, so an earlier sound can't be checked once another
		// has played.
		return scene.audioManager.soundSource.clip == clip (scene.audioManager);
	}

	int TabAt (float x) {
		shop.storeScrollRect.horizontalNormalizedPosition = x;
		scene.Run (GameScene.FrameSeconds);
		return LitTab ();
	}

	int LitTab () {
		Animator[] tabs = { shop.shopBottomButtonAnimator1, shop.shopBottomButtonAnimator2, shop.shopBottomButtonAnimator3, shop.shopBottomButtonAnimator4 };
		// Tabs count from 1; when no animator has State 1, FindIndex gives -1 and the result is 0.
		return Array.FindIndex (tabs, tab => tab.GetInteger ("State") == 1) + 1;
	}

	[Fact]
	public void ShopViewsShowOneHolderWithPricesOwnedBoostsAndTheNextSlot () {
		UnityPurchasing.catalogue["silodoublexp"] = new ProductMetadata (1.99m, "USD");
		UnityPurchasing.catalogue["siloweaponthree"] = new ProductMetadata (2.99m, "USD");
		UnityPurchasing.catalogue["silodiamondthree"] = new ProductMetadata (9.99m, "USD");
		// Owned boosts show their purchased button, and owning the second weapon slot moves the
		// offer on to the third slot and its price.
		PlayerPrefs.SetInt ("HasPurchasedDoubleCoins", 1);
		PlayerPrefs.SetInt ("HasPurchasedWeaponSlot2", 1);
		Start ();
		shop.OpenShopIapBoostView ();
		Assert.True (shop.shopIapMasterHolder.activeSelf);
		Assert.False (shop.shopItemMasterHolder.activeSelf);
		Assert.False (shop.shopDiamondMasterHolder.activeSelf);
		Assert.Equal (scene.gameManager.selectedButtonColor, shop.shopIapButtonImage.color);
		Assert.Equal (scene.gameManager.notSelectedButtonColor, shop.shopDiamondButtonImage.color);
		Assert.Equal ("$1.99", shop.doubleXpPriceText.text);
		Assert.True (shop.doubleCoinsPurchasedButton.activeSelf);
		Assert.False (shop.doubleXpPurchasedButton.activeSelf);
		Assert.Equal ("3rd weapon", shop.weaponSlotTitleText.text);
		Assert.Equal ("$2.99", shop.weaponSlotPriceText.text);
		Assert.Equal ("2nd item", shop.itemSlotTitleText.text);
		// The 40 matches the ad coin amount at the starting level; see the level tests below.
		Assert.Equal ("40", shop.shopCoinPack0coinAmountText.text);
		shop.OpenShopIapDiamondView ();
		Assert.True (shop.shopDiamondMasterHolder.activeSelf);
		Assert.False (shop.shopIapMasterHolder.activeSelf);
		Assert.Equal ("$9.99", shop.diamond1000priceText.text);
		shop.OpenShopItemsView ();
		Assert.True (shop.shopItemMasterHolder.activeSelf);
		Assert.Equal (scene.gameManager.selectedButtonColor, shop.shopConsumableButtonImage.color);
	}

	[Fact]
	public void PriceTextHasTheCurrencySymbolOrNoneAndNaForAPriceNotFilled () {
		UnityPurchasing.catalogue["silodiamondthree"] = new ProductMetadata (9.99m, "EUR");
		Start ();
		foreach (string[] currency in new[] { new[] { "EUR", "€9.99" }, new[] { "GBP", "£9.99" }, new[] { "USD", "$9.99" }, new[] { "SEK", "9.99" } }) {
			// The symbol follows the static currencyOfPlayer, not the ISO code stored with the
			// product, so the EUR product shows "$" when USD is set, and an unknown code such as
			// SEK gives the bare number.
			ShopManager.currencyOfPlayer = currency[0];
			shop.OpenShopIapDiamondView ();
			Assert.Equal (currency[1], shop.diamond1000priceText.text);
			// No catalogue entry exists for the 50-diamond product, so its label falls back to
			// "N/A".
			Assert.Equal ("N/A", shop.diamond50priceText.text);
		}
	}

	[Fact]
	public void ConsumablesCostDiamondsAndAShortfallOpensTheDiamondOffer () {
		PlayerPrefs.SetInt ("Diamonds", 10);
		Start ();
		// Together the three consumables spend exactly the 10 diamonds seeded, so the fourth
		// purchase below falls short.
		shop.PurchaseMedkit ();
		Assert.True (Played (audio => audio.medKitPickClip));
		shop.PurchaseGrenade ();
		Assert.True (Played (audio => audio.grenadePickClip));
		shop.PurchaseMine ();
		Assert.True (Played (audio => audio.minePickClip));
		Assert.Equal (0, PlayerPrefs.GetInt ("Diamonds"));
		Assert.Equal ("0", scene.gameManager.specialCurrencyText.text);
		Assert.Equal ("1", scene.gameManager.storeMedKitAmountText.text);
		Assert.Equal ("1", scene.gameManager.storeGrenadeAmountText.text);
		Assert.Equal ("1", scene.gameManager.storeMineAmountText.text);
		Assert.False (scene.gameManager.purchaseScreen.activeSelf);
		shop.PurchaseMedkit ();
		Assert.True (Played (audio => audio.errorClip2));
		// A failed purchase leaves the stored count unchanged and points the purchase screen at
		// the 10-diamond ad offer.
		Assert.Equal (1, PlayerPrefs.GetInt ("MedKit"));
		Assert.True (scene.gameManager.purchaseScreen.activeSelf);
		Assert.Equal ("Diamonds10", GameManager.currentItemSelectedForPurchaseScreen);
	}

	[Fact]
	public void FiveDiamondsBuyAKeyAndFiveKeysMakeOneOfTheNextTier () {
		PlayerPrefs.SetInt ("Diamonds", 29);
		Start ();
		for (int i = 0; i < 5; i++) {
			// Five purchases at five diamonds each take 29 down to 4.
			shop.PurchaseKey (1);
		}
		Assert.Equal ("5", scene.mapManager.menuUiKey1AmountText.text);
		// Tier 2 is paid with five tier-1 keys, not diamonds, so the balance stays at 4 and the
		// next tier-1 purchase falls short.
		shop.PurchaseKey (2);
		Assert.Equal ("0", scene.mapManager.menuUiKey1AmountText.text);
		Assert.Equal ("1", scene.mapManager.menuUiKey2AmountText.text);
		Assert.True (scene.mapManager.menuUiKey2AddAnim.isPlaying);
		shop.PurchaseKey (1);
		Assert.Equal (4, GameManager.specialCurrencyAmount);
		Assert.Equal (0, scene.mapManager.RequestKeyAmount (1));
		Assert.True (Played (audio => audio.errorClip2));
		Assert.Equal ("Diamonds10", GameManager.currentItemSelectedForPurchaseScreen);
	}

	[Fact]
	public void HigherKeysNeedFiveOfTheTierBelowAndAShortfallOpensNoOffer () {
		PlayerPrefs.SetInt ("Diamonds", 5);
		for (int tier = 1; tier <= 3; tier++) {
			// Four of each lower tier is one short of the five needed for the tier above.
			PlayerPrefs.SetInt ("Key" + tier, 4);
		}
		Start ();
		for (int tier = 2; tier <= 4; tier++) {
			// Clearing the clip makes each check see this purchase's error sound, not the one left
			// from the loop before.
			scene.audioManager.soundSource.clip = null;
			shop.PurchaseKey (tier);
			Assert.True (Played (audio => audio.errorClip2));
		}
		Assert.False (scene.gameManager.purchaseScreen.activeSelf);
		// Each purchase cascades: tier 1 takes the 5 diamonds (key1 = 5); tier 2 takes those five
		// (key2 = 5); tier 3 takes five key2 (key3 = 5); tier 4 takes five key3, which leaves "0 0
		// 0 1".
		for (int tier = 1; tier <= 4; tier++) {
			shop.PurchaseKey (tier);
		}
		Assert.Equal ("0 0 0 1", string.Join (" ", new[] { 1, 2, 3, 4 }.Select (scene.mapManager.RequestKeyAmount)));
		Assert.Equal ("1", scene.mapManager.menuUiKey4AmountText.text);
	}

	[Fact]
	public void AFinishedAdGivesTenDiamondsOrTheLevelsCoinsAndASkippedOneNothing () {
		Start ();
		GameManager.playerLevel = 5;
		shop.PurchaseDiamonds10 ();
		shop.PurchaseCoinPack0 ();
		Advertisement.result = ShowResult.Skipped;
		shop.PurchaseDiamonds10 ();
		shop.PurchaseCoinPack0 ();
		Assert.Equal (10, PlayerPrefs.GetInt ("Diamonds"));
		// At level 5 the finished coin ad gives 90, and the skipped ads add nothing to either
		// balance.
		Assert.Equal ("90", scene.gameManager.currencyText.text);
	}

	[Fact]
	public void TheAdCoinAmountStopsAt150 () {
		Start ();
		// The expected values fit 40 plus 10 per level: 90 at level 5, 140 at 10, and 150 from
		// level 11 onwards, where the cap holds.
		foreach (int[] level in new[] { new[] { 10, 140 }, new[] { 11, 150 }, new[] { 12, 150 } }) {
			GameManager.playerLevel = level[0];
			shop.OpenShopItemsView ();
			Assert.Equal (level[1] + "", shop.shopCoinPack0coinAmountText.text);
		}
	}

	[Fact]
	public void TheStripScrollsToThePressedEntryAndLightsTheTabOfThatPart () {
		Start ();
		// Entry 8 scrolls to 0.5 within half a second; jumping by name to "Key" reaches 0.75 and
		// lights the last tab.
		shop.PressedShopElement (8);
		scene.Run (0.5f);
		Assert.Equal (0.5f, shop.storeScrollRect.horizontalNormalizedPosition);
		Assert.Equal (3, LitTab ());
		shop.IapStoreJumpTo ("Key");
		scene.Run (0.2f);
		Assert.Equal (0.75f, shop.storeScrollRect.horizontalNormalizedPosition);
		Assert.Equal (4, LitTab ());
		shop.IapStoreJumpTo ("Coin");
		scene.Run (0.5f);
		Assert.Equal (2, LitTab ());
	}

	[Fact]
	public void EachTabLightsPastItsThresholdAndAnInactiveEntryShiftsIt () {
		Start ();
		// Tab 2 lights between 0.21 and 0.23, tab 3 between 0.46 and 0.48, and tab 4 between 0.71
		// and 0.73.
		Assert.Equal ("1 2 2 3 3 4", string.Join (" ", new[] { 0.21f, 0.23f, 0.46f, 0.48f, 0.71f, 0.73f }.Select (TabAt)));
		// Hiding the first entry lowers every threshold: 0.16 to 0.18, 0.43 to 0.44, and 0.70 to
		// 0.71.
		shop.shopContentHolder.transform.GetChild (0).gameObject.SetActive (false);
		Assert.Equal ("1 2 2 3 3 4", string.Join (" ", new[] { 0.16f, 0.18f, 0.43f, 0.44f, 0.70f, 0.71f }.Select (TabAt)));
	}

	[Fact]
	public void AboutOneRoundInThreeSuggestsSomethingNotOwnedNotTheLastOne () {
		PlayerPrefs.SetInt ("HasPurchasedDoubleCoins", 1);
		PlayerPrefs.SetInt ("HasPurchasedWeaponSlot2", 1);
		Start ();
		// A fixed seed makes the 300 rounds repeat exactly, so the count of shown offers stays
		// stable.
		UnityEngine.Random.InitState (7);
		int shown = 0;
		string last = null;
		for (int round = 0; round < 300; round++) {
			shop.SetRandomEndScreenMonetisationAd ();
			if (!shop.endScreenMonetisationAdHolder.activeSelf) {
				continue;
			}
			string offer = shop.currentItemSelectedToMonetisationAd;
			// The owned boosts (double coins, second weapon slot) never appear; the next slot,
			// "WeaponSlot3", is offered in their place.
			Assert.Contains (offer, new[] { "ItemSlot2", "WeaponSlot3", "DoubleXp", "Diamonds10", "Chest" });
			// last is updated only on rounds that show an offer, so the rule is that no two shown
			// offers in a row match, even with hidden rounds between them.
			Assert.NotEqual (last, offer);
			// Reset first, so the check below sees only what this click opened.
			scene.gameManager.chestScreen.SetActive (false);
			shop.ClickEndScreenMonetisationAd ();
			Assert.Equal (offer == "Chest", scene.gameManager.chestScreen.activeSelf);
			if (offer != "Chest") {
				// Purchase-screen keys drop "Slot": "WeaponSlot3" selects "Weapon3".
				Assert.Equal (offer.Replace ("Slot", ""), GameManager.currentItemSelectedForPurchaseScreen);
			}
			last = offer;
			shown++;
		}
		// Roughly a third of 300 rounds, about 100, with room on both sides for chance.
		Assert.InRange (shown, 80, 120);
	}
}
