/*
 * Walks the first-start tutorial, its target dummies and the scene's timed tree and turret
 * effects. PlayTutorial starts without the completion flag and fires the first n entries of
 * Events, each moving the tutorial on one phase. LoggedPhases keeps the log lines that match a
 * phase name, and since the log writer lives as long as the test object, phases printed after an
 * earlier Start stay in it. Timings are checked with scene.Run.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests : SceneTest {

	TutorialManager tutorial;

	// The events that move a first start's tutorial on from "Language", one phase each.
	Action[] Events () {
		return new Action[] {
			tutorial.SelectedLanguage,
			tutorial.PressPlayOnWelcomeScreen,
			() => scene.movementStick.OnPointerDown (Touch (250, 250)),
			() => tutorial.SteppedOnMoveTarget (1),
			() => tutorial.SteppedOnMoveTarget (2),
			() => scene.shootingStick.OnPointerDown (Touch (1670, 250)),
			() => scene.shootingStick.OnPointerUp (Touch (1670, 250)),
			() => Hit (1, 4),
			() => Hit (2, 4),
			() => Hit (3, 4),
			tutorial.Looted,
			tutorial.Healed,
			tutorial.Dashed
		};
	}

	void PlayTutorial (int events) {
		Start (false);
		tutorial = scene.tutorialManager;
		// With 7 events the tutorial stops on the first dummy, ready for hits.
		foreach (Action tutorialEvent in Events ().Take (events)) {
			tutorialEvent ();
		}
	}

	void Hit (int dummy, int times) {
		for (int i = 0; i < times; i++) {
			tutorial.HandleTargetDummyHit (dummy);
		}
	}

	string[] LoggedPhases () {
		// Other log lines are dropped, so only the phase names, in the order printed, remain.
		return log.ToString ().Split ('\n').Select (line => line.Trim ()).Where (tutorial.tutorialPhaseStrings.Contains).ToArray ();
	}

	float VolumeWithPlayerAt (float x) {
		scene.gameManager.playerHolder.transform.position = new Vector3 (x, 0);
		// The turret's volume is read after one frame, so it reflects the new position.
		scene.Run (GameScene.FrameSeconds);
		return scene.turret.source.volume;
	}

	[Fact]
	public void EachTreeStartsSwayingAfterItsOwnRandomDelayOfAtMostOneAndAHalfSeconds () {
		UnityEngine.Random.InitState (7);
		Start ();
		int[] startFrames = new int[scene.trees.Count];
		for (int frame = 1; frame <= 76; frame++) {
			for (int i = 0; i < startFrames.Length; i++) {
				// A zero means no start has been recorded yet, so each tree keeps its first frame.
				if (startFrames[i] == 0 && scene.trees[i].GetComponent<Animation> ().isPlaying) {
					startFrames[i] = frame;
				}
			}
			scene.Run (GameScene.FrameSeconds);
		}
		Assert.DoesNotContain (0, startFrames);
		// Start already ran one frame, so a tree playing at frame 1 would have started with no
		// delay.
		Assert.DoesNotContain (1, startFrames);
		// At least two trees differ, so each delay is drawn on its own.
		Assert.True (startFrames.Distinct ().Count () > 1);
	}

	[Fact]
	public void TurretVolumeFallsFromPointTwoAtThePlayerToZeroAtTenUnits () {
		Start ();
		// The positions are five units apart and the volume falls 0.1 per five units, so it
		// reaches zero ten units past the first.
		Assert.Equal (0.2f, VolumeWithPlayerAt (4), 0.0001f);
		Assert.Equal (0.1f, VolumeWithPlayerAt (9), 0.0001f);
		Assert.Equal (0f, VolumeWithPlayerAt (14), 0.0001f);
	}

	[Fact]
	public void TurretIsSilentBeyondThirtyUnitsAndClampedToZeroBetweenTenAndThirty () {
		Start ();
		Assert.Equal (0f, VolumeWithPlayerAt (44));
		// The far case gives silence, and the middle case gives zero rather than a negative
		// volume.
		Assert.Equal (0f, VolumeWithPlayerAt (24));
	}

	[Fact]
	public void FirstStartWalksEveryPhaseInOrderThenFinishStartsTheRoundOnceAndForAll () {
		PlayTutorial (0);
		Assert.True (tutorial.welcomeScreen.activeSelf);
		string[] phases = tutorial.tutorialPhaseStrings.Skip (1).ToArray ();
		Action[] events = Events ();
		for (int i = 0; i < events.Length; i++) {
			// Before event i the first i + 1 phases have printed; "Language" is skipped because
			// the first event leaves it.
			Assert.Equal (phases.Take (i + 1), LoggedPhases ());
			events[i] ();
		}
		Assert.Equal (phases, LoggedPhases ());
		// Four hits on each of the three dummies count as three eliminations.
		Assert.Equal (3, GameManager.roundEliminations);
		scene.Run (0.4f);
		// The finish waits: nothing has changed after 0.4 s, and all of it has by 0.6 s.
		Assert.Equal (0, PlayerPrefs.GetInt ("TutorialCompleted"));
		Assert.False (tutorial.ingameCanvasWeapons.activeSelf);
		scene.Run (0.2f);
		Assert.Equal (1, PlayerPrefs.GetInt ("TutorialCompleted"));
		Assert.Equal (0, GameManager.roundEliminations);
		Assert.True (tutorial.ingameCanvasWeapons.activeSelf);
		Assert.Equal (1, scene.weaponManager.ingameWeaponSlot1animator.GetInteger ("State"));
		Assert.False (tutorial.tutorialMasterHolder.activeSelf);
		Assert.True (tutorial.tutorialWorldStuffHolder.activeSelf);
		scene.Run (1);
		Assert.False (tutorial.tutorialWorldStuffHolder.activeSelf);
		// The completion flag survives in PlayerPrefs, so this start skips the tutorial and prints
		// no new phase.
		Start (false);
		Assert.False (scene.tutorialManager.tutorialWorldStuffHolder.activeSelf);
		Assert.False (scene.tutorialManager.welcomeScreen.activeSelf);
		Assert.Equal (phases, LoggedPhases ());
	}

	[Fact]
	public void FourthHitDestroysADummyAndMovesOnTheThirdDropsLootAndDestroyedOnesIgnoreHits () {
		PlayTutorial (7);
		AudioManager audio = scene.audioManager;
		Transform lootHolder = scene.lootManager.lootHolder.transform;
		tutorial.targetDummy3holder.transform.position = new Vector3 (3, 5);
		Hit (1, 1);
		// Each hit takes 0.3 off the width, so the third hit leaves 0.1 and the phase unchanged.
		Assert.Equal (0.7f, tutorial.targetDummy1healthBar.transform.localScale.x);
		Assert.Equal (audio.targetDummyHitClip, audio.soundSource.clip);
		Hit (1, 2);
		Assert.Equal ("Dummy1", LoggedPhases ().Last ());
		Hit (1, 1);
		Assert.Equal (0f, tutorial.targetDummy1healthBar.transform.localScale.x);
		Assert.Equal (1, tutorial.targetDummy1animator.GetInteger ("State"));
		Assert.Equal ("Dummy2", LoggedPhases ().Last ());
		// A hit on a destroyed dummy plays no hit sound; the death clip from the fourth hit is
		// still the last one.
		Hit (1, 1);
		Assert.Equal (audio.enemyDieClip, audio.soundSource.clip);
		Assert.Equal ("Dummy2", LoggedPhases ().Last ());
		Hit (2, 5);
		// Only the third dummy drops loot.
		Assert.Equal (0, lootHolder.childCount);
		Hit (3, 5);
		Assert.Equal ("Loot", LoggedPhases ().Last ());
		Assert.Equal (1, lootHolder.childCount);
		// The loot appears where the dummy stood, which was moved to (3, 5) above.
		Assert.Equal (new Vector3 (3, 5), lootHolder.GetChild (0).position);
	}

	[Fact]
	public void EachDummyBarLosesThreeTenthsAHitGoingFromGreenThroughYellowAndOrangeToRed () {
		PlayTutorial (7);
		GameManager game = scene.gameManager;
		GameObject[] bars = { tutorial.targetDummy1healthBar, tutorial.targetDummy2healthBar, tutorial.targetDummy3healthBar };
		SpriteRenderer[] colours = { tutorial.targetDummy1healthBarSr, tutorial.targetDummy2healthBarSr, tutorial.targetDummy3healthBarSr };
		float[] widths = { 0.7f, 0.4f, 0.1f, 0f };
		// Widths 0.7, 0.4 and 0.1 turn yellow, orange and red; the bar at 0 stays red.
		Color[] bands = { game.yellowHealthColor, game.orangeHealthColor, game.redHealthColor, game.redHealthColor };
		for (int dummy = 0; dummy < 3; dummy++) {
			Assert.Equal (game.greenHealthColor, colours[dummy].color);
			for (int hit = 0; hit < 4; hit++) {
				tutorial.HandleTargetDummyHit (dummy + 1);
				Assert.Equal (widths[hit], bars[dummy].transform.localScale.x);
				Assert.Equal (bands[hit], colours[dummy].color);
			}
		}
	}
}
