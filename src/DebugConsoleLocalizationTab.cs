/*
 * A tab handler that casts an integer from the UI to a pseudo-localization level and applies it.
 */
using UnityEngine;

public class DebugConsoleLocalizationTab : DebugConsoleTabPanel {
    public void ChangePseudoLocLevel(int level)
    {
        LocalizationManager.PseudolocLevel = (LocalizationManager.PseudolocLevels)level;
    }
}
