// Stand-in for the Play Games plug-in: sign-in, leaderboard scores and achievement progress, kept
// and printed here instead of sent. There is no network.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesLocalUser : ILocalUser
    {
        public bool authenticated { get; internal set; }
        public string userName => authenticated ? "Player" : "";
    }

    public class PlayGamesPlatform : ISocialPlatform
    {
        public static bool DebugLogEnabled;
        /// <summary>The stand-in's own setting: sign-in fails while it is set.</summary>
        public static bool Offline;
        public static PlayGamesPlatform Instance { get; private set; }

        readonly PlayGamesLocalUser user = new PlayGamesLocalUser();
        /// <summary>What was sent: scores and achievement progress, in order.</summary>
        public readonly List<string> Sent = new List<string>();

        public ILocalUser localUser => user;

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { Instance = new PlayGamesPlatform(); }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public void Authenticate(Action<bool> callback, bool silent)
        {
            // Here sign-in succeeds unless Offline is set, and silent is ignored; the real plug-in
            // asks Play Games services and may show its sign-in screen when silent is false.
            user.authenticated = !Offline;
            callback(user.authenticated);
        }

        public void ReportScore(long score, string board, Action<bool> callback) { Report("score " + score + " to " + board, callback); }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback) { Report("progress " + progress + " on " + achievementID, callback); }

        void Report(string what, Action<bool> callback)
        {
            if (user.authenticated) Sent.Add(what);
            Debug.Log("[play games] " + (user.authenticated ? "sent " : "signed out, not sent: ") + what);
            callback(user.authenticated);
        }
    }
}
