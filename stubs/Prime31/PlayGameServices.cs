// Stand-in for the Play Game Services plugin: a device starts signed out and is signed in when
// asked (kept, with the account's player id, in a file under Application.persistentDataPath). The
// one account (its player id, achievement steps, which never go down, reveals, and the best score
// per leaderboard of a signed-in player) is kept in a file in the server stand-in's cloud folder,
// the same for every device, so the game can read it back. Native screens are printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Prime31
{
    public class GPGAchievementMetadata
    {
        public string achievementId;
        public int completedSteps;
        public int numberOfSteps = 100;
        /// <summary>0 unlocked, 1 revealed, 2 hidden.</summary>
        public int state;
    }

    public static class PlayGameServices
    {
        static Dictionary<string, object> s_state;
        static string s_loadedFrom;

        static string FilePath { get { return Path.Combine(Server.cloudFolder, "playgames.json"); } }
        static string SignedInFile { get { return Path.Combine(Application.persistentDataPath, "playgames-signed-in"); } }

        static Dictionary<string, object> State
        {
            get
            {
                if (s_state != null && s_loadedFrom == FilePath) return s_state;
                s_loadedFrom = FilePath;
                s_state = File.Exists(FilePath) ? (Dictionary<string, object>)Json.decode(File.ReadAllText(FilePath)) : null;
                if (s_state == null) s_state = new Dictionary<string, object>();
                foreach (string table in new[] { "steps", "revealed", "scores" })
                    if (!s_state.ContainsKey(table)) s_state[table] = new Dictionary<string, object>();
                return s_state;
            }
        }

        static Dictionary<string, object> Table(string name) { return (Dictionary<string, object>)State[name]; }

        static void Save()
        {
            Directory.CreateDirectory(Server.cloudFolder);
            File.WriteAllText(FilePath, MiniJSON.Json.Serialize(State));
        }

        public static void authenticate()
        {
            if (isSignedIn()) return;
            if (!State.ContainsKey("playerId"))
            {
                State["playerId"] = "g" + new System.Random().Next(100000000, 999999999);
                Save();
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(SignedInFile, (string)State["playerId"]);
            Console.WriteLine("[play games] signed in as " + State["playerId"]);
        }

        public static bool isSignedIn() { return File.Exists(SignedInFile); }
        public static string getLocalPlayerId() { return isSignedIn() ? File.ReadAllText(SignedInFile) : string.Empty; }

        public static void setAchievementSteps(string achievementId, int numSteps)
        {
            object had;
            if (Table("steps").TryGetValue(achievementId, out had) && Convert.ToInt64(had) >= numSteps) return;
            Table("steps")[achievementId] = (long)Math.Min(numSteps, 100);
            Save();
        }

        public static void revealAchievement(string achievementId)
        {
            Table("revealed")[achievementId] = true;
            Save();
        }

        public static List<GPGAchievementMetadata> getAllAchievementMetadata()
        {
            return Table("steps").Keys.Union(Table("revealed").Keys).Select(id =>
            {
                int steps = Table("steps").ContainsKey(id) ? Convert.ToInt32(Table("steps")[id]) : 0;
                return new GPGAchievementMetadata { achievementId = id, completedSteps = steps, state = steps >= 100 ? 0 : 1 };
            }).ToList();
        }

        public static void submitScore(string leaderboardId, long score)
        {
            object best;
            if (!isSignedIn()) return;
            if (Table("scores").TryGetValue(leaderboardId, out best) && Convert.ToInt64(best) >= score) return;
            Table("scores")[leaderboardId] = score;
            Save();
        }

        public static void showAchievements()
        {
            Console.WriteLine("[play games] achievements: " + string.Join(", ", getAllAchievementMetadata().Select(a => a.achievementId + " " + a.completedSteps + "%")));
        }

        public static void showLeaderboards()
        {
            Console.WriteLine("[play games] leaderboards: " + string.Join(", ", Table("scores").Select(kv => kv.Key + " " + kv.Value)));
        }
    }

    /// <summary>Twitter login: signed out at start, signed in shortly after the login dialog.</summary>
    public static class TwitterAndroid
    {
        static bool s_loggedIn;
        public static bool isLoggedIn() { return s_loggedIn; }
        public static void showLoginDialog(bool useExternalBrowserForAuthentication)
        {
            Console.WriteLine("[twitter] login dialog");
            Engine.Later(() => s_loggedIn = true, 0.5f);
        }
    }
}

namespace P31
{
    /// <summary>Stand-in marker: the game imports this namespace and uses nothing from it.</summary>
    internal static class NamespaceMarker { }
}
