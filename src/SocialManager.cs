/*
 * Connects the game to Google Play Games through Unity's Social API. It signs the player in,
 * reports scores and achievements, fills the end-screen leaderboard panel and backs up currency as
 * achievement steps. Start activates Play Games and signs in automatically unless an earlier
 * sign-in failed. A successful sign-in flushes pending currency steps through SaveDiamonds and
 * SaveCoins. When an increment lands, AddToAchievement calls LoadDiamonds or LoadCoins, which
 * credit steps made before this install once per install. Pending and per-install step counts are
 * kept in PlayerPrefs, so they survive restarts.
 */
using System.Collections.Generic;
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.SocialPlatforms;

public class SocialManager : MonoBehaviour {

	/// <summary>
	/// Set in Awake; ProcessAuthentication and other scripts reach this object through it.
	/// </summary>
	public static SocialManager instance;
	public GameObject restorePurchasesButton;
	public GameObject endScreenAndroidLeaderboard;
	public GameObject endScreenAppleLeaderboard;
	public GameObject endScreenLeaderboardLoggedIn;
	public GameObject endScreenLeaderboardLogIn;
	public GameObject endScreenHiscoresLoadingObject;
	public Text endScreenLeaderboardUsernameText1;
	public Text endScreenLeaderboardUsernameText2;
	public Text endScreenLeaderboardUsernameText3;
	public Text endScreenLeaderboardScoreText1;
	public Text endScreenLeaderboardScoreText2;
	public Text endScreenLeaderboardScoreText3;
	public Text endScreenLeaderboardMyPositionText;
	public Text endScreenLeaderboardMyScoreText;
	/// <summary>
	/// These IDs are used only by AddHiscoreToLeaderboardApple; the Play Games paths pass their own
	/// ID strings.
	/// </summary>
	string appleHiscoreLeaderboardId = "silohiscore";
	string appleKillsLeaderboardId = "siloelims";
	string appleLevelLeaderboardId = "silolevel";
	/// <summary>
	/// Settings for the top-scores request in DisplayLeaderboard: five public all-time entries are
	/// requested, but only three rows exist to show them.
	/// </summary>
	LeaderboardStart leaderboardStart = LeaderboardStart.TopScores;
	int scoresToDisplay = 5;
	LeaderboardCollection leaderboardType = LeaderboardCollection.Public;
	LeaderboardTimeSpan leaderboardTimeSpan = LeaderboardTimeSpan.AllTime;

	void Awake () {
		instance = this;
		restorePurchasesButton.SetActive (false);
		endScreenAndroidLeaderboard.SetActive (true);
		endScreenAppleLeaderboard.SetActive (false);
	}

	///////////////////////////

	// ACHIEVEMENTS

	///////////////////////////

	public void HandleAchievements (string type, int scoreAmount) {
		// The thresholds are separate ifs, not else-ifs, so one score unlocks every tier at or
		// below it: a score of 12 completes the tiers for 2, 4, 6 and 10.
		if (type == "Hiscore") {
			if (scoreAmount >= 2) {
				CompleteAchievement ("CgkIs5rzwI8fEAIQCg");
			}
			if (scoreAmount >= 4) {
				CompleteAchievement ("CgkIs5rzwI8fEAIQCw");
			}
			if (scoreAmount >= 6) {
				CompleteAchievement ("CgkIs5rzwI8fEAIQDA");
			}
			if (scoreAmount >= 10) {
				CompleteAchievement ("CgkIs5rzwI8fEAIQDQ");
			}
			if (scoreAmount >= 15) {
				CompleteAchievement ("CgkIs5rzwI8fEAIQDg");
			}
			if (scoreAmount >= 20) {
				CompleteAchievement ("CgkIs5rzwI8fEAIQDw");
			}
		}
		// The same amount is added to all six incremental achievements. This path goes through
		// AddToAchievement, which has no sign-in check.
		if (type == "Kills") {
			AddToAchievement ("CgkIs5rzwI8fEAIQBA", scoreAmount, false);
			AddToAchievement ("CgkIs5rzwI8fEAIQBQ", scoreAmount, false);
			AddToAchievement ("CgkIs5rzwI8fEAIQBg", scoreAmount, false);
			AddToAchievement ("CgkIs5rzwI8fEAIQBw", scoreAmount, false);
			AddToAchievement ("CgkIs5rzwI8fEAIQCA", scoreAmount, false);
			AddToAchievement ("CgkIs5rzwI8fEAIQCQ", scoreAmount, false);
		}
	}

	///////////////////////////

	// LEADERBOARDS

	///////////////////////////

	// add to the hiscore
	public void HandleLeaderboards (string type, int scoreAmount) {
		if (type == "Kills") {
			// Kills ignores scoreAmount and submits the total stored under DataManager.KillsSFS
			// instead.
			int killsTotal = PlayerPrefs.GetInt (DataManager.KillsSFS);
			AddHiscoreToLeaderboard (killsTotal, "CgkIs5rzwI8fEAIQAw");
		}
		if (type == "Hiscore") {
			AddHiscoreToLeaderboard (scoreAmount, "CgkIs5rzwI8fEAIQEg");
		}
		if (type == "Level") {
			AddHiscoreToLeaderboard (scoreAmount, "CgkIs5rzwI8fEAIQAg");
		}
    }

	/// <summary>
	/// An unknown type or a signed-out user reports nothing, and the callbacks ignore the result.
	/// </summary>
	public void AddHiscoreToLeaderboardApple (int score, string type) {
		if (UnityEngine.Social.localUser.authenticated) {
			if (type == "Hiscore") {
				Social.ReportScore (score, appleHiscoreLeaderboardId, (bool success) => { });
			}
			if (type == "Kills") {
				Social.ReportScore (score, appleKillsLeaderboardId, (bool success) => { });
			}
			if (type == "Level") {
				Social.ReportScore (score, appleLevelLeaderboardId, (bool success) => { });
			}
		}
	}

	/// <summary>
	/// Reports through Social.Active, which Start sets to Play Games. When the user is signed out,
	/// the score is dropped, not queued.
	/// </summary>
	public void AddHiscoreToLeaderboard (int scoreToSubmit, string hiscoreString) {
        if (UnityEngine.Social.localUser.authenticated) {
			Social.ReportScore (scoreToSubmit, hiscoreString, (bool success) => { });
		}
    }

	/// <summary>
	/// Only the two currency-backup achievements act on the result; for all other IDs the callback
	/// does nothing.
	/// </summary>
	public void AddToAchievement (string achiString, int amount, bool diamonds) {
		PlayGamesPlatform.Instance.IncrementAchievement (achiString, amount, (bool success) => {
			// After a currency backup increment lands, the matching restore runs, so the step
			// count it reads already includes this push; a failed push puts its steps back.
			if (achiString == "CgkIs5rzwI8fEAIQEA") {
				if (success) {
					LoadDiamonds ();
				} else {
					PlayerPrefs.SetInt ("DiaConvToPush", PlayerPrefs.GetInt ("DiaConvToPush") + amount);
				}
			}
			if (achiString == "CgkIs5rzwI8fEAIQEQ") {
				if (success) {
					LoadCoins ();
				} else {
					PlayerPrefs.SetInt ("CoiConvToPush", PlayerPrefs.GetInt ("CoiConvToPush") + amount);
				}
			}
		});
	}

	public void CompleteAchievement (string achievementString) {
		if (UnityEngine.Social.localUser.authenticated) {
			Social.ReportProgress (achievementString, 100.0f, (bool success) => { });
		}
	}

	///////////////////////////

	// ACTIVATION

	///////////////////////////

	void Start () {
		// Activate makes Play Games the Social.Active platform that every Social call in this
		// class uses, so it has to run before any of them.
		PlayGamesPlatform.Activate ();
		PlayGamesPlatform.DebugLogEnabled = true;
		// AutoLogin defaults to 1 on first launch. A failed sign-in sets it to 0, so later
		// launches skip the automatic attempt until ToAchievement or ToLeaderboard calls Init.
		if (!PlayerPrefs.HasKey ("AutoLogin")) {
			PlayerPrefs.SetInt ("AutoLogin", 1);
		}
		if (PlayerPrefs.GetInt ("AutoLogin") == 1) {
			Init ();
		}
	}

	public void Init () {
		UnityEngine.Social.localUser.Authenticate (ProcessAuthentication);
	}

    public void ProcessAuthentication (bool success) {
        if (success) {
			PlayerPrefs.SetInt ("AutoLogin", 1);
			// Saving zero adds no new steps but pushes any steps left pending from signed-out
			// sessions, and a push that lands starts the one-time restore.
			instance.SaveDiamonds (0);
			instance.SaveCoins (0);
			endScreenLeaderboardLoggedIn.SetActive (true);
			endScreenLeaderboardLogIn.SetActive (false);
		} else {
			PlayerPrefs.SetInt ("AutoLogin", 0);
			endScreenLeaderboardLoggedIn.SetActive (false);
			endScreenLeaderboardLogIn.SetActive (true);
        }
    }

    public void ToAchievement () {
        // When signed out, this starts sign-in instead of opening the UI, so the player has to tap
        // again after signing in.
        if (!UnityEngine.Social.localUser.authenticated) {
			Init ();
        } else {
			Social.ShowAchievementsUI ();
        }
    }

	/// <summary>
	/// Shows the rows and loads scores when signed in; otherwise it shows the log-in prompt.
	/// </summary>
	internal void DoLoadLeaderboard () {
		if (UnityEngine.Social.localUser.authenticated) {
			endScreenLeaderboardLoggedIn.SetActive (true);
			endScreenLeaderboardLogIn.SetActive (false);
			DisplayLeaderboard ();
		} else {
			endScreenLeaderboardLoggedIn.SetActive (false);
			endScreenLeaderboardLogIn.SetActive (true);
		}
	}

	public void ToLeaderboard () {
        if (!UnityEngine.Social.localUser.authenticated) {
			Init ();
        } else {
			Social.ShowLeaderboardUI ();
        }
    }

	public void SaveDiamonds (int amountOfDiamonds) {
		// Diamonds are backed up in steps of 25 using integer division, so remainders are lost: 60
		// diamonds add 2 steps and 10 diamonds add none.
		int valuesDivisibleBy25 = amountOfDiamonds / 25;
		// DiaConvToPush holds steps not yet sent. DiaBoThisIns counts every step this install
		// produced, sent or not, so LoadDiamonds can subtract it from the server total.
		PlayerPrefs.SetInt ("DiaConvToPush", (PlayerPrefs.GetInt ("DiaConvToPush") + valuesDivisibleBy25));
		PlayerPrefs.SetInt ("DiaBoThisIns", (PlayerPrefs.GetInt ("DiaBoThisIns")) + valuesDivisibleBy25);
		if (UnityEngine.Social.localUser.authenticated) {
			int stepsToPush = PlayerPrefs.GetInt ("DiaConvToPush");
			// Cleared while the increment is under way, so no step is pushed twice; a failed push
			// puts them back.
			PlayerPrefs.SetInt ("DiaConvToPush", 0);
			AddToAchievement ("CgkIs5rzwI8fEAIQEA", stepsToPush, true);
		}
    }

	public void SaveCoins (int amountOfCoins) {
		// Uses the same scheme as SaveDiamonds with 50 coins per step: 150 coins give 3 steps and
		// 49 give none.
		int valuesDivisibleBy50 = amountOfCoins / 50;
		PlayerPrefs.SetInt ("CoiConvToPush", (PlayerPrefs.GetInt ("CoiConvToPush") + valuesDivisibleBy50));
		PlayerPrefs.SetInt ("CoiBoThisIns", (PlayerPrefs.GetInt ("CoiBoThisIns")) + valuesDivisibleBy50);
		if (UnityEngine.Social.localUser.authenticated) {
			int stepsToPush = PlayerPrefs.GetInt ("CoiConvToPush");
			PlayerPrefs.SetInt ("CoiConvToPush", 0);
			AddToAchievement ("CgkIs5rzwI8fEAIQEQ", stepsToPush, true);
		}
	}

	public void LoadDiamonds () {
		// DiaRestore makes this run at most once per install, even though every diamond push that
		// lands triggers it.
		if (UnityEngine.Social.localUser.authenticated && PlayerPrefs.GetInt ("DiaRestore") == 0) {
			PlayerPrefs.SetInt ("DiaRestore", 1);
			// Server steps minus this install's steps leaves the steps from earlier installs. With
			// 10 steps on the achievement and 4 made here, 6 × 25 = 150 diamonds are credited.
			int achiSteps = PlayGamesPlatform.Instance.GetAchievement ("CgkIs5rzwI8fEAIQEA").CurrentSteps;
			int diaThisInstall = PlayerPrefs.GetInt ("DiaBoThisIns");
			int diamondsToAdd = achiSteps - diaThisInstall;
			GameManager.instance.ModifySpecialCurrency (diamondsToAdd * 25);
		}
	}

	/// <summary>
	/// Works the same as LoadDiamonds, using the coin achievement, the CoiRestore flag,
	/// CoiBoThisIns and 50 coins per step.
	/// </summary>
	public void LoadCoins () {
		if (UnityEngine.Social.localUser.authenticated && PlayerPrefs.GetInt ("CoiRestore") == 0) {
			PlayerPrefs.SetInt ("CoiRestore", 1);
			int achiSteps = PlayGamesPlatform.Instance.GetAchievement ("CgkIs5rzwI8fEAIQEQ").CurrentSteps;
			int coiThisInstall = PlayerPrefs.GetInt ("CoiBoThisIns");
			int coinsToAdd = achiSteps - coiThisInstall;
			GameManager.instance.ModifyCurrency (coinsToAdd * 50);
		}
	}

	/// <summary>
	/// Sends two independent requests whose callbacks can arrive in either order. One fetches the
	/// top scores for the three rows; the other, player-centred, fetches the player's own score and
	/// rank. Either callback can hide the loading object.
	/// </summary>
	private void DisplayLeaderboard () {
		endScreenHiscoresLoadingObject.SetActive (true);
		PlayGamesPlatform.Instance.LoadScores (
			"CgkIs5rzwI8fEAIQEg",
			leaderboardStart,
			scoresToDisplay,
			leaderboardType,
			leaderboardTimeSpan,
			(LeaderboardScoreData data) => {
				List<string> userIDs = new List<string>();

				Dictionary<string, IScore> userScores = new Dictionary<string, IScore>();
				for (int i = 0; i < data.Scores.Length; i++){
					IScore thisScore = data.Scores[i];
					userIDs.Add(thisScore.userID);
					userScores[thisScore.userID] = thisScore;
				}

				Dictionary<string, string> userNames = new Dictionary<string, string>();
				// Scores come back with user IDs only, so the names are fetched in a second call
				// before any row is filled.
				Social.LoadUsers(userIDs.ToArray(), (users) => {
					for (int i = 0; i < users.Length; i++){
						userNames[users[i].id] = users[i].userName;
					}
					for (int i = 0; i < data.Scores.Length; i++){
						IScore thisScore = data.Scores[i];
						// A player the user lookup did not return is shown without a name.
						string userName = userNames.ContainsKey (thisScore.userID) ? userNames[thisScore.userID] : string.Empty;
						// Only indexes 0 to 2 have rows; a fourth or fifth score is read and
						// skipped.
						if(i == 0){
							endScreenLeaderboardScoreText1.text = thisScore.value.ToString ();
							endScreenLeaderboardUsernameText1.text = userName;
						}
						if(i == 1){
							endScreenLeaderboardScoreText2.text = thisScore.value.ToString ();
							endScreenLeaderboardUsernameText2.text = userName;
						}
						if(i == 2){
							endScreenLeaderboardScoreText3.text = thisScore.value.ToString ();
							endScreenLeaderboardUsernameText3.text = userName;
						}
						// This runs inside the loop, so if no scores come back this callback never
						// hides the loading object.
						endScreenHiscoresLoadingObject.SetActive (false);
					}
				});
			});

		PlayGamesPlatform.Instance.LoadScores (
			"CgkIs5rzwI8fEAIQEg",
			LeaderboardStart.PlayerCentered,
			1,
			LeaderboardCollection.Public,
			LeaderboardTimeSpan.AllTime,
			(LeaderboardScoreData data) => {
				// A player who has never posted a score has no score or rank to show.
				if (data.PlayerScore == null) {
					endScreenHiscoresLoadingObject.SetActive (false);
					return;
				}
				endScreenLeaderboardMyScoreText.text = data.PlayerScore.value + string.Empty;
				int thisPlayerRank = data.PlayerScore.rank;
				// Ranks under 1000 show as "742."; larger ranks collapse into buckets, for example
				// 1500 shows ">1k" and 250000 shows ">100k".
				if(thisPlayerRank < 1000){
					endScreenLeaderboardMyPositionText.text = thisPlayerRank + ".";
				}else if(thisPlayerRank < 10000){
					endScreenLeaderboardMyPositionText.text = ">1k";
				}else if(thisPlayerRank < 100000){
					endScreenLeaderboardMyPositionText.text = ">10k";
				}else if(thisPlayerRank < 1000000){
					endScreenLeaderboardMyPositionText.text = ">100k";
				}else{
					endScreenLeaderboardMyPositionText.text = ">1M";
				}
				endScreenHiscoresLoadingObject.SetActive (false);
			});
	}
}
