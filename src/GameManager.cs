using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

/// <summary>
/// Holds the round and the player's saved wallet: currencies and consumables, rewarded ads, the
/// purchase screen, the shop strip's scrolling, movement and firing, and the end of a round.
/// </summary>
public class GameManager : MonoBehaviour {

	public static GameManager instance;
	public GameObject iapSelectionMenu;
	public GameObject purchaseScreen;
	public GameObject weaponSelectionMenu;
	public GameObject itemSelectionMenu;
	public GameObject menuHolder;
	public GameObject levelHolder;
	public GameObject currencyHolder;
	public GameObject ingameHolder;
	public GameObject endScreen;
	public GameObject chestScreen;
	public GameObject dashBoostIcon;
	public GameObject doubleXpBoostIcon;
	public GameObject doubleCoinsBoostIcon;
	public GameObject weaponSmallGuide;
	public GameObject itemSmallGuide;
	public GameObject newWeaponsBall;
	public GameObject newItemsBall;
	public GameObject newGearPiecesBall;
	public GameObject newMapsBall;
	public GameObject newModifiersBall;
	public GameObject playerHolder;
	public GameObject bulletPrefab;
	public GameObject bulletHolder;
	public ScrollRect iapSelectionScrollRect;
	public Animator feetAnimator;
	public Animator playerRunAnimator;
	public Text specialCurrencyText;
	public Text currencyText;
	public Text killFeedText;
	public Text storeMedKitAmountText;
	public Text storeGrenadeAmountText;
	public Text storeMineAmountText;
	public Color notSelectedButtonColor;
	public Color selectedButtonColor;
	public Color greenHealthColor;
	public Color yellowHealthColor;
	public Color orangeHealthColor;
	public Color redHealthColor;
	public bool chestIsReady;
	public float iapScrollSpeed = 2f;
	public float playerSpeed = 5f;

	public static string currentItemSelectedForPurchaseScreen;
	public static int playerLevel;
	public static int specialCurrencyAmount;
	public static int currencyAmount;
	public static int medKitAmount;
	public static int grenadeAmount;
	public static int mineAmount;
	public static int roundEliminations;
	public static bool gameOn;
	public static float currentIapScrollRectX;
	public static float wantedIapScrollRectX;
	public static bool iapScrollRectAdjustInProgress;
	public static int currentSelectetWeaponInList;
	public static int newWeaponsGlobal;
	public static int newItemsGlobal;
	public static int newGearPiecesGlobal;
	public static int newMapsGlobal;
	public static int newModifiersGlobal;
	public static bool ableToExitTree;
	public static float movementSpeedX;
	public static float movementSpeedY;
	public static float aimX;
	public static float aimY;
	public static bool aiming;
	public static float playerFireRateCooldown;

	void Awake () {
		instance = this;
		specialCurrencyAmount = PlayerPrefs.GetInt("Diamonds");
		currencyAmount = PlayerPrefs.GetInt("Coins");
		medKitAmount = PlayerPrefs.GetInt("MedKit");
		grenadeAmount = PlayerPrefs.GetInt("Grenade");
		mineAmount = PlayerPrefs.GetInt("Mine");
	}

	void Start() {
		if (PlayerPrefs.GetInt("TutorialCompleted") != 1) {
			TutorialManager.instance.StartTutorial();
		}
	}

	/// <summary>
	/// Moves the shop strip toward its wanted position until it gets there, moves the player while
	/// a round runs, and fires held automatic weapons each time the cooldown runs out.
	/// </summary>
	void Update() {
		if (iapScrollRectAdjustInProgress) {
			currentIapScrollRectX = Mathf.MoveTowards(currentIapScrollRectX, wantedIapScrollRectX, iapScrollSpeed * Time.deltaTime);
			iapSelectionScrollRect.horizontalNormalizedPosition = currentIapScrollRectX;
			if (currentIapScrollRectX == wantedIapScrollRectX) {
				iapScrollRectAdjustInProgress = false;
			}
		}
		if (gameOn) {
			playerHolder.transform.position = playerHolder.transform.position + new Vector3(movementSpeedX, movementSpeedY) * (playerSpeed * Time.deltaTime);
		}
		// Fire-rate type 0 fires once on release of the stick instead.
		if (aiming && WeaponManager.currentWeaponFireRateType != 0) {
			playerFireRateCooldown = playerFireRateCooldown - Time.deltaTime;
			if (playerFireRateCooldown <= 0) {
				PlayerFire();
			}
		}
	}

	/// <summary>
	/// Fires the weapon in hand once toward the aim. The grenade (-10) is thrown only while one is
	/// left; any other weapon spawns a bullet and restarts the cooldown from its fire rate.
	/// </summary>
	public void PlayerFire() {
		if (WeaponManager.currentWeaponInHand == -10) {
			if (grenadeAmount > 0) {
				ConsumeItem("Grenade", -1);
				WeaponManager.instance.grenadeHands.GetComponent<Animator>().SetInteger("State", 0);
			}
		} else {
			GameObject bullet = Instantiate(bulletPrefab, playerHolder.transform.position, Quaternion.Euler(0, 0, Mathf.Atan2(aimY, aimX) * Mathf.Rad2Deg - 90));
			bullet.transform.SetParent(bulletHolder.transform);
			AudioManager.instance.ShotSound();
			playerFireRateCooldown = WeaponManager.instance.weaponFireRates[WeaponManager.currentWeaponInHand];
		}
	}

	public void StartGame() {
		gameOn = true;
		roundEliminations = 0;
		menuHolder.SetActive(false);
		ingameHolder.SetActive(true);
	}

	/// <summary>
	/// Ends the round: its eliminations join the lifetime total, are reported to the game service
	/// and the end screen shows the hiscores and a suggestion.
	/// </summary>
	public void EndGame() {
		gameOn = false;
		PlayerPrefs.SetInt(DataManager.KillsSFS, PlayerPrefs.GetInt(DataManager.KillsSFS) + roundEliminations);
		SocialManager.instance.HandleAchievements("Hiscore", roundEliminations);
		SocialManager.instance.HandleAchievements("Kills", roundEliminations);
		SocialManager.instance.HandleLeaderboards("Hiscore", roundEliminations);
		SocialManager.instance.HandleLeaderboards("Kills", roundEliminations);
		SocialManager.instance.HandleLeaderboards("Level", playerLevel);
		ingameHolder.SetActive(false);
		endScreen.SetActive(true);
		SocialManager.instance.DoLoadLeaderboard();
		ShopManager.instance.SetRandomEndScreenMonetisationAd();
	}

	/// <summary>
	/// Shows an elimination on the kill feed. Killer 0 is the player.
	/// </summary>
	public void HandleKillFeed(int killer) {
		if (killer == 0) {
			roundEliminations++;
			killFeedText.text = "You eliminated an enemy";
		} else {
			killFeedText.text = "Player " + killer + " eliminated an enemy";
		}
	}

	/// <summary>
	/// "WeaponSlot" and "ItemSlot" become the lowest tier not owned, since the purchase screen buys
	/// by tier ids such as "Weapon2".
	/// </summary>
	public void OpenPurchaseScreen(string id) {
		if (id == "WeaponSlot") {
			id = "Weapon4";
			for (int slot = 3; slot >= 2; slot--) {
				if (!WeaponManager.instance.HasAccessToWeaponSlot(slot)) {
					id = "Weapon" + slot;
				}
			}
		}
		if (id == "ItemSlot") {
			id = "Item4";
			for (int slot = 3; slot >= 2; slot--) {
				if (!ItemManager.instance.HasAccessToItemSlot(slot)) {
					id = "Item" + slot;
				}
			}
		}
		currentItemSelectedForPurchaseScreen = id;
		purchaseScreen.SetActive(true);
	}

	public void ShowAdForDiamonds() {
		ShowRewardedAd(() => ModifySpecialCurrency(10));
	}

	public void ShowAdForCoins() {
		ShowRewardedAd(() => ModifyCurrency(ShopManager.instance.GetCurrentAdCoinAmount()));
	}

	public void ShowAdForKey() {
		ShowRewardedAd(() => {
			MapManager.instance.ModifyKeyAmount(1, 1);
			MapManager.instance.UpdateMenuKeyAmounts(1);
		});
	}

	// Only an ad watched to the end gives its reward.
	void ShowRewardedAd(System.Action reward) {
		ShowOptions options = new ShowOptions();
		options.resultCallback = (ShowResult result) => {
			if (result == ShowResult.Finished) {
				reward();
			}
		};
		Advertisement.Show("rewardedVideo", options);
	}

	public bool RequestAdAvailability() {
		return Advertisement.IsReady("rewardedVideo");
	}

	public void ModifySpecialCurrency(int amount) {
		specialCurrencyAmount = specialCurrencyAmount + amount;
		PlayerPrefs.SetInt("Diamonds", specialCurrencyAmount);
		specialCurrencyText.text = specialCurrencyAmount + string.Empty;
	}

	public void ModifyCurrency(int amount) {
		currencyAmount = currencyAmount + amount;
		PlayerPrefs.SetInt("Coins", currencyAmount);
		currencyText.text = currencyAmount + string.Empty;
	}

	public void ConsumeItem(string itemName, int amount) {
		if (itemName == "MedKit") {
			medKitAmount = medKitAmount + amount;
			PlayerPrefs.SetInt(itemName, medKitAmount);
		}
		if (itemName == "Grenade") {
			grenadeAmount = grenadeAmount + amount;
			PlayerPrefs.SetInt(itemName, grenadeAmount);
		}
		if (itemName == "Mine") {
			mineAmount = mineAmount + amount;
			PlayerPrefs.SetInt(itemName, mineAmount);
		}
	}

	public void UpdateConsumableItemAmountsToStoreArsenal() {
		storeMedKitAmountText.text = medKitAmount + string.Empty;
		storeGrenadeAmountText.text = grenadeAmount + string.Empty;
		storeMineAmountText.text = mineAmount + string.Empty;
	}

	public void HandleIapBoostIcons() {
		doubleXpBoostIcon.SetActive(PlayerPrefs.GetInt("HasPurchasedDoubleXp") == 1);
		doubleCoinsBoostIcon.SetActive(PlayerPrefs.GetInt("HasPurchasedDoubleCoins") == 1);
	}

	public void HandleNewBalls() {
		newWeaponsBall.SetActive(newWeaponsGlobal > 0);
		newItemsBall.SetActive(newItemsGlobal > 0);
		newGearPiecesBall.SetActive(newGearPiecesGlobal > 0);
		newMapsBall.SetActive(newMapsGlobal > 0);
		newModifiersBall.SetActive(newModifiersGlobal > 0);
	}

	public void ActivateSmallGuide(string guideType) {
		if (guideType == "Weapon") {
			weaponSmallGuide.SetActive(true);
		}
		if (guideType == "Item") {
			itemSmallGuide.SetActive(true);
		}
	}

	public void OpenChestScreen() {
		chestScreen.SetActive(true);
	}

	/// <summary>
	/// Fits the image into maxWidth × maxHeight while keeping its sprite's aspect.
	/// </summary>
	public void FixImageSize(Image image, float maxWidth, float maxHeight) {
		float aspect = image.sprite.rect.width / image.sprite.rect.height;
		if (maxWidth / maxHeight > aspect) {
			image.rectTransform.sizeDelta = new Vector2(maxHeight * aspect, maxHeight);
		} else {
			image.rectTransform.sizeDelta = new Vector2(maxWidth, maxWidth / aspect);
		}
	}
}
