using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// One test a job of the game, played through the host's scenes and commands from the menu,
/// then the rules that the jobs rest on. The scripts keep statics, so these run one at a time in one class.
/// </summary>
public class JobTests : IDisposable
{
    readonly string prefs = Path.GetTempFileName();
    readonly StringWriter printed = new StringWriter();

    public JobTests()
    {
        Environment.SetEnvironmentVariable("GOLF_PLAYERPREFS", prefs);
        Environment.SetEnvironmentVariable("GOLF_SIGNIN", null);
        Unibiller.storeAnswersPaid = false;
        Social.Active = null;
        PlayGamesPlatform.Instance.scores.Clear();
        PlayGamesPlatform.Instance.achievements.Clear();
        Console.SetOut(printed);
        Host.Start();
    }

    public void Dispose() => File.Delete(prefs);

    static MainMenu Menu => Host.menu;
    static GamePlayMedium Play => Host.course;

    static void Run(params string[] lines)
    {
        foreach (var line in lines) Host.Command(line);
    }

    int Count(string text) => printed.ToString().Split('\n').Count(line => line.Contains(text));
    static bool Shown(GameObject panel) => panel.GetComponent<CanvasGroup>().alpha == 1;
    static string Slot(int i) => Play.scoreTexts[i].GetComponent<Text>().text;
    static Transform Tee(int hole) => GameObject.FindGameObjectsWithTag("HoleStart").Single(g => g.name == $"HoleStart{hole:00}").transform;
    static float Heading(Transform t) => MathF.Atan2((t.rotation * Vector3.forward).x, (t.rotation * Vector3.forward).z) * 180 / MathF.PI;

    static void Course(int course) => Run("tap Play", $"tap SelectMode {course}", "tap LoadNormal", "wait 1");

    /// <summary>Sinks n holes, the first aces of them in one shot and the others in two.</summary>
    static void Holes(int n, int aces = 0)
    {
        for (var i = 0; i < n; i++)
        {
            Run("tap powerFunction", "tap powerFunction");
            if (i >= aces) Run("tap powerFunction", "tap powerFunction");
            Run("hole", "wait 2.6");
        }
    }

    static float Turn(float seconds)
    {
        var before = Heading(Play.ball.transform);
        Run($"wait {seconds}");
        return (Heading(Play.ball.transform) - before + 540) % 360 - 180;
    }

    [Fact]
    public void StartSignsInAndHidesTheBoughtRemoveAdsButton()
    {
        Assert.Same(PlayGamesPlatform.Instance, Social.Active);
        Assert.True(Social.localUser.authenticated);
        Assert.True(Menu.removeadsbutton.gameObject.activeSelf);
        PlayerPrefs.SetInt("showAds", 1);
        Host.Start();
        Assert.False(Menu.removeadsbutton.gameObject.activeSelf);
    }

    [Fact]
    public void PlayShowsCoursesAndSelectModePicksOne()
    {
        Run("tap Play");
        Assert.True(Shown(Menu.selectCoursePanel));
        Run("tap SelectMode 2");
        Assert.Equal(2, Menu.course);
        Assert.True(Shown(Menu.selectModePanel));
        Assert.False(Shown(Menu.selectCoursePanel));
    }

    [Fact]
    public void LoadNormalStartsTheChosenCourseAtHole1OrReloadsTheMenu()
    {
        var menu = Menu;
        Run("tap LoadNormal");
        Assert.NotSame(menu, Menu);
        Course(1);
        Assert.IsType<GamePlayEasy>(Play);
        Assert.Equal("1", Play.holeNumberText.text);
        Assert.Equal(Tee(1).position, Play.ball.position);
    }

    [Fact]
    public void PracticeReplaysTheChosenHoleUnscored()
    {
        Run("tap Play", "tap SelectMode 2", "tap Practice");
        Assert.True(Shown(Menu.holesPanel));
        Run("tap practiceHole 4", "wait 1");
        Assert.Equal("5", Play.holeNumberText.text);
        Assert.Equal(Tee(5).position, Play.ball.position);
        Holes(1, 1);
        Assert.Equal("5", Play.holeNumberText.text);
        Assert.Equal(Tee(5).position, Play.ball.position);
        Assert.False(Play.scoreCard.activeSelf);
        Assert.All(Play.scoreTexts, slot => Assert.Equal("", slot.GetComponent<Text>().text));
        Assert.Equal("", Play.totalScoreText.text);
    }

    [Fact]
    public void RecordsNeedSignInAndShowWhatWasReported()
    {
        Run("tap Records", "tap showLeaderboards", "tap showAchievements");
        Assert.True(Shown(Menu.recordsPanel));
        Assert.Equal(1, Count("Leaderboards:"));
        Assert.Equal(1, Count("Achievements:"));
        Environment.SetEnvironmentVariable("GOLF_SIGNIN", "decline");
        Run("tap SignIn");
        Assert.False(Shown(Menu.recordsPanel));
        Assert.Equal(1, Count("Login failed"));
        Run("tap Records");
        Assert.True(Shown(Menu.loginPanel));
    }

    [Fact]
    public void RateAndMoreOpenTheStorePages()
    {
        Run("tap Rate", "tap More");
        Assert.Equal(2, Count("Application.OpenURL: market://"));
    }

    [Fact]
    public void BackKeyAsksToQuitAndNoHidesEveryPanel()
    {
        Run("tap Play", "key Escape");
        Assert.True(Shown(Menu.quitPanel));
        Run("tap No");
        Assert.False(Shown(Menu.quitPanel));
        Assert.False(Shown(Menu.selectCoursePanel));
        Run("tap Yes");
        Assert.True(Engine.quit);
        Engine.quit = false;
        Run("tap Quit");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void RemoveAdsFailsWhileTheStoreAnswersUnpaid()
    {
        Run("tap RemoveAds");
        Assert.True(Menu.removeadsbutton.gameObject.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("showAds"));
    }

    [Fact]
    public void TheBallStandsOnHole1sTee()
    {
        Course(2);
        Assert.IsType<GamePlayMedium>(Play);
        Assert.Equal(Tee(1).position, Play.ball.position);
        Assert.Equal(Tee(1).rotation, Play.ball.rotation);
        Assert.Equal(("1", "2", "0"), (Play.holeNumberText.text, Play.parText.text, Play.scoreText.text));
    }

    [Fact]
    public void AimTurnsFasterWhileHeldUpTo1Point5DegreesAStep()
    {
        Course(2);
        Run("tap aimLeftfnc true");
        var first = Turn(1);
        Assert.InRange(first, -7f, -6f);
        Assert.True(Turn(1) < first);
        Run("wait 6");
        Assert.Equal(-75.25f, Turn(1), 0.5f);
        Run("tap aimLeftfnc false", "tap aimRightfnc true");
        Assert.Equal(-first, Turn(1), 0.1f);
    }

    [Fact]
    public void SecondPowerTapShootsAlongTheFacingAndTapsWhileRollingAreIgnored()
    {
        Course(2);
        Run("tap powerFunction", "wait 1");
        Assert.Equal(0.41f, Play.powerBar.fillAmount, 0.01f);
        Run("tap powerFunction");
        var facing = Play.ball.rotation * Vector3.forward;
        var velocity = Play.ball.velocity;
        Assert.True(velocity.magnitude > 1);
        Assert.Equal(0, velocity.x * facing.z - velocity.z * facing.x, 0.01f);
        Assert.Equal("1", Play.scoreText.text);
        Assert.Equal(1, Count("Sound: hit"));
        Run("tap powerFunction", "wait 0.5", "tap powerFunction");
        Assert.Equal(0, Play.powerBar.fillAmount);
        Assert.Equal("1", Play.scoreText.text);
    }

    [Fact]
    public void PowerBarTurnsAt100AndAt0()
    {
        Course(2);
        Run("tap powerFunction", "wait 3");
        var falling = Play.powerBar.fillAmount;
        Run("wait 0.5");
        Assert.True(Play.powerBar.fillAmount < falling);
        Run("wait 2.5");
        var rising = Play.powerBar.fillAmount;
        Run("wait 0.5");
        Assert.True(Play.powerBar.fillAmount > rising);
    }

    [Fact]
    public void ControlsHideWhileTheBallMovesAndReturnHalfASecondAfter()
    {
        Course(2);
        Run("tap powerFunction", "wait 1", "tap powerFunction");
        var aimBlocks = GameObject.FindGameObjectsWithTag("AimBlock").Select(b => b.GetComponent<MeshRenderer>());
        Assert.False(Play.gui.activeSelf);
        Assert.All(aimBlocks, block => Assert.False(block.enabled));
        while (Play.ball.velocity.magnitude > 0.5f) Run("wait 0.02");
        Run("wait 0.4");
        Assert.False(Play.gui.activeSelf);
        Run("wait 0.2");
        Assert.True(Play.gui.activeSelf);
        Assert.All(aimBlocks, block => Assert.True(block.enabled));
    }

    [Fact]
    public void OutOfBoundsReturnsTheBallWithAPenaltyStroke()
    {
        Course(2);
        Run("tap powerFunction", "wait 1", "tap powerFunction", "terrain", "wait 3");
        Assert.True((Play.ball.position - Tee(1).position).magnitude < 1);
        Run("tap powerFunction", "tap powerFunction");
        Assert.Equal("3", Play.scoreText.text);
    }

    [Fact]
    public void HoleInScoresOnceAndStartsTheNextHole()
    {
        Course(2);
        Run("tap powerFunction", "tap powerFunction", "hole", "hole");
        Assert.Equal(1, Count("Sound: ball in hole"));
        Assert.True(Play.scoreCard.activeSelf);
        Assert.Equal(("1", "1"), (Slot(0), Play.totalScoreText.text));
        Run("wait 2.6", "tap switchCamera", "tap switchCamera");
        Assert.Equal(("2", "2"), (Play.holeNumberText.text, Play.parText.text));
        Assert.Equal(Tee(2).position, Play.ball.position);
        Assert.True(Play.holeCameras[1].gameObject.activeSelf);
    }

    [Fact]
    public void RoundEndSavesAndReportsScoresAndAceAchievements()
    {
        Course(2);
        Holes(18, 18);
        Assert.True(Play.playAgainButton.activeSelf);
        Assert.Equal((1, 18), (PlayerPrefs.GetInt("roundsCompleted"), PlayerPrefs.GetInt("aces")));
        var board = PlayGamesPlatform.Instance;
        Assert.Equal(18, board.scores["LEADERBOARD_MEDIUM_HIGH_SCORES_ID"]);
        Assert.Equal(18, board.scores["LEADERBOARD_ACES_ID"]);
        Assert.Equal(1, board.scores["LEADERBOARD_ROUNDS_COMPLETED_ID"]);
        Assert.Equal(new[] { "ACHIEVEMENT_ACE_ID", "ACHIEVEMENT_5_ACES_ID", "ACHIEVEMENT_10_ACES_ID", "ACHIEVEMENT_100_ACES_ID" }.Order(),
            board.achievements.Keys.Order());
        Assert.Equal(18, board.achievements["ACHIEVEMENT_100_ACES_ID"]);

        // A service that answers later, and says no: each score is retried once, and the game goes on.
        var late = new LateRefusals();
        Social.Active = late;
        Run("tap SubmitScores");
        foreach (var answer in late.answers.ToList()) answer(false);
        Assert.Equal(6, late.answers.Count);
    }

    /// <summary>A signed-in service whose score reports fail, answered only when the test says so.</summary>
    class LateRefusals : ISocialPlatform, ILocalUser
    {
        public readonly List<Action<bool>> answers = new List<Action<bool>>();
        public ILocalUser localUser => this;
        public bool authenticated => true;
        public void Authenticate(Action<bool> callback) => callback(true);
        public void ShowAchievementsUI() { }
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) { }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (answers.Count >= 100) throw new InvalidOperationException("the game keeps reporting without waiting for an answer");
            answers.Add(callback);
        }
    }

    [Fact]
    public void AceAchievementsAt25And50()
    {
        PlayerPrefs.SetInt("aces", 49);
        Course(2);
        Holes(18, 1);
        Assert.Equal(100, PlayGamesPlatform.Instance.achievements["ACHIEVEMENT_25_ACES_ID"]);
        Assert.Equal(100, PlayGamesPlatform.Instance.achievements["ACHIEVEMENT_50_ACES_ID"]);
    }

    [Fact]
    public void NothingIsSentWhenSignedOut()
    {
        Environment.SetEnvironmentVariable("GOLF_SIGNIN", "decline");
        Run("tap SignIn");
        Course(2);
        Holes(18, 18);
        Assert.Equal(1, PlayerPrefs.GetInt("roundsCompleted"));
        Assert.Empty(PlayGamesPlatform.Instance.scores);
        Assert.Empty(PlayGamesPlatform.Instance.achievements);
    }

    [Fact]
    public void AdsStartAtHoles8And17AndPlayBeforeHole10AndAtRoundEnd()
    {
        Course(2);
        Holes(7);
        Assert.Equal((1, 0), (Count("Ads: initialised"), Count("Ads: an ad played")));
        Holes(2);
        Assert.Equal((1, 1), (Count("Ads: initialised"), Count("Ads: an ad played")));
        Holes(9);
        Assert.Equal((2, 2), (Count("Ads: initialised"), Count("Ads: an ad played")));
    }

    [Fact]
    public void NoAdsAfter100Rounds()
    {
        PlayerPrefs.SetInt("roundsCompleted", 100);
        Course(2);
        Holes(18);
        Assert.Equal(0, Count("Ads:"));
    }

    [Fact]
    public void PaidRemoveAdsHidesTheButtonSavesTheFlagAndStopsAds()
    {
        Unibiller.storeAnswersPaid = true;
        Run("tap RemoveAds");
        Assert.False(Menu.removeadsbutton.gameObject.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("showAds"));
        Course(2);
        Assert.False(Play.removeadsbutton.gameObject.activeSelf);
        Holes(18);
        Assert.Equal(0, Count("Ads:"));
    }

    [Fact]
    public void PlayAgainClearsTheCardAndStartsHole1()
    {
        Course(2);
        Holes(18);
        Run("tap playAgain");
        Assert.All(Play.scoreTexts, slot => Assert.Equal("", slot.GetComponent<Text>().text));
        Assert.Equal("", Play.totalScoreText.text);
        Assert.False(Play.playAgainButton.activeSelf);
        Run("wait 0.1");
        Assert.Equal("1", Play.holeNumberText.text);
        Assert.Equal(Tee(1).position, Play.ball.position);
    }

    [Fact]
    public void ScorecardTogglesAndCamerasCycle()
    {
        Course(2);
        Run("tap showScorecard");
        Assert.True(Play.scoreCard.activeSelf);
        Run("tap showScorecard");
        Assert.False(Play.scoreCard.activeSelf);
        Run("tap switchCamera");
        Assert.Equal((false, true), (Play.main.gameObject.activeSelf, Play.aerial.gameObject.activeSelf));
        Run("tap switchCamera");
        Assert.Equal((false, true), (Play.aerial.gameObject.activeSelf, Play.holeCameras[0].gameObject.activeSelf));
        Run("tap switchCamera");
        Assert.Equal((true, false), (Play.main.gameObject.activeSelf, Play.holeCameras[0].gameObject.activeSelf));
    }

    [Fact]
    public void BackKeyAsksToQuitAndHomeGoesToTheMenu()
    {
        Course(2);
        Run("key Escape");
        Assert.True(Shown(Play.quitPanel));
        Run("tap No");
        Assert.False(Shown(Play.quitPanel));
        Run("tap Yes");
        Assert.True(Engine.quit);
        Run("tap home");
        Assert.NotNull(Menu);
    }

    [Fact]
    public void RemoveAdsFromTheCourseFailsWhileUnpaid()
    {
        Course(2);
        Run("tap RemoveAds");
        Assert.True(Count("Purchase failed: 904167449") > 0);
        Assert.True(Play.removeadsbutton.gameObject.activeSelf);
    }

    [Fact]
    public void TheAerialCameraCirclesItsTargetFacingIt()
    {
        Course(2);
        Run("tap switchCamera");
        var camera = Play.aerial.transform;
        var target = camera.GetComponent<RotateCamera>().target.position;
        float Around() => MathF.Atan2(camera.position.x - target.x, camera.position.z - target.z) * 180 / MathF.PI;
        var before = Around();
        Run("wait 1");
        Assert.Equal(30, (Around() - before + 360) % 360, 0.5f);
        var toTarget = target - camera.position;
        var facing = camera.rotation * Vector3.forward;
        Assert.True((facing.x * toTarget.x + facing.y * toTarget.y + facing.z * toTarget.z) / toTarget.magnitude > 0.999f);
    }
}
