// Stand-in for Unity's scene objects (UnityEngine): Object, GameObject, Component, Behaviour, MonoBehaviour, Transform.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class Object
{
    internal string m_Name = "";
    internal bool destroyed;

    public virtual string name { get => m_Name; set => m_Name = value; }

    public static void Destroy(Object obj, float t = 0)
    {
        if (!(obj is null))
            Engine.destroyQueue.Add(new KeyValuePair<Object, double>(obj, Engine.now + t));
    }

    public static void DontDestroyOnLoad(Object target)
    {
        GameObject go = target as GameObject ?? (target as Component)?.go;
        if (!(go is null))
            go.m_Transform.root.go.keep = true;
    }

    public static T Instantiate<T>(T original) where T : Object
    {
        Transform t = (original as GameObject)?.m_Transform ?? (original as Component)?.transform;
        return Instantiate(original, t?.position ?? Vector3.zero, t?.rotation ?? Quaternion.identity, null);
    }

    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Engine.Clone(original, position, rotation, parent);

    // Components (or GameObjects) of type T on objects active in hierarchy, in creation order.
    public static T[] FindObjectsOfType<T>() where T : Object
    {
        var list = new List<T>();
        foreach (GameObject g in Engine.objects)
            if (g.activeInHierarchy)
                list.AddRange(g is T t ? new[] { t } : g.GetComponents<T>());
        return list.ToArray();
    }

    // A destroyed object counts as null.
    public static bool operator ==(Object a, Object b)
    {
        bool an = a is null || a.destroyed, bn = b is null || b.destroyed;
        return an || bn ? an && bn : ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b) => !(a == b);
    public override bool Equals(object other) => ReferenceEquals(this, other);
    public override int GetHashCode() => base.GetHashCode();
    public override string ToString() => name + " (" + GetType().Name + ")";
}

public sealed class GameObject : Object
{
    internal readonly List<Component> components = new();
    internal readonly Transform m_Transform = new();
    internal bool m_Active = true, keep;
    public string tag = "Untagged";
    public int layer;

    public GameObject(string name = "New Game Object")
    {
        m_Name = name;
        m_Transform.go = this;
        components.Add(m_Transform);
        Engine.objects.Add(this);
        Engine.roots.Add(this);
    }

    public Transform transform => m_Transform;
    public bool activeSelf => m_Active;
    public bool activeInHierarchy => !destroyed && m_Active && (m_Transform.m_Parent is null || m_Transform.m_Parent.go.activeInHierarchy);

    public void SetActive(bool value)
    {
        if (m_Active == value || destroyed)
            return;
        bool was = activeInHierarchy;
        m_Active = value;
        Engine.ActiveChanged(this, was);
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type componentType)
    {
        Component c = Engine.Attach(this, componentType);
        if (c is MonoBehaviour mb && activeInHierarchy)
            Engine.WakeOne(mb, true);
        return c;
    }

    public T GetComponent<T>() => First(Collect<T>(false, true));
    public T[] GetComponents<T>() => Collect<T>(false, true).ToArray();
    public T GetComponentInChildren<T>(bool includeInactive = false) => First(Collect<T>(true, includeInactive));
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Collect<T>(true, includeInactive).ToArray();

    /// <summary>
    /// The search ignores whether objects are active, unlike Unity, which returns only components
    /// on active GameObjects here.
    /// </summary>
    public T GetComponentInParent<T>() => GetComponent<T>() is T || m_Transform.m_Parent is null ? GetComponent<T>() : m_Transform.m_Parent.go.GetComponentInParent<T>();
    static T First<T>(List<T> list) => list.Count > 0 ? list[0] : default;

    // Depth-first: this object, then its children in order.
    List<T> Collect<T>(bool children, bool inactive, List<T> list = null)
    {
        list ??= new List<T>();
        if (children && !inactive && !activeInHierarchy)
            return list;
        foreach (Component c in components)
            if (c is T t)
                list.Add(t);
        if (children)
            foreach (Transform ch in m_Transform.children)
                ch.go.Collect(true, inactive, list);
        return list;
    }

    public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => Sent(methodName, Engine.Send(this, methodName, value), options);

    public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
    {
        int n = 0;
        for (Transform t = m_Transform; !(t is null); t = t.m_Parent)
            n += Engine.Send(t.go, methodName, value);
        Sent(methodName, n, options);
    }

    static void Sent(string methodName, int receivers, SendMessageOptions options)
    {
        if (receivers == 0 && options == SendMessageOptions.RequireReceiver)
            Debug.LogError("SendMessage " + methodName + " has no receiver!");
    }

    /// <summary>
    /// A tag that is not defined gives null in this stub, unlike Unity, which throws for it.
    /// </summary>
    public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.Find(g => g.tag == tag && g.activeInHierarchy);
    /// <summary>
    /// Only an exact name match counts here, unlike Unity, which also accepts a path with slashes
    /// such as "Parent/Child".
    /// </summary>
    public static GameObject Find(string name) => Engine.objects.Find(g => g.m_Name == name && g.activeInHierarchy);
}

public class Component : Object
{
    internal GameObject go;

    public GameObject gameObject => go;
    public Transform transform => go.m_Transform;

    public string tag { get => go.tag; set => go.tag = value; }
    public override string name { get => go.m_Name; set => go.m_Name = value; }

    public T GetComponent<T>() => go.GetComponent<T>();
    public T[] GetComponents<T>() => go.GetComponents<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
    public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.SendMessage(methodName, value, options);
    public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => go.SendMessageUpwards(methodName, value, options);
}

public class Behaviour : Component
{
    [SerializeField] bool m_Enabled = true;

    public bool enabled
    {
        get { return m_Enabled; }
        set
        {
            if (m_Enabled == value)
                return;
            m_Enabled = value;
            if (this is MonoBehaviour mb && mb.awoken && !destroyed && go.activeInHierarchy)
                Engine.Call(mb, value ? "OnEnable" : "OnDisable");
        }
    }
}

public class MonoBehaviour : Behaviour
{
    internal bool awoken, started;

    public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartRoutine(this, routine, null);

    public Coroutine StartCoroutine(string methodName, object value = null)
    {
        var m = Engine.Method(GetType(), methodName, value is null ? 0 : 1) ?? Engine.Method(GetType(), methodName, 0);
        if (m is null)
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
        return m is null ? null : Engine.StartRoutine(this, Engine.Invoke(this, m, m.GetParameters().Length == 1 ? new[] { value } : null) as IEnumerator, methodName);
    }

    public void StopCoroutine(string methodName) => Engine.Stop(this, c => c.method == methodName);
    public void Invoke(string methodName, float time) => Engine.coroutines.Add(new Coroutine { owner = this, method = methodName, until = Engine.now + time, frame = Time.frameCount });
}

public sealed class Transform : Component
{
    // internal, so Instantiate's field copy skips them
    internal Vector3 lp;
    internal Quaternion lr = Quaternion.identity;
    internal Transform m_Parent;
    internal readonly List<Transform> children = new();

    internal Transform() { }

    public Transform parent { get => m_Parent; set => SetParent(value, true); }

    public void SetParent(Transform parent, bool worldPositionStays = true)
    {
        for (Transform t = parent; !(t is null); t = t.m_Parent)
            if (ReferenceEquals(t, this))
                return;
        if (ReferenceEquals(parent, m_Parent) || destroyed)
            return;
        Vector3 pos = position;
        Quaternion rot = rotation;
        bool was = go.activeInHierarchy;
        Engine.Link(this, parent);
        if (worldPositionStays)
        {
            position = pos;
            rotation = rot;
        }
        Engine.ActiveChanged(go, was);
    }

    /// <summary>
    /// Only direct children are matched by exact name in this stub, unlike Unity, whose
    /// Transform.Find also follows paths with slashes.
    /// </summary>
    public Transform Find(string name) => children.Find(c => c.go.m_Name == name);
    public Transform root => m_Parent is null ? this : m_Parent.root;

    public Vector3 position
    {
        // There is no scale here, so a parent's rotation and position alone map lp to world space,
        // unlike Unity, where the parent's scale also multiplies the local position.
        get => m_Parent is null ? lp : m_Parent.position + m_Parent.rotation * lp;
        set => lp = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * (value - m_Parent.position);
    }

    public Quaternion rotation
    {
        get => m_Parent is null ? lr : m_Parent.rotation * lr;
        set => lr = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
    }

    public Vector3 localPosition { get => lp; set => lp = value; }
    public Vector3 eulerAngles => rotation.eulerAngles;
    public Vector3 localEulerAngles => lr.eulerAngles;
    public Vector3 forward => rotation * Vector3.forward;
    public Vector3 right => rotation * Vector3.right;
    public Vector3 up => rotation * Vector3.up;
    public void Rotate(float xAngle, float yAngle, float zAngle) => lr = lr * Quaternion.Euler(xAngle, yAngle, zAngle);
    public void Translate(Vector3 translation) => position += rotation * translation;
}
