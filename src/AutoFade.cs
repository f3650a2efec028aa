using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Loads a scene by name through LevelLoadFade, which fades out, loads by build index and fades in
/// over the fade-out time.
/// </summary>
public class AutoFade
{
    public static void LoadLevel(string levelName, float fadeOutTime, float fadeInTime, Color color)
    {
        LevelLoadFade.Instance.FadeAndLoadLevel(SceneUtility.GetBuildIndexByScenePath(levelName), color, fadeOutTime);
    }
}
