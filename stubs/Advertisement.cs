// Stand-in for the Unity Ads service, which these machines lack: no ad is fetched; Show prints that one played.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        static string gameId;

        public static bool isSupported => true;

        public static void Initialize(string appId, bool testMode)
        {
            gameId = appId;
            Console.WriteLine("Ads: initialised for " + appId);
        }

        public static void Show(string zoneId, ShowOptions options)
        {
            var result = gameId == null ? ShowResult.Failed : ShowResult.Finished;
            Console.WriteLine(gameId == null ? "Ads: not initialised, no ad" : "Ads: an ad played");
            options?.resultCallback?.Invoke(result);
        }
    }
}
