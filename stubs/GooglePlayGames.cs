// Stand-in for the game-service plug-in (GooglePlayGames, GooglePlayGames.BasicApi). No service
// is behind it: one local account kept in memory. Signing in succeeds for the local player unless
// a test sets signInSucceeds to false; scores, achievement progress and steps are kept only while
// signed in, and an increment fails while a test sets incrementsSucceed to false; the Show…UI
// calls only log, and sign-in logs while DebugLogEnabled.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames {

	public class PlayGamesPlatform : ISocialPlatform {
		// The account in use; a test may put a fresh one in its place.
		public static PlayGamesPlatform Instance = new PlayGamesPlatform ();
		public static bool DebugLogEnabled;
		public bool signInSucceeds = true;
		public bool incrementsSucceed = true;
		// The players the account knows, the local one first, and their scores on every board.
		public List<IUserProfile> profiles = new List<IUserProfile> ();
		public List<PlayGamesScore> scores = new List<PlayGamesScore> ();
		public Dictionary<string, double> achievementProgress = new Dictionary<string, double> ();
		Dictionary<string, int> achievementSteps = new Dictionary<string, int> ();
		PlayGamesLocalUser user;

		public PlayGamesPlatform () {
			user = new PlayGamesLocalUser (this);
			profiles.Add (user);
		}

		public static PlayGamesPlatform Activate () {
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser { get { return user; } }

		// Keeps the player's best score per board.
		public void ReportScore (long score, string board, Action<bool> callback) {
			if (user.authenticated) {
				PlayGamesScore own = scores.Find (entry => entry.leaderboardID == board && entry.userID == user.id);
				if (own == null) {
					scores.Add (new PlayGamesScore (board, user.id, score));
				} else if (score > own.value) {
					own.value = score;
				}
			}
			callback (user.authenticated);
		}

		public void ReportProgress (string achievementID, double progress, Action<bool> callback) {
			if (user.authenticated) {
				achievementProgress[achievementID] = progress;
			}
			callback (user.authenticated);
		}

		public void IncrementAchievement (string achievementID, int steps, Action<bool> callback) {
			bool success = user.authenticated && incrementsSucceed;
			if (success) {
				achievementSteps[achievementID] = GetAchievement (achievementID).CurrentSteps + steps;
			}
			callback (success);
		}

		public Achievement GetAchievement (string achievementID) {
			Achievement achievement = new Achievement ();
			achievementSteps.TryGetValue (achievementID, out achievement.CurrentSteps);
			return achievement;
		}

		// Ranks the board highest first; TopScores answers from the top, PlayerCentered around the
		// player, rowCount rows at the most, with the player's own score and rank beside them.
		public void LoadScores (string board, LeaderboardStart start, int rowCount, LeaderboardCollection collection, LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback) {
			List<PlayGamesScore> ranked = scores.FindAll (entry => entry.leaderboardID == board);
			ranked.Sort ((a, b) => b.value.CompareTo (a.value));
			for (int i = 0; i < ranked.Count; i++) {
				ranked[i].rank = i + 1;
			}
			PlayGamesScore own = ranked.Find (entry => entry.userID == user.id);
			int first = 0;
			if (start == LeaderboardStart.PlayerCentered && own != null) {
				first = Math.Max (0, own.rank - 1 - rowCount / 2);
			}
			LeaderboardScoreData data = new LeaderboardScoreData ();
			data.Scores = ranked.GetRange (first, Math.Min (rowCount, ranked.Count - first)).ToArray ();
			data.PlayerScore = own;
			callback (data);
		}

		public void LoadUsers (string[] userIDs, Action<IUserProfile[]> callback) {
			callback (profiles.FindAll (profile => Array.IndexOf (userIDs, profile.id) >= 0).ToArray ());
		}

		public void ShowAchievementsUI () {
			Debug.Log ("ShowAchievementsUI");
		}

		public void ShowLeaderboardUI () {
			Debug.Log ("ShowLeaderboardUI");
		}
	}

	public class PlayGamesUserProfile : IUserProfile {
		public string id { get; private set; }
		public string userName { get; private set; }

		public PlayGamesUserProfile (string id, string userName) {
			this.id = id;
			this.userName = userName;
		}
	}

	public class PlayGamesLocalUser : PlayGamesUserProfile, ILocalUser {
		PlayGamesPlatform platform;
		public bool authenticated { get; private set; }

		public PlayGamesLocalUser (PlayGamesPlatform platform) : base ("local", "You") {
			this.platform = platform;
		}

		public void Authenticate (Action<bool> callback) {
			authenticated = platform.signInSucceeds;
			if (PlayGamesPlatform.DebugLogEnabled) {
				Debug.Log (authenticated ? "PlayGames: signed in as " + userName : "PlayGames: sign-in failed");
			}
			callback (authenticated);
		}
	}

	public class PlayGamesScore : IScore {
		public string leaderboardID;
		public string userID { get; private set; }
		public long value { get; set; }
		public int rank { get; set; }

		public PlayGamesScore (string leaderboardID, string userID, long value) {
			this.leaderboardID = leaderboardID;
			this.userID = userID;
			this.value = value;
		}
	}
}

namespace GooglePlayGames.BasicApi {

	public enum LeaderboardStart { TopScores, PlayerCentered }
	public enum LeaderboardCollection { Public }
	public enum LeaderboardTimeSpan { AllTime }

	public class LeaderboardScoreData {
		public IScore[] Scores;
		public IScore PlayerScore;
	}

	public class Achievement {
		public int CurrentSteps;
	}
}
