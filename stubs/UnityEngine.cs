// Stand-in for the Unity engine (UnityEngine). It is not the engine: it holds only the members
// that the game's scripts, the example scene and the tests call, with plain behaviour and no
// rendering, physics or sound output. The player loop that runs a scene is in PlayerLoop.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine {

	public class Object {
		public string name;

		// Copies the object with its components (not its children) to the given place.
		public static GameObject Instantiate (GameObject original, Vector3 position, Quaternion rotation) {
			GameObject copy = new GameObject (original.name + "(Clone)");
			foreach (Component component in original.components) {
				if (!(component is Transform)) {
					copy.Attach (component.Copy ());
				}
			}
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component> ();
		bool active = true;
		// Every transform is a RectTransform here, so UI and world objects are built alike.
		public Transform transform;

		public GameObject (string name) {
			this.name = name;
			transform = (Transform)Attach (new RectTransform ());
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		/// <summary>
		/// Only the flag changes: no OnEnable or OnDisable runs, unlike Unity.
		/// </summary>
		public void SetActive (bool value) {
			active = value;
		}

		public T GetComponent<T> () {
			return (T)(object)GetComponent (typeof (T));
		}

		public Component GetComponent (Type type) {
			return components.Find (component => type.IsInstanceOfType (component));
		}

		public T AddComponent<T> () where T : Component {
			return (T)AddComponent (typeof (T));
		}

		public Component AddComponent (Type type) {
			return Attach ((Component)Activator.CreateInstance (type));
		}

		internal Component Attach (Component component) {
			component.gameObject = this;
			components.Add (component);
			if (component is MonoBehaviour) {
				PlayerLoop.Add ((MonoBehaviour)component);
			}
			return component;
		}
	}

	public class Component : Object {
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T> () {
			return gameObject.GetComponent<T> ();
		}

		internal Component Copy () {
			return (Component)MemberwiseClone ();
		}
	}

	public class Behaviour : Component {
	}

	public class MonoBehaviour : Behaviour {
		public void StartCoroutine (IEnumerator routine) {
			PlayerLoop.StartCoroutine (routine);
		}
	}

	public class Transform : Component, IEnumerable {
		Transform parentTransform;
		List<Transform> children = new List<Transform> ();
		/// <summary>
		/// This is a plain field, so children do not follow when a parent moves, unlike Unity's
		/// world position.
		/// </summary>
		public Vector3 position;
		public Quaternion rotation;
		public Vector3 localScale = new Vector3 (1, 1, 1);

		public Transform parent { get { return parentTransform; } }
		public int childCount { get { return children.Count; } }

		/// <summary>
		/// A null parent throws here on the Add, whereas Unity accepts null and detaches the
		/// transform.
		/// </summary>
		public void SetParent (Transform newParent) {
			if (parentTransform != null) {
				parentTransform.children.Remove (this);
			}
			parentTransform = newParent;
			newParent.children.Add (this);
		}

		public Transform GetChild (int index) {
			return children[index];
		}

		/// <summary>
		/// A root transform reports 0 here, whereas Unity gives its index among the scene's root
		/// objects.
		/// </summary>
		public int GetSiblingIndex () {
			return parentTransform == null ? 0 : parentTransform.children.IndexOf (this);
		}

		public IEnumerator GetEnumerator () {
			return children.GetEnumerator ();
		}
	}

	public class RectTransform : Transform {
		public Vector2 anchoredPosition;
		public Vector2 sizeDelta;
	}

	public struct Vector2 {
		public float x;
		public float y;

		public Vector2 (float x, float y) {
			this.x = x;
			this.y = y;
		}

		public static float Distance (Vector2 a, Vector2 b) {
			return ((Vector3)a - (Vector3)b).magnitude;
		}

		public static implicit operator Vector2 (Vector3 v) {
			return new Vector2 (v.x, v.y);
		}

		public static implicit operator Vector3 (Vector2 v) {
			return new Vector3 (v.x, v.y, 0);
		}
	}

	public struct Vector3 {
		public float x;
		public float y;
		public float z;

		public Vector3 (float x, float y, float z = 0) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3 (0, 0, 0); } }
		public float magnitude { get { return (float)Math.Sqrt (x * x + y * y + z * z); } }
		/// <summary>
		/// A zero vector divides by zero and gives NaN here, whereas Unity returns zero for tiny
		/// magnitudes.
		/// </summary>
		public Vector3 normalized { get { return this * (1 / magnitude); } }

		// t is clamped to 0..1, as in Unity.
		public static Vector3 Lerp (Vector3 a, Vector3 b, float t) {
			return a + (b - a) * Math.Min (1, Math.Max (0, t));
		}

		public static Vector3 operator + (Vector3 a, Vector3 b) {
			return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator - (Vector3 a, Vector3 b) {
			return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator * (Vector3 a, float d) {
			return new Vector3 (a.x * d, a.y * d, a.z * d);
		}
	}

	// Keeps the Euler angles as given; nothing here turns rotations into other forms.
	public struct Quaternion {
		public Vector3 eulerAngles;

		public static Quaternion Euler (float x, float y, float z) {
			Quaternion rotation = new Quaternion ();
			rotation.eulerAngles = new Vector3 (x, y, z);
			return rotation;
		}
	}

	public struct Color {
		public float r;
		public float g;
		public float b;
		public float a;

		public Color (float r, float g, float b, float a = 1) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public struct Rect {
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect (float x, float y, float width, float height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public static class Mathf {
		public const float Rad2Deg = (float)(180 / Math.PI);

		public static float Abs (float f) {
			return Math.Abs (f);
		}

		public static float Atan2 (float y, float x) {
			return (float)Math.Atan2 (y, x);
		}

		public static float MoveTowards (float current, float target, float maxDelta) {
			if (Math.Abs (target - current) <= maxDelta) {
				return target;
			}
			return current + Math.Sign (target - current) * maxDelta;
		}
	}

	public static class Random {
		static System.Random generator = new System.Random ();

		public static void InitState (int seed) {
			generator = new System.Random (seed);
		}

		/// <summary>
		/// NextDouble stays below 1, so max is never returned, whereas Unity's float Range can
		/// return max.
		/// </summary>
		public static float Range (float min, float max) {
			return min + (float)generator.NextDouble () * (max - min);
		}

		// The upper bound is excluded.
		public static int Range (int min, int max) {
			return generator.Next (min, max);
		}
	}

	public static class Debug {
		public static void Log (object message) {
			Console.WriteLine (message);
		}
	}

	// Kept in memory for the run; DeleteAll gives a fresh install.
	public static class PlayerPrefs {
		static Dictionary<string, int> ints = new Dictionary<string, int> ();

		public static int GetInt (string key) {
			int value;
			ints.TryGetValue (key, out value);
			return value;
		}

		public static void SetInt (string key, int value) {
			ints[key] = value;
		}

		public static bool HasKey (string key) {
			return ints.ContainsKey (key);
		}

		public static void DeleteAll () {
			ints.Clear ();
		}
	}

	public enum RuntimePlatform { OSXPlayer, IPhonePlayer, LinuxPlayer }

	public static class Application {
		/// <summary>
		/// This is fixed to LinuxPlayer whatever the machine is, whereas Unity reports the actual
		/// platform.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
	}

	public static class Screen {
		public static int width;
		public static int height;

		public static void SetResolution (int width, int height, bool fullscreen) {
			Screen.width = width;
			Screen.height = height;
		}
	}

	public static class Time {
		public static float deltaTime;
	}

	// No keyboard or gamepad here: every axis reads 0.
	public static class Input {
		public static float GetAxis (string axisName) {
			return 0;
		}
	}

	public class Camera {
		/// <summary>
		/// This is never null here, whereas Unity gives null when no camera is tagged MainCamera.
		/// </summary>
		public static Camera main = new Camera ();

		/// <summary>
		/// Screen.width and Screen.height stay 0 until SetResolution is called, so before that this
		/// divides by zero.
		/// </summary>
		public Vector3 ScreenToViewportPoint (Vector3 position) {
			return new Vector3 (position.x / Screen.width, position.y / Screen.height, position.z);
		}
	}

	public static class RectTransformUtility {
		// The local point is the screen point less the rect's position.
		public static bool ScreenPointToLocalPointInRectangle (RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint) {
			localPoint = (Vector3)screenPoint - rect.position;
			return true;
		}
	}

	public class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds (float seconds) {
			this.seconds = seconds;
		}
	}

	public class Animator : Behaviour {
		Dictionary<string, int> integers = new Dictionary<string, int> ();

		public void SetInteger (string name, int value) {
			integers[name] = value;
		}

		public int GetInteger (string name) {
			int value;
			integers.TryGetValue (name, out value);
			return value;
		}
	}

	public class Animation : Behaviour {
		public bool isPlaying;

		public void Play () {
			isPlaying = true;
		}

		public void Stop () {
			isPlaying = false;
		}
	}

	public class AudioClip : Object {
	}

	public class AudioSource : Behaviour {
		float sourceVolume = 1;
		public AudioClip clip;
		public bool isPlaying;

		// Clamped to 0..1, as in Unity.
		public float volume {
			get { return sourceVolume; }
			set { sourceVolume = Math.Min (1, Math.Max (0, value)); }
		}

		/// <summary>
		/// isPlaying stays true until Stop is called, whereas Unity clears it when the clip ends.
		/// </summary>
		public void Play () {
			isPlaying = true;
		}

		public void Stop () {
			isPlaying = false;
		}
	}

	public class Sprite : Object {
		public Rect rect;
	}

	public class SpriteRenderer : Component {
		public Color color;
		public Sprite sprite;
	}

	// Forwards to the active social platform (the game service's stand-in once it is activated).
	public static class Social {
		/// <summary>
		/// This is null until PlayGamesPlatform.Activate runs, so every call below throws before
		/// that, whereas Unity starts with a local default platform.
		/// </summary>
		public static ISocialPlatform Active;
		public static ILocalUser localUser { get { return Active.localUser; } }

		public static void ReportScore (long score, string board, Action<bool> callback) {
			Active.ReportScore (score, board, callback);
		}

		public static void ReportProgress (string achievementID, double progress, Action<bool> callback) {
			Active.ReportProgress (achievementID, progress, callback);
		}

		public static void LoadUsers (string[] userIDs, Action<IUserProfile[]> callback) {
			Active.LoadUsers (userIDs, callback);
		}

		public static void ShowAchievementsUI () {
			Active.ShowAchievementsUI ();
		}

		public static void ShowLeaderboardUI () {
			Active.ShowLeaderboardUI ();
		}
	}
}
