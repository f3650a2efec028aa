/*
 * Awake loads the options, then the saved data, then the language, and creates one persistent
 * object for each manager type. Start requests the more-games list. Its callback fills the shared
 * static list and then opens the lobby scene, whether or not the request succeeded.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using GameDefine;

/// <summary>
/// The start scene: loads the options and the saved player, creates the objects that outlive
/// scenes, fetches the more-games list, then opens the lobby.
/// </summary>
public class GameLogo : MonoBehaviour
{
    public static List<iGameMoreInfo> _arrGameMoreInfos = new List<iGameMoreInfo>();

    void Awake()
    {
        Define.Instance.load_option();
        Define.Instance.load_information();
        Define.Instance.SettingLanguage();

        foreach (System.Type type in new[] { typeof(GPlayer), typeof(AudioManager), typeof(AchievementManager), typeof(UnityAdsManager) })
            DontDestroyOnLoad(new GameObject(type.Name).AddComponent(type));
    }

    void Start()
    {
        Server.Instance.ReqMoreGameList(OnMoreGameList);
    }

    void OnMoreGameList(bool is_success, int error_code, string response_data)
    {
        // The list is replaced rather than appended to, so a failed request leaves it empty
        // instead of holding older entries.
        _arrGameMoreInfos = new List<iGameMoreInfo>();
        if (is_success)
        {
            foreach (object item in (List<object>)MiniJSON.Json.Deserialize(response_data))
            {
                Dictionary<string, object> game = (Dictionary<string, object>)item;
                _arrGameMoreInfos.Add(new iGameMoreInfo { AppID = (string)game["AppID"], ImageURL = (string)game["ImageURL"], Title = (string)game["Title"] });
            }
        }
        SceneManager.LoadScene("GameMain");
    }
}
