/*
 * Checks GameLocale's parsing of its string table, and LocalizationManager's lookups, formatting,
 * fallback to English and test modes.
 */
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using Xunit;

public class LocalizationTests : GameTest
{
    [Fact]
    public void StringTableSplitsAtTheFirstCommaAndUnquotes()
    {
        GameLocale locale = Resources.Load<GameLocale>("Locales/en/GameLocale-en");
        // The private stringTable is swapped by reflection for text that mixes line endings, a
        // quoted value, an escaped newline and lines that are dropped.
        typeof(GameLocale).GetField("stringTable", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(locale, new TextAsset(
            "greeting,Hello, {0}\r\n\r\nquote,\"Say \"\"hi\"\"\"\rlines,One\\nTwo\nno comma here\n,orphan\nGREETING,Again"));
        locale.Load();

        // Keys are uppercased and cut at the first comma, so the greeting keeps its comma; blank,
        // comma-less and key-less lines are dropped, the later GREETING doesn't replace the first,
        // doubled quotes unquote and a literal \n becomes a newline.
        Assert.Equal(new Dictionary<string, string> { { "GREETING", "Hello, {0}" }, { "QUOTE", "Say \"hi\"" }, { "LINES", "One\nTwo" } },
            locale.StringTable);
    }

    [Fact]
    public void LookupsUseTheEnglishTableAndFallBackToIt()
    {
        Program.Boot();
        EngineLoop.Frame(0.1f);
        // Keys match in any case, and the arguments fill the string's placeholders.
        Assert.Equal("Round 3", LocalizationManager.GetLocalizedString("string_game_round_start", 3));
        Assert.Equal("1:05:07", LocalizationManager.GetLocalizedString("STRING_TIMEDOFFER_TIMELEFT", 1, 5, 7));
        Assert.Equal("UNEXPECTED", LocalizationManager.GetLocalizedString("STRING_GAME_BET_MINMAX", 5));
        // A missing key comes back uppercased in brackets.
        Assert.Equal("[STRING_NOT_THERE]", LocalizationManager.GetLocalizedString("string_not_there"));

        TMP_FontAsset font = ScriptableObject.CreateInstance<TMP_FontAsset>();
        LocalizationManager.Language = SystemLanguage.French;
        // French falls back to the English strings, and fonts pass through unchanged.
        Assert.Equal("Retry", LocalizationManager.GetLocalizedString("STRING_RETRY"));
        Assert.Same(font, LocalizationManager.GetLocalizedFont(font));

        // Test modes garble the fallback's strings and swap its fonts.
        LocalizationManager.PseudolocLevel = LocalizationManager.PseudolocLevels.PSEUDOLOC_MISSING_WORDS;
        Assert.NotEqual("Retry", LocalizationManager.GetLocalizedString("STRING_RETRY"));
        Assert.NotSame(font, LocalizationManager.GetLocalizedFont(font));
    }
}
