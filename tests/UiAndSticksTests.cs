/*
 * Checks the list entries, the two virtual sticks, weapon firing, the tap hint and the end of a
 * round in a started scene. Entry picks a child of a list holder, MoveTo places entries and runs a
 * short frame so they react to where they stand, and Ticked reads and clears the sound clip so
 * that each call reports only new ticks. Static GameManager, ItemManager, ShopManager and
 * MapManager fields hold the selections and badge counts that the asserts read.
 */
using GooglePlayGames;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class UiAndSticksTests : SceneTest {

	/// <summary>
	/// Also the point used for releases and for holding the aim stick still.
	/// </summary>
	readonly PointerEventData up = Touch (1670, 400);

	static UiElementScript Entry (GameObject list, int index) {
		return list.transform.GetChild (index).GetComponent<UiElementScript> ();
	}

	static int State (Component part) {
		return part.GetComponent<Animator> ().GetInteger ("State");
	}

	void MoveTo (float x, params UiElementScript[] entries) {
		foreach (UiElementScript entry in entries) {
			entry.transform.position = new Vector3 (x, 0);
		}
		// 0.02 s lets each entry's update see its new position.
		scene.Run (0.02f);
	}

	bool Ticked () {
		AudioSource sound = scene.audioManager.soundSource;
		bool ticked = sound.clip == scene.audioManager.uiTickClip;
		// Clearing it means a later call sees a tick only if one has played since.
		sound.clip = null;
		return ticked;
	}

	[Fact]
	public void EntryAtTheCentreIsHighlightedAndSelected () {
		Start ();
		// Level 3 is set so the entries picked below are not locked.
		GameManager.playerLevel = 3;
		UiElementScript[] entries = { Entry (scene.weaponManager.weaponContentHolder, 1), Entry (scene.characterManager.headGearContentHolder, 1), Entry (scene.itemManager.itemContentHolder, 1), Entry (scene.shopManager.shopContentHolder, 5), Entry (scene.mapManager.mapContentHolder, 2) };
		MoveTo (960, entries);
		Assert.True (Ticked ());
		Assert.All (entries, entry => Assert.Equal (1, State (entry)));
		// Weapon, item, shop and map selections take the centred child's index; the head entry
		// instead shows up as the character's head sprite.
		Assert.Equal (new[] { 1, 1, 5, 2 }, new[] { GameManager.currentSelectetWeaponInList, ItemManager.currentSelectetItemInList, ShopManager.currentSelectedShopItem, MapManager.currentSelectedMapInlist });
		Assert.Same (entries[1].GetComponent<Image> ().sprite, scene.characterManager.characterHeadRenderer.sprite);
		Assert.True (scene.gameManager.weaponSmallGuide.activeSelf && scene.gameManager.itemSmallGuide.activeSelf);
		MoveTo (0, entries[0]);
		// Leaving the centre drops the highlight again.
		Assert.Equal (0, State (entries[0]));
	}

	[Fact]
	public void EntryArrivesOncePerVisitAndLowersItsBadgeCountOnce () {
		Start ();
		UiElementScript weapon = Entry (scene.weaponManager.weaponContentHolder, 2);
		UiElementScript head = Entry (scene.characterManager.headGearContentHolder, 1);
		UiElementScript seen = Entry (scene.mapManager.mapContentHolder, 1);
		UiElementScript mark = Entry (scene.modifierMarkHolder, 0);
		weapon.newObject.SetActive (true);
		seen.newObject.SetActive (true);
		mark.newObject.SetActive (true);
		// The map badge has already arrived, so reaching it doesn't lower newMapsGlobal again.
		seen.newObject.GetComponent<Animator> ().SetInteger ("State", 1);
		GameManager.newWeaponsGlobal = 2;
		GameManager.newMapsGlobal = GameManager.newModifiersGlobal = 1;
		// 1200 is close enough for the weapon but not for the head entry, which stays at State 0.
		MoveTo (1200, weapon, head, seen);
		MoveTo (1280, mark);
		Assert.True (Ticked ());
		// The modifier mark is highlighted, yet its badge doesn't arrive on highlight; the click
		// test shows that happens on a click.
		Assert.Equal (new[] { 1, 0, 1, 1, 0 }, new[] { State (weapon), State (head), State (mark), State (weapon.newObject.transform), State (mark.newObject.transform) });
		// Only the weapon badge counts, taking newWeaponsGlobal from 2 to 1.
		Assert.Equal (new[] { 1, 1, 1 }, new[] { GameManager.newWeaponsGlobal, GameManager.newMapsGlobal, GameManager.newModifiersGlobal });
		scene.Run (0.1f);
		Assert.False (Ticked ());
		MoveTo (0, weapon);
		MoveTo (960, weapon);
		// Coming back ticks again, but the badge has already arrived, so the count stays at 1.
		Assert.True (Ticked ());
		Assert.Equal (1, GameManager.newWeaponsGlobal);
	}

	[Fact]
	public void ClickingAnEntryScrollsItsListToIt () {
		Start ();
		foreach (UiElementScript entry in new[] { Entry (scene.weaponManager.weaponContentHolder, 1), Entry (scene.itemManager.itemContentHolder, 2), Entry (scene.mapManager.mapContentHolder, 2), Entry (scene.progressManager.progressPathContentHolder, 4), Entry (scene.characterManager.legGearContentHolder, 1), Entry (scene.shopManager.shopContentHolder, 8) }) {
			entry.ClickListElement ();
		}
		// The shop entry sets the wanted position, wantedIapScrollRectX, rather than moving its
		// scroll rect at once.
		Assert.Equal (new[] { 0.25f, 0.5f, 2 / 3f, 0.8f, 1 / 3f, 0.5f }, new[] { scene.weaponManager.weaponScrollRect.horizontalNormalizedPosition, scene.itemManager.itemScrollRect.horizontalNormalizedPosition, scene.mapManager.mapScrollRect.horizontalNormalizedPosition, scene.progressManager.progressPathScrollRect.horizontalNormalizedPosition, scene.characterManager.legGearScrollRect.horizontalNormalizedPosition, GameManager.wantedIapScrollRectX });
		// Centring item 1 makes it the selected item, whose mark the clicks below store under
		// "ItemMark1".
		MoveTo (960, Entry (scene.itemManager.itemContentHolder, 1));
		UiElementScript mark = Entry (scene.modifierMarkHolder, 2);
		mark.newObject.SetActive (true);
		GameManager.newModifiersGlobal = 1;
		mark.ClickListElement ();
		// The second click leaves the count at 0, so a badge is counted once however often it is
		// clicked.
		mark.ClickListElement ();
		Assert.Equal (2, PlayerPrefs.GetInt ("ItemMark1"));
		Assert.Equal (1, State (mark.newObject.transform));
		Assert.Equal (0, GameManager.newModifiersGlobal);
	}

	[Fact]
	public void MovementStickMovesThePlayerDuringARoundUntilReleased () {
		Start ();
		GameManager game = scene.gameManager;
		VirtualJoystick stick = scene.movementStick;
		Transform player = game.playerHolder.transform;
		stick.OnPointerDown (Touch (250, 400));
		// Both animators are at State 1 when the bitwise AND is 1, since either one at 0 would
		// make it 0.
		Assert.Equal (1, State (game.playerRunAnimator) & State (game.feetAnimator));
		Assert.True (scene.audioManager.footstepsSource.isPlaying);
		scene.Run (0.1f);
		// Input alone doesn't move the player outside a round.
		Assert.Equal (0f, player.position.y);
		game.StartGame ();
		scene.Run (0.1f);
		Assert.True (player.position.y > 0.4f);
		stick.OnPointerUp (up);
		Assert.Equal (0, State (game.playerRunAnimator) | State (game.feetAnimator));
		Assert.False (scene.audioManager.footstepsSource.isPlaying);
		scene.Run (0.1f);
		Assert.Equal (0f, GameManager.movementSpeedY);
		stick.SetStickPos (new Vector3 (1800, 900));
		stick.SetStickPos (new Vector3 (100, 100));
		Assert.Equal (0f, stick.transform.parent.position.x);
		stick.SetStickPos (new Vector3 (1800, 100));
		// The far right touch moves the stick holder there as given, while (100, 100) leaves its x
		// at 0.
		Assert.Equal (new Vector3 (1800, 100), stick.transform.parent.position);
	}

	[Fact]
	public void MovementStickInputIsClampedToLengthOne () {
		Start ();
		VirtualJoystick stick = scene.movementStick;
		stick.OnPointerDown (Touch (325, 250));
		scene.Run (1);
		// Checked after a full second, once the stick has fed its value through.
		Assert.Equal (0.5f, GameManager.movementSpeedX);
		stick.OnDrag (Touch (550, 550));
		scene.Run (1);
		// The drag's x and y offsets are equal, so once clamped to length one each axis is 1/√2 ≈
		// 0.7071, and the knob is drawn 100 units per unit, 70.71.
		Assert.Equal (0.7071f, GameManager.movementSpeedX, 4);
		Assert.Equal (0.7071f, GameManager.movementSpeedY, 4);
		Assert.Equal (70.71f, stick.joystickImage.rectTransform.anchoredPosition.y, 2);
	}

	[Fact]
	public void AimFollowsTheStickOnlyBeyondTheDeadZone () {
		Start ();
		VirtualJoystick stick = scene.shootingStick;
		stick.OnPointerDown (Touch (1520, 250));
		scene.Run (0.02f);
		stick.OnDrag (Touch (1690, 270));
		scene.Run (0.02f);
		// The expected values match offsets from (1670, 250) divided by 150: (20, 20) gives a
		// length of about 0.19, inside the dead zone, so aim keeps its -1.
		Assert.Equal (-1f, GameManager.aimX);
		stick.OnDrag (Touch (1685, 310));
		scene.Run (0.02f);
		// (15, 60) / 150 gives (0.1, 0.4), past the dead zone, so aim follows the stick.
		Assert.Equal (0.1f, GameManager.aimX, 4);
		Assert.Equal (0.4f, GameManager.aimY, 4);
	}

	[Fact]
	public void HeldAimStickFiresTheMinigunOnItsCooldown () {
		Start ();
		// Centring weapon entry 2 before ChooseWeapon1 puts the minigun in the first slot.
		MoveTo (960, Entry (scene.weaponManager.weaponContentHolder, 2));
		scene.weaponManager.ChooseWeapon1 ();
		Transform bullets = scene.gameManager.bulletHolder.transform;
		scene.shootingStick.OnPointerDown (up);
		Assert.True (scene.audioManager.playerMinigunSource.isPlaying);
		scene.Run (0.04f);
		// 0.04 s of holding fires nothing yet; 0.3 s of holding yields five bullets.
		Assert.Equal (0, bullets.childCount);
		scene.Run (0.26f);
		scene.shootingStick.OnPointerUp (up);
		scene.Run (0.1f);
		Assert.Equal (5, bullets.childCount);
		Assert.False (scene.audioManager.playerMinigunSource.isPlaying);
	}

	[Fact]
	public void ReleaseFiresAOneShotWeaponAndThrowsTheGrenade () {
		PlayerPrefs.SetInt ("Grenade", 1);
		Start ();
		VirtualJoystick stick = scene.shootingStick;
		Transform bullets = scene.gameManager.bulletHolder.transform;
		Animator hands = scene.weaponManager.grenadeHands.GetComponent<Animator> ();
		stick.OnPointerDown (up);
		scene.Run (0.5f);
		Assert.Equal (0, bullets.childCount);
		stick.OnPointerUp (up);
		// This weapon fires on release only, one bullet however long it was held.
		Assert.Equal (1, bullets.childCount);
		// -10 puts the grenade in hand.
		WeaponManager.currentWeaponInHand = -10;
		stick.OnPointerDown (up);
		Assert.Equal (scene.audioManager.grenadePinClip, scene.audioManager.soundSource.clip);
		Assert.Equal (1, State (hands));
		stick.OnPointerUp (up);
		// The throw uses up the one grenade in memory and in PlayerPrefs and puts the hands back
		// at 0.
		Assert.Equal (0, GameManager.grenadeAmount + PlayerPrefs.GetInt ("Grenade") + State (hands));
		stick.OnPointerDown (up);
		Assert.Equal (scene.audioManager.errorClip2, scene.audioManager.soundSource.clip);
		stick.OnPointerUp (up);
		Assert.Equal (0, GameManager.grenadeAmount);
		// With no grenade left the press plays the error sound, and the release neither throws nor
		// fires.
		Assert.Equal (1, bullets.childCount);
	}

	[Fact]
	public void TapHintShowsAfterThreeSecondsWithoutAHit () {
		Start (false);
		for (int phase = 0; phase < 7; phase++) {
			// Seven advances reach the dummy phase, where the hint is shown.
			scene.tutorialManager.NextTutorialPhase ();
		}
		Animator tap = scene.tutorialManager.tapAlphaAnimator;
		TutorialManager.secondsFromHit = 0;
		tap.SetInteger ("State", 0);
		scene.Run (2.9f);
		Assert.Equal (0, State (tap));
		scene.Run (0.2f);
		// The hint waits more than 2.9 s and no more than 3.1 s without a hit.
		Assert.Equal (1, State (tap));
	}

	[Fact]
	public void EndGameSavesReportsAndShowsTheRoundsEliminations () {
		PlayerPrefs.SetInt (DataManager.KillsSFS, 5);
		// Seeded so that the kill feed calls give the same result on every run.
		Random.InitState (1);
		Start ();
		GameManager game = scene.gameManager;
		game.StartGame ();
		game.HandleKillFeed (0);
		game.HandleKillFeed (2);
		game.HandleKillFeed (0);
		game.EndGame ();
		// 5 stored plus the round's count gives 7, so two of the three feed calls counted as
		// eliminations.
		Assert.Equal (7, PlayerPrefs.GetInt (DataManager.KillsSFS));
		Assert.Contains (PlayGamesPlatform.Instance.scores, score => score.leaderboardID == "CgkIs5rzwI8fEAIQAw" && score.value == 7);
		Assert.True (game.endScreen.activeSelf);
	}
}
