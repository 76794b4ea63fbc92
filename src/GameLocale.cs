/*
 * A ScriptableObject asset that holds one language's localized data: a text table of strings,
 * keyed asset entries, and pairs of original and replacement fonts. Load rebuilds three
 * dictionaries from these serialized inputs. The StringTable, AssetTable and FontTable getters
 * call Load the first time they are read, then return the cached dictionaries. ToStringLoc formats
 * number-like values with the culture that LocalizationManager.GetCultureInfo returns.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using SimpleJSON;
using TMPro;
using System.Text.RegularExpressions;

[CreateAssetMenu(fileName = "New Locale", menuName = "Game Locale")]
public class GameLocale : ScriptableObject
{
    //PROPERTIES

	//language this locale provides
    [SerializeField]
    private SystemLanguage language = SystemLanguage.Unknown;
    public SystemLanguage Language { get { return language; } }
	//Get string talbe as raw text, with no post processing
	public string RawStringTable { get { return stringTable.text; } }
	//get string table with post processing complete
    public Dictionary<string, string> StringTable
    {
        get
        {
            // Load sets loaded only at its end, so after one complete load these getters return
            // the cached dictionaries; calling Load directly rebuilds them.
            if (loaded == false) { Load(); }
            return stringDictionary;
        }
    }
    public Dictionary<string, Object> AssetTable
    {
        get
        {
            if (loaded == false) { Load(); }
            return assetDictionary;
        }
    }
    public Dictionary<string,TMP_FontAsset> FontTable
    {
        get
        {
            if (loaded == false) { Load(); }
            return fontDictionary;
        }
    }

    //culture code string
    [SerializeField]
    private string cultureCode = string.Empty;
    public string CultureCode { get { return cultureCode; } }

    [System.Serializable]
    public class AssetEntry
    {
        public string key;
        public Object asset;
    }

    [System.Serializable]
    public class FontEntry
    {
        public TMP_FontAsset original;
        public TMP_FontAsset replacement;
    }
    
    //LOCALIZATION VALUES

    [SerializeField]
    private TextAsset stringTable = null;
    [SerializeField]
    private AssetEntry[] assetTable = null;
    [SerializeField]
    private FontEntry[] replacementFonts = null;

    private Dictionary<string, string> stringDictionary = null;
    private Dictionary<string, Object> assetDictionary = null;
    private Dictionary<string, TMP_FontAsset> fontDictionary = null;

    private bool loaded = false;

    //FUNCTIONS / METHODS

    //debug helper
    static void DebugLog(string s) { }

    public void Load()
    {
        // Fresh dictionaries on every call mean a reload replaces earlier entries instead of
        // failing on them as duplicate keys.
        stringDictionary = new Dictionary<string, string>();
        assetDictionary = new Dictionary<string, Object>();
        fontDictionary = new Dictionary<string, TMP_FontAsset>();

        if (stringTable != null)
        {
            DebugLog("opening string table: " + RawStringTable);

            // Regex alternation is tried left to right, so a CRLF pair counts as one break; an
            // extra empty line from a lone CR or LF is skipped below.
            string[] lines = Regex.Split(RawStringTable, "\r\n|\r|\n");
			DebugLog(string.Format("Found {0} lines", lines.Length));

			if (lines.Length > 0)
			{
                for (int i = 0; i < lines.Length; ++i)
				{
					string line = lines[i];
					//split string at the first comma only
					if (string.IsNullOrEmpty(line)) { continue; }
					// Only the first comma separates key from value, so values may contain commas:
					// "GREETING,Hello, world" gives key GREETING and value "Hello, world".
					int firstComma = line.IndexOf(',');
					if(firstComma == -1)
					{
						Debug.LogWarning("Non-empty CSV line found missing ','");
						continue;
					}
					string key = line.Substring(0, firstComma);
					string value = line.Substring(firstComma + 1);

                    //dont add empty entries
                    if (string.IsNullOrEmpty(key) && string.IsNullOrEmpty(value)) 
                    { continue; }
                    //error if unkeyed value is found
                    if (string.IsNullOrEmpty(key))
                    {
                        // i is the zero-based index into lines.
                        Debug.LogErrorFormat("String Table: blank key on line {0} : '{1}'\n in file {2}", i, line, stringTable.name);
                        continue;
                    }
					
					//key is capitalized
                    key = key.ToUpper();
                    //remove quotes at beginning and end
                    value = Regex.Replace(value, "^\"", string.Empty);
                    // Worked example: the value "Say ""hi""" loses its outer quotes, giving Say
                    // ""hi"", and the doubled quotes then collapse to Say "hi". The two-character
                    // text \n then becomes a real newline.
                    value = Regex.Replace(value, "\"$", string.Empty);
					//unescape doubled quote characters
					value = value.Replace("\"\"", "\"");
					//replace "\n"
					value = value.Replace("\\n", "\n");
					
					try {
						DebugLog(string.Format("Adding string {0} : {1}", key , value));
						// Normalize converts the value to Unicode form C. On a duplicate key Add
						// throws, the first value stays, and the second is only logged.
						stringDictionary.Add(key, value.Normalize());
					}
					catch (System.ArgumentException) {
						Debug.LogErrorFormat("Failed to add key '{0}', already exists with value '{1}'", key, stringDictionary[key]);
					}
                }
            }
        }

        // Null entries are skipped. Asset keys are stored exactly as entered, not uppercased. A
        // duplicate key keeps the first asset.
        for(int i = 0; i < assetTable.Length; ++i)
        {
            if(assetTable[i] != null)
            {
				try {
					assetDictionary.Add(assetTable[i].key, assetTable[i].asset);
				}
				catch(System.ArgumentException) {
					Debug.LogErrorFormat("Failed to add asset key '{0}', already exists with value '{1}'", assetTable[i].key, assetDictionary[assetTable[i].key].name);
				}
            }            
        }

        for(int i = 0; i < replacementFonts.Length; ++i)
        {
            if(replacementFonts[i] != null)
            {
                // Pairs that lack either font are ignored. The key is the original font's name, so
                // every font asset with that name maps to the same replacement.
                if(replacementFonts[i].original != null && replacementFonts[i].replacement != null)
                {
					try {
						fontDictionary.Add(replacementFonts[i].original.name, replacementFonts[i].replacement);
					}
					catch (System.ArgumentException) {
						Debug.LogErrorFormat("Failed to add font key '{0}', already exists with value '{1}'", replacementFonts[i].original.name, fontDictionary[replacementFonts[i].original.name].name);
					}
				}
			}
        }


        // Set last, so if an exception escapes earlier in Load, the next getter read calls Load
        // again.
        loaded = true;
    }
  
}

public static class LocalizationExtensionMethods
{
    /// <summary>
    /// The format defaults to "G". For example, 1234.5f.ToStringLoc("N1") gives "1.234,5" under a
    /// culture that groups with "." and uses "," as the decimal mark. The manager must already have
    /// a current locale.
    /// </summary>
    public static string ToStringLoc<T> (this T input, string format = "G") where T : System.IFormattable, System.IComparable
    {
        return input.ToString(format, LocalizationManager.GetCultureInfo());
    }
}
