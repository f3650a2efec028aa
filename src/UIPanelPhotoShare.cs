/*
 * Shares a screenshot. Show displays the texture and writes it as a JPEG to a fixed path under
 * Define.dataPath. The Facebook and Twitter handlers check that the app is installed, log in when
 * needed and then call an Android Java class with that file path, this object's name and a
 * callback method name. CallbackShareTwitter and CallbackShareFacebook count a share and save that
 * counter. While the panel is enabled, a one-second poll resumes a Twitter share once its login
 * dialog succeeds.
 */
using UnityEngine;
using System.IO;
using System.Runtime.InteropServices;
using Prime31;
using GameDefine;

public class UIPanelPhotoShare : UIPanelBasic
{
	[SerializeField] GameObject m_btnExit;
	[SerializeField] GameObject m_btnFacebook;
	[SerializeField] GameObject m_btnTwitter;
	[SerializeField] UITexture m_screenshot;

	Texture2D m_texture;

	//ios
	[DllImport("__Internal")]
	static private extern void _CallFacebookShareDialogWithImage(string strLink, string strImagePath);

	[DllImport("__Internal")]
	static private extern void _CallTwitterShareDialogWithImage(string strLink, string strImagePath);

	/// <summary>
	/// Set when the Twitter login dialog is opened, and cleared by Show and by the poll once login
	/// is seen. As a result, one login leads to at most one retried share.
	/// </summary>
	bool m_isTwitterLoginRun;

	void Awake()
	{
		Define.Instance.AddClickEventListener(m_btnFacebook, onClickFacebook);
		Define.Instance.AddClickEventListener(m_btnTwitter, onClickTwitter);
		Define.Instance.AddClickEventListener(m_btnExit, onClickExit);
	}

	// Use this for initialization
	void Start()
	{
	}

	void OnEnable()
	{
		// The first check runs after one second and then every second. CancelInvoke in OnDisable
		// stops it.
		InvokeRepeating("CheckLoginTwitter", 1.0f, 1.0f);
	}

	void OnDisable()
	{
		CancelInvoke();
	}

	void CheckLoginTwitter()
	{
		if(m_isTwitterLoginRun && TwitterAndroid.isLoggedIn()) 
		{
			m_isTwitterLoginRun = false;
			onClickTwitter(m_btnTwitter);
		}
	}

	public void Show(Texture2D tex)
	{
		m_isTwitterLoginRun = false;
		m_texture = tex;
		m_screenshot.mainTexture = m_texture;

		//File Save
		string newPath = Define.dataPath + "/test.jpg";
		byte[] bytes = m_texture.EncodeToJPG();
		// FileMode.Create overwrites the previous screenshot. Both share paths read this same
		// file.
		FileStream fs = new FileStream(newPath, FileMode.Create, FileAccess.Write);
		fs.Write(bytes, 0, bytes.Length);
		fs.Close();
		if (!File.Exists(newPath))
		{
		}

	}

	void FacebookLoginSuccess(Facebook.Unity.ILoginResult rst)
	{
		// Once logged in, the share is retried. Otherwise a message appears only when the result
		// carries an error, so a cancelled login with no error text shows nothing.
		if(Facebook.Unity.FB.IsLoggedIn)
			onClickFacebook(m_btnFacebook);
		else if(string.IsNullOrEmpty(rst.Error) == false)
			GamePlay.Instance.ShowOneButtonMessagebox(rst.Error, null);
	}

	void onClickFacebook(GameObject go)
	{
		bool result = NativeBinding.AppInstalled("com.facebook.katana");
		if(result == false) 
		{
			GamePlay.Instance.ShowOneButtonMessagebox(Localization.Get("eErrorCode_NotInstalledFacebook"), null);
			return;
		}

		if(Facebook.Unity.FB.IsLoggedIn == true)
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject jb = new AndroidJavaClass("com.elmeren.devildom.facebookext.FacebookExtActivity");
			string filePath = Define.dataPath + "/test.jpg";
			// These strings go to the Java side by name. They must match this instance's name,
			// which carries the "(Clone)" suffix, and the callback methods below.
			string gameobjectName = "PanelPhotoShare(Clone)";
			string method = "CallbackShareFacebook";
			
			jb.CallStatic("CallFacebookShareDialogWithImage", jo, filePath, gameobjectName, method);
		}
		else
		{
			// Requests login with null publish permissions, and the result arrives in
			// FacebookLoginSuccess.
			Facebook.Unity.FB.LogInWithPublishPermissions(null, FacebookLoginSuccess);
		}
	}

	void onClickTwitter(GameObject go)
	{
		bool result = NativeBinding.AppInstalled("com.twitter.android");
		if(result == false) 
		{
			GamePlay.Instance.ShowOneButtonMessagebox(Localization.Get("eErrorCode_NotInstalledTwitter"), null);
			return;
		}

		if(TwitterAndroid.isLoggedIn() == true)
		{
			AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject jb = new AndroidJavaClass("com.elmeren.devildom.facebookext.TwitterExtActivity");
			string text = Localization.Get("Title");
			string address = "http://link.example/share";
			string filePath = Define.dataPath + "/test.jpg";
			string gameobjectName = "PanelPhotoShare(Clone)";
			string method = "CallbackShareTwitter";

			// The share text is the localized title, a hashtag line and the link, separated by
			// CRLF.
			string strLink = text+"\r\n#killwr\r\n" + address + "\r\n";
			
			jb.CallStatic("CallTwitterShareDialogWithImage", jo, filePath, strLink, gameobjectName, method);
		}
		else
		{
			m_isTwitterLoginRun = true;
			// The login dialog gives no callback here. CheckLoginTwitter notices the login and
			// calls this handler again.
			TwitterAndroid.showLoginDialog(false);
		}
	}

	void onClickExit(GameObject go)
	{
		OnOut();
	}

	void CallbackShareTwitter(string result)
	{
		// The result string is ignored, so every callback counts as a share. Only the share-count
		// key is saved, with false.
		Define._snsShareCount.Int++;
		Define.Instance.save_information("CggIx", false);
	}

	void CallbackShareFacebook(string result)
	{
		Define._snsShareCount.Int++;
		Define.Instance.save_information("CggIx", false);
	}
}
