/*
 * Shows the current move's remaining time as an image fill and, once per enable, plays a warning
 * sound (plus a heartbeat haptic for the interactive player) when time runs low. Disabling stops
 * both and empties the bar.
 */
using FMODUnity;
using UnityEngine;

public class PlayerTimer : MonoBehaviour
{

    [SerializeField]
    bool isInteractivePlayer;

    [SerializeField]
    UnityEngine.UI.Image fillImage;

    [SerializeField]
    float minFill;

    [SerializeField]
    float maxFill = 1f;

    [SerializeField]
    StudioEventEmitter TimerLowSound;

    const float lowTimeThreshold = 0.25f;
    bool hasPlayed;

    void OnEnable()
    {
        hasPlayed = false;
        fillImage.fillAmount = maxFill;
    }

    void OnDisable()
    {
        TimerLowSound.Stop();
        fillImage.fillAmount = 0f;
        if (isInteractivePlayer)
        {
            HapticEngine.StopHeartBeat();
        }

    }

    void Update()
    {
        if (GameBoardManager.gameBoard==null)
            return;

        if (this == null)
            return;

        // Time left as a ratio: timeout 20 with 16 elapsed gives 1 − 0.8 = 0.2, at or below 0.25,
        // so the warning fires.
        float currentRatio = 1f - Mathf.Clamp(GameBoardManager.gameBoard.CurrentTimeSinceLastMove / GameBoardManager.gameBoard.playerMoveTimeout, 0f, 1f);
        if (!hasPlayed && currentRatio <= lowTimeThreshold && !TimerLowSound.IsPlaying())
        {
            hasPlayed = true;
            TimerLowSound.Play();
            if (isInteractivePlayer)
            {
                HapticEngine.StartHeartBeat();
            }
        }
        else if ( currentRatio<= 0)
        {
            // Reached after the warning, since hasPlayed then blocks the first branch; at zero the
            // sound and heartbeat stop.
            if (TimerLowSound.IsPlaying())
            {
                TimerLowSound.Stop();
            }
            if (isInteractivePlayer)
            {
                HapticEngine.StopHeartBeat();
            }
        }

        // Maps the ratio onto minFill..maxFill, e.g. 0.1..1 with ratio 0.2 gives 0.28.
        fillImage.fillAmount = (maxFill - minFill) * currentRatio + minFill;
    }
}
