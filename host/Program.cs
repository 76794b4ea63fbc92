// The start: does the engine's part for the boot scene, which is not written. It creates the objects
// that only that scene would create, sets the scene references the code dereferences, then runs
// frames until Application.Quit.
using System.Reflection;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        Boot();
        EngineLoop.Run();
    }

    public static void Boot()
    {
        Create<PlayFabManager>().googleProjectId = "YOUR_GOOGLE_PROJECT_ID";
        Create<FacebookManager>();
        Create<AnalyticsManager>();
        Create<InstrumentationManager>();
        Create<AppsFlyerManager>();
        Create<AdManager>();
        Create<ABTestManager>();
        Create<ClientController>();
        Create<ProgressionManager>();
        Create<LeagueManager>();
        LocalizationManager localization = Create<LocalizationManager>();
        typeof(LocalizationManager).GetField("locales", BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(localization, new[] { Resources.Load<GameLocale>("Locales/en/GameLocale-en") });
        Create<SpecialOfferManager>();
        Create<CurrencyDripManager>();
        Create<RewardManager>();
        Create<MasteryManager>();
        Create<LocationManager>();
        Create<AppController>();
        // The game server stand-in, on the port the matchmaker answers.
        Create<GameServer>().Listen(int.Parse(System.Environment.GetEnvironmentVariable("GAME_SERVER_PORT") ?? "7777"));
    }

    // A boot scene object: the scene is not written, so it loads blank and holds its component.
    static T Create<T>() where T : Component
    {
        return Object.Instantiate(Resources.Load<GameObject>(typeof(T).Name)).GetComponent<T>();
    }
}
