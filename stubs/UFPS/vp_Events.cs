// Stand-in for UFPS's player events (vp_Value, vp_Attempt, vp_Activity): each is a slot that the
// player's own code fills with what it does, and that the game calls.
using System;

public class vp_Value<V>
{
    public Func<V> Get;
    public Action<V> Set;

    public vp_Value(Func<V> get, Action<V> set = null)
    {
        Get = get;
        Set = set;
    }
}

public class vp_Attempt
{
    public Func<bool> Try;

    public vp_Attempt(Func<bool> attempt)
    {
        Try = attempt;
    }
}

public class vp_Attempt<V>
{
    public Func<V, bool> Try;

    public vp_Attempt(Func<V, bool> attempt)
    {
        Try = attempt;
    }
}

// An activity that is on or off; it starts only while its condition holds.
public class vp_Activity
{
    public bool Active;
    public Func<bool> StartCondition = () => true;
    public Action StartCallbacks;
    public Action StopCallbacks;

    public bool TryStart(bool startIfAllowed = true)
    {
        if (Active || !StartCondition())
            return false;
        if (startIfAllowed)
            Start();
        return true;
    }

    public bool TryStop(bool stopIfAllowed = true)
    {
        if (!Active)
            return false;
        if (stopIfAllowed)
            Stop();
        return true;
    }

    public void Start()
    {
        Active = true;
        if (StartCallbacks != null)
            StartCallbacks();
    }

    public void Stop()
    {
        Active = false;
        if (StopCallbacks != null)
            StopCallbacks();
    }
}

// An activity started with an argument, such as the weapon to wield.
public class vp_Activity<V> : vp_Activity
{
    public Func<V, bool> StartWith;

    public bool TryStart(V argument)
    {
        return StartWith(argument);
    }
}
