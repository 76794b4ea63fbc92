/*
 * Shows the end-of-game summary. Show spawns it with players sorted by rank. The Start coroutine
 * then sets rank headers on non-dealer profiles and hides the centre profile. Outside practice
 * games it also fetches the last reward from the Buyins catalog, plays cash and mastery effects,
 * reloads user data with a possible level-up and may show a ring dialog. Each asynchronous step is
 * awaited by polling a shared done flag every frame, and only after all of them does
 * continueActive turn true so that Update shows the continue button.
 */
using System.Collections;
using PlayFab.ClientModels;
using UnityEngine;

public class GameOverDialog : PresentableGameObject
{
  public const string DismissedNotification = "GameOverDialog.DimissedNotification";

  [SerializeField]
  private GameObject closeButton;
  [SerializeField]
  private GameObject continueButton;

  /// <summary>
  /// Set once at the end of Start; Update mirrors it onto the continue button each frame.
  /// </summary>
  private bool continueActive = false;

  private GameViewController gameView;
  private Player[] players;

  private System.Action completionHandler;

  public static void Show(GameViewController gameView, System.Action handler)
  {
    GameOverDialog instance = LoadPrefab<GameOverDialog>();
    instance.completionHandler = handler;
    instance.gameView = gameView;
    instance.players = GameBoardManager.gameBoard.players;
    // Sorts ascending by rank, so equal ranks sit next to each other for the tie test in Start.
    System.Array.Sort(instance.players, (Player lhs, Player rhs) => {
      return lhs.rank.CompareTo(rhs.rank);
    });
  }

  private IEnumerator Start()
  {
    Debug.Log("Gameover: start");
    // LocalUserSettings.isRunningFTUE will cause this dialog to be blocked as well

    if (LocalUserSettings.isRunningFTUE || !ABTestManager.GameOverShowPlayAgain())
    {
      closeButton.SetActive(false);
    }
    for (int i = 0; i < players.Length; i++)
    {
      Player player = players[i];
      if (player.isDealer)
      {
        continue;
      }

      // Relies on the sort in Show, which places equal ranks next to each other.
      if ((i > 1 && players[i - 1].rank == player.rank) 
        || (i + 1 < players.Length && players[i + 1].rank == player.rank))
      {
        // if the player had the same rank somewhere else, don't show a rank header   
        gameView.GetPlayerProfile(player.playerId).ShowGameOverHeaders(0);
      }
      else
      {
        gameView.GetPlayerProfile(player.playerId).ShowGameOverHeaders(player.rank);
      }
    }
    HideCenterProfile();

    if (!(GameBoardManager.gameBoard is PracticeGameBoard))
    {
      LocalUserSettings.lastCompletedGameRank = GameBoardManager.gameBoard.myPlayer.rank;

      // done is shared with the callbacks below and polled once per frame, since the lookups
      // complete asynchronously.
      bool done = false;
      int cash = 0;
      int mastery = 0;

      Debug.Log("Gameover: get reward");
      ClientController.GetLastReward(id =>
      {
        PlayFabManager.GetCatalogItem("Buyins", id, (CatalogItem reward) =>
        {
          if (reward != null && reward.Bundle != null)
          {
            CatalogItemBundleInfo bundle = reward.Bundle;
            // SC is read as the cash amount; mastery is the number of bundled items equal to the
            // mastery point name, so three such entries give 3.
            if (bundle.BundledVirtualCurrencies.ContainsKey("SC"))
            {
              cash = (int)bundle.BundledVirtualCurrencies["SC"];
            }
            if (bundle.BundledItems != null)
            {
              string masteryID = MasteryManager.GetMasteryPointName();
              mastery = bundle.BundledItems.FindAll(s => s == masteryID).Count;
            }
             
          }
          else
          {
            Debug.LogErrorFormat("Failed to find reward item: {0}", id);
          }
          // Set on both branches so the waiting loop ends even when the reward item is missing;
          // cash and mastery then stay 0 and no effects play.
          done = true;
        });
      });

      while (!done)
      {
        yield return null;
      }


      if (cash > 0)
      {
        Debug.Log("Gameover: show cash");
        yield return InGameVfxManager.ShowCurrencyReward(cash, GetComponent<Canvas>(), null);
      }

      if (mastery > 0)
      {
        Debug.Log("Gameover: show mastery");
        int currentMP = MasteryManager.GetMasteryPoints();
        yield return InGameVfxManager.ShowMasteryReward(currentMP, currentMP + mastery, MasteryManager.GetNextMasteryLevelPoints(),
          MasteryManager.GetMasteryLevel(), GetComponent<Canvas>(), null);
      }
      else if (GameBoardManager.IsFTUEGame)
      {
        // FTUE games with no mastery reward still animate a 0 to 1 mastery bar.
        Debug.Log("Gameover: show ftue mastery");
        yield return InGameVfxManager.ShowMasteryReward(0, 1, MasteryManager.GetNextMasteryLevelPoints(),
          MasteryManager.GetMasteryLevel(), GetComponent<Canvas>(), null);
      }
      // Compares the points left to the next level, read before the reload below, with the reward;
      // 2 remaining and a reward of 3 gives true.
      bool masteryLeveledUp = MasteryManager.GetNextMasteryLevelRemainingPoints() <= mastery;

      // Get the user data after the rewards were reseted, to make sure if we have items left, we can
      // do the level up we haven't finished yet.
      done = false;
      // The level-up check runs inside the callback, after fresh user data arrives, and done is
      // set whatever the error.
      PlayFabManager.ReloadUserData(error =>
      {
        if (ProgressionManager.IsReadyToLevelUp)
        {
          ProgressionManager.LevelUp(null);
        }
        done = true;
      });
      Debug.Log("Gameover: reload user data");

      while (!done)
      {
        yield return null;
      }

      if (masteryLeveledUp)
      {
        done = false;
        // The ring dialog's handler ends the wait, so the continue button appears only after it
        // closes.
        RingObtainedDialog.Show(() => done = true);
        AnalyticsManager.Log_Mastery_RingEarned(LeagueManager.currentBuyin.id, MasteryManager.GetMasteryLevel());
        Debug.Log("Gameover: show mastery level");

        while (!done)
        {
          yield return null;
        }
      }
    }

    Debug.Log("Gameover: show continue button");
    continueActive = true;
  }

  public void Update()
  {
    if (continueButton.activeInHierarchy != continueActive)
    {
      continueButton.SetActive(continueActive);
    }
  }

  public void ExitGame()
  {
    AppController.ExitGame(false);
  }

  public override void Dismiss()
  {
    // Analytics are logged only when the local player id is non-negative.
    if (GameBoardManager.gameBoard.myPlayerId >= 0)
    {
      AnalyticsManager.Log_FTUE_GameOverDismiss(GameBoardManager.gameBoard.myRank);
    }

    if (completionHandler != null)
    {
      completionHandler();
    }
    NotificationManager.PostNotification(DismissedNotification);
    base.Dismiss();
  }

  public void HideCenterProfile()
  {
    var centerPlayerProfile = gameView.GetCenterPlayerProfile();
    Animator centerPlayerAnimator = centerPlayerProfile.GetComponent<Animator>();
    centerPlayerAnimator.SetTrigger("Trig-DismissPlayerProfile");
  }
}
