// Stand-in for Unity's UI components (UnityEngine.UI): Text, Slider and Image hold their values; nothing is drawn.
namespace UnityEngine.UI;

public class Text : Behaviour
{
    public string text = "";
}

public class Slider : Behaviour
{
    public float minValue = 0;
    public float maxValue = 1;
    [SerializeField] float m_Value;

    public float value { get => m_Value; set => m_Value = Mathf.Clamp(value, minValue, maxValue); }
}

public class Image : Behaviour
{
    public Sprite sprite;

    // blank art has no size
    public void SetNativeSize() { }
}
