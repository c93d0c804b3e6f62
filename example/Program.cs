/*
 * Drives the scene from standard input. It builds a Scene from the prefs file, an optional seed
 * and the --offline flag, then runs one frame so every behaviour's Start has run before any
 * command arrives. After that, the first word of each line chooses a call: press goes straight to
 * GameManager or Tutorial methods, pointer, tap and run feed the Engine's input and frame loop,
 * and state prints a one-line summary. An unknown word, a press with an unknown button or a number
 * that does not parse prints the usage line; quit or end of input returns 0.
 */
using System;
using System.Globalization;
using GooglePlayGames;
using UnityEngine;

/// <summary>
/// The start: plays the engine's part for the scene in Scene.cs, running frames at 60 a second
/// and reading one command a line.
/// </summary>
public static class Program
{
    const string Usage = "commands: press start|play|restart|tutorial, pointer X, tap, run SECONDS, state, quit";

    public static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.WriteLine("usage: dotnet run --project example -- FILE [SEED] [--offline]");
            // Exit code 2 tells a caller that the prefs file argument was missing.
            return 2;
        }

        // A missing or non-integer second argument falls back to Environment.TickCount, so runs
        // differ; pass a seed to repeat one. Putting --offline second also leaves the seed to
        // TickCount, though the flag still counts.
        int seed = args.Length > 1 && int.TryParse(args[1], out int s) ? s : Environment.TickCount;
        var scene = new Scene(args[0], seed, Array.IndexOf(args, "--offline") >= 0);
        // Start is sent on the first frame that sees a behaviour, so without this frame the first
        // press would reach scripts that have not set themselves up.
        Engine.Frame(Scene.FrameTime);
        Console.WriteLine(Usage);

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            string argument = words.Length > 1 ? words[1] : "";

            switch (words[0])
            {
                case "press" when argument == "start": scene.gameManager.StartGame(); break;
                case "press" when argument == "play": scene.gameManager.PlayerMovement(); break;
                case "press" when argument == "restart": scene.gameManager.RestartAfterGameOver(); break;
                case "press" when argument == "tutorial": scene.tutorial.HideTutorialPanel(); break;
                // Invariant culture makes "540.5" parse the same on every locale; only x changes,
                // and the pointer's y is kept.
                case "pointer" when float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float x):
                    Engine.Pointer(x);
                    break;
                case "tap": Scene.Tap(); break;
                // Run turns seconds into whole frames at 60 a second, so "run 0.5" advances 30
                // frames.
                case "run" when float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds):
                    Scene.Run(seconds);
                    break;
                case "state": Console.WriteLine(State(scene)); break;
                case "quit": return 0;
                default: Console.WriteLine(Usage); break;
            }
        }

        return 0;
    }

    static string State(Scene scene)
    {
        Transform player = scene.player.transform;
        // eulerAngles.z lies in 0 to 360, so it is shown as a signed tilt, for example 350 becomes
        // -10.
        float tilt = player.rotation.eulerAngles.z;
        // Counts the entries of obtainedRunes that equal 1; the format prints that count out of 4.
        int runesHeld = Array.FindAll(scene.runes.obtainedRunes, r => r == 1).Length;
        return string.Format(CultureInfo.InvariantCulture,
            "time {0:F2} | player ({1:F2}, {2:F2}) tilt {3:F1} | distance {4} | golden tears {5} | high score {6} | sliding {7} | dead {8} | signed in {9} | panels [{10}] | runes {11}/4 | pool {12}",
            Time.time, player.position.x, player.position.y, tilt > 180 ? tilt - 360 : tilt, (int)scene.ui.distance,
            scene.ui.pointsThisGame, PlayerPrefs.GetInt("HighScore", 0), scene.player.isSlidingTime, scene.player.isDead,
            PlayGamesPlatform.Instance.localUser.authenticated, string.Join(", ", scene.PanelsShown()), runesHeld, scene.Pool.Count);
    }
}
