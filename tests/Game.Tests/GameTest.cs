// The base of every test: a fresh engine, XM_Data's statics as at start, and the example's Home
// screen, as `dotnet run --project examples/Play` starts it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Monetization;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest
{
    protected readonly StringWriter Output = new StringWriter();
    // The statics as they start; invoking a type initializer again does not run it.
    static readonly Dictionary<FieldInfo, object> Initial = new Dictionary<FieldInfo, object>();

    static GameTest()
    {
        foreach (Type type in new[] { typeof(XM_Data), typeof(XM_SoundManager) })
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public))
                Initial[field] = field.GetValue(null);
    }

    protected GameTest()
    {
        foreach (KeyValuePair<FieldInfo, object> entry in Initial)
            entry.Key.SetValue(null, entry.Value);
        Monetization.AdsReady = true;
        Monetization.TestResult = ShowResult.Finished;
        Console.SetOut(Output);
        Program.Start();
        UnityEngine.Random.InitState(1);
    }

    // Runs typed commands as a player would, returning what they printed.
    protected string Run(params string[] commands)
    {
        int start = Output.GetStringBuilder().Length;
        foreach (string command in commands)
            Program.Run(command);
        return Output.ToString().Substring(start);
    }

    protected static XM_GameUI UI
    {
        get { return XM_GameUI.Instance; }
    }

    protected static GameObject Player
    {
        get { return GameObject.FindGameObjectWithTag("Player"); }
    }

    protected static vp_FPPlayerEventHandler PlayerEvents
    {
        get { return Player.GetComponent<vp_FPPlayerEventHandler>(); }
    }

    protected static List<XM_AI> Enemies
    {
        get { return Program.Enemies(); }
    }

    protected static T Field<T>(object target, string name)
    {
        return (T)Scenes.Get(target, name);
    }
}
