// Stand-in for the NGUI widgets that the game uses: each keeps what it is given. Nothing is drawn;
// the host prints labels and sprite names as the screen.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public void MakePixelPerfect() { }
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
}

public class UIBasicSprite : UIWidget
{
    public float fillAmount = 1f;
}

public class UISprite : UIBasicSprite
{
    public string spriteName = string.Empty;
}

public class UITexture : UIBasicSprite
{
    public Texture mainTexture;
}

public class UIGrid : MonoBehaviour
{
    public bool repositionNow;
}

public class UIProgressBar : MonoBehaviour
{
    public float value;
}

public class UIInput : MonoBehaviour
{
    public UILabel label;
    public bool isSelected;
    public string value = string.Empty;

    public void Set(string text, bool notify)
    {
        value = text;
        label.text = text;
    }
}

public class UI2DSpriteAnimation : MonoBehaviour
{
    public int frameIndex;
    public bool isPlaying;

    public void ResetToBeginning() { frameIndex = 0; }
    public void Play() { isPlaying = true; }
}
