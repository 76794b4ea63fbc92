using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from fresh PlayerPrefs, a fresh engine and a fresh PlayFab stand-in.
public abstract class GameTest
{
    protected GameTest()
    {
        EngineLoop.Reset(Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
        PlayFab.PlayFabServer.Reset();
    }

    protected static void RunUntil(Func<bool> done, float seconds = 30f)
    {
        for (float t = 0; t < seconds && !done(); t += 1f / 30) EngineLoop.Frame(1f / 30);
    }
}
