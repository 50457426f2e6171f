// Stand-in for Unity's UI, event-system and social-platform types (UnityEngine.UI,
// UnityEngine.EventSystems, UnityEngine.SocialPlatforms): the members the game calls, no drawing.
using System;

namespace UnityEngine.UI {

	public class Text : Behaviour {
		public string text;
	}

	public class Image : Behaviour {
		public Color color;
		public Sprite sprite;
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
	}

	public class ScrollRect : Behaviour {
		/// <summary>
		/// In this stub this is a plain field, so setting it moves no content, unlike Unity's
		/// ScrollRect, whose setter moves the content.
		/// </summary>
		public float horizontalNormalizedPosition;
	}
}

namespace UnityEngine.EventSystems {

	public class PointerEventData {
		public Vector2 position;
		public Camera pressEventCamera;
	}

	public interface IDragHandler {
		void OnDrag (PointerEventData eventData);
	}

	public interface IPointerDownHandler {
		void OnPointerDown (PointerEventData eventData);
	}

	public interface IPointerUpHandler {
		void OnPointerUp (PointerEventData eventData);
	}
}

namespace UnityEngine.SocialPlatforms {

	public interface IUserProfile {
		string id { get; }
		string userName { get; }
	}

	public interface ILocalUser : IUserProfile {
		bool authenticated { get; }
		void Authenticate (Action<bool> callback);
	}

	public interface IScore {
		string userID { get; }
		long value { get; }
		int rank { get; }
	}

	public interface ISocialPlatform {
		ILocalUser localUser { get; }
		void ReportScore (long score, string board, Action<bool> callback);
		void ReportProgress (string achievementID, double progress, Action<bool> callback);
		void LoadUsers (string[] userIDs, Action<IUserProfile[]> callback);
		void ShowAchievementsUI ();
		void ShowLeaderboardUI ();
	}
}
