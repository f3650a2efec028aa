using UnityEngine;
using System.Collections;

/// <summary>
/// Screen fade that covers the view, loads a scene by build index, then uncovers it; each fade runs
/// on its own spawned object.
/// </summary>
public class LevelLoadFade : MonoBehaviour {
	private static LevelLoadFade m_Instance = null;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Lazily creates a host object on first access, so callers never get null.
    /// </summary>
    public static LevelLoadFade Instance
    {
        get
        {
            if (m_Instance == null)
            {
                GameObject ob = new GameObject("LevelLoadFade");
                m_Instance = ob.AddComponent<LevelLoadFade>();
            }

            return m_Instance;
        }
    }

    /// <summary>
    /// With no texture this falls back to a plain white fade.
    /// </summary>
    public void FadeAndLoadLevel(int level, Texture2D fadeTexture, float fadeLength)
	{
		// Don't waste time if we don't have a texture
		if (fadeTexture == null)
        {
            FadeAndLoadLevel(level, Color.white, fadeLength);
            return;
		}
		
		// Create fade object
		GameObject fadeObject = new GameObject("Fade");
		fadeObject.AddComponent<LevelLoadFade>();
		fadeObject.AddComponent<GUITexture>();
		// Ensure the fade object is in the centre of the camera's view at the very front
		fadeObject.transform.position = new Vector3(0.5f, 0.5f, 1000.0f);
		// Set the texture to the one we were passed
		fadeObject.GetComponent<GUITexture>().texture = fadeTexture;
		// Call DoFade method on the fade object
		LevelLoadFade fader = (LevelLoadFade)fadeObject.GetComponent("LevelLoadFade");
		// The coroutine runs on the new object rather than this one, so the fade survives even if
		// this host is destroyed by the scene load.
		fader.StartCoroutine(fader.DoFade(level, fadeLength, false));
	}
	
	/// <summary>
	/// Builds a 1x1 texture of the given colour; it is owned by the fade and destroyed when the
	/// fade finishes.
	/// </summary>
	public void FadeAndLoadLevel(int level, Color color, float fadeLength)
	{
		// Create a texture instead
		Texture2D texture = new Texture2D(1, 1);
		texture.SetPixel(0, 0, color);
		texture.Apply();
		
		// Create fade object
		GameObject fadeObject = new GameObject("Fade");
		fadeObject.AddComponent<LevelLoadFade>();
		fadeObject.AddComponent<GUITexture>();
		// Ensure the fade object is in the centre of the camera's view at the very front
		fadeObject.transform.position = new Vector3(0.5f, 0.5f, 1000.0f);
		// Set the texture to the one we were passed
		fadeObject.GetComponent<GUITexture>().texture = texture;
		// Ensure the texture doesn't go away
		DontDestroyOnLoad(texture);
		// Call DoFade method on the fade object
		LevelLoadFade fader = (LevelLoadFade)fadeObject.GetComponent("LevelLoadFade");
		fader.StartCoroutine(fader.DoFade(level, fadeLength, true));
	}
	
	/// <summary>
	/// Fades up over fadeLength seconds, loads the scene, then fades down over the same time. With
	/// fadeLength 0 both loops are skipped and alpha jumps straight to 1 and then 0.
	/// </summary>
	IEnumerator DoFade(int level, float fadeLength, bool destroyTexture)
	{
		// Make the object persist
		DontDestroyOnLoad(gameObject);
		
		// Ensure colour is all 0s (black) to begin with
		Color col = GetComponent<GUITexture>().color;
		col.a = 0.0f;
		GetComponent<GUITexture>().color = col;
		
		// Fade up opacity
		float time = 0.0f;
		while (time < fadeLength)
		{
			// Increment time by however long it has been since last update
			time += Time.deltaTime;
			// Lerp the opacity
			col = GetComponent<GUITexture>().color;
			// Alpha rises with elapsed time, e.g. 0.25 s into a 0.5 s fade gives 0.5.
			col.a = Mathf.InverseLerp(0.0f, fadeLength, time);
			GetComponent<GUITexture>().color = col;
			yield return 0;
		}
		
		// Ensure opacity is full
		col = GetComponent<GUITexture>().color;
		// The last frame may stop short of fadeLength, so alpha is forced to exactly 1.
		col.a = 1.0f;
		GetComponent<GUITexture>().color = col;
		
		// Wait a frame just to be sure
		yield return 0;

		// Load the level
		UnityEngine.SceneManagement.SceneManager.LoadScene(level);
		
		// Fade down opacity
		time = 0.0f;
		while (time < fadeLength)
		{
			// Increment time by however long it has been since last update
			time += Time.deltaTime;
			// Lerp the opacity
			col = GetComponent<GUITexture>().color;
			// The reversed bounds make alpha fall from 1 to 0 as time grows.
			col.a = Mathf.InverseLerp(fadeLength, 0.0f, time);
			GetComponent<GUITexture>().color = col;
			yield return 0;
		}
		
		// Ensure opacity is none
		col = GetComponent<GUITexture>().color;
		col.a = 0.0f;
		GetComponent<GUITexture>().color = col;
		
		// Wait a frame just to be sure
		yield return 0;
		
		// Remove the fade object as we're done
		Destroy(gameObject);
		
		// Only the colour path passes true here; a caller's texture is left alone.
		if (destroyTexture)
            Destroy(GetComponent<GUITexture>().texture);
	}
}
