using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the example's scene as a player would: frames, touches and the scene's buttons.
/// </summary>
public static class Play
{
    /// <summary>Launches the scene on a new saved-data file holding these values.</summary>
    public static Scene Launch(bool offline = false, params (string key, int value)[] saved)
    {
        var scene = new Scene(Path.GetTempFileName(), 1, offline);
        foreach (var (key, value) in saved) PlayerPrefs.SetInt(key, value);
        Engine.Frame(Scene.FrameTime);
        return scene;
    }

    /// <summary>A player who has seen both tutorials.</summary>
    public static Scene Returning(bool offline = false, params (string key, int value)[] saved) =>
        Launch(offline, new List<(string, int)>(saved) { ("tutorialShown", 1), ("secondTutorialShown", 1) }.ToArray());

    /// <summary>The start button, then the tap-to-play panel.</summary>
    public static void Begin(Scene scene)
    {
        scene.gameManager.StartGame();
        scene.gameManager.PlayerMovement();
    }

    /// <summary>Begins a run on an open slope: its first row cleared and no more rows.</summary>
    public static void Slide(Scene scene)
    {
        Begin(scene);
        scene.terrain.stopObstacleCreation = true;
        scene.terrain.DestroyObstacles();
    }

    /// <summary>Puts the player on the named object of the first row's middle group and runs a frame.</summary>
    public static void Touch(Scene scene, string name)
    {
        Transform target = scene.terrain.obstacleParent.transform.RecursiveFindChild(name);
        scene.player.transform.position = target.position;
        Engine.Frame(Scene.FrameTime);
    }
}
