/*
 * Checks the rules under play: how the obstacle pool is capped, how rows are placed and which
 * levels they mix at each distance, and how runes reset at 5 in the morning local time. It also
 * covers which deaths show interstitials and the rewarded offer, how the high score is saved and
 * sent, and how steering turns back from a hard tilt. Each test builds its own scene through Play
 * or Scene and runs frames or calls the terrain and game manager directly. The time-zone test
 * changes the TZ variable and restores it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ads;
using GooglePlayGames;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that play rests on, related cases grouped.
/// </summary>
public class RuleTests
{
    [Fact]
    public void Pool_PastMaxPrefabsMovesItsOwnGroupsAndDropsTheOneItMoves()
    {
        Scene scene = Play.Returning();
        // With six rows of five groups, 30 groups are made. The pool is expected to stay at 9
        // distinct groups, with 9 children under obstacleParent.
        scene.terrain.maxPrefabs = 9;
        Play.Begin(scene);
        scene.ui.distance = 400;

        for (int row = 0; row < 6; row++)
        {
            scene.terrain.CreateObstacle();
        }

        List<GameObject> pool = scene.Pool;
        Assert.Equal(9, pool.Count);
        Assert.Equal(9, pool.Distinct().Count());
        Assert.Equal(9, scene.terrain.obstacleParent.transform.childCount);
    }

    [Fact]
    public void Rows_FiveGroupsCentredOnThePlayerMixedByTheDistanceBand()
    {
        Scene scene = Play.Returning();
        scene.terrain.maxPrefabs = 1000;
        scene.player.transform.position = new Vector3(7, -50, 0);
        // Each pair gives a distance and the levels its rows should mix. The level is read as the
        // sixth character of each group's name, so at 600 the added groups should use 1, 2 and 3,
        // and nothing else.
        var bands = new (int distance, string levels)[] { (100, "1"), (250, "12"), (600, "123"), (1000, "23"), (1500, "234"), (1501, "34") };

        foreach (var (distance, levels) in bands)
        {
            scene.ui.distance = distance;
            int before = scene.Pool.Count;
            for (int row = 0; row < 8; row++)
            {
                scene.terrain.CreateObstacle();
            }

            List<GameObject> added = scene.Pool.Skip(before).ToList();
            Assert.Equal(levels, string.Concat(added.Select(g => g.name[5]).Distinct().OrderBy(c => c)));
            // With the player at x = 7, the five groups of the first row should sit 10 apart
            // around that x (from -13 to 27) and 30 below the player at y = -80.
            Assert.Equal(new float[] { -13, -3, 7, 17, 27 }, added.Take(5).Select(g => g.transform.position.x));
            Assert.All(added.Take(5), g => Assert.Equal(-80, g.transform.position.y));
        }
    }

    [Fact]
    public void Runes_ANewDayResetsThemFromFiveInTheMorning()
    {
        DateTime yesterday = DateTime.Now.AddDays(-1);
        Scene scene = Play.Launch(false, ("lastRuneDay", yesterday.Day), ("lastRuneMonth", yesterday.Month),
            ("obtainedRune1", 1), ("todaysMissionAlreadyCompleted", 1), ("RuneRewardObtained", 1));

        // Runes from yesterday are kept only before 5 in the morning. At 3 o'clock, kept is 1; at
        // 9 o'clock, kept is 0 and every saved value is cleared.
        int kept = DateTime.Now.Hour > 4 ? 0 : 1;
        Assert.Equal(kept, scene.runes.obtainedRunes[0]);
        Assert.Equal(kept, PlayerPrefs.GetInt("obtainedRune1"));
        Assert.Equal(kept, PlayerPrefs.GetInt("todaysMissionAlreadyCompleted"));
        Assert.Equal(kept, PlayerPrefs.GetInt("RuneRewardObtained"));
    }

    [Fact]
    public void Runes_CollectedBeforeFiveBelongToThePreviousDay()
    {
        string zone = Environment.GetEnvironmentVariable("TZ");
        // Finds the smallest offset from -12 that puts the local hour between 0 and 3. For
        // example, at 10 UTC the offset rises from -12 (hour 22) to -7 (hour 3).
        int ahead = -12;
        while ((DateTime.UtcNow.Hour + ahead + 24) % 24 > 3) ahead++;
        try
        {
            ClockAhead(ahead);
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "tutorialShown=1\nsecondTutorialShown=1\nobtainedRune1=1\nobtainedRune2=1\nobtainedRune3=1\n");
            var scene = new Scene(file, 1);
            Engine.Frame(Scene.FrameTime);
            scene.runes.chanceToSpawnRuneIfPossible = 100;
            Play.Begin(scene);
            Scene.Run(0.1f);
            Play.Touch(scene, "Runa_03");
            Assert.Equal(1, PlayerPrefs.GetInt("obtainedRune4"));

            // Moves the local clock to 5 the same morning. For example, a local hour of 3 with an
            // offset of -7 gives -7 + 5 - 3 = -5, that is, 10 - 5 = 5 local. Runes taken before
            // five count for the previous day, so they are all reset.
            ClockAhead(ahead + 5 - DateTime.Now.Hour);
            scene = new Scene(file, 1);
            Engine.Frame(Scene.FrameTime);
            Assert.Equal(new[] { 0, 0, 0, 0 }, scene.runes.obtainedRunes);
        }
        finally
        {
            Environment.SetEnvironmentVariable("TZ", zone);
            TimeZoneInfo.ClearCachedData();
        }
    }

    /// <summary>Sets the local clock this many hours ahead of UTC.</summary>
    static void ClockAhead(int hours)
    {
        // POSIX Etc zones invert the sign: Etc/GMT-3 is three hours ahead of UTC.
        Environment.SetEnvironmentVariable("TZ", "Etc/GMT" + (hours > 0 ? "-" : "+") + Math.Abs(hours));
        TimeZoneInfo.ClearCachedData();
    }

    [Fact]
    public void AdCycle_StandardThenRewardedOfferForOneToFiftyPointsThenInterstitial()
    {
        Scene scene = Play.Returning();
        // Each index is one death. It holds the points set before the death, whether the rewarded
        // offer should show, and the running count of interstitials expected since the start.
        int[] points = { 1, 0, 1, 1, 50, 1, 1, 51 };
        bool[] offered = { false, false, false, false, true, false, false, false };
        int[] interstitials = { 0, 0, 1, 1, 1, 2, 2, 2 };
        int shownBefore = Advertisement.Shown.Count;

        for (int death = 0; death < points.Length; death++)
        {
            Play.Begin(scene);
            Scene.Run(0.1f);
            scene.ui.pointsThisGame = points[death];
            Play.Touch(scene, "Rock");
            Scene.Run(1.3f);
            // On every third death (indices 2 and 5), the new interstitial is not yet shown at 1.3
            // seconds after the death, but it is shown by 1.5 seconds.
            Assert.Equal(interstitials[death] - (death % 3 == 2 ? 1 : 0), Advertisement.Shown.Count - shownBefore);
            Scene.Run(0.2f);

            Assert.Equal(interstitials[death], Advertisement.Shown.Count - shownBefore);
            Assert.Contains("GameOver", scene.PanelsShown());
            Assert.Equal(offered[death], scene.PanelsShown().Contains("RewardedAdOffer"));
            scene.gameManager.RestartAfterGameOver();
            Scene.Run(2.1f);
        }
    }

    [Fact]
    public void AdCycle_DeathsThatSkipItStillCountAndTheNextOddCountShowsTheInterstitial()
    {
        Scene scene = Play.Returning(false, ("lastRuneDay", DateTime.Now.Day), ("lastRuneMonth", DateTime.Now.Month),
            ("obtainedRune1", 1), ("obtainedRune2", 1), ("obtainedRune3", 1));
        scene.runes.chanceToSpawnRuneIfPossible = 100;
        int shownBefore = Advertisement.Shown.Count;

        for (int death = 1; death <= 5; death++)
        {
            Play.Begin(scene);
            Scene.Run(0.1f);
            // Only the third death collects the fourth rune and shows RuneReward.
            if (death == 3) Play.Touch(scene, "Runa_03");
            Play.Touch(scene, "Rock");
            Scene.Run(1.5f);
            Assert.Equal(death == 3, scene.PanelsShown().Contains("RuneReward"));
            scene.gameManager.RestartAfterGameOver();
            Scene.Run(2.1f);
        }

        // Over five deaths, only one interstitial is expected, and gameOverNumber ends back at 0.
        Assert.Equal(1, Advertisement.Shown.Count - shownBefore);
        Assert.Equal(0, scene.ui.gameOverNumber);
    }

    [Fact]
    public void HighScore_BeatenIsSavedAndSentWhenSignedIn_MatchedAndLowerAreNotSaved()
    {
        foreach (bool offline in new[] { false, true })
        {
            Scene scene = Play.Returning(offline, ("HighScore", 5));
            // Each tuple gives the points for the run, the high score expected to be saved, and
            // the expected record text, against a saved 5.
            foreach (var (points, saved, record) in new[] { (4, 5, ""), (5, 5, "Record matched!"), (6, 6, "New record!") })
            {
                scene.ui.pointsThisGame = points;
                scene.gameManager.RestartAfterGameOver();

                Assert.Equal(saved, PlayerPrefs.GetInt("HighScore"));
                Assert.Equal(record, scene.ui.recordText.text);
                Assert.Equal(saved.ToString(), scene.ui.highScoreText.text);
            }

            // Only the beaten score of 6 is sent to the leaderboard, and nothing is sent when the
            // player is offline.
            Assert.Equal(offline ? new string[0] : new[] { "score 6 to LEADERBOARD_HIGHSCORE_ID" }, PlayGamesPlatform.Instance.Sent);
        }
    }

    [Fact]
    public void Steering_AHardTurnAgainstTheSlideTurnsAtItsOwnSpeedOnlyAtTheScreensEdge()
    {
        // After 3 seconds held at the right edge (1080), the pointer moves to 0 or 100. After a
        // quarter second, the tilt should fall in the given range: 10 to 30 degrees at the edge,
        // and 50 to 65 degrees at 100.
        foreach (var (pointer, fastest, slowest) in new[] { (0f, 10f, 30f), (100f, 50f, 65f) })
        {
            Scene scene = Play.Returning();
            scene.player.rotationSpeed = 50;
            Play.Slide(scene);
            Engine.Pointer(1080);
            Scene.Run(3f);

            Engine.Pointer(pointer);
            Scene.Run(0.25f);

            Assert.InRange(scene.player.transform.rotation.eulerAngles.z, fastest, slowest);
        }
    }
}
