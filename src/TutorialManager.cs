/*
 * Runs a linear tutorial through the phase names in tutorialPhaseStrings. StartTutorial resets the
 * dummies and HUD, sets the phase to "Start" and advances once. NextTutorialPhase always moves to
 * the next name in the list and sets up the world and UI for the phase it enters. Gameplay events
 * come in through small methods such as UsedMoveStick or Shot, and dummy kills through
 * HandleTargetDummyHit; each advances only in its matching phase. The phase and several flags are
 * public statics for other scripts. Finish hands control back to a normal game after a short
 * delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class TutorialManager : MonoBehaviour {
	
	public static TutorialManager instance;
	/// <summary>
	/// Every advance looks this value up in tutorialPhaseStrings, so it must match an entry
	/// exactly.
	/// </summary>
	public static string currentTutorialPhaseString;
	/// <summary>
	/// The order set in the inspector decides the phase sequence. The list must contain "Start" and
	/// the names that NextTutorialPhase branches on.
	/// </summary>
	public List<string> tutorialPhaseStrings;
	public Text tutorialMessageText;
	/// <summary>
	/// This class sets these static flags but never reads them.
	/// </summary>
	public static bool tutorialIsOn;
	public static bool justFinishedTutorial;
	public static bool tutorialTurningEnabled;
	public static bool tutorialDashingEnabled;
	public GameObject ingameCanvasAimStick;
	public GameObject ingameCanvasMoveStick;
	public GameObject roundProgressHolder;
	public GameObject ingameCanvasPlayerInfo;
	public GameObject ingameCanvasWeapons;
	public GameObject tutorialMasterHolder;
	public GameObject spawnPointHolder;
	public GameObject moveTarget1holder;
	public GameObject moveTarget2holder;
	public GameObject moveTarget3holder;
	public Animator moveTarget1animator;
	public Animator moveTarget2animator;
	public Animator moveTarget3animator;
	public GameObject welcomeScreen;
	public GameObject welcomeScreenPlayObject;
	public GameObject tutorialCar;
	public GameObject tutorialWorldStuffHolder;
	public GameObject movementStickFlash;
	public GameObject shootingStickFlash;
	public Animator tutorialShadowAnimator;
	public Animation tutorialMessageAnim;
	public static int globalTutorialLootNumber;
	public GameObject swipeGuideHolder;
	public Animator swipeAlphaAnimator;
	public Animator doubleTapAlphaAnimator;
	public static bool shootingTapTutorialEnabled;
	public static GameObject shootingTapTargetOnJoystick;
	public static GameObject shootingTapTargetToRotateOnJoystick;
	public static GameObject currentShootingTarget;
	public Animator tapAlphaAnimator;
	public static float secondsFromHit;
	public static bool disableTapAlphaOnHit;
	public GameObject targetDummy1holder;
	public GameObject targetDummy2holder;
	public GameObject targetDummy3holder;
	public Animator targetDummy1animator;
	public Animator targetDummy2animator;
	public Animator targetDummy3animator;
	public Animation targetDummy1spinAnim;
	public Animation targetDummy2spinAnim;
	public Animation targetDummy3spinAnim;
	public GameObject targetDummy1healthBar;
	public GameObject targetDummy2healthBar;
	public GameObject targetDummy3healthBar;
	public SpriteRenderer targetDummy1healthBarSr;
	public SpriteRenderer targetDummy2healthBarSr;
	public SpriteRenderer targetDummy3healthBarSr;
	/// <summary>
	/// Dummy health runs from 0 to 10. StartTutorial resets it to 10, and HandleTargetDummyHit
	/// lowers it by 3 per hit.
	/// </summary>
	int targetDummy1health;
	int targetDummy2health;
	int targetDummy3health;

	void Awake () {
		instance = this;
	}

	public void StartTutorial () {
		tutorialIsOn = true;
		tutorialWorldStuffHolder.SetActive (true);
		// The first phase shown is whatever follows "Start" in the list. The sticks and weapons
		// stay hidden until their phases turn them on.
		currentTutorialPhaseString = "Start";
		ingameCanvasAimStick.SetActive (false);
		ingameCanvasMoveStick.SetActive (false);
		tutorialMasterHolder.SetActive (true);
		ingameCanvasWeapons.SetActive (false);
		// Places the player at the tutorial spawn point, rotated 90 degrees about Z.
		GameManager.instance.playerHolder.transform.position = spawnPointHolder.transform.position;
		GameManager.instance.playerHolder.transform.rotation = Quaternion.Euler (0, 0, 90);
		targetDummy1health = 10;
		targetDummy2health = 10;
		targetDummy3health = 10;
		targetDummy1healthBarSr.color = GameManager.instance.greenHealthColor;
		targetDummy2healthBarSr.color = GameManager.instance.greenHealthColor;
		targetDummy3healthBarSr.color = GameManager.instance.greenHealthColor;
		// The quick menu stays blocked until the Heal phase allows it again.
		QuickMenuScript.globalAllowQuickMenu = false;
		tapAlphaAnimator.gameObject.SetActive (true);
		NextTutorialPhase ();
	}

	public void NextTutorialPhase () {
		// IndexOf + 1 picks the next name. A current value missing from the list gives −1 + 1 = 0,
		// the first entry; calling this on the last entry throws, because the index runs past the
		// list.
		currentTutorialPhaseString = tutorialPhaseStrings [tutorialPhaseStrings.IndexOf (currentTutorialPhaseString) + 1];
		// Stopping before playing replays the message animation from the start, even if it is
		// still running.
		tutorialMessageAnim.Stop ();
		tutorialMessageAnim.Play ();
		Debug.Log (currentTutorialPhaseString);
		// Each branch prepares the phase just entered. A name without a branch, such as "Ready",
		// only replays the animation and logs the name.
		if (currentTutorialPhaseString == "Language") {
			tutorialMessageText.text = string.Empty;
			GameManager.instance.menuHolder.SetActive (false);
			GameManager.instance.levelHolder.SetActive (false);
			GameManager.instance.currencyHolder.SetActive (false);
			welcomeScreen.SetActive (true);
		}
		if (currentTutorialPhaseString == "Play") {
			welcomeScreenPlayObject.SetActive (true);
			roundProgressHolder.SetActive (false);
		}
		if (currentTutorialPhaseString == "Movement") {
			roundProgressHolder.SetActive (false);
			AudioManager.instance.PlanesAndParachutes ();
			AudioManager.instance.NextTutorialPhaseSound ();
			welcomeScreen.SetActive (false);
			// The round starts here with only the move stick; aiming and weapons come in later
			// phases.
			GameManager.instance.StartGame ();
			GameManager.instance.ingameHolder.SetActive (true);
			tutorialMessageText.text = "Use the left stick to move!";
			ingameCanvasMoveStick.SetActive (true);
			movementStickFlash.SetActive (true);
			GameManager.instance.dashBoostIcon.SetActive (false);
		}
		if (currentTutorialPhaseString == "Target1") {
			movementStickFlash.SetActive (false);
			AudioManager.instance.NextTutorialPhaseSound ();
			tutorialMessageText.text = "Move to the first target!";
			moveTarget1holder.SetActive (true);
		}
		if (currentTutorialPhaseString == "Target2") {
			AudioManager.instance.NextTutorialPhaseSound ();
			tutorialMessageText.text = "Move to the second target!";
			moveTarget2holder.SetActive (true);
			// Entering a phase also dismisses the previous target: the first target here, the
			// second in Aim, and the third when the tutorial finishes.
			moveTarget1animator.SetInteger ("State", 1);
		}
		if (currentTutorialPhaseString == "Aim") {
			shootingStickFlash.SetActive (true);
			AudioManager.instance.NextTutorialPhaseSound ();
			tutorialMessageText.text = "Aim with the right stick!";
			ingameCanvasAimStick.SetActive (true);
			targetDummy1holder.SetActive (true);
			moveTarget2animator.SetInteger ("State", 1);
		}
		if (currentTutorialPhaseString == "Shoot") {
			tutorialTurningEnabled = true;
			shootingStickFlash.SetActive (false);
			tutorialMessageText.text = "Release to shoot!";
			AudioManager.instance.NextTutorialPhaseSound ();
		}
		if (currentTutorialPhaseString == "Dummy1") {
			secondsFromHit = -1;
			tapAlphaAnimator.SetInteger ("State", 1);
			// currentShootingTarget is the dummy to destroy next; killing it in
			// HandleTargetDummyHit enters the next dummy phase.
			currentShootingTarget = targetDummy1holder.gameObject;
			shootingTapTutorialEnabled = true;
			tutorialMessageText.text = "Tap to fire quickly!";
			AudioManager.instance.NextTutorialPhaseSound ();
		}
		if (currentTutorialPhaseString == "Dummy2") {
			tapAlphaAnimator.SetInteger ("State", 1);
			currentShootingTarget = targetDummy2holder.gameObject;
			tutorialMessageText.text = "Another one!";
			targetDummy2holder.SetActive (true);
			AudioManager.instance.NextTutorialPhaseSound ();
		}
		if (currentTutorialPhaseString == "Dummy3") {
			tapAlphaAnimator.SetInteger ("State", 1);
			currentShootingTarget = targetDummy3holder.gameObject;
			tutorialMessageText.text = "One more!";
			targetDummy3holder.SetActive (true);
			AudioManager.instance.NextTutorialPhaseSound ();
		}
		if (currentTutorialPhaseString == "Loot") {
			tapAlphaAnimator.SetInteger ("State", 0);
			tutorialMessageText.text = "Grab the loot!";
			AudioManager.instance.NextTutorialPhaseSound ();
			shootingTapTutorialEnabled = false;
		}
		if (currentTutorialPhaseString == "Heal") {
			tapAlphaAnimator.gameObject.SetActive (false);
			tapAlphaAnimator.SetInteger ("State", 0);
			// Lifts the quick-menu block set in StartTutorial.
			QuickMenuScript.globalAllowQuickMenu = true;
			tutorialMessageText.text = "Swipe right to use the medkit!";
			AudioManager.instance.NextTutorialPhaseSound ();
			swipeAlphaAnimator.SetInteger ("State", 1);
		}
		if (currentTutorialPhaseString == "Dash") {
			GameManager.instance.dashBoostIcon.SetActive (true);
			tutorialDashingEnabled = true;
			tutorialMessageText.text = "Double tap to dash into the action!";
			AudioManager.instance.NextTutorialPhaseSound ();
			swipeAlphaAnimator.SetInteger ("State", 0);
			doubleTapAlphaAnimator.SetInteger ("State", 1);
		}
		if (currentTutorialPhaseString == "Finish") {
			doubleTapAlphaAnimator.SetInteger ("State", 0);
			tutorialMessageText.text = "Good luck!";
			// Finishing waits in a coroutine, so the hand-over runs half a second later.
			StartCoroutine (FinishTutorialAfterDelay ());
		}
	}

	/// <summary>
	/// After 0.5 seconds it records TutorialCompleted in PlayerPrefs, clears tutorialIsOn, starts a
	/// normal game with weapon slot 1 chosen and shows the weapons HUD again. The world props are
	/// removed one second after that.
	/// </summary>
	IEnumerator FinishTutorialAfterDelay () {
		tutorialShadowAnimator.SetInteger ("State", 1);
		tutorialMessageText.text = string.Empty;
		yield return new WaitForSeconds (0.5f);
		tutorialMessageText.text = string.Empty;
		PlayerPrefs.SetInt ("TutorialCompleted", 1);
		roundProgressHolder.SetActive (true);
		moveTarget3animator.SetInteger ("State", 1);
		tutorialIsOn = false;
		justFinishedTutorial = true;
		GameManager.instance.StartGame ();
		tutorialCar.SetActive (false);
		StartCoroutine (DisableTutorialCrapDelayed ());
		WeaponManager.instance.ChooseWeapon1 ();
		ingameCanvasWeapons.SetActive (true);
		WeaponManager.instance.ingameWeaponSlot1animator.SetInteger ("State", 1);
		tutorialMasterHolder.SetActive (false);
	}

	IEnumerator DisableTutorialCrapDelayed () {
		yield return new WaitForSeconds (1);
		tutorialWorldStuffHolder.SetActive (false);
	}

	/// <summary>
	/// Each hit removes 3 health, so a dummy falls on the fourth hit: 10 → 7 → 4 → 1 → −2, clamped
	/// to 0. The bar scales to health / 10 and changes colour by quarter: 0.7 is yellow, 0.4 orange
	/// and 0.1 red.
	/// </summary>
	public void HandleTargetDummyHit (int dummyNumber) {
		if (dummyNumber == 1) {
			// The health guard ignores hits on a dead dummy, so one kill cannot advance the phase
			// twice.
			if (targetDummy1health > 0) {
				AudioManager.instance.TargetDummyHit ();
				targetDummy1spinAnim.Stop ();
				targetDummy1spinAnim.Play ();
				targetDummy1health = targetDummy1health - 3;
				if (targetDummy1health <= 0) {
					targetDummy1health = 0;
					targetDummy1animator.SetInteger ("State", 1);
					// The kill advances the phase, adds an entry to the kill feed and plays the
					// death sound.
					NextTutorialPhase ();
					GameManager.instance.HandleKillFeed (0);
					AudioManager.instance.EnemyDieSound ();
				}
				targetDummy1healthBar.transform.localScale = new Vector2 (targetDummy1health / 10f, 1);
				if (targetDummy1health / 10f >= 0.75f) {
					targetDummy1healthBarSr.color = GameManager.instance.greenHealthColor;
				} else if (targetDummy1health / 10f >= 0.5f) {
					targetDummy1healthBarSr.color = GameManager.instance.yellowHealthColor;
				} else if (targetDummy1health / 10f >= 0.25f) {
					targetDummy1healthBarSr.color = GameManager.instance.orangeHealthColor;
				} else {
					targetDummy1healthBarSr.color = GameManager.instance.redHealthColor;
				}
			}
			// Only dummy 1 sets this flag, once its health is 7 or lower, which is from the first
			// hit on.
			if (targetDummy1health <= 7) {
				disableTapAlphaOnHit = true;
			}
		}
		if (dummyNumber == 2) {
			if (targetDummy2health > 0) {
				AudioManager.instance.TargetDummyHit ();
				targetDummy2spinAnim.Stop ();
				targetDummy2spinAnim.Play ();
				targetDummy2health = targetDummy2health - 3;
				if (targetDummy2health <= 0) {
					targetDummy2health = 0;
					targetDummy2animator.SetInteger ("State", 1);
					NextTutorialPhase ();
					GameManager.instance.HandleKillFeed (0);
					AudioManager.instance.EnemyDieSound ();
				}
				targetDummy2healthBar.transform.localScale = new Vector2 (targetDummy2health / 10f, 1);
				if (targetDummy2health / 10f >= 0.75f) {
					targetDummy2healthBarSr.color = GameManager.instance.greenHealthColor;
				} else if (targetDummy2health / 10f >= 0.5f) {
					targetDummy2healthBarSr.color = GameManager.instance.yellowHealthColor;
				} else if (targetDummy2health / 10f >= 0.25f) {
					targetDummy2healthBarSr.color = GameManager.instance.orangeHealthColor;
				} else {
					targetDummy2healthBarSr.color = GameManager.instance.redHealthColor;
				}
			}
		}
		if (dummyNumber == 3) {
			if (targetDummy3health > 0) {
				AudioManager.instance.TargetDummyHit ();
				targetDummy3spinAnim.Stop ();
				targetDummy3spinAnim.Play ();
				targetDummy3health = targetDummy3health - 3;
				if (targetDummy3health <= 0) {
					targetDummy3health = 0;
					targetDummy3animator.SetInteger ("State", 1);
					NextTutorialPhase ();
					GameManager.instance.HandleKillFeed (0);
					// Only the last dummy drops loot; the Loot phase that follows waits for
					// Looted.
					LootManager.instance.SpawnLootForEnemy (targetDummy3holder.transform.position, "Dummy", "Dummy", 0);
					AudioManager.instance.EnemyDieSound ();
				}
				targetDummy3healthBar.transform.localScale = new Vector2 (targetDummy3health / 10f, 1);
				if (targetDummy3health / 10f >= 0.75f) {
					targetDummy3healthBarSr.color = GameManager.instance.greenHealthColor;
				} else if (targetDummy3health / 10f >= 0.5f) {
					targetDummy3healthBarSr.color = GameManager.instance.yellowHealthColor;
				} else if (targetDummy3health / 10f >= 0.25f) {
					targetDummy3healthBarSr.color = GameManager.instance.orangeHealthColor;
				} else {
					targetDummy3healthBarSr.color = GameManager.instance.redHealthColor;
				}
			}
		}
	}

	/// <summary>
	/// Each event method advances only while its own phase is current, so repeated or early events
	/// are ignored.
	/// </summary>
	public void SelectedLanguage () {
		if (currentTutorialPhaseString == "Language") {
			NextTutorialPhase ();
		}
	}

	public void PressPlayOnWelcomeScreen () {
		if (currentTutorialPhaseString == "Play") {
			NextTutorialPhase ();
		}
	}

	public void UsedMoveStick () {
		if (currentTutorialPhaseString == "Movement") {
			NextTutorialPhase ();
		}
	}

	public void UsedAimStick () {
		if (currentTutorialPhaseString == "Aim") {
			NextTutorialPhase ();
		}
	}

	public void Shot () {
		if (currentTutorialPhaseString == "Shoot") {
			NextTutorialPhase ();
		}
	}

	public void Looted () {
		if (currentTutorialPhaseString == "Loot") {
			NextTutorialPhase ();
		}
	}

	public void Healed () {
		if (currentTutorialPhaseString == "Heal") {
			NextTutorialPhase ();
		}
	}

	public void SteppedOnMoveTarget (int moveTargetNum) {
		if (moveTargetNum == 1 && currentTutorialPhaseString == "Target1") {
			NextTutorialPhase ();
		}
		if (moveTargetNum == 2 && currentTutorialPhaseString == "Target2") {
			NextTutorialPhase ();
		}
		// Stepping on target 3 advances the "Ready" phase.
		if (moveTargetNum == 3 && currentTutorialPhaseString == "Ready") {
			NextTutorialPhase ();
		}
	}

	public void Dashed () {
		if (currentTutorialPhaseString == "Dash") {
			NextTutorialPhase ();
		}
	}
}
