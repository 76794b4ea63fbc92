using ZenvaRex;
using UnityEngine;
using System;
using PlayFab;
using PlayFab.ClientModels;
using System.Collections.Generic;
using System.Text;
using System.Linq;

/// <summary>
/// Class that manages the AB tests integrated into the application
/// </summary>
public class ABTestManager : MonoBehaviour
{
    /// <summary>
    /// Lazy getter for the defaults on playfab title data
    /// </summary>
    static ABTests defaults       
    {
        get
        {
            // Reads title data on every access and needs it to be loaded, or this throws.
            return PlayFabManager.TitleData.defaults.abTests;
        }
    }

    /****
    * Methods below are used as accessors for different test values across the code
    */ 

    /// <summary>
    /// This method is used to get the unlock table identifier that the current user is a part of
    /// </summary>
    /// <returns>The unlock table identifier.</returns>
    public static string GetUnlockTableIdentifier()
    {
        // Each accessor resolves the user's bucket, and may assign one, on its first use. Reading
        // a value can therefore log PlayerJoinedABTest.
        return Get(defaults.unlockTable.name, (string)defaults.unlockTable.defaultValue);
    }

    public static string MasteryCohort()
    {
        return Get(defaults.mastery.name, (string)defaults.mastery.defaultValue);
    }

    public static string GetOffersTableIdentifier()
    {
        return Get(defaults.offerTable.name, (string)defaults.offerTable.defaultValue);
    }

    public static bool FTUEAllowSkipButton()
    {
        // Flag tests are stored as ints, and only exactly 1 counts as true.
        return Get(defaults.ftueAllowSkip.name, Convert.ToInt32(defaults.ftueAllowSkip.defaultValue)) == 1;
    }

    // *** AC-2097 Enable retention screen to be shown after naturally completed non-ftue games  
    public static bool GameOverShowPlayAgain()
    {
        return Get(defaults.gameOverShowPlayAgain.name, Convert.ToInt32(defaults.gameOverShowPlayAgain.defaultValue)) == 1;
    }

    public static int FTUEUseAlternateCharacter()
    {
        return Get(defaults.ftueCharacter.name, Convert.ToInt32(defaults.ftueCharacter.defaultValue));
    }
    public static int FTUEPlayerImageSet()
    {
        return Get(defaults.ftuePlayerImageSet.name, Convert.ToInt32(defaults.ftuePlayerImageSet.defaultValue));
    }
    public static string FTUEBuyinId()
    {
        return Get(defaults.ftueBuyinId.name, (string)defaults.ftueBuyinId.defaultValue);
    }
    public static string configVariant()
    {
        return Get(defaults.configVariant.name, (string)defaults.configVariant.defaultValue);
    }
    public static string GetCurrencyDripTable()
    {
        return Get(defaults.currencyDripTable.name, (string)defaults.currencyDripTable.defaultValue);
    }

    /// <summary>
    /// Preserves the tests between scenes
    /// </summary>
    void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Method that fires at the start of the game, to load the test data from Playfab and send that data to analytics
    /// </summary>
    void Start()
    {
        // Buckets depend on PlayFab title data and joined tests, so loading waits for the login
        // notification.
        NotificationManager.AddObserver ("playfabLogin", (Notification n) => {
            LoadTests();
        });
    }

    /// <summary>
    /// Sets up all of the tests, iterating over the test loaded in the Playfab title data
    /// </summary>
    void LoadTests()
    {
        // Resolving each value forces bucket assignment for every test up front.
        for(int i = 0; i < tests.Length; i++)
        {
            GetTestValue(tests[i].name);
        }

        List<string> testsToRemove = new List<string>();

        // Clean up all unused tests before the players logs their test analytics entry
        if(PlayFabManager.JoinedABTests != null && PlayFabManager.JoinedABTests.Count > 0)
        {
            foreach(var testEntry in PlayFabManager.JoinedABTests)
            {
                var existingTest = tests.Find(t => t.name == testEntry.Key);

                if(existingTest == null)
                {
                    testsToRemove.Add(testEntry.Key);
                }
            }
        }

        for(int i = 0; i < testsToRemove.Count; i++)
        {
            PlayFabManager.LogEvent("PlayerLeftABTest", new Dictionary<string, object> { { "TestName", testsToRemove[i] } });
        }
    }

    /// <summary>
    /// Gets an integer value when looking up test value tables.
    /// </summary>
    /// <returns>The test value.</returns>
    /// <param name="key">Key.</param>
    /// <param name="defaultValue">If the key cannot be found, the default value will be returned.</param>
    static int Get(string key, int defaultValue)
    {
        int returnValue;
        var json = GetTestValue(key);

        // value can be bool or int
        if (json is bool) return (bool)json ? 1 : 0;
        if (json != null && int.TryParse(json.ToString(), out returnValue))
        {
            return returnValue;
        }
        Debug.LogFormat("Using default value '{0}' for test '{1}'", defaultValue, key);
       
        return defaultValue;
    }

    /// <summary>
    /// Gets a string from the test value tables
    /// </summary>
    /// <returns>The test value.</returns>
    /// <param name="key">Key.</param>
    /// <param name="defaultValue">If the key cannot be found, this value will be used.</param>
    static string Get(string key, string defaultValue)
    {
        string value = GetTestValue(key) as string;

        // An empty string, null or non-string value all fall back to the default.
        if (!String.IsNullOrEmpty(value))
        {
            return value;
        }

        Debug.LogFormat("Using default value {0} for test {1}", defaultValue, key);
        return defaultValue;
    }


    /// <summary>
    /// Gets the test report. Used for debug displays only.
    /// </summary>
    /// <value>The test report.</value>
    public static string TestReport
    {
        get
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}:{1}, ", "unlockTable", GetUnlockTableIdentifier());
            sb.AppendFormat("{0}:{1}, ", "FTUE_Allow_Skip", FTUEAllowSkipButton());
            sb.AppendFormat("{0}:{1}, ", "FTUE_AlternateCharacter", FTUEUseAlternateCharacter());
            sb.AppendFormat("{0}:{1}, ", "FTUE_BUYIN_ID", FTUEBuyinId());
			sb.AppendFormat("{0}:{1}, ", "FTUE_PlayerImageSet", FTUEPlayerImageSet());
            sb.AppendFormat("{0}:{1}, ", "configVariant", configVariant());
			return sb.ToString();
        }
    }

    /// <summary>
    /// Gets the list of all tests
    /// </summary>
    /// <value>The tests.</value>
    public static ABTest[] tests
    {
        get
        {
            if (PlayFabManager.TitleData == null)
            {
                Debug.LogError("Attempted to get tests before playfab data was loaded");
                return null;
            }
            return PlayFabManager.TitleData.abTests;
        }
    }

    /// <summary>
    /// Takes an ABTest and calculates which bucket the current user is in
    /// </summary>
    /// <returns>The for test.</returns>
    /// <param name="test">Test.</param>
    static int BucketForTest(ABTest test)
    {
        // Resolution order is PlayFab joined tests, then the locally saved bucket, then a random
        // bucket if the user is eligible. A result of -1 means not enrolled.
        int bucket = -1;
        Dictionary<string, JoinedABTests> joinedTests = PlayFabManager.JoinedABTests;
        if(joinedTests != null && joinedTests.ContainsKey(test.name))
        {
            bucket = joinedTests[test.name].bucket;

            // A PlayFab bucket missing its cohort or value is re-sent. If both are present, it is
            // returned below unchanged and nothing is logged.
            if (bucket >= 0)
            {
                if(string.IsNullOrEmpty(joinedTests[test.name].cohort) || string.IsNullOrEmpty(joinedTests[test.name].value))
                {
                    string cohort = test.NameForBucket(bucket);
                    object value = test.ValueForBucket(bucket);

                    SetTestBucket(test.name, bucket, cohort, value);
                    return bucket;
                }
            }
        }

        if (bucket == -1)
        {
            // A bucket found only in local settings is re-sent so the event log gets it too.
            bucket = LocalUserSettings.GetTestBucket(test.name);
            if (bucket != -1)
            {
              
                string cohort = test.NameForBucket(bucket);
                object value = test.ValueForBucket(bucket);

                SetTestBucket(test.name, bucket, cohort, value);
            }
        }
        // The player has no entry for this test, see if the player is eligible
        if (bucket < 0)
        {
            // Check to see if the test is available for the user
            if (!test.newUsersOnly || (test.newUsersOnly && SessionManager.IsFirstSession))
            {
                // The upper bound is exclusive: 3 buckets give 0, 1 or 2.
                bucket = UnityEngine.Random.Range(0, test.NumberOfBuckets);
                string cohort = test.NameForBucket(bucket);
                object value = test.ValueForBucket(bucket);

                // Only a fresh random assignment logs the analytics start.
                AnalyticsManager.Log_ABTestStart(test.name, cohort);
                SetTestBucket(test.name, bucket, cohort, value);
            }
        }
        return bucket;
    }

    /// <summary>
    /// Sets the specified test to the specified bucket for the current user, and reaches out of playfab to 
    /// keep a user's fixed test buckets synced across platforms
    /// </summary>
    /// <param name="name">Name of the test to be set.</param>
    /// <param name="bucketIndex">Bucket index.</param>
    /// <param name="cohort">Given name for the cohort. Saved to playfab and sent to backend endpoints</param>
    /// <param name="value">Value to be passed into save data.</param>
    static void SetTestBucket(string name, int bucketIndex, string cohort, object value)
    {
        // Saves the bucket locally and reports it by event. PlayFabManager.JoinedABTests is not
        // changed here.
        LocalUserSettings.SetTestBucket(name, bucketIndex);

        PlayFabManager.LogEvent("PlayerJoinedABTest", new Dictionary<string, object>
        { { "Name", name },
          { "Bucket", bucketIndex },
          { "Cohort", cohort },
		  { "Value", value}});
    }

    /// <summary>
    /// Retrieves a test by a string
    /// </summary>
    /// <returns>The named.</returns>
    /// <param name="name">Name.</param>
    static ABTest TestNamed(string name)
    {
        // Returns null before title data loads, so the Get overloads return their defaults.
        if(tests == null)
        {
            return null;
        }
        foreach (var test in tests)
        {
            if (test.name == name)
            {
                return test;
            }
        }
        Debug.LogFormat("Did not find test {0}", name);
        return null;
    }

    /// <summary>
    /// Gets the test's value. Pulls the value of the test depending on what value is in the jump
    /// table for the bucket the test is in
    /// </summary>
    /// <returns>The test value.</returns>
    /// <param name="testName">Test name.</param>
    static object GetTestValue(string testName)
    {
        // An unknown test name yields null, which the Get overloads treat as missing.
        var test = TestNamed(testName);
        if (test != null)
        {
            return test.ValueForBucket(BucketForTest(test));
        }
        return null;
    }
}
