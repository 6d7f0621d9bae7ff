// Stand-in for Unity's player loop (UnityEngine): the host's Engine (frames, scenes, life cycle), Time, coroutines and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.AI;

namespace UnityEngine;

public static class Engine
{
    public const float FrameTime = 0.02f;
    public static Action<string> BuildScene;
    public static string SceneName { get; private set; } = "";

    internal static readonly List<GameObject> objects = new(), roots = new();
    internal static readonly List<MonoBehaviour> behaviours = new();
    internal static readonly List<Coroutine> coroutines = new();
    internal static readonly List<KeyValuePair<Object, double>> destroyQueue = new();
    internal static readonly string[] layers = new string[32];
    internal static string pendingScene;
    internal static bool building;
    internal static double now, unscaledNow;
    const double Eps = 1e-4; // float frame times add up a hair short of round waits
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
    static readonly Dictionary<(Type, string, int), MethodInfo> methods = new();

    static Engine() => ResetLayers();

    public static void Reset()
    {
        foreach (GameObject go in roots.ToArray())
            DestroyObject(go);
        foreach (IList list in new IList[] { objects, roots, behaviours, coroutines, destroyQueue })
            list.Clear();
        pendingScene = null;
        building = false;
        now = unscaledNow = 0;
        Time.timeScale = 1;
        Time.deltaTime = Time.unscaledDeltaTime = Time.frameCount = 0;
        SceneName = "";
        PlayerPrefs.DeleteAll();
        Application.OpenedURLs.Clear();
        Social.Reports.Clear();
        AudioSource.Played.Clear();
        ResetLayers();
        NavMesh.baked = false;
        Random.InitState(0);
    }

    static void ResetLayers()
    {
        Array.Clear(layers);
        (layers[0], layers[1], layers[2], layers[4], layers[5]) = ("Default", "TransparentFX", "Ignore Raycast", "Water", "UI");
    }

    public static void RegisterLayer(int index, string name) => layers[index] = name;

    public static void Wait(float seconds)
    {
        int n = Math.Max(seconds > 0 ? 1 : 0, (int)Math.Round(seconds / (double)FrameTime));
        for (int i = 0; i < n; i++)
            Step();
    }

    public static void Step()
    {
        Time.frameCount++;
        Time.unscaledDeltaTime = FrameTime;
        // Each frame advances a fixed 0.02 s, scaled by timeScale for Time.deltaTime and
        // Time.time, unlike Unity, whose frame times vary with the device.
        Time.deltaTime = FrameTime * Time.timeScale;
        now += Time.deltaTime;
        unscaledNow += FrameTime;
        foreach (MonoBehaviour mb in behaviours.ToArray())
        {
            if (mb.started || !mb.awoken || !mb.enabled || !Live(mb))
                continue;
            mb.started = true;
            if (Call(mb, "Start") is IEnumerator routine)
                mb.StartCoroutine(routine);
        }
        // Rigidbodies are stepped once per frame, before Update, unlike Unity, which runs physics
        // at fixedDeltaTime, zero or more times per frame.
        Active<Rigidbody>().ForEach(rb => rb.Step());
        Message("Update");
        Active<NavMeshAgent>().ForEach(agent => agent.Step());
        coroutines.RemoveAll(c => c.done);
        foreach (Coroutine co in coroutines.ToArray())
        {
            if (co.done || co.frame >= Time.frameCount || !(co.waitFor is null ? now + Eps >= co.until : co.waitFor.done))
                continue;
            co.done = co.routine is null; // an Invoke calls once
            if (!co.done)
                Advance(co);
            else if (Method(co.owner.GetType(), co.method, 0) is null)
                Debug.LogError("Trying to Invoke method: " + co.owner.GetType().Name + "." + co.method + " couldn't be called.");
            else
                Call(co.owner, co.method);
        }
        Message("LateUpdate");
        Predicate<KeyValuePair<Object, double>> due = d => now + Eps >= d.Value;
        for (var list = destroyQueue.FindAll(due); destroyQueue.RemoveAll(due) > 0; list = destroyQueue.FindAll(due))
            list.ForEach(d => DestroyNow(d.Key));
        if (pendingScene != null)
            LoadScene();
    }

    public static void DrawGizmos()
    {
        foreach (MonoBehaviour mb in behaviours.ToArray())
            if (Live(mb))
                Call(mb, "OnDrawGizmos");
    }

    static void LoadScene()
    {
        foreach (GameObject go in roots.ToArray())
            if (!go.keep)
                DestroyObject(go);
        SceneName = pendingScene;
        pendingScene = null;
        building = true;
        try
        {
            BuildScene?.Invoke(SceneName);
        }
        finally
        {
            building = false;
        }
        foreach (GameObject go in roots.ToArray())
            if (go.activeInHierarchy)
                Wake(go, true);
    }

    static void Message(string name)
    {
        foreach (MonoBehaviour mb in behaviours.ToArray())
            if (mb.started && mb.enabled && Live(mb))
                Call(mb, name);
    }

    static bool Live(MonoBehaviour mb) => !mb.destroyed && mb.go.activeInHierarchy;

    // Enabled components of type T on objects active in hierarchy.
    internal static List<T> Active<T>()
    {
        var list = new List<T>();
        foreach (GameObject go in objects)
            if (go.activeInHierarchy)
                foreach (Component c in go.components)
                    if (c is T t && (c as Behaviour)?.enabled != false && (c as Collider)?.enabled != false)
                        list.Add(t);
        return list;
    }

    internal static Component Attach(GameObject go, Type type)
    {
        var c = (Component)Activator.CreateInstance(type, true);
        c.go = go;
        go.components.Add(c);
        if (c is MonoBehaviour mb)
            behaviours.Add(mb);
        return c;
    }

    internal static void Link(Transform t, Transform parent)
    {
        if (t.m_Parent is null)
            roots.Remove(t.go);
        else
            t.m_Parent.children.Remove(t);
        t.m_Parent = parent;
        if (parent is null)
            roots.Add(t.go);
        else
            parent.children.Add(t);
    }

    // go and its children, depth-first; all = also inactive children.
    static List<GameObject> Tree(GameObject go, bool all, List<GameObject> list = null)
    {
        list ??= new List<GameObject>();
        list.Add(go);
        foreach (Transform t in go.m_Transform.children)
            if (all || t.go.m_Active)
                Tree(t.go, all, list);
        return list;
    }

    internal static void ActiveChanged(GameObject go, bool was)
    {
        if (!was && go.activeInHierarchy)
            Wake(go, false);
        if (!was || go.activeInHierarchy)
            return;
        foreach (GameObject g in Tree(go, false))
            foreach (Component c in g.components.ToArray())
            {
                if (c is Rigidbody rb)
                    rb.velocity = Vector3.zero;
                if (c is MonoBehaviour mb && mb.awoken && mb.enabled && !mb.destroyed)
                    Call(mb, "OnDisable");
                if (c is MonoBehaviour b)
                    StopAll(b);
            }
    }

    // Awake (once) then OnEnable, per object depth-first and per behaviour in order; onlyNew skips awoken ones.
    internal static void Wake(GameObject go, bool onlyNew)
    {
        foreach (GameObject g in Tree(go, false))
            foreach (Component c in g.components.ToArray())
                if (c is MonoBehaviour mb && g.activeInHierarchy)
                    WakeOne(mb, onlyNew);
    }

    internal static void WakeOne(MonoBehaviour mb, bool onlyNew)
    {
        if (building || mb.destroyed || (onlyNew && mb.awoken))
            return;
        if (!mb.awoken)
        {
            mb.awoken = true;
            Call(mb, "Awake");
        }
        if (mb.enabled && Live(mb))
            Call(mb, "OnEnable");
    }

    static void DestroyNow(Object obj)
    {
        if (obj is GameObject go)
            DestroyObject(go);
        else if (obj is Component c && !(c is Transform) && c.go.components.Remove(c) && c is MonoBehaviour mb)
            Gone(mb, Live(mb));
        // A Transform is never removed or marked destroyed; Unity refuses this too, but logs an
        // error.
        obj.destroyed |= !(obj is Transform);
    }

    static void DestroyObject(GameObject go)
    {
        if (go.destroyed)
            return;
        List<GameObject> tree = Tree(go, true);
        foreach (GameObject g in tree)
            foreach (Component c in g.components.ToArray())
                if (c is MonoBehaviour mb)
                    Gone(mb, g.activeInHierarchy);
        Link(go.m_Transform, null);
        roots.Remove(go);
        foreach (GameObject g in tree)
        {
            g.destroyed = true;
            g.components.ForEach(c => c.destroyed = true);
            objects.Remove(g);
        }
    }

    static void Gone(MonoBehaviour mb, bool active)
    {
        if (mb.awoken && !mb.destroyed)
        {
            if (active && mb.enabled)
                Call(mb, "OnDisable");
            Call(mb, "OnDestroy");
        }
        StopAll(mb);
        behaviours.Remove(mb);
    }

    // Script methods by name, any access, up to MonoBehaviour.
    internal static MethodInfo Method(Type type, string name, int args)
    {
        if (methods.TryGetValue((type, name, args), out MethodInfo m))
            return m;
        for (Type t = type; m is null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            m = Array.Find(t.GetMethods(All), c => c.Name == name && c.GetParameters().Length == args);
        return methods[(type, name, args)] = m;
    }

    internal static object Call(MonoBehaviour mb, string name)
    {
        MethodInfo m = Method(mb.GetType(), name, 0);
        return m is null ? null : Invoke(mb, m, null);
    }

    // A script's exception is printed and the engine goes on, as Unity does.
    internal static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
    {
        try
        {
            return m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
        catch (Exception e)
        {
            LogException(e);
            return null;
        }
    }

    static void LogException(Exception e)
    {
        MethodBase top = new System.Diagnostics.StackTrace(e, false).GetFrame(0)?.GetMethod();
        Debug.LogError(e.GetType().Name + ": " + e.Message + (top is null ? "" : " (at " + top.DeclaringType?.FullName + "." + top.Name + ")"));
    }

    // SendMessage to one object: each behaviour's method taking the value, else taking nothing.
    internal static int Send(GameObject go, string name, object value)
    {
        int n = 0;
        foreach (Component c in go.activeInHierarchy ? go.components.ToArray() : new Component[0])
        {
            if (!(c is MonoBehaviour mb) || mb.destroyed)
                continue;
            MethodInfo m = Method(mb.GetType(), name, 1), m0 = Method(mb.GetType(), name, 0);
            Type p = m?.GetParameters()[0].ParameterType;
            bool fits = m != null && (value is null ? !p.IsValueType : p.IsInstanceOfType(value));
            if (fits || m0 != null)
            {
                Invoke(mb, fits ? m : m0, fits ? new[] { value } : null);
                n++;
            }
        }
        return n;
    }

    internal static Coroutine StartRoutine(MonoBehaviour mb, IEnumerator routine, string method)
    {
        if (routine is null)
            return null;
        if (!Live(mb))
        {
            Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
            return null;
        }
        var co = new Coroutine { owner = mb, routine = routine, method = method };
        coroutines.Add(co);
        Advance(co);
        return co;
    }

    static void Advance(Coroutine co)
    {
        bool more = false;
        try
        {
            more = co.routine.MoveNext();
        }
        catch (Exception e)
        {
            LogException(e);
        }
        object y = more ? co.routine.Current : null;
        co.done |= !more;
        co.frame = Time.frameCount;
        co.waitFor = y as Coroutine;
        co.until = y is WaitForSeconds w ? now + w.seconds : 0;
    }

    // Stops coroutines; all = Invokes too.
    internal static void Stop(MonoBehaviour mb, Predicate<Coroutine> match, bool all = false) => coroutines.ForEach(c => c.done |= ReferenceEquals(c.owner, mb) && (all || (c.routine != null && match(c))));

    static void StopAll(MonoBehaviour mb) => Stop(mb, null, true);

    // Instantiate: copy the hierarchy, then the serialized fields, pointing references inside it at the copies.
    internal static Object Clone(Object original, Vector3 position, Quaternion rotation, Transform parent)
    {
        if (original == null)
            throw new ArgumentException("Instantiate: the original is null");
        var map = new Dictionary<Object, Object>();
        GameObject src = original as GameObject ?? ((Component)original).go, copy = CopyTree(src, map);
        foreach (KeyValuePair<Object, Object> pair in map)
            for (Type t = pair.Key.GetType(); pair.Key is Component && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(All))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly)
                        f.SetValue(pair.Value, Map(f.GetValue(pair.Key), map));
        copy.m_Name = src.m_Name + "(Clone)";
        if (!(parent is null))
            Link(copy.m_Transform, parent);
        copy.m_Transform.position = position;
        copy.m_Transform.rotation = rotation;
        if (copy.activeInHierarchy)
            Wake(copy, true);
        return map[original];
    }

    static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
    {
        var copy = new GameObject(src.m_Name) { tag = src.tag, layer = src.layer, m_Active = src.m_Active };
        copy.m_Transform.lp = src.m_Transform.lp;
        copy.m_Transform.lr = src.m_Transform.lr;
        map[src] = copy;
        map[src.m_Transform] = copy.m_Transform;
        foreach (Component c in src.components)
            if (!(c is Transform))
                map[c] = Attach(copy, c.GetType());
        foreach (Transform child in src.m_Transform.children)
            Link(CopyTree(child.go, map).m_Transform, copy.m_Transform);
        return copy;
    }

    // Arrays and lists are copied (as Unity's serialization does), their elements mapped.
    static object Map(object value, Dictionary<Object, Object> map)
    {
        if (value is Object o)
            return map.TryGetValue(o, out Object c) ? c : o;
        if (value is Array a && a.Rank == 1)
        {
            var b = (Array)a.Clone();
            for (int i = 0; i < b.Length; i++)
                b.SetValue(Map(a.GetValue(i), map), i);
            return b;
        }
        if (!(value is IList l) || !value.GetType().IsGenericType || value.GetType().GetGenericTypeDefinition() != typeof(List<>))
            return value;
        var n = (IList)Activator.CreateInstance(value.GetType());
        foreach (object e in l)
            n.Add(Map(e, map));
        return n;
    }
}

public static class Time
{
    public static float deltaTime { get; internal set; }
    public static float time => (float)Engine.now;
    public static float timeScale { get; set; } = 1;
    public static float unscaledDeltaTime { get; internal set; }
    public static int frameCount { get; internal set; }
}

// Also an Invoke's pending call (routine null, method to call).
public sealed class Coroutine
{
    internal MonoBehaviour owner;
    internal IEnumerator routine;
    internal string method;
    internal bool done;
    internal int frame;
    internal double until;
    internal Coroutine waitFor;

    internal Coroutine() { }
}

public sealed class WaitForSeconds
{
    internal readonly float seconds;

    public WaitForSeconds(float seconds) => this.seconds = seconds;
}
