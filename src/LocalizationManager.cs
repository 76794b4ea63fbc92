using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using TMPro;

public class LocalizationManager : MonoBehaviour
{
    private static LocalizationManager sharedManager;

    //defines different methods of testing localization coverage (ctrl-p gui)
    public enum PseudolocLevels
    {
        /// <summary>
        /// Levels are ordered; lookups compare with &gt;= so each level includes the behaviour of
        /// the ones before it.
        /// </summary>
        PSEUDOLOC_OFF = 0,
        PSEUDOLOC_MISSING_LANGUAGES,
        PSEUDOLOC_MISSING_WORDS,
        PSEUDOLOC_ALL
    }


    //SETTINGS / PROPERTIES

    [SerializeField]
    PseudolocLevels pseudolocLevel = PseudolocLevels.PSEUDOLOC_OFF;

    [SerializeField, Tooltip("The sprite that will replaces localized sprites when pseudoloc is on")]
    Sprite pseudolocSprite = null;

    [Tooltip("The font used when pseudolocing missing languages")]
    [SerializeField]
    TMP_FontAsset pseudolocFont = null;

    //Known good locale set
    [SerializeField]
    GameLocale[] locales = null;
    //Shortcut to default locale, if amy
    GameLocale defaultLocale { get { return locales[0]; } }

    //Currently selected locale
    private GameLocale currentLocale = null;
    //self implemented property to trigger locaization responders

    [SerializeField]
    SystemLanguage language = SystemLanguage.Unknown;

    //EVENT CALLBACKS
    public static event Action OnLocaleChanged;

    //GET/SET

    //dictionary of supported languages indexd by culture display name for ease of ui
    static Dictionary<string, SystemLanguage> supportedLanguages = null;
    public static Dictionary<string, SystemLanguage> SupportedLanguages
    {
        get
        {
            // Built once from the manager present at first access and cached; later locale changes
            // are not reflected.
            if (supportedLanguages == null && sharedManager != null)
            {
                supportedLanguages = new Dictionary<string, SystemLanguage>();
                for (int s = 0; s < sharedManager.locales.Length; s += 1)
                {
                    // Two locales whose culture codes share a display name throw on Add.
                    supportedLanguages.Add(CultureInfo.GetCultureInfo(sharedManager.locales[s].CultureCode).DisplayName,
                        sharedManager.locales[s].Language);
                }
            }
            return supportedLanguages;
        }
    }
    //lanaguage sets the localize to appropriate locale, sends notifications of change
    public static SystemLanguage Language
    {
        get { return sharedManager.language; }
        set
        {
            Debug.LogFormat("Set language to {0} from {1}", value, sharedManager.language);
            // Reassigning the same language still proceeds while no locale is selected, which is
            // how the first assignment in Start takes effect.
            if (value != sharedManager.language || sharedManager.currentLocale == null)
            {
                // Log_System_UserLanguage
                if (value != sharedManager.language && sharedManager.language != SystemLanguage.Unknown)
                {
                    AnalyticsManager.Log_System_UserLanguageChanged(sharedManager.language, value);
                }
                    
                sharedManager.language = value;
                //store the preferred language
                LocalUserSettings.PreferredLanguage = value;


                //find locale that matches system language, else default
                sharedManager.currentLocale = Array.Find(sharedManager.locales, (GameLocale L) => { return L.Language == value; });
                if (sharedManager.currentLocale == null)
                {
                    Debug.LogFormat("No game locale found for language {0}", value);
                    // locales[0] is the fallback, so the locales array must be non-empty.
                    sharedManager.currentLocale = sharedManager.defaultLocale;
                }
                //ensure the new locale is loaded before comencing sending events
                sharedManager.currentLocale.Load();

                //send off the locale changed event
                if(OnLocaleChanged != null)
                {
                    OnLocaleChanged();
                }
            }
        }
    }

    // the currently displayed language name for ease of ui
    public static string LanguageName
    {
        get { return CultureInfo.GetCultureInfo(sharedManager.currentLocale.CultureCode).DisplayName; }
    }

    //PseudolocLevels sets the pseudoloc level which determins how the manager looks up strings (feed back pls)
    public static PseudolocLevels PseudolocLevel
    {
        get { return sharedManager.pseudolocLevel; }
        set
        {
            if (value != sharedManager.pseudolocLevel)
            {
                sharedManager.pseudolocLevel = value;
                //send off the locale changed event
                if(OnLocaleChanged != null)
                {
                    // Raises the same event as a language change so text and images redraw in the
                    // new test mode.
                    OnLocaleChanged();
                }
            }
        }
    }

    //returns true if the current languageis not supported
    public static bool isMissingCurrentLanguage
    {
        get { return (sharedManager.currentLocale.Language != sharedManager.language); }
    }

    //STATIC HELPERS

    //Look up the string in the shared manager's currently selected locale
    public static string GetLocalizedString(string key, params object[] args)
    {
        string output = "UNEXPECTED";
        try
        {
            // A format string with more placeholders than args throws; the error is logged and
            // "UNEXPECTED" is returned instead.
            output = string.Format(GetLocalizedString(key), args);
        }
        catch (System.Exception e)
        {
            Debug.LogErrorFormat("Exception processing key '{0}': {1}", key, e.Message);
        }
        return output;
    }

    public static string GetLocalizedString(string key)
    {
        // Keys are matched in upper case because the string table upper-cases keys on load.
        key = key.ToUpper();
        //ensure there is a manager
        if (sharedManager == null)
        {
            Debug.LogErrorFormat("Missing localizationManager, fail to localize key {0}", key);
            return string.Format("[{0}]", key);
        }
        //ensure there is a selected locale
        if (sharedManager.currentLocale == null)
        {
            //no current locale, depending on psudoloc settings show string value (or error)
            if (sharedManager.pseudolocLevel >= PseudolocLevels.PSEUDOLOC_MISSING_LANGUAGES)
            {
                return Pseudolocalizer.PseudolocalizeString(key);
            }
            else
            {
                return string.Format("[{0}]", key);
            }
        }

        //if the key is missing or empty return the key with  []
        if (string.IsNullOrEmpty(key) || !sharedManager.currentLocale.StringTable.ContainsKey(key))
        {
            Debug.LogWarningFormat("Missing key '{0}' in language '{1}'", key, sharedManager.currentLocale.Language);
            if (sharedManager.pseudolocLevel >= PseudolocLevels.PSEUDOLOC_MISSING_WORDS)
            {
                return Pseudolocalizer.PseudolocalizeString(key);
            }
            else
            {
                return string.Format("[{0}]", key);
            }
        }

        //key is not empty so see if we need to psuedoloc the known strings
        if (sharedManager.pseudolocLevel >= PseudolocLevels.PSEUDOLOC_MISSING_LANGUAGES && sharedManager.currentLocale.Language != sharedManager.language)
        {
            // The fallback locale's text is garbled so strings shown in a language the player did
            // not choose stand out.
            return Pseudolocalizer.PseudolocalizeString(sharedManager.currentLocale.StringTable[key]);
        }

        if (sharedManager.pseudolocLevel == PseudolocLevels.PSEUDOLOC_ALL)
        {
            return Pseudolocalizer.PseudolocalizeString(sharedManager.currentLocale.StringTable[key]);
        }

        return sharedManager.currentLocale.StringTable[key];
    }

    public static TMP_FontAsset GetLocalizedFont(TMP_FontAsset originalFont)
    {
        if(sharedManager == null) { return originalFont; }
        if(sharedManager.currentLocale == null) { return originalFont; }

        //if were pseudolocing missing language use the global psudoloc font
        if(sharedManager.pseudolocLevel >= PseudolocLevels.PSEUDOLOC_MISSING_LANGUAGES && isMissingCurrentLanguage)
        {
            return sharedManager.pseudolocFont;
        }

        Dictionary<string, TMP_FontAsset> fontDictionary = sharedManager.currentLocale.FontTable;

        if(fontDictionary == null || fontDictionary.Count==0)
        {
            if(sharedManager.pseudolocLevel == PseudolocLevels.PSEUDOLOC_ALL)
            {
                return sharedManager.pseudolocFont;
            }
            else
            {
                return originalFont;
            }
        }

        // A non-empty font table without this font keeps the original unless in PSEUDOLOC_ALL.
        if (!fontDictionary.ContainsKey(originalFont.name))
        {
            if (sharedManager.pseudolocLevel == PseudolocLevels.PSEUDOLOC_ALL)
            {
                return sharedManager.pseudolocFont;
            }
            else
            {
                return originalFont;
            }
        }

        return fontDictionary[originalFont.name];
    }

    public static UnityEngine.Object GetLocalizedAsset(string key)
    {
        // Empty keys are logged as missing; asset keys need upper case in GameLocale to match.
        key = key.ToUpper();
        //ensure there is a manager
        if (sharedManager == null)
        {
            return null;
        }
        //ensure there is a selected locale
        if (sharedManager.currentLocale == null)
        {
            //no current locale, depending on psudoloc settings show string value (or error)
            if (sharedManager.pseudolocLevel >= PseudolocLevels.PSEUDOLOC_MISSING_LANGUAGES)
            {
                return sharedManager.pseudolocSprite;
            }
            return null;
        }

        //if the key is missing or empty return the key with  []
        if (string.IsNullOrEmpty(key) || !sharedManager.currentLocale.AssetTable.ContainsKey(key))
        {
            Debug.LogWarningFormat("Missing key '{0}' in language '{1}'", key, sharedManager.currentLocale.Language);
            if (sharedManager.pseudolocLevel >= PseudolocLevels.PSEUDOLOC_MISSING_WORDS)
            {
                return sharedManager.pseudolocSprite;
            }
            else
            {
                return null;
            }
        }

        //key is not empty so see if we need to psuedoloc the known strings
        if (sharedManager.pseudolocLevel >= PseudolocLevels.PSEUDOLOC_MISSING_LANGUAGES && isMissingCurrentLanguage)
        {
            return sharedManager.pseudolocSprite;//return pseudoloc version of known string
        }

        if (sharedManager.pseudolocLevel == PseudolocLevels.PSEUDOLOC_ALL)
        {
            return sharedManager.pseudolocSprite;//return pseudoloc version of known string
        }

        return sharedManager.currentLocale.AssetTable[key];
    }

    //Access to the CultureInfo of the shared manager for localized number and forting
    public static CultureInfo GetCultureInfo()
    {
        return CultureInfo.GetCultureInfo(sharedManager.currentLocale.CultureCode);
    }

    //LIFECYCLE

    private void Awake()
    {
        //Always set the singleton to this instance
        sharedManager = this;

        DontDestroyOnLoad(gameObject);

        //Debug location pseudoloc mode
        if (!AppController.IsDebug) { pseudolocLevel = PseudolocLevels.PSEUDOLOC_OFF; }
    }

    private void Start()
    {
        //language starts as Unknown. If the game is starting up for the first time, there will be no 
        //value in PreferredLanguage. In that case, set language to something sane then store
        //its value as PreferreLanguage
        if(LocalUserSettings.PreferredLanguage == SystemLanguage.Unknown)
        {
            //Just the first time here...
            AnalyticsManager.Log_System_UserLanguage(Application.systemLanguage);
            // The Language setter also stores PreferredLanguage, so the next line repeats that
            // write.
            Language = Application.systemLanguage;
            LocalUserSettings.PreferredLanguage = Language;
        }
        else
        {
            Language = LocalUserSettings.PreferredLanguage;
        }

        //report to console startup information
        Debug.LogFormat("Localization manager starting, system language is {0}, Pseudoloc level is {1}, string table is {2}", Language, pseudolocLevel, currentLocale.name);
    }
}
