using System.Linq;
using GooglePlayGames;
using UnityEngine;
using Xunit;

/// <summary>
/// One test a job, as a player drives the game.
/// </summary>
public class JobTests
{
    [Fact]
    public void StartButton_ResetsThePlayerInTheSavedSkinAndShowsTapToPlay()
    {
        Scene scene = Play.Returning(false, ("ActualSkin", 3));
        scene.player.transform.position = new Vector3(4, -30, 0);

        scene.gameManager.StartGame();
        Play.Run(3.5f);

        Assert.Equal(new Vector3(0, 7, 0), scene.player.transform.position);
        Assert.Equal("Skin3(Clone)", scene.player.transform.GetChild(0).name);
        Assert.Equal(new[] { "TapToPlay" }, scene.PanelsShown().ToArray());
        Assert.True(scene.gameManager.music.volume >= 0.7f);
    }

    [Fact]
    public void GoldenTear_CountsAPointPlaysTheCoinSoundAndIsTaken()
    {
        Scene scene = Play.Returning();
        Play.Begin(scene);
        Play.Run(0.1f);

        Play.Touch(scene, "GoldenTear");
        Play.Run(0.1f);

        Assert.Equal(1, scene.ui.pointsThisGame);
        Assert.True(scene.gameManager.coinSFX.isPlaying);
        Assert.Equal("1", scene.ui.goldenTearsText.text);
        Assert.Equal(Play.Pool(scene).Count - 1, Play.Pool(scene).Count(g => g.transform.RecursiveFindChild("GoldenTear") != null));
    }

    [Fact]
    public void Restart_SavesTheHighScoreAndTwoSecondsLaterClearsTheRowsAndPutsTheGroundBack()
    {
        Scene scene = Play.Returning();
        Play.Begin(scene);
        Play.Run(0.1f);
        Play.Touch(scene, "GoldenTear");
        Play.Touch(scene, "Rock");
        Play.Run(5f);

        scene.gameManager.RestartAfterGameOver();
        Play.Run(1.9f);
        Assert.NotEmpty(Play.Pool(scene));
        Play.Run(0.2f);

        Assert.Equal(1, PlayerPrefs.GetInt("HighScore"));
        Assert.Equal("New record!", scene.ui.recordText.text);
        Assert.Contains("Menu", scene.PanelsShown());
        Assert.Empty(Play.Pool(scene));
        Assert.Equal(0, scene.terrain.obstacleParent.transform.childCount);
        Assert.Equal(new Vector3(0, -6.35f, 0), scene.terrain.transform.position);
        Assert.Equal(0, scene.ui.distance);
    }

    [Fact]
    public void DistanceAchievements_AreSentOnceAsTheDistancePassesEachThreshold()
    {
        Scene scene = Play.Returning();
        Play.Begin(scene);
        scene.terrain.stopObstacleCreation = true;
        scene.player.transform.position = new Vector3(0, -2000, 0);

        foreach (float before in new[] { 4998f, 9998f, 24998f })
        {
            Play.Run(0.5f);
            scene.ui.distance = before;
            Play.Run(1f);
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
            Play.Run(4f);
            float heldAt = scene.player.transform.position.y;
            Play.Run(2f);
            Assert.Contains(message, scene.PanelsShown());
            Assert.False(scene.player.isSlidingTime);
            Assert.Equal(heldAt, scene.player.transform.position.y);
            Play.Tap();
            Assert.DoesNotContain(message, scene.PanelsShown());
        }
        Play.Run(0.1f);

        Assert.True(scene.player.isSlidingTime);
        Assert.Equal(1, PlayerPrefs.GetInt("tutorialShown"));
        Assert.Empty(scene.PanelsShown());
        Assert.DoesNotContain(scene.tutorial.firstGroup.transform, Engine.FindAll<Transform>());
        Assert.Equal(5, Play.Pool(scene).Count);
        Assert.NotNull(scene.terrain.obstacleParent.transform.RecursiveFindChild("Runa_00"));
        Assert.Contains("progress 100 on ACHIEVEMENT_ID_PLACEHOLDER", PlayGamesPlatform.Instance.Sent);
    }
}
