using System;
using System.IO;
using System.Reflection;
using PlayFab;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from fresh PlayerPrefs, a fresh engine and a fresh PlayFab stand-in.
public abstract class GameTest
{
    protected GameTest()
    {
        EngineLoop.Reset(Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
        PlayFabServer.Reset();
        ForgetProcess();
    }

    // A new process: the game's static caches and the ad SDK's listeners start empty.
    protected static void ForgetProcess()
    {
        foreach (FieldInfo f in typeof(PlayFabDataStore).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
            if (f.Name.StartsWith("s_")) f.SetValue(null, null);
        foreach (FieldInfo f in typeof(MoPubManager).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
            f.SetValue(null, null);
        Forget(typeof(NotificationManager), "__sharedManager");
        Forget(typeof(GameBoardManager), "sharedGameBoard");
        Forget(typeof(ClientController), "_reconnectInfo");
    }

    static void Forget(Type type, string field)
    {
        type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
    }

    protected static void RunUntil(Func<bool> done, float seconds = 30f)
    {
        for (float t = 0; t < seconds && !done(); t += 1f / 30) EngineLoop.Frame(1f / 30);
    }
}
