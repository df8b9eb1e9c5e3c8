// Stand-in for the Google Play Games sign-in and leaderboard service, which these machines lack. The player
// signs in on Authenticate unless the setting GOLF_SIGNIN=decline makes them decline. Scores and achievement
// progress are kept here per board and per achievement while signed in; the screens are printed.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        public static readonly PlayGamesPlatform Instance = new PlayGamesPlatform();
        public readonly Dictionary<string, long> scores = new Dictionary<string, long>();
        public readonly Dictionary<string, double> achievements = new Dictionary<string, double>();

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser => this;
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = Environment.GetEnvironmentVariable("GOLF_SIGNIN") != "decline";
            callback(authenticated);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (authenticated) scores[board] = score;
            callback(authenticated);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (authenticated) achievements[achievementID] = progress;
            callback(authenticated);
        }

        public void ShowLeaderboardUI() => Console.WriteLine("Leaderboards: " + string.Join(", ", scores));

        public void ShowAchievementsUI() => Console.WriteLine("Achievements: " + string.Join(", ", achievements));
    }
}
