// Stand-in for the studio's game server, serving this one game: saved game data is kept per player in files
// in the cloud folder (the setting STANDIN_CLOUD, default ./cloud; outside the device's data folder,
// so another device reaches it), and the more-games list is read from the server's data folder
// (Server/Data beside the program), its images served as file:// addresses. Answers come through
// the callback within the frames that the host runs; offline, every request fails.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public class Server
{
    public delegate void ResponseDelegate(bool is_success, int error_code, string responcse_data);

    static Server s_instance;
    public static Server Instance { get { return s_instance ?? (s_instance = new Server()); } }

    /// <summary>The folder shared by every device: the saved games here, the Play Games account too.</summary>
    public static string cloudFolder = Environment.GetEnvironmentVariable("STANDIN_CLOUD") ?? Path.Combine(Environment.CurrentDirectory, "cloud");

    static string DataFolder { get { return Path.Combine(AppContext.BaseDirectory, "Server", "Data"); } }

    static string SaveFile(string userId)
    {
        return Path.Combine(cloudFolder, "server", Uri.EscapeDataString(userId) + ".json");
    }

    static void Answer(ResponseDelegate callback, Func<string> work)
    {
        Engine.Later(() =>
        {
            string data = Application.internetReachability == NetworkReachability.NotReachable ? null : work();
            callback(data != null, data != null ? 0 : 404, data ?? string.Empty);
        }, 0.5f);
    }

    /// <summary>Answers {"GameData": ...} as last saved for that player, or a failure.</summary>
    public void ReqLoadGameData(string gameName, string userId, ResponseDelegate callback)
    {
        Answer(callback, () => File.Exists(SaveFile(userId)) ? File.ReadAllText(SaveFile(userId)) : null);
    }

    public void ReqSaveGameData(string userId, string gameData, ResponseDelegate callback)
    {
        Answer(callback, () =>
        {
            string file = SaveFile(userId);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, MiniJSON.Json.Serialize(new Dictionary<string, object> { { "GameData", gameData } }));
            return "{}";
        });
    }

    /// <summary>A JSON list of {"Title", "AppID", "ImageURL"}.</summary>
    public void ReqMoreGameList(ResponseDelegate callback)
    {
        Answer(callback, () =>
        {
            List<object> list = (List<object>)MiniJSON.Json.Deserialize(File.ReadAllText(Path.Combine(DataFolder, "MoreGames.json")));
            foreach (Dictionary<string, object> game in list.Cast<Dictionary<string, object>>())
                game["ImageURL"] = new Uri(Path.Combine(DataFolder, (string)game["Image"])).AbsoluteUri;
            return MiniJSON.Json.Serialize(list);
        });
    }
}
