// Stand-in for Unity's player loop: the stand-in's own small API to run a built scene. Awake runs
// on every MonoBehaviour once the scene is built (and at once on one added later); then each Frame
// calls Start once and Update on the active ones, by name as Unity does, and steps the coroutines,
// whose WaitForSeconds count Time.deltaTime.
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	public static class PlayerLoop {
		class Routine {
			public IEnumerator steps;
			public float wait;
		}

		static List<MonoBehaviour> behaviours = new List<MonoBehaviour> ();
		static HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour> ();
		static List<Routine> routines = new List<Routine> ();
		static bool awake;

		// Forgets the last scene, before a new one is built.
		public static void Clear () {
			behaviours.Clear ();
			started.Clear ();
			routines.Clear ();
			awake = false;
		}

		public static void Awake () {
			awake = true;
			foreach (MonoBehaviour behaviour in behaviours.ToArray ()) {
				Call (behaviour, "Awake");
			}
		}

		public static void Frame (float deltaTime) {
			Time.deltaTime = deltaTime;
			foreach (MonoBehaviour behaviour in behaviours.ToArray ()) {
				if (behaviour.gameObject.activeInHierarchy && started.Add (behaviour)) {
					Call (behaviour, "Start");
				}
			}
			foreach (MonoBehaviour behaviour in behaviours.ToArray ()) {
				if (behaviour.gameObject.activeInHierarchy) {
					Call (behaviour, "Update");
				}
			}
			foreach (Routine routine in routines.ToArray ()) {
				routine.wait = routine.wait - deltaTime;
				if (routine.wait <= 0) {
					Step (routine);
				}
			}
		}

		internal static void Add (MonoBehaviour behaviour) {
			behaviours.Add (behaviour);
			if (awake) {
				Call (behaviour, "Awake");
			}
		}

		// A coroutine runs to its first yield at once, as in Unity.
		internal static void StartCoroutine (IEnumerator steps) {
			Routine routine = new Routine ();
			routine.steps = steps;
			routines.Add (routine);
			Step (routine);
		}

		static void Step (Routine routine) {
			if (routine.steps.MoveNext ()) {
				WaitForSeconds wait = routine.steps.Current as WaitForSeconds;
				routine.wait = wait == null ? 0 : wait.seconds;
			} else {
				routines.Remove (routine);
			}
		}

		static void Call (MonoBehaviour behaviour, string methodName) {
			MethodInfo method = behaviour.GetType ().GetMethod (methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (method != null) {
				method.Invoke (behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
			}
		}
	}
}
