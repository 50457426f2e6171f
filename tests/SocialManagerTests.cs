/*
 * Checks how the social layer signs in, reports to PlayGamesPlatform.Instance, fills the
 * end-screen leaderboard and backs up currency as achievement steps. Sign-in success is switched
 * on the platform instance before Start or Init, and tests read back its achievements, its score
 * list for user "local" and the shared log. The backup tests show the step scale: one diamond step
 * stands for 25 diamonds and one coin step for 50 coins, with remainders dropped. Steps held while
 * signed out, or while increments fail, are pushed at the next successful Init, and on a new
 * install the steps of earlier installs are added to the wallet once.
 */
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class SocialManagerTests : SceneTest {

	/// <summary>
	/// The IDs are used as given; the constant names say which backup or board each one is.
	/// </summary>
	const string DiamondBackup = "CgkIs5rzwI8fEAIQEA";
	const string CoinBackup = "CgkIs5rzwI8fEAIQEQ";
	const string HiscoreBoard = "CgkIs5rzwI8fEAIQEg";

	static int Steps (string achievement) {
		return PlayGamesPlatform.Instance.GetAchievement (achievement).CurrentSteps;
	}

	static long Score (string board) {
		// Only the entry that the local player reported counts; rival entries for the same board
		// are skipped.
		return PlayGamesPlatform.Instance.scores.Find (score => score.leaderboardID == board && score.userID == "local").value;
	}

	void PlayRound (int eliminations) {
		scene.gameManager.StartGame ();
		for (int i = 0; i < eliminations; i++) {
			// Each call with 0 adds one elimination to the round.
			scene.gameManager.HandleKillFeed (0);
		}
		scene.gameManager.EndGame ();
	}

	[Fact]
	public void FailedSignInShowsLogInAndStopsAutoSignInUntilTheSignInThatPushesHeldSteps () {
		PlayGamesPlatform.Instance.signInSucceeds = false;
		Start ();
		Assert.True (scene.socialManager.endScreenLeaderboardLogIn.activeSelf);
		Assert.False (scene.socialManager.endScreenLeaderboardLoggedIn.activeSelf);
		// A failed sign-in clears AutoLogin, so the second Start below doesn't sign in on its own.
		Assert.Equal (0, PlayerPrefs.GetInt ("AutoLogin"));
		PlayGamesPlatform.Instance.signInSucceeds = true;
		Start ();
		Assert.False (Social.localUser.authenticated);
		UnityPurchasing.storePays = true;
		scene.purchases.Purchase50diamonds ();
		scene.purchases.PurchaseCoinPack1 ();
		// Signed out, the purchases' backup steps are held locally rather than sent.
		Assert.Equal (0, Steps (DiamondBackup));
		scene.socialManager.Init ();
		Assert.True (scene.socialManager.endScreenLeaderboardLoggedIn.activeSelf);
		Assert.False (scene.socialManager.endScreenLeaderboardLogIn.activeSelf);
		// Init signs in and pushes the held steps: the 50-diamond purchase gives 1 step, the coin
		// pack 10.
		Assert.Equal (1, Steps (DiamondBackup));
		Assert.Equal (10, Steps (CoinBackup));
		Assert.Equal (1, PlayerPrefs.GetInt ("AutoLogin"));
	}

	[Fact]
	public void RoundEndCompletesTheHiscoreThresholdsReachedAndAddsTheKillsToEveryKillAchievement () {
		Start ();
		PlayRound (6);
		// Only three achievements receive progress: one completed at 100, and the two kill
		// achievements, each raised by the round's 6 kills.
		Assert.Equal (3, PlayGamesPlatform.Instance.achievementProgress.Count);
		Assert.Equal (100, PlayGamesPlatform.Instance.achievementProgress["CgkIs5rzwI8fEAIQDA"]);
		Assert.Equal (6, Steps ("CgkIs5rzwI8fEAIQBA"));
		Assert.Equal (6, Steps ("CgkIs5rzwI8fEAIQCQ"));
	}

	[Fact]
	public void AchievementAndLeaderboardButtonsSignInWhenSignedOutAndShowTheirViewWhenSignedIn () {
		PlayGamesPlatform.Instance.signInSucceeds = false;
		Start ();
		scene.socialManager.ToAchievement ();
		scene.socialManager.ToLeaderboard ();
		// Splitting on a phrase gives one more part than matches, so 4 means three failures: the
		// one from Start and one for each button.
		Assert.Equal (4, log.ToString ().Split ("sign-in failed").Length);
		Assert.DoesNotContain ("UI", log.ToString ());
		PlayGamesPlatform.Instance.signInSucceeds = true;
		scene.socialManager.ToLeaderboard ();
		// The press that signs in doesn't open the view; only the presses after it do.
		Assert.True (Social.localUser.authenticated);
		Assert.DoesNotContain ("UI", log.ToString ());
		scene.socialManager.ToAchievement ();
		scene.socialManager.ToLeaderboard ();
		Assert.Contains ("ShowAchievementsUI", log.ToString ());
		Assert.Contains ("ShowLeaderboardUI", log.ToString ());
	}

	[Fact]
	public void RoundEndReportsTheRoundHiscoreTheLifetimeKillsAndTheLevel () {
		Start ();
		PlayerPrefs.SetInt (DataManager.KillsSFS, 40);
		GameManager.playerLevel = 7;
		PlayRound (3);
		Assert.Equal (3, Score (HiscoreBoard));
		// The kills board gets the lifetime total, 40 stored plus 3 this round; the level board
		// gets playerLevel.
		Assert.Equal (43, Score ("CgkIs5rzwI8fEAIQAw"));
		Assert.Equal (7, Score ("CgkIs5rzwI8fEAIQAg"));
		// The Apple path picks its board from the name: "Hiscore", "Kills" or "Level".
		scene.socialManager.AddHiscoreToLeaderboardApple (11, "Hiscore");
		scene.socialManager.AddHiscoreToLeaderboardApple (12, "Kills");
		scene.socialManager.AddHiscoreToLeaderboardApple (13, "Level");
		Assert.Equal (11, Score ("silohiscore"));
		Assert.Equal (12, Score ("siloelims"));
		Assert.Equal (13, Score ("silolevel"));
	}

	[Fact]
	public void EndScreenShowsTheTopThreeAndThePlayersScoreAndRank () {
		PlayGamesPlatform.Instance.scores.Add (new PlayGamesScore (HiscoreBoard, "ann", 9));
		PlayGamesPlatform.Instance.scores.Add (new PlayGamesScore (HiscoreBoard, "bob", 7));
		PlayGamesPlatform.Instance.scores.Add (new PlayGamesScore (HiscoreBoard, "cy", 1));
		PlayGamesPlatform.Instance.profiles.Add (new PlayGamesUserProfile ("ann", "Ann"));
		PlayGamesPlatform.Instance.profiles.Add (new PlayGamesUserProfile ("bob", "Bob"));
		PlayGamesPlatform.Instance.profiles.Add (new PlayGamesUserProfile ("cy", "Cy"));
		Start ();
		PlayRound (4);
		SocialManager social = scene.socialManager;
		Assert.True (social.endScreenLeaderboardLoggedIn.activeSelf);
		// The round's 4 beats Cy's 1, so the player takes third place in the top three and Cy
		// drops out.
		Assert.Equal ("Ann 9 Bob 7 You 4", social.endScreenLeaderboardUsernameText1.text + " " + social.endScreenLeaderboardScoreText1.text + " " + social.endScreenLeaderboardUsernameText2.text + " " + social.endScreenLeaderboardScoreText2.text + " " + social.endScreenLeaderboardUsernameText3.text + " " + social.endScreenLeaderboardScoreText3.text);
		Assert.Equal ("4", social.endScreenLeaderboardMyScoreText.text);
		Assert.Equal ("3.", social.endScreenLeaderboardMyPositionText.text);
		Assert.False (social.endScreenHiscoresLoadingObject.activeSelf);
	}

	[Fact]
	public void RankTextIsExactUnderAThousandThenShownInBuckets () {
		int[] ranks = { 999, 1000, 10000, 100000, 1000000 };
		string[] texts = { "999.", ">1k", ">10k", ">100k", ">1M" };
		PlayGamesPlatform.Instance.profiles.Add (new PlayGamesUserProfile ("rival", "Rival"));
		Start ();
		int others = 0;
		for (int i = 0; i < ranks.Length; i++) {
			// others continues from the previous pass, so only the gap is added: each rival scores
			// 1 and ranks above the player's 0, placing the player at exactly ranks[i].
			for (; others < ranks[i] - 1; others++) {
				PlayGamesPlatform.Instance.scores.Add (new PlayGamesScore (HiscoreBoard, "rival", 1));
			}
			scene.gameManager.EndGame ();
			Assert.Equal (texts[i], scene.socialManager.endScreenLeaderboardMyPositionText.text);
		}
	}

	[Fact]
	public void PurchasedCurrencyIsBackedUpAndTheNextInstallRestoresIt () {
		Start ();
		UnityPurchasing.storePays = true;
		scene.purchases.Purchase250diamonds ();
		scene.purchases.PurchaseCoinPack2 ();
		// 250 diamonds make 5 steps and the coin pack 25; at 25 and 50 per step, the new install
		// below restores 125 and 1250.
		Assert.Equal (5, Steps (DiamondBackup));
		Assert.Equal (25, Steps (CoinBackup));
		PlayerPrefs.DeleteAll ();
		Start ();
		Assert.Equal ("125", scene.gameManager.specialCurrencyText.text);
		Assert.Equal ("1250", scene.gameManager.currencyText.text);
	}

	[Fact]
	public void BackupDropsRemaindersKeepsFailedPushesAndARestoreAddsOnlyEarlierInstallsStepsOnce () {
		Start ();
		scene.socialManager.SaveDiamonds (74);
		scene.socialManager.SaveCoins (99);
		scene.socialManager.SaveCoins (149);
		// 74 diamonds give 2 steps with 24 dropped; 99 and 149 coins give 1 and 2 coin steps.
		Assert.Equal (2, Steps (DiamondBackup));
		Assert.Equal (3, Steps (CoinBackup));
		PlayerPrefs.DeleteAll ();
		PlayGamesPlatform.Instance.signInSucceeds = false;
		Start ();
		scene.socialManager.SaveDiamonds (50);
		scene.socialManager.SaveCoins (50);
		PlayGamesPlatform.Instance.signInSucceeds = true;
		// Signed in, but the increments fail, so the held 50 diamonds and 50 coins stay queued for
		// the next Init.
		PlayGamesPlatform.Instance.incrementsSucceed = false;
		scene.socialManager.Init ();
		PlayGamesPlatform.Instance.incrementsSucceed = true;
		scene.socialManager.Init ();
		// 2 + 2 diamond steps and 3 + 1 coin steps once the retry succeeds.
		Assert.Equal (4, Steps (DiamondBackup));
		Assert.Equal (4, Steps (CoinBackup));
		// The restore counts only the earlier install's steps, 2 × 25 and 3 × 50, and the second
		// Init doesn't add them again.
		Assert.Equal ("50", scene.gameManager.specialCurrencyText.text);
		Assert.Equal ("150", scene.gameManager.currencyText.text);
		scene.socialManager.SaveDiamonds (25);
		Assert.Equal (5, Steps (DiamondBackup));
		// A later push raises the steps but restores nothing.
		Assert.Equal ("50", scene.gameManager.specialCurrencyText.text);
	}
}
