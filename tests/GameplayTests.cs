/*
 * Drives the game's scripts through whole moments of play. Each test builds a scene through
 * Play.Launch or Play.Returning, with chosen PlayerPrefs values. It then presses the scene's
 * buttons, touches named objects, sets pointer positions and runs frames through Scene.Run. Last,
 * it asserts on positions, the panels shown, saved preferences, and the calls recorded in
 * PlayGamesPlatform.Instance.Sent and GameAnalytics.Events. PlayerPrefs, Engine and the platform
 * instance are static and shared, so Play turns off parallel test runs.
 */
using System;
using System.Linq;
using GameAnalyticsSDK;
using GooglePlayGames;
using UnityEngine;
using Xunit;

/// <summary>
/// One test for each part of the game, driven as a player drives it.
/// </summary>
public class GameplayTests
{
    [Fact]
    public void Launch_SignsInKeepsTheScreenAwakePicksATrackAndShowsTodaysRunes()
    {
        // Saving today's day and month as the last rune date keeps the saved rune. obtainedRune2 =
        // 1 therefore shows up at index 1 of obtainedRunes and brings up the "Rune2" panel.
        // Tutorial is also expected, because tutorialShown is not saved.
        Scene scene = Play.Launch(false, ("lastRuneDay", DateTime.Now.Day), ("lastRuneMonth", DateTime.Now.Month), ("obtainedRune2", 1));

        Assert.True(PlayGamesPlatform.Instance.localUser.authenticated);
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
        Assert.Contains(scene.gameManager.music.clip, scene.gameManager.musicTracks);
        Assert.Equal(new[] { 0, 1, 0, 0 }, scene.runes.obtainedRunes);
        Assert.Equal(new[] { "Menu", "Tutorial", "Rune2" }, scene.PanelsShown().ToArray());
    }

    [Fact]
    public void StartButton_ResetsThePlayerInTheSavedSkinAndShowsTapToPlay()
    {
        Scene scene = Play.Returning(false, ("ActualSkin", 3));
        // Placing the player far from the start first shows that StartGame itself moves the player
        // back to (0, 7, 0).
        scene.player.transform.position = new Vector3(4, -30, 0);

        scene.gameManager.StartGame();
        // After 3.5 seconds of frames, the music is expected to be playing at a volume of at least
        // 0.7.
        Scene.Run(3.5f);

        Assert.Equal(new Vector3(0, 7, 0), scene.player.transform.position);
        // The saved ActualSkin value 3 is expected to become the player's first child. Its name
        // carries Instantiate's "(Clone)" suffix.
        Assert.Equal("Skin3(Clone)", scene.player.transform.GetChild(0).name);
        Assert.Equal(new[] { "TapToPlay" }, scene.PanelsShown().ToArray());
        Assert.True(scene.gameManager.music.isPlaying);
        Assert.True(scene.gameManager.music.volume >= 0.7f);
    }

    [Fact]
    public void GoldenTear_CountsAPointPlaysTheCoinSoundAndIsTaken()
    {
        Scene scene = Play.Returning();
        Play.Begin(scene);
        Scene.Run(0.1f);

        Play.Touch(scene, "GoldenTear");
        Scene.Run(0.1f);

        Assert.Equal(1, scene.ui.pointsThisGame);
        Assert.True(scene.gameManager.coinSFX.isPlaying);
        Assert.Equal("1", scene.ui.goldenTearsText.text);
        // Counts the pooled groups that still hold a GoldenTear. Exactly one group, the touched
        // one, should have lost it.
        Assert.Equal(scene.Pool.Count - 1, scene.Pool.Count(g => g.transform.RecursiveFindChild("GoldenTear") != null));
    }

    [Fact]
    public void Restart_SavesTheHighScoreAndTwoSecondsLaterClearsTheRowsAndPutsTheGroundBack()
    {
        Scene scene = Play.Returning();
        Play.Begin(scene);
        Scene.Run(0.1f);
        Play.Touch(scene, "GoldenTear");
        Play.Touch(scene, "Rock");
        Scene.Run(5f);

        scene.gameManager.RestartAfterGameOver();
        // The pool is still full at 1.9 seconds after the restart and empty at 2.1 seconds. The
        // clearing is therefore expected between those two times.
        Scene.Run(1.9f);
        Assert.NotEmpty(scene.Pool);
        Scene.Run(0.2f);

        // The high score is 1 because the run took one golden tear before hitting the rock.
        Assert.Equal(1, PlayerPrefs.GetInt("HighScore"));
        Assert.Equal("New record!", scene.ui.recordText.text);
        Assert.Contains("Menu", scene.PanelsShown());
        Assert.Empty(scene.Pool);
        Assert.Equal(0, scene.terrain.obstacleParent.transform.childCount);
        Assert.Equal(new Vector3(0, -6.35f, 0), scene.terrain.transform.position);
        Assert.Equal(0, scene.ui.distance);
        Assert.True(Vector3.Distance(scene.cameraControl.menuPosition, scene.cameraControl.transform.position) < 1);
    }

    [Fact]
    public void DistanceAchievements_AreSentOnceAsTheDistancePassesEachThreshold()
    {
        Scene scene = Play.Returning();
        Play.Slide(scene);
        scene.player.transform.position = new Vector3(0, -2000, 0);

        // Each value sits 2 below a threshold: 5000, 10000 or 25000. The second of sliding that
        // follows should carry the distance past that threshold. The half second before each one
        // lets the previous step settle.
        foreach (float before in new[] { 4998f, 9998f, 24998f })
        {
            Scene.Run(0.5f);
            scene.ui.distance = before;
            Scene.Run(1f);
        }

        Assert.Equal(new[] { "ACHIEVEMENT_5000_STEPS_ID", "ACHIEVEMENT_10000_STEPS_ID", "ACHIEVEMENT_25000_STEPS_ID" },
            PlayGamesPlatform.Instance.Sent.Select(s => s.Split(' ').Last()).ToArray());
    }

    [Fact]
    public void Tutorial_PausesThreeTimesUntilEachTapThenRowsBeginWithASureRune()
    {
        Scene scene = Play.Launch();
        Play.Begin(scene);

        foreach (string message in new[] { "Message1", "Message2", "Message3" })
        {
            // After 4 seconds the player's height is recorded. Two more seconds must leave it
            // unchanged while the message is shown, which proves the player is held until the tap.
            Scene.Run(4f);
            float heldAt = scene.player.transform.position.y;
            Scene.Run(2f);
            Assert.Contains(message, scene.PanelsShown());
            Assert.False(scene.player.isSlidingTime);
            Assert.Equal(heldAt, scene.player.transform.position.y);
            Scene.Tap();
            Assert.DoesNotContain(message, scene.PanelsShown());
        }
        Scene.Run(0.1f);

        Assert.True(scene.player.isSlidingTime);
        Assert.Equal(1, PlayerPrefs.GetInt("tutorialShown"));
        Assert.Empty(scene.PanelsShown());
        // The tutorial's first group is expected to be gone from the scene once all three messages
        // are tapped away.
        Assert.DoesNotContain(scene.tutorial.firstGroup.transform, Engine.FindAll<Transform>());
        Assert.Equal(5, scene.Pool.Count);
        // The second of the five new groups must hold a "Runa_00" object.
        Assert.NotNull(scene.Pool[1].transform.RecursiveFindChild("Runa_00"));
        Assert.Contains("progress 100 on ACHIEVEMENT_ID_PLACEHOLDER", PlayGamesPlatform.Instance.Sent);
    }

    [Fact]
    public void PlayButton_StartsSlidingAndRowsUnlessTheTutorialShows()
    {
        foreach (bool tutorialDone in new[] { true, false })
        {
            Scene scene = tutorialDone ? Play.Returning() : Play.Launch();
            Play.Begin(scene);
            Scene.Run(0.5f);

            Assert.True(scene.player.isSlidingTime);
            Assert.True(scene.player.transform.position.y < 7);
            Assert.DoesNotContain("TapToPlay", scene.PanelsShown());
            Assert.Equal(tutorialDone ? 5 : 0, scene.Pool.Count);
            // With the tutorial still to show, no rows are made yet and the tutorial's first group
            // stays in the scene.
            Assert.Equal(!tutorialDone, Engine.FindAll<Transform>().Contains(scene.tutorial.firstGroup.transform));
        }
    }

    [Fact]
    public void Steering_TiltsTowardsThePointerPastTheDeadBandAndBigCurvesPlayTheSand()
    {
        Scene scene = Play.Returning();
        Play.Slide(scene);
        // Screen.width is 1080, so the centre is 540. A pointer at 560 is only 20 pixels off and
        // expects no tilt. A pointer at 810 is 270 pixels to the right and expects a tilt of 30 to
        // 40 degrees.
        Engine.Pointer(560);
        Scene.Run(1f);
        Assert.Equal(0, scene.player.transform.rotation.eulerAngles.z);

        Engine.Pointer(810);
        Scene.Run(5f);
        Assert.InRange(scene.player.transform.rotation.eulerAngles.z, 30f, 40f);
        Assert.True(scene.player.transform.position.x > 1);
        Assert.True(scene.gameManager.slideSound.isPlaying);
        Assert.Equal(1, scene.gameManager.slideSound.volume);

        // A pointer at 500 is 40 pixels left of centre. It is expected to play the right-hand sand
        // particles and set the skin's Animator "Turning" value to -1.
        Engine.Pointer(500);
        Scene.Run(0.1f);
        Assert.True(scene.player.rightSandParticles.isPlaying);
        Assert.Equal(-1, scene.player.transform.GetChild(0).GetChild(0).GetComponent<Animator>().GetInteger("Turning"));
    }

    [Fact]
    public void Ground_SnapsUnderThePlayerAndTheDistanceGrowsOnScreen()
    {
        Scene scene = Play.Returning();
        Play.Slide(scene);
        Scene.Run(5f);
        // Moving the player 40 units sideways and running one frame should pull the ground back to
        // within 16 units of the player on both axes.
        scene.player.transform.position += new Vector3(40, 0, 0);
        Scene.Run(0.1f);

        Vector3 apart = scene.terrain.transform.position - scene.player.transform.position;
        Assert.InRange(apart.y, -16f, 16f);
        Assert.InRange(apart.x, -16f, 16f);
        Assert.True(scene.ui.distance > 20);
        Assert.Equal(scene.player.speed, scene.player.GetComponent<ParticleController>().trail.velocityOverLifetime.y);
        Assert.True(Vector3.Distance(scene.player.transform.position + scene.cameraControl.playOffset, scene.cameraControl.transform.position) < 1);
        // The distance label shows the whole-number part of the distance, for example 23.8 as
        // "23".
        Assert.Equal(((int)scene.ui.distance).ToString(), scene.ui.distanceText.text);
    }

    [Fact]
    public void Rune_TouchedIsCollectedShownAndSaved_AllFourOpenTheRewardPanelAtDeath()
    {
        // Runes 1 to 3 are saved for today, and a spawn chance of 100 makes a rune appear in the
        // first row. Touching "Runa_03" fills index 3, which is saved under the one-based key
        // obtainedRune4.
        Scene scene = Play.Returning(false, ("lastRuneDay", DateTime.Now.Day), ("lastRuneMonth", DateTime.Now.Month),
            ("obtainedRune1", 1), ("obtainedRune2", 1), ("obtainedRune3", 1));
        scene.runes.chanceToSpawnRuneIfPossible = 100;
        Play.Begin(scene);
        Scene.Run(0.1f);

        Play.Touch(scene, "Runa_03");
        Assert.Equal(new[] { 1, 1, 1, 1 }, scene.runes.obtainedRunes);
        Assert.True(scene.ui.uiRunes[3].activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("obtainedRune4"));
        Assert.True(scene.runes.runeSound.isPlaying);
        Assert.Equal(new[] { "progress 100 on ACHIEVEMENT_FIRST_RUNE_ID", "progress 100 on ACHIEVEMENT_ALL_RUNES_ID" }, PlayGamesPlatform.Instance.Sent);

        Play.Touch(scene, "Rock");
        // Dying with all four runes is expected to open RuneReward in place of GameOver. The rune
        // set is then expected to no longer count as complete.
        Assert.Contains("RuneReward", scene.PanelsShown());
        Assert.DoesNotContain("GameOver", scene.PanelsShown());
        Assert.Equal(1, PlayerPrefs.GetInt("RuneRewardObtained"));
        Assert.False(scene.runes.CheckForAllRunes());
        Assert.False(scene.ui.showRunesPanel);
    }

    [Fact]
    public void Death_EndsTheRunOnceWithTheGameOverPanelAPhraseAndTheCameraShake()
    {
        Scene scene = Play.Returning();
        Play.Begin(scene);
        Scene.Run(0.1f);

        Play.Touch(scene, "Rock");
        // A second touch of a rock must not end the run again: gameOverNumber stays at 1.
        Play.Touch(scene, "Rock");
        Scene.Run(1f);

        Assert.True(scene.player.isDead);
        Assert.False(scene.player.isSlidingTime);
        Assert.True(scene.gameManager.deathSFX.isPlaying);
        Assert.Equal(0, scene.gameManager.slideSound.volume);
        // No golden tears were taken, so the last analytics event reports 0.
        Assert.Equal("GoldenTears=0", GameAnalytics.Events.Last());
        Assert.Equal(1, scene.ui.gameOverNumber);
        Assert.Equal(new[] { "GameOver" }, scene.PanelsShown().ToArray());
        Assert.Contains(scene.ui.phraseText.text, scene.ui.phrases.phrases);
        Assert.True(scene.cameraControl.cameraGameOver);
    }

    [Fact]
    public void DeathTutorial_ShowsOnTheFirstDeathAndItsCloseButtonGoesOnToTheGameOverPanel()
    {
        // The first tutorial is marked as seen but secondTutorialShown is not. The first death
        // should therefore show DeathTutorial and then save that key as 1.
        Scene scene = Play.Launch(false, ("tutorialShown", 1));
        Play.Begin(scene);
        Scene.Run(0.1f);

        Play.Touch(scene, "Rock");
        Assert.Equal(new[] { "DeathTutorial" }, scene.PanelsShown().ToArray());
        Assert.Equal(1, PlayerPrefs.GetInt("secondTutorialShown"));

        scene.tutorial.HideTutorialPanel();
        Assert.Equal(new[] { "GameOver" }, scene.PanelsShown().ToArray());
    }

    [Fact]
    public void RecursiveFindChild_FindsTheNearestMatchAndNeverTheRoot()
    {
        // Builds root RuneSlot with two children: Branch, which holds a deeper RuneSlot, and then
        // a direct RuneSlot child. The direct child is expected even though Branch comes first
        // among root's children. Branch finds its own child, and a node with no children returns
        // null rather than matching itself.
        var root = new GameObject("RuneSlot");
        var branch = new GameObject("Branch");
        branch.transform.SetParent(root.transform);
        var deep = new GameObject("RuneSlot");
        deep.transform.SetParent(branch.transform);
        var near = new GameObject("RuneSlot");
        near.transform.SetParent(root.transform);

        Assert.Same(near.transform, root.transform.RecursiveFindChild("RuneSlot"));
        Assert.Same(deep.transform, branch.transform.RecursiveFindChild("RuneSlot"));
        Assert.Null(near.transform.RecursiveFindChild("RuneSlot"));
    }
}
