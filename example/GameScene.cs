// The game's one scene, built in code in the place of Unity's scene file (which is not written):
// every script of src/ on its GameObject, the references a scene fills, the shared objects and the
// Inspector data. The start (Program.cs) and the tests run the game through it.
using System;
using System.Collections.Generic;
using System.Reflection;
using CompleteProject;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The constructor builds and wires every object, then Run steps frames. The public fields give the
/// start and the tests handles on the managers, sticks, trees and turret.
/// </summary>
public class GameScene {

	public const float FrameSeconds = 0.02f;
	public GameManager gameManager;
	public ShopManager shopManager;
	public Purchases purchases;
	public SocialManager socialManager;
	public TutorialManager tutorialManager;
	public WeaponManager weaponManager;
	public ItemManager itemManager;
	public MapManager mapManager;
	public CharacterManager characterManager;
	public ProgressManager progressManager;
	public LootManager lootManager;
	public AudioManager audioManager;
	public TurretScript turret;
	public VirtualJoystick movementStick;
	public VirtualJoystick shootingStick;
	public GameObject modifierMarkHolder;
	public List<TreeScript> trees = new List<TreeScript> ();
	/// <summary>
	/// Every script added through Attach, in creation order, including list entries, sticks and
	/// trees; FillReferences walks this list once the explicit wiring is done.
	/// </summary>
	List<MonoBehaviour> scripts = new List<MonoBehaviour> ();

	public GameScene () {
		PlayerLoop.Clear ();
		Screen.SetResolution (1920, 1080, true);
		gameManager = Add<GameManager> ("GameManager");
		shopManager = Add<ShopManager> ("ShopManager");
		// purchasesHolder is set before FillReferences runs, so that pass keeps it and Purchases
		// stays parented under it.
		shopManager.purchasesHolder = new GameObject ("PurchasesHolder");
		purchases = Add<Purchases> ("Purchases");
		purchases.transform.SetParent (shopManager.purchasesHolder.transform);
		socialManager = Add<SocialManager> ("SocialManager");
		tutorialManager = Add<TutorialManager> ("TutorialManager");
		weaponManager = Add<WeaponManager> ("WeaponManager");
		itemManager = Add<ItemManager> ("ItemManager");
		mapManager = Add<MapManager> ("MapManager");
		characterManager = Add<CharacterManager> ("CharacterManager");
		progressManager = Add<ProgressManager> ("ProgressManager");
		lootManager = Add<LootManager> ("LootManager");
		audioManager = Add<AudioManager> ("AudioManager");
		Add<QuickMenuScript> ("QuickMenu");
		Add<DataManager> ("DataManager");

		gameManager.playerHolder = new GameObject ("Player");
		// One ScrollRect serves both managers, so when GameManager.Update scrolls
		// iapSelectionScrollRect it moves the same strip the shop holds.
		gameManager.iapSelectionScrollRect = new GameObject ("ShopStrip").AddComponent<ScrollRect> ();
		shopManager.storeScrollRect = gameManager.iapSelectionScrollRect;
		gameManager.notSelectedButtonColor = new Color (0.5f, 0.5f, 0.5f);
		gameManager.selectedButtonColor = new Color (1, 1, 1);
		gameManager.greenHealthColor = new Color (0, 1, 0);
		gameManager.yellowHealthColor = new Color (1, 1, 0);
		gameManager.orangeHealthColor = new Color (1, 0.5f, 0);
		gameManager.redHealthColor = new Color (1, 0, 0);

		shopManager.shopContentHolder = new GameObject ("ShopContent");
		// The order of this array is fixed, because the child indexes read just below depend on
		// it.
		foreach (string entry in new string[] { "DoubleXp", "DoubleCoins", "WeaponSlot", "ItemSlot", "Coins0", "Coins1", "Coins2", "Coins3", "Diamonds10", "Diamonds50", "Diamonds250", "Diamonds1000", "Key1", "Key2", "Key3", "Key4" }) {
			AddEntry (shopManager.shopContentHolder, entry).thisElementHasIapStoreItem = true;
		}
		// Index 4 is Coins0, 8 is Diamonds10 and 12 is Key1, the first entry of each currency
		// group in the array above.
		shopManager.shopFirstCoinItem = shopManager.shopContentHolder.transform.GetChild (4).gameObject;
		shopManager.shopFirstDiamondItem = shopManager.shopContentHolder.transform.GetChild (8).gameObject;
		shopManager.shopFirstKeyItem = shopManager.shopContentHolder.transform.GetChild (12).gameObject;

		// AddEntry parents the entry before this callback runs, so GetSiblingIndex gives 0 to 3
		// and the level requirements become 0, 2, 4 and 6, which IsRequestedWeaponUnlocked
		// compares with GameManager.playerLevel.
		weaponManager.weaponContentHolder = AddList ("WeaponList", 4, entry => { entry.thisElementHasWeapon = true; entry.backgroundRequirementAmount = entry.transform.GetSiblingIndex () * 2; });
		// Pistol, rifle, minigun and shotgun: type 0 fires on release, type 1 while held.
		weaponManager.weaponFireRateTypes = new List<int> { 0, 1, 1, 0 };
		// These are seconds between shots: PlayerFire sets the cooldown from the weapon in hand
		// and Update counts it down. At 0.02-second frames, the minigun's 0.05 fires about every
		// third frame while held. Both lists are indexed by weapon list position, so each keeps
		// one value per weapon entry.
		weaponManager.weaponFireRates = new List<float> { 0.3f, 0.15f, 0.05f, 0.8f };
		// Index 2 is the third weapon entry, the one with the 0.05 fire rate; ChooseWeapon1
		// compares the weapon in hand with it.
		weaponManager.minigunWeaponIndex = 2;
		weaponManager.grenadeHands = new GameObject ("GrenadeHands");
		// PlayerFire's grenade throw calls GetComponent<Animator>() on grenadeHands, so the
		// Animator has to be there.
		weaponManager.grenadeHands.AddComponent<Animator> ();

		// Item requirements come out as 0, 3, 6 and 9; IsRequestedItemUnlocked counts items from
		// 1, so item 1 reads entry 0.
		itemManager.itemContentHolder = AddList ("ItemList", 4, entry => { entry.thisElementHasItem = true; entry.backgroundRequirementAmount = entry.transform.GetSiblingIndex () * 3; });
		mapManager.mapContentHolder = AddList ("MapList", 3, entry => entry.thisElementHasMap = true);
		characterManager.headGearContentHolder = AddList ("HeadGearList", 3, entry => { entry.thisElementHasGearItem = true; entry.gearType = "Head"; });
		characterManager.bodyGearContentHolder = AddList ("BodyGearList", 3, entry => { entry.thisElementHasGearItem = true; entry.gearType = "Body"; });
		characterManager.legGearContentHolder = AddList ("LegGearList", 3, entry => { entry.thisElementHasGearItem = true; entry.gearType = "Leg"; });
		progressManager.progressPathContentHolder = AddList ("ProgressPath", 5, entry => entry.thisElementHasProgressElement = true);
		modifierMarkHolder = AddList ("ModifierMarks", 3, entry => entry.thisElementHasModifierMark = true);

		tutorialManager.tutorialPhaseStrings = new List<string> { "Start", "Language", "Play", "Movement", "Target1", "Target2", "Aim", "Shoot", "Dummy1", "Dummy2", "Dummy3", "Loot", "Heal", "Dash", "Finish" };
		// The canvas is created inline and stored on the tutorial manager in the same step. The
		// left stick sits 250 in from the left edge, and the right stick at 1920 - 250 = 1670,
		// both 250 up.
		movementStick = AddStick ("MovementStick", tutorialManager.ingameCanvasMoveStick = new GameObject ("MoveStickCanvas"), new Vector3 (250, 250));
		movementStick.movementStick = true;
		shootingStick = AddStick ("ShootingStick", tutorialManager.ingameCanvasAimStick = new GameObject ("AimStickCanvas"), new Vector3 (1670, 250));
		shootingStick.shootingStick = true;

		for (int i = 0; i < 3; i++) {
			// Each tree gets an Animation, because the start counts the trees whose Animation is
			// playing.
			TreeScript tree = Add<TreeScript> ("Tree" + i);
			tree.gameObject.AddComponent<Animation> ();
			trees.Add (tree);
		}
		turret = Add<TurretScript> ("Turret");
		turret.source = turret.gameObject.AddComponent<AudioSource> ();
		// The turret shares the player's holder and sits at (4, 0), four units from a player left
		// at the origin; the start prints the turret source's volume.
		turret.playerHolder = gameManager.playerHolder;
		turret.transform.position = new Vector3 (4, 0);

		// This runs after all explicit assignments because it skips any field that is not null, so
		// everything wired above is kept.
		foreach (MonoBehaviour script in scripts) {
			FillReferences (script);
		}
		// Most of these objects, such as purchaseScreen, exist only after FillReferences has
		// created them, so this loop has to follow it.
		foreach (GameObject hidden in new GameObject[] {
			gameManager.purchaseScreen, gameManager.chestScreen, gameManager.endScreen, gameManager.ingameHolder,
			gameManager.weaponSmallGuide, gameManager.itemSmallGuide, gameManager.doubleXpBoostIcon, gameManager.doubleCoinsBoostIcon,
			gameManager.newWeaponsBall, gameManager.newItemsBall, gameManager.newGearPiecesBall, gameManager.newMapsBall, gameManager.newModifiersBall,
			shopManager.endScreenMonetisationAdHolder, tutorialManager.welcomeScreen, tutorialManager.welcomeScreenPlayObject,
			tutorialManager.tutorialMasterHolder, tutorialManager.tutorialWorldStuffHolder,
			tutorialManager.moveTarget1holder, tutorialManager.moveTarget2holder, tutorialManager.moveTarget3holder,
			tutorialManager.targetDummy1holder, tutorialManager.targetDummy2holder, tutorialManager.targetDummy3holder }) {
			hidden.SetActive (false);
		}
		// This call comes last, after every reference is filled and the screens are hidden.
		PlayerLoop.Awake ();
	}

	public void Run (float seconds) {
		// The time is summed in a float, so Run(5) steps about 250 frames of 0.02 seconds;
		// rounding can change the count by one.
		for (float time = 0; time < seconds; time = time + FrameSeconds) {
			PlayerLoop.Frame (FrameSeconds);
		}
	}

	T Add<T> (string name) where T : MonoBehaviour {
		// Only scripts added through Add or Attach are recorded for FillReferences; components
		// added directly, such as Animator or Image, are not.
		return Attach<T> (new GameObject (name));
	}

	T Attach<T> (GameObject holder) where T : MonoBehaviour {
		T script = holder.AddComponent<T> ();
		scripts.Add (script);
		return script;
	}

	// A list entry: its script, its Animator and image, and a "new" badge (hidden) with an Animator.
	UiElementScript AddEntry (GameObject list, string name) {
		GameObject entry = new GameObject (name);
		// Parenting first lets AddList's callback read the entry's sibling index.
		entry.transform.SetParent (list.transform);
		entry.AddComponent<Animator> ();
		// CharacterManager's Equip methods copy this Image's sprite onto the character, so every
		// entry needs one.
		entry.AddComponent<Image> ().sprite = Placeholder ();
		UiElementScript element = Attach<UiElementScript> (entry);
		element.newObject = new GameObject (name + "New");
		element.newObject.AddComponent<Animator> ();
		element.newObject.SetActive (false);
		return element;
	}

	/// <summary>
	/// Entries are named after the list plus their index, for example MapList0 to MapList2; with
	/// zero entries an empty holder is returned.
	/// </summary>
	GameObject AddList (string name, int entries, Action<UiElementScript> kind) {
		GameObject list = new GameObject (name);
		for (int i = 0; i < entries; i++) {
			kind (AddEntry (list, name + i));
		}
		return list;
	}

	VirtualJoystick AddStick (string name, GameObject canvas, Vector3 position) {
		VirtualJoystick stick = Add<VirtualJoystick> (name);
		stick.transform.SetParent (canvas.transform);
		stick.backgroundImage = new GameObject (name + "Background").AddComponent<Image> ();
		stick.backgroundImage.rectTransform.sizeDelta = new Vector2 (300, 300);
		stick.backgroundImage.transform.position = position;
		return stick;
	}

	// Missing art is a blank placeholder.
	static Sprite Placeholder () {
		// A 64 by 64 rect gives an aspect of 1. In FixImageSize with a 200 by 100 box, 200 / 100 =
		// 2 > 1, so the image becomes 100 by 100.
		Sprite sprite = new Sprite ();
		sprite.rect = new Rect (0, 0, 64, 64);
		return sprite;
	}

	// Fills every reference still empty with a fresh object of its type, as a scene file would;
	// images get the blank placeholder art.
	static void FillReferences (MonoBehaviour script) {
		// Only public instance fields are filled; static fields such as instance are left to
		// Awake.
		foreach (FieldInfo field in script.GetType ().GetFields (BindingFlags.Public | BindingFlags.Instance)) {
			Type type = field.FieldType;
			// Value-type fields like Color and float are never null, so they keep their values;
			// fields whose types match no branch below, such as string or List, stay null.
			if (field.GetValue (script) != null) {
				continue;
			}
			if (type == typeof (GameObject)) {
				field.SetValue (script, new GameObject (field.Name));
			} else if (typeof (Transform).IsAssignableFrom (type)) {
				field.SetValue (script, new GameObject (field.Name).transform);
			} else if (type == typeof (Image)) {
				Image image = new GameObject (field.Name).AddComponent<Image> ();
				image.sprite = Placeholder ();
				field.SetValue (script, image);
			} else if (typeof (Component).IsAssignableFrom (type)) {
				// This covers Text, ScrollRect, Animator, AudioSource, SpriteRenderer, Animation
				// and any other component type, each on a new GameObject named after the field.
				field.SetValue (script, new GameObject (field.Name).AddComponent (type));
			} else if (type == typeof (Sprite)) {
				field.SetValue (script, Placeholder ());
			} else if (type == typeof (AudioClip)) {
				field.SetValue (script, new AudioClip ());
			}
		}
	}
}
