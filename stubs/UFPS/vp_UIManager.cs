// Stand-in for UFPS's mobile UI: controls, the manager that gathers them under the UI anchor, the
// touch look and touch move controls, and vp_Utility's child component list.
using System.Collections.Generic;
using UnityEngine;

public class vp_UIControl : MonoBehaviour
{
}

public class vp_UIManager : MonoBehaviour
{
    public List<Transform> Transforms = new List<Transform>();
    public List<vp_UIControl> Controls = new List<vp_UIControl>();
    public Camera UICamera;

    protected virtual void Awake()
    {
        Init();
    }

    protected virtual void Init()
    {
    }

    public virtual void ForceUIRefresh()
    {
    }

    public void RegisterControl(vp_UIControl control)
    {
        Controls.Add(control);
    }

    // The camera that draws the UI: the first one below the given transform.
    public static Camera GetUICamera(Transform transform)
    {
        return transform.GetComponentInChildren<Camera>(true);
    }
}

public static class vp_Utility
{
    // The components of type T on every object below the given transform, not on itself.
    public static List<T> ChildComponentsToList<T>(Transform transform) where T : Component
    {
        List<T> list = new List<T>(transform.GetComponentsInChildren<T>(true));
        list.RemoveAll(c => c.gameObject == transform.gameObject);
        return list;
    }
}

// Turns the player by a drag: the body left and right, the camera up and down.
public class vp_UITouchLook : vp_UIControl
{
    public float Sensitivity = 1;

    public void OnUpdateSensitivity()
    {
        Sensitivity = XM_Data.LookSensitivity;
    }

    public void OnDrag(Vector2 delta)
    {
        Transform player = GameObject.FindGameObjectWithTag("Player").transform;
        player.Rotate(0, delta.x * Sensitivity, 0);
        player.GetComponentInChildren<vp_FPCamera>().transform.Rotate(-delta.y * Sensitivity, 0, 0);
    }
}

public class vp_UITouchController : vp_UIControl
{
}
