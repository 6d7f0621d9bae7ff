// Stand-in for UFPS's contextual mobile buttons and NGUI's tween: attack, reload and zoom show while
// the player holds a weapon; jump and run stay on. A change fades the button's sprite.
using System.Collections.Generic;
using UnityEngine;

public class vp_UIContextualControls : MonoBehaviour
{
    public class vp_UIContextualControl
    {
        public GameObject Button;
        public bool Active;
        public vp_Timer.Handle Handle = new vp_Timer.Handle();

        public vp_UIContextualControl(GameObject obj, bool active = false)
        {
            Button = obj;
            Active = active;
        }
    }

    public GameObject AttackButton;
    public GameObject JumpButton;
    public GameObject ReloadButton;
    public GameObject ZoomButton;
    public GameObject RunButton;
    public float FadeDuration = 0.25f;
    protected List<vp_UIContextualControl> m_Buttons = new List<vp_UIContextualControl>();

    protected virtual void Start()
    {
        SetupButtons();
    }

    protected virtual void Update()
    {
        bool armed = GameObject.FindGameObjectWithTag("Player").GetComponent<vp_FPPlayerEventHandler>().CurrentWeaponIndex.Get() > 0;
        foreach (vp_UIContextualControl button in m_Buttons)
        {
            if (button.Active != armed && (button.Button == AttackButton || button.Button == ReloadButton || button.Button == ZoomButton))
            {
                button.Active = armed;
                TweenColor(button, armed);
            }
        }
    }

    protected virtual void SetupButtons()
    {
    }

    protected virtual void TweenColor(vp_UIContextualControl button, bool active)
    {
    }
}

public static class vp_NGUITween
{
    const float Step = 0.05f;

    // Fades the sprite's alpha to the given value over the duration; a new fade on the same
    // handle replaces the one running.
    public static void FadeTo(UISprite sprite, float alpha, float duration, vp_Timer.Handle handle)
    {
        float from = sprite.color.a;
        float start = Time.time;
        vp_Timer.In(0, delegate
        {
            Color color = sprite.color;
            color.a = Mathf.Lerp(from, alpha, duration > 0 ? (Time.time - start) / duration : 1);
            sprite.color = color;
        }, Mathf.CeilToInt(duration / Step) + 1, Step, handle);
    }
}
