using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

// GameScene for any test that plays a game through it. The scene and its art are not written, so
// this does the engine's part and no more: Load creates the scene's objects blank and sets the
// references the scene would hold (the seat arrays, the AI's view, the player bar's buttons to
// GameController, each seat's rank sprites and split layout); Frame runs one engine frame, then
// plays every effect's blank, zero-length animation: for each live VisualEffect that does not end
// by itself it calls the game's own VfxCompleteOnEnterAnimationBehavior, as the effect's animator
// state would. Once the scene is loaded, use RunUntil or Frame in place of GameTest.RunUntil.
public static class GameScene
{
    // These end themselves after their display time; the others end from their animator.
    static readonly Type[] effectsEndingByThemselves = { typeof(EliminationVisualEffect), typeof(MessageVisualEffect), typeof(PurchaseSuccessVisualEffect) };

    static readonly VfxCompleteOnEnterAnimationBehavior effectEndState = ScriptableObject.CreateInstance<VfxCompleteOnEnterAnimationBehavior>();

    public static T Create<T>() where T : Component
    {
        return Object.Instantiate(Resources.Load<GameObject>(typeof(T).Name)).GetComponent<T>();
    }

    public static object Get(object owner, string field)
    {
        return owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
    }

    static void Set(object owner, string field, object value)
    {
        owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(owner, value);
    }

    // Once the app has loaded GameScene: its effects, turn spotlight, the controller with its view,
    // player bar and AI, the client mediator (remote games) and four seats (dealer first). The view
    // is Get(game, "gameView").
    public static GameController Load()
    {
        RunUntil(() => SceneManager.GetActiveScene().name == "GameScene");
        Create<InGameVfxManager>();
        Create<TurnSpotlight>();
        GameController game = Create<GameController>();
        object view = Get(game, "gameView");
        PlayerProfileController[] seats = Enumerable.Range(0, 4).Select(i => Create<PlayerProfileController>()).ToArray();
        foreach (PlayerProfileController seat in seats)
            Set(Get(seat, "playerRank"), "positionImages", new[] { new Sprite(), new Sprite(), new Sprite() });
        Set(view, "playerProfiles", seats);
        PlayerHandsController[] hands = Enumerable.Range(0, 4).Select(i => Create<PlayerHandsController>()).ToArray();
        foreach (PlayerHandsController seat in hands)
        {
            // The layout of a split into two hands (maxHands is 2): two blank hand positions.
            Type layoutType = typeof(PlayerHandsController).GetNestedType("SplitConfig", BindingFlags.NonPublic);
            object layout = Activator.CreateInstance(layoutType, true);
            layoutType.GetField("handPositions").SetValue(layout, new List<Transform> { new GameObject().transform, new GameObject().transform });
            Array split = Array.CreateInstance(layoutType, 1);
            split.SetValue(layout, 0);
            Set(seat, "SplitConfigurations", split);
        }
        Set(view, "playerHandControllers", hands);
        Set(Get(game, "aIController"), "gameView", view);
        ClientMediator mediator = Create<ClientMediator>();
        Set(mediator, "viewController", view);
        Set(mediator, "gameController", game);
        object bar = Get(game, "playerBar");
        ((Button)Get(bar, "submitBetButton")).onClick.AddListener(() => game.SubmitBet());
        ((Button)Get(bar, "resetBetButton")).onClick.AddListener(game.Reset);
        ((Button)Get(bar, "doubleButton")).onClick.AddListener(game.Double);
        ((Button)Get(bar, "splitButton")).onClick.AddListener(game.Split);
        return game;
    }

    public static void Frame()
    {
        EngineLoop.Frame(1f / 30);
        foreach (VisualEffect effect in Object.FindObjectsOfType<VisualEffect>())
            if (!effectsEndingByThemselves.Any(type => type.IsInstanceOfType(effect)))
                effectEndState.OnStateEnter(effect.GetComponent<Animator>(), new AnimatorStateInfo(), 0);
    }

    public static void RunUntil(Func<bool> done, float seconds = 60f)
    {
        for (float t = 0; t < seconds && !done(); t += 1f / 30) Frame();
    }
}
