// Stand-in for Unity's smaller services (UnityEngine): Animator, Camera, audio, Gizmos, Debug, PlayerPrefs, Application, Social, attributes.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine;

public class Animator : Behaviour
{
    static readonly Dictionary<int, string> names = new();
    public Dictionary<string, string> events = new(); // trigger -> event function (shared with copies)
    public string LastTrigger;
    readonly Dictionary<int, float> floats = new();

    // FNV-1a, stable from run to run
    public static int StringToHash(string name)
    {
        uint h = 2166136261;
        foreach (char c in name)
            h = unchecked((h ^ c) * 16777619);
        names[(int)h] = name;
        return (int)h;
    }

    public void BindEvent(string trigger, string function) => events[trigger] = function;
    public void SetTrigger(int id) => SetTrigger(names.TryGetValue(id, out string n) ? n : id.ToString());

    /// <summary>
    /// Setting a trigger only records it and, if an event function is bound and the object is
    /// active, sends that message at once, unlike Unity, where a trigger feeds the state machine
    /// and sends no message itself.
    /// </summary>
    public void SetTrigger(string name)
    {
        LastTrigger = name;
        if (events.TryGetValue(name, out string function) && enabled && gameObject.activeInHierarchy)
            gameObject.SendMessage(function, null, SendMessageOptions.DontRequireReceiver);
    }

    public void SetFloat(int id, float value) => floats[id] = value;

    public void SetFloat(int id, float value, float dampTime, float deltaTime)
    {
        float cur = GetFloat(id);
        floats[id] = dampTime <= 0 ? value : cur + (value - cur) * Mathf.Min(1, deltaTime / dampTime);
    }

    public float GetFloat(int id) => floats.TryGetValue(id, out float v) ? v : 0;
}

public class Camera : Behaviour
{
    public float fieldOfView = 60;
    public float aspect = 16f / 9f;

    public Vector3 ViewportToWorldPoint(Vector3 position)
    {
        Transform t = transform;
        float hh = position.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), hw = hh * aspect;
        return t.position + t.forward * position.z + t.right * ((position.x - 0.5f) * 2 * hw) + t.up * ((position.y - 0.5f) * 2 * hh);
    }
}

public class AudioSource : Behaviour
{
    public static readonly List<string> Played = new();
    public float volume = 1;
    public AudioClip clip;

    public bool isPlaying { get; private set; }

    public void Play()
    {
        // isPlaying never returns to false here, unlike Unity, where it clears when the clip ends.
        isPlaying = true;
        Record(clip);
    }

    public void PlayOneShot(AudioClip clip, float volumeScale = 1) => Record(clip);
    public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1) => Record(clip);
    static void Record(AudioClip clip) => Played.Add(clip is null ? "null" : clip.name);
}

// Blank placeholders for art.
public class AudioClip : Object
{
    public AudioClip(string name) => m_Name = name;
}

public class Sprite : Object
{
    public Sprite(string name) => m_Name = name;
}

public static class Gizmos
{
    public static Color color { get; set; } = Color.white;

    /// <summary>
    /// Every Gizmos call draws nothing in this stub, unlike Unity, which draws in the Scene view.
    /// </summary>
    public static void DrawSphere(Vector3 center, float radius) { }
    public static void DrawWireSphere(Vector3 center, float radius) { }
    public static void DrawLine(Vector3 from, Vector3 to) { }
    public static void DrawRay(Vector3 from, Vector3 direction) { }
}

public static class Debug
{
    public static void Log(object message) => Console.Out.WriteLine(message ?? "Null");
    public static void LogError(object message) => Console.Out.WriteLine("Error: " + (message ?? "Null"));

    public static void DrawRay(Vector3 start, Vector3 dir, Color color = default) { }
}

public static class PlayerPrefs
{
    /// <summary>
    /// Values live only in memory for the process, unlike Unity, which saves PlayerPrefs to disk
    /// between runs.
    /// </summary>
    static readonly SortedDictionary<string, object> values = new(StringComparer.Ordinal);

    public static void SetInt(string key, int value) => values[key] = value;
    public static void SetFloat(string key, float value) => values[key] = value;
    public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
    public static float GetFloat(string key, float defaultValue = 0) => values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
    public static bool HasKey(string key) => values.ContainsKey(key);
    public static void DeleteAll() => values.Clear();

    // For the host's display.
    public static IEnumerable<string> Keys => new List<string>(values.Keys);
    public static string Describe(string key) => values.TryGetValue(key, out object v) ? Convert.ToString(v, CultureInfo.InvariantCulture) : null;
}

public static class Application
{
    public static string identifier = "com.example.shooter";
    public static readonly List<string> OpenedURLs = new();

    public static bool isPlaying => true;

    public static void OpenURL(string url)
    {
        OpenedURLs.Add(url);
        Console.Out.WriteLine("OpenURL " + url);
    }
}

public static class Social
{
    public static readonly List<string> Reports = new();

    public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Report("progress " + achievementID + " " + progress.ToString(CultureInfo.InvariantCulture), callback);
    public static void ReportScore(long score, string board, Action<bool> callback) => Report("score " + board + " " + score, callback);

    static void Report(string line, Action<bool> callback)
    {
        Reports.Add(line);
        Console.Out.WriteLine(line);
        // The callback always gets true at once, with nothing sent to any platform service.
        callback?.Invoke(true);
    }
}

// Inspector attributes: markers only (SerializeField also steers Instantiate's field copy).
[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class HeaderAttribute : Attribute
{
    public HeaderAttribute(string header) { }
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class RangeAttribute : Attribute
{
    public RangeAttribute(float min, float max) { }
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class RequireComponent : Attribute
{
    public RequireComponent(Type requiredComponent) { }
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute { }

[AttributeUsage(AttributeTargets.Field)]
public sealed class HideInInspector : Attribute { }
