using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using Xunit;

// The game keeps statics, so the tests run one at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

// Each test starts from a fresh install: no saved data, the stand-ins as the game finds them, and
// the game's statics as they were before any test ran. Start builds the scene as the start does.
public abstract class SceneTest {

	static readonly Dictionary<FieldInfo, object> firstStatics = new Dictionary<FieldInfo, object> ();
	protected GameScene scene;
	protected readonly StringWriter log = new StringWriter ();

	static SceneTest () {
		foreach (Type type in typeof (GameManager).Assembly.GetTypes ()) {
			foreach (FieldInfo field in type.GetFields (BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)) {
				if (!field.IsLiteral && !field.IsInitOnly) {
					firstStatics[field] = field.GetValue (null);
				}
			}
		}
	}

	protected SceneTest () {
		foreach (KeyValuePair<FieldInfo, object> first in firstStatics) {
			first.Key.SetValue (null, first.Value);
		}
		PlayerPrefs.DeleteAll ();
		PlayGamesPlatform.Instance = new PlayGamesPlatform ();
		UnityPurchasing.catalogue.Clear ();
		UnityPurchasing.storePays = false;
		Advertisement.result = ShowResult.Finished;
		Console.SetOut (log);
	}

	// A returning player has finished the tutorial; a first start opens it.
	protected GameScene Start (bool tutorialCompleted = true) {
		if (tutorialCompleted) {
			PlayerPrefs.SetInt ("TutorialCompleted", 1);
		}
		scene = new GameScene ();
		scene.Run (GameScene.FrameSeconds);
		return scene;
	}

	protected static PointerEventData Touch (float x, float y) {
		PointerEventData touch = new PointerEventData ();
		touch.position = new Vector2 (x, y);
		return touch;
	}
}
