// Stand-in for UFPS's vp_Timer and vp_TimeUtility: callbacks after a delay in scaled time, run by
// one hidden object that lives across scenes; pausing stops scaled time.
using System.Collections.Generic;
using UnityEngine;

public class vp_Timer : MonoBehaviour
{
    public delegate void Callback();

    public class Handle
    {
        internal Event Event;

        public void Cancel()
        {
            if (Event != null)
                Event.Cancelled = true;
        }
    }

    internal class Event
    {
        public float DueTime;
        public float Interval;
        public int Iterations;
        public Callback Callback;
        public bool Cancelled;
    }

    static vp_Timer m_Instance;
    readonly List<Event> m_Events = new List<Event>();

    public static void In(float delay, Callback callback, Handle timerHandle = null)
    {
        In(delay, callback, 1, 0, timerHandle);
    }

    // Calls back iterations times, interval seconds apart; a handle holds one timer at a time.
    public static void In(float delay, Callback callback, int iterations, float interval, Handle timerHandle = null)
    {
        if (m_Instance == null)
        {
            GameObject timers = new GameObject("Timers");
            DontDestroyOnLoad(timers);
            m_Instance = timers.AddComponent<vp_Timer>();
        }
        Event e = new Event { DueTime = Time.time + delay, Interval = interval, Iterations = iterations, Callback = callback };
        if (timerHandle != null)
        {
            timerHandle.Cancel();
            timerHandle.Event = e;
        }
        m_Instance.m_Events.Add(e);
    }

    void Update()
    {
        foreach (Event e in m_Events.ToArray())
        {
            if (!e.Cancelled && Time.time >= e.DueTime)
            {
                e.DueTime += e.Interval;
                if (--e.Iterations <= 0)
                    e.Cancelled = true;
                e.Callback();
            }
        }
        m_Events.RemoveAll(e => e.Cancelled);
    }
}

public static class vp_TimeUtility
{
    public static bool Paused
    {
        get { return Time.timeScale == 0; }
        set { Time.timeScale = value ? 0 : 1; }
    }
}
