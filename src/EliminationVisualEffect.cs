/*
 * Shows the two finalists of an elimination with their bankrolls and images, then calls Finished
 * after displayDuration seconds. Init fills both player profiles and picks the message. Start is a
 * coroutine, so the timer begins when Unity runs Start, not when Init is called.
 */
using System.Collections;
using UnityEngine;
using TMPro;

public class EliminationVisualEffect : VisualEffect
{
    [SerializeField]
    private VFXPlayerProfile firstPlaceProfile;

    [SerializeField]
    private VFXPlayerProfile secondPlaceProfile;

    [SerializeField]
    private TextMeshProUGUI message;

    [SerializeField]
    private float displayDuration = 1.0f;

    private IEnumerator Start()
    {
        yield return new WaitForSeconds(displayDuration);
        Finished();
    }

    public void Init(string firstPlaceName, string secondPlaceName, int firstPlaceBankroll, int secondPlaceBankroll, Sprite firstPlaceImage, Sprite secondPlaceImage)
    {
        firstPlaceProfile.Init(firstPlaceBankroll, firstPlaceImage, firstPlaceName);
        secondPlaceProfile.Init(secondPlaceBankroll, secondPlaceImage, secondPlaceName);

        // Only a strictly higher first-place bankroll names a single winner; every other case,
        // such as 500 against 500, uses the tie message naming both players.
        if (firstPlaceBankroll > secondPlaceBankroll)
        {
            message.text = LocalizationManager.GetLocalizedString("STRING_ELIMINATION_VFX_MESSAGE", firstPlaceName);
        }
        else
        {
            message.text = LocalizationManager.GetLocalizedString("STRING_ELIMINATION_TIE_MESSAGE", firstPlaceName, secondPlaceName);
        }
    }
}
