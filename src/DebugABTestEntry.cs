/*
 * Shows one A/B test as a row in the debug console and lets the tester step its locally stored
 * bucket forward or back. Init stores the test and draws the labels. Each button reads the bucket
 * from LocalUserSettings, wraps it, saves it, logs a PlayerJoinedABTest event to PlayFab and then
 * redraws the row.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using PlayFab.ClientModels;

public class DebugABTestEntry : MonoBehaviour {
    [SerializeField] TextMeshProUGUI NameLabel;
    [SerializeField] TextMeshProUGUI BucketLabel;

    ABTest Test;

    public void Init(ABTest test) {
        Test = test;
        Refresh();
    }

    void Refresh() {
        NameLabel.text = Test.name;

        int bucket = LocalUserSettings.GetTestBucket(Test.name);
        // A negative stored bucket means the user is in no bucket for this test, so no cohort name
        // or value is looked up.
        if (bucket < 0) {
            BucketLabel.text = "None";
        } else {
            BucketLabel.text = string.Format("{0}: {1}", Test.NameForBucket(bucket), Test.ValueForBucket(bucket));
        }
    }

    public void NextButton() {
        int bucket = LocalUserSettings.GetTestBucket(Test.name);
        // Wraps forward: with 3 buckets, 2 becomes 0, and an unset bucket of -1 also becomes 0.
        bucket = (bucket + 1) % Test.NumberOfBuckets;
        LocalUserSettings.SetTestBucket(Test.name, bucket);
        PlayFabManager.LogEvent("PlayerJoinedABTest", new Dictionary<string, object>
        {
            { "Name", Test.name },
            { "Bucket", bucket },
            { "Cohort", Test.NameForBucket (bucket) },
            { "Value", Test.ValueForBucket (bucket) },
        });
        Refresh();
    }

    public void PrevButton() {
        int bucket = LocalUserSettings.GetTestBucket(Test.name);
        // Wraps back, e.g. with 3 buckets 0 becomes 2. With no bucket (-1) it becomes 2 as well.
        bucket = (Mathf.Max(bucket, 0) + Test.NumberOfBuckets - 1) % Test.NumberOfBuckets;
        LocalUserSettings.SetTestBucket(Test.name, bucket);
        PlayFabManager.LogEvent("PlayerJoinedABTest", new Dictionary<string, object>
        {
            { "Name", Test.name },
            { "Bucket", bucket },
            { "Cohort", Test.NameForBucket (bucket) },
            { "Value", Test.ValueForBucket (bucket) },
        });
        Refresh();
    }
}
