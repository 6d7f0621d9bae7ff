// Stand-in for NGUI's UISprite: a sprite of the mobile UI with its tint.
using UnityEngine;

public class UISprite : MonoBehaviour
{
    public Color color = Color.white;
}
