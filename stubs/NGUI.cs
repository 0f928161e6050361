// Small replacement for the NGUI library: only the members that the game's scripts call. Nothing is drawn; the host
// program reads the widgets' state.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
}

public class UILabel : UIWidget
{
    public string text = "";
}

public class UISprite : UIWidget
{
    public float fillAmount = 1;
}

public class UISlider : MonoBehaviour
{
    public Transform foreground;
}

public class UICamera : MonoBehaviour
{
    /// <summary>The object that the last touch or click selected.</summary>
    public static GameObject selectedObject;
}
