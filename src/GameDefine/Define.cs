/*
 * Keeps the player's state as static fields, most wrapped in AntiHack types. The static
 * constructor ties each saved field to a PlayerPrefs key with a save delegate and a load delegate.
 * save_information, load_information and GetSaveData all walk those two maps, so a field is
 * persisted only once it is registered there. Options are stored apart under their own Opt keys.
 * The rest are helpers shared by the screens: tap wiring and greying of buttons, time spans, gzip
 * and base64 packing, a disk cache for downloaded images, and store and sign-in calls.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace GameDefine
{
    public enum eTYPE_OS
    {
        Android,
        IOS,
    }

    public class InAppProduct
    {
        public string productId;
        public float cost;
        public int stone;

        public InAppProduct(string productId, float cost, int stone)
        {
            this.productId = productId;
            this.cost = cost;
            this.stone = stone;
        }
    }

    public class iGameMoreInfo
    {
        /// <summary>Package id without its leading "com"; the store call adds it back.</summary>
        public string AppID;
        public string ImageURL;
        public string Title;
    }

    /// <summary>
    /// The player's data and options, their saving to PlayerPrefs under the CggXx keys, and helpers
    /// shared by every screen.
    /// </summary>
    public class Define
    {
        public delegate void voidDelegate();
        public delegate void boolDelegate(bool value);

        /// <summary>
        /// The state is static, so this one instance only groups the helper methods.
        /// </summary>
        public static readonly Define Instance = new Define();

        public static AntiHackLong _coin = new AntiHackLong(0);
        public static AntiHackLong _bestCoin = new AntiHackLong(0);
        public static AntiHackInt _stoneCount = new AntiHackInt(0);
        public static AntiHackInt _battlePoint = new AntiHackInt(0);
        public static AntiHackInt _staffSlotCount = new AntiHackInt(0);
        public static AntiHackInt _beadCount = new AntiHackInt(0);
        public static AntiHackInt _relicSlotCount = new AntiHackInt(0);
        public static AntiHackInt _killCount = new AntiHackInt(0);
        public static AntiHackInt _bestStageNo = new AntiHackInt(0);
        public static AntiHackInt _rebirthCount = new AntiHackInt(0);
        public static AntiHackInt _relicHaveCount = new AntiHackInt(0);
        public static AntiHackInt _comboGreatestCount = new AntiHackInt(0);
        public static AntiHackInt _comboCumulateCount = new AntiHackInt(0);
        public static AntiHackInt _snsShareCount = new AntiHackInt(0);
        public static AntiHackInt _connectContinueDay = new AntiHackInt(0);
        public static AntiHackInt _stamina = new AntiHackInt(0);
        public static AntiHackInt _bestBattlePoint = new AntiHackInt(0);
        public static AntiHackInt _specialWorldClearNo = new AntiHackInt(0);

        // Staff slots grow from 5 to 8 and relic slots from 12 to 28, so the arrays hold the maximum.
        public static AntiHackIntArray _staffIdnr = new AntiHackIntArray(8);
        public static AntiHackIntArray _staffLv = new AntiHackIntArray(8);
        public static AntiHackIntArray _staffRebirthLv = new AntiHackIntArray(8);
        public static AntiHackIntArray _relicIdnr = new AntiHackIntArray(28);
        public static AntiHackIntArray _relicLv = new AntiHackIntArray(28);
        /// <summary>
        /// The size is read from MissionInfo when Define is first touched, so MissionInfo.Instance
        /// must be usable by then.
        /// </summary>
        public static AntiHackIntArray _missionComplete = new AntiHackIntArray(StaticData.MissionInfo.Instance.TypeCount);
        public static AntiHackIntArray _missionLv = new AntiHackIntArray(StaticData.MissionInfo.Instance.TypeCount);
        /// <summary>
        /// GPlayer reads entry 0 to double coin rewards and entry 1 to double battle points
        /// whenever the entry is nonzero.
        /// </summary>
        public static AntiHackLongArray _buff = new AntiHackLongArray(2);
        public static AntiHackLongArray _videoLastTime = new AntiHackLongArray(2);

        public static long _lastConnectTime;
        public static long _staminaLastTime;
        public static long _resultVideoLastTime;
        public static int _staffOpenFloor;

        public static int _language;
        public static bool _enablemusic = true;
        public static bool _enablesound = true;
        public static bool _enablealarm = true;
        public static bool _enablequality;

        /// <summary>
        /// While set, GPlayer.Update leaves every battle timer where it is.
        /// </summary>
        public static bool _isPause;
        /// <summary>1 once the player has paid for a gem pack: no more ads.</summary>
        public static int _isPurchase;
        public static bool _isEnableBanner = true;
        public static eTYPE_OS _OSType = eTYPE_OS.Android;

        /// <summary>
        /// Each entry holds the store product id, the listed price and the gems it grants.
        /// </summary>
        public static InAppProduct[] _arrInAppProducts =
        {
            new InAppProduct("gem_pack_s", 0.99f, 100),
            new InAppProduct("gem_pack_m", 4.99f, 550),
            new InAppProduct("gem_pack_l", 9.99f, 1200),
            new InAppProduct("gem_pack_xl", 19.99f, 2500),
        };

        public static string dataPath { get { return Application.persistentDataPath; } }

        /// <summary>
        /// Indexed by _language, so a value outside 0 to 4 makes SettingLanguage throw.
        /// </summary>
        static readonly string[] Languages = { "English", "Korean", "Japanese", "Chinese", "Taiwan" };
        static readonly string[] HackingTools = { "com.chelpus.lackypatch", "com.dimonvideo.luckypatcher", "cc.madkite.freedom" };

        /// <summary>What a new player starts with; every other key starts at 0 or empty.</summary>
        static readonly Dictionary<string, string> NewPlayer = new Dictionary<string, string>
        {
            { "CggIe", "[1,0,0,0,0,0,0,0]" }, { "CggIf", "[1,0,0,0,0,0,0,0]" }, { "CggIh", "5" }, { "CggIl", "12" }, { "CggJa", "100" },
        };

        /// <summary>
        /// Both maps are filled together by Add, so they hold the same keys. Saving walks the first
        /// map and loading walks the second.
        /// </summary>
        static readonly Dictionary<string, Func<string>> s_save = new Dictionary<string, Func<string>>();
        static readonly Dictionary<string, Action<string>> s_load = new Dictionary<string, Action<string>>();

        /// <summary>
        /// A key registered twice keeps only its last pair.
        /// </summary>
        static void Add(string key, Func<string> save, Action<string> load) { s_save[key] = save; s_load[key] = load; }
        /// <summary>
        /// The lambda captures this wrapper object. If the static field is later given a new
        /// object, the saved key keeps reading and writing the old one.
        /// </summary>
        static void Add(string key, AntiHackInt v) { Add(key, () => v.Int.ToString(), s => v.Int = int.Parse(s)); }
        static void Add(string key, AntiHackLong v) { Add(key, () => v.Long.ToString(), s => v.Long = long.Parse(s)); }
        /// <summary>
        /// Arrays are stored as JSON text, for example the new player's "[1,0,0,0,0,0,0,0]", and
        /// read back through SetArray.
        /// </summary>
        static void Add(string key, AntiHackIntArray v) { Add(key, v.ToJsonString, v.SetArray); }
        static void Add(string key, AntiHackLongArray v) { Add(key, v.ToJsonString, v.SetArray); }

        /// <summary>
        /// Static field initializers run before this body, so every wrapper exists by the time it
        /// is registered.
        /// </summary>
        static Define()
        {
            Add("CggIa", _coin); Add("CggIb", _stoneCount); Add("CggIc", _battlePoint);
            // Plain fields have no wrapper, so their lambdas read and assign the static field
            // directly.
            Add("CggId", () => _isPurchase.ToString(), s => _isPurchase = int.Parse(s));
            Add("CggIe", _staffIdnr); Add("CggIf", _staffLv); Add("CggIg", _staffRebirthLv); Add("CggIh", _staffSlotCount);
            Add("CggIj", _relicIdnr); Add("CggIk", _relicLv); Add("CggIl", _relicSlotCount); Add("CggIn", _buff);
            Add("CggIp", _missionComplete); Add("CggIq", _missionLv); Add("CggIr", _killCount); Add("CggIs", _bestStageNo);
            Add("CggIt", _rebirthCount); Add("CggIu", _relicHaveCount); Add("CggIv", _comboGreatestCount);
            Add("CggIw", _comboCumulateCount); Add("CggIx", _snsShareCount);
            Add("CggIy", () => _lastConnectTime.ToString(), s => _lastConnectTime = long.Parse(s));
            Add("CggIz", _connectContinueDay); Add("CggJa", _stamina);
            Add("CggJb", () => _staminaLastTime.ToString(), s => _staminaLastTime = long.Parse(s));
            Add("CggJc", _videoLastTime); Add("CggJd", _bestCoin); Add("CggJe", _bestBattlePoint);
            Add("CggJf", () => _staffOpenFloor.ToString(), s => _staffOpenFloor = int.Parse(s));
            Add("CggJg", _beadCount); Add("CggJh", _specialWorldClearNo);
            Add("CggJi", () => _resultVideoLastTime.ToString(), s => _resultVideoLastTime = long.Parse(s));
        }

        /// <summary>
        /// Saves every field, or only the one under key. With isFlush false the write to disk is left
        /// to the engine's next flush.
        /// </summary>
        public void save_information(string key = null, bool isFlush = true)
        {
            // A key that is not registered throws KeyNotFoundException. For example,
            // GPlayer.UpdateMission passes "CggIp" to store only the mission flags.
            foreach (string k in key == null ? new List<string>(s_save.Keys) : new List<string> { key })
                PlayerPrefs.SetString(k, s_save[k]());
            if (isFlush)
                PlayerPrefs.Save();
        }

        public void load_information()
        {
            foreach (KeyValuePair<string, Action<string>> field in s_load)
            {
                string value;
                // A key with no new-player entry leaves value null, so it falls back to "0". A key
                // already stored in PlayerPrefs always wins over these defaults. For example, a
                // fresh install gets "5" for CggIh.
                NewPlayer.TryGetValue(field.Key, out value);
                field.Value(PlayerPrefs.GetString(field.Key, value ?? "0"));
            }
            // The current missions are rebuilt from the loaded levels.
            StaticData.MissionInfo.Instance.Clear();
        }

        /// <summary>Every saved field as JSON, the form the server keeps.</summary>
        public string GetSaveData()
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            foreach (KeyValuePair<string, Func<string>> field in s_save)
                data[field.Key] = field.Value();
            return MiniJSON.Json.Serialize(data);
        }

        public void save_option()
        {
            // These Opt keys are outside s_save, so GetSaveData and load_information never touch
            // the options.
            PlayerPrefs.SetInt("OptLanguage", _language);
            PlayerPrefs.SetInt("OptMusic", _enablemusic ? 1 : 0);
            PlayerPrefs.SetInt("OptSound", _enablesound ? 1 : 0);
            PlayerPrefs.SetInt("OptAlarm", _enablealarm ? 1 : 0);
            PlayerPrefs.SetInt("OptQuality", _enablequality ? 1 : 0);
            PlayerPrefs.Save();
        }

        public void load_option()
        {
            _language = PlayerPrefs.GetInt("OptLanguage", 0);
            // The fallbacks give a fresh install music, sound and alarm on, and quality off.
            _enablemusic = PlayerPrefs.GetInt("OptMusic", 1) == 1;
            _enablesound = PlayerPrefs.GetInt("OptSound", 1) == 1;
            _enablealarm = PlayerPrefs.GetInt("OptAlarm", 1) == 1;
            _enablequality = PlayerPrefs.GetInt("OptQuality", 0) == 1;
        }

        /// <summary>0 english, 1 korean, 2 japan, 3 china, 4 taiwan.</summary>
        public void SettingLanguage()
        {
            Localization.language = Languages[_language];
        }

        public void AddClickEventListener(GameObject go, UIEventListener.VoidDelegate callback)
        {
            // This assigns rather than adds, so a second call replaces the earlier handler.
            UIEventListener.Get(go).onClick = callback;
        }

        public void AddPressEventListener(GameObject go, UIEventListener.BoolDelegate callback)
        {
            UIEventListener.Get(go).onPress = callback;
        }

        /// <summary>A disabled button takes no tap and is drawn grey.</summary>
        public void SetButtonEnable(GameObject button, bool enable)
        {
            // The disabled listener stops taps. The tint covers the button's own widgets and every
            // child widget, labels included.
            UIEventListener.Get(button).enabled = enable;
            foreach (UIWidget widget in button.GetComponentsInChildren<UIWidget>())
                widget.color = enable ? Color.white : Color.gray;
        }

        public TimeSpan DeltaTime(long fromBinary, long toBinary)
        {
            // Both values must come from DateTime.ToBinary. The span is negative when toBinary is
            // earlier.
            return DateTime.FromBinary(toBinary) - DateTime.FromBinary(fromBinary);
        }

        /// <summary>Maps value from inMin..inMax linearly onto outMin..outMax.</summary>
        public float GetLinderFloat(float outMin, float outMax, float inMin, float inMax, float value)
        {
            // The result is not clamped. With 0..100 out and 0..10 in, a value of 5 gives 50 and a
            // value of 15 gives 150. When inMin equals inMax, the float division yields infinity
            // or NaN.
            return outMin + (value - inMin) * (outMax - outMin) / (inMax - inMin);
        }

        public bool isSignedGameCenter()
        {
            return Prime31.PlayGameServices.isSignedIn();
        }

        public string GetGameCenterIdnr()
        {
            return Prime31.PlayGameServices.getLocalPlayerId();
        }

        public void ShowAchievement()
        {
            Prime31.PlayGameServices.showAchievements();
        }

        public void ShowLeadboard()
        {
            Prime31.PlayGameServices.showLeaderboards();
        }

        public string EscapeURL(string s)
        {
            // Percent-encodes every character except the unreserved ones, so the result fits
            // inside a query value.
            return Uri.EscapeDataString(s);
        }

        /// <summary>Save data travels gzip-compressed and base64-encoded.</summary>
        public static string GetCompressed(string text)
        {
            MemoryStream output = new MemoryStream();
            // The gzip stream must be disposed before ToArray so that its last block reaches the
            // buffer. ToArray still works on the closed MemoryStream.
            using (GZipStream gzip = new GZipStream(output, CompressionMode.Compress))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                gzip.Write(bytes, 0, bytes.Length);
            }
            return Convert.ToBase64String(output.ToArray());
        }

        public static string GetUnCompressed(string compressed)
        {
            // Text that is not base64 throws FormatException, and bytes that are not gzip throw
            // InvalidDataException.
            using (GZipStream gzip = new GZipStream(new MemoryStream(Convert.FromBase64String(compressed)), CompressionMode.Decompress))
            using (StreamReader reader = new StreamReader(gzip, Encoding.UTF8))
                return reader.ReadToEnd();
        }

        static string ImageCachePath(string url)
        {
            // The file name is the hex MD5 of the URL. The same URL always maps to the same file,
            // and the URL's own characters never reach the path.
            return Path.Combine(dataPath, "imagecache", Convert.ToHexString(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(url))));
        }

        public bool GetImageFromLocal(string url, ref Texture2D tex)
        {
            string path = ImageCachePath(url);
            if (!File.Exists(path))
                return false;
            // LoadImage resizes the 4x4 texture to the image. On undecodable bytes it returns
            // false, but tex has already been replaced.
            tex = new Texture2D(4, 4);
            return tex.LoadImage(File.ReadAllBytes(path));
        }

        public void SaveImageToLocal(string url, Texture2D tex)
        {
            string path = ImageCachePath(url);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The image is always re-encoded as JPG, so any alpha channel is lost in the cache.
            File.WriteAllBytes(path, tex.EncodeToJPG());
        }

        public void ConnectReviewPage_Android(string packageName)
        {
            Application.OpenURL("market://details?id=" + packageName);
        }

        public bool isExistInAppHackingTool()
        {
            foreach (string package in HackingTools)
            {
                // Returns at the first listed package found installed.
                if (NativeBinding.AppInstalled(package))
                    return true;
            }
            return false;
        }
    }
}
