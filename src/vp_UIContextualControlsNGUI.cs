using UnityEngine;

public class vp_UIContextualControlsNGUI : vp_UIContextualControls
{
    // <summary>
    // container class with control for a specific NGUI button/sprite, along
    // with special functions specific to the NGUI interface.
    // </summary>
    public class vp_UIContextualControlNGUI : vp_UIContextualControl
    {

        public UISprite Sprite;

        public vp_UIContextualControlNGUI(GameObject obj, bool active = false)
            : base(obj, active)
        {
            Sprite = obj.GetComponentInChildren<UISprite>();

            var c = Sprite.color;
            // The sprite starts fully opaque when active and fully transparent otherwise, matching
            // the state before any fade runs.
            c.a = (active==true) ? 1 : 0;
            Sprite.color = c;
        }
    }

    // <summary>
    // Initializes the button controls structure
    // </summary>
    protected override void SetupButtons()
    {
        // Repeated calls keep the original buttons and their sprites instead of adding duplicates.
        if (m_Buttons.Count > 0)
            return; // already set up

        // Only jump and run start visible. The rest start hidden until switched on.
        m_Buttons.Add(new vp_UIContextualControlNGUI(AttackButton, false));
		m_Buttons.Add(new vp_UIContextualControlNGUI(JumpButton, true));
		m_Buttons.Add(new vp_UIContextualControlNGUI(ReloadButton, false));
		m_Buttons.Add(new vp_UIContextualControlNGUI(ZoomButton, false));
		m_Buttons.Add (new vp_UIContextualControlNGUI(RunButton, true));
    }

    // <summary>
    // Fades the button a new color, tween wise. NGUI-specifc
    // </summary>
    protected override void TweenColor(vp_UIContextualControl button, bool active)
    {
        vp_UIContextualControlNGUI buttonNGUI = (vp_UIContextualControlNGUI)button;
        if (buttonNGUI == null)
            return;

        UISprite icon = buttonNGUI.Sprite;
        if (icon == null)
            return;

        // The fade is tied to the button's handle and runs for FadeDuration, ending at alpha 1 or
        // 0.
        vp_NGUITween.FadeTo(icon, (active ==true )? 1 : 0, FadeDuration, button.Handle);
    }
}
