/*
 * One entry in the other-games list. initialize stores the app id, image URL and title. It takes
 * the image from the local cache when present; otherwise a coroutine downloads it and caches it.
 * Clicking opens a store page for the stored id with "com" in front.
 */
using UnityEngine;
using System.Collections;

public class UIPanelMoreGameContents : MonoBehaviour
{
    public UITexture m_tex;

    string m_strLinkURL;
    string m_strImageURL;
    string m_strTitle;

    void Awake()
    {
        GameDefine.Define.Instance.AddClickEventListener(this.gameObject, onClickLinkGame);
    }

    void Start()
    {
    }

    public void initialize(string linkURL, string imageURL, string title)
    {
        m_strLinkURL = linkURL;
        m_strImageURL = imageURL;
        m_strTitle = title;
        
        Texture2D tex = null;
        if(GameDefine.Define.Instance.GetImageFromLocal(m_strImageURL, ref tex))
        {
            m_tex.mainTexture = tex;
        }
        else
        {
            StartCoroutine(onLoadImageURL(m_strImageURL));
        }
    }

    IEnumerator onLoadImageURL(string url)
    {
        // A 4x4 placeholder is assigned first, so the download has a texture to load into; if the
        // download fails, the placeholder stays.
        m_tex.mainTexture = new Texture2D(4, 4, TextureFormat.RGBA32, false);

        // The loop runs at most once, since both paths break.
        while (true)
        {
            WWW www = new WWW(url);
            yield return www;
            // A failed download caches nothing, so the next opening asks for the image again.
            if (!string.IsNullOrEmpty(www.error))
                break;
            www.LoadImageIntoTexture((Texture2D)m_tex.mainTexture);
            // Cached under its URL, so a later initialize finds it locally.
            GameDefine.Define.Instance.SaveImageToLocal(url, (Texture2D)m_tex.mainTexture);
            break;
        }
    }

    void onClickLinkGame(GameObject go)
    {
        GameDefine.Define.Instance.ConnectReviewPage_Android("com" + m_strLinkURL);
    }
}
