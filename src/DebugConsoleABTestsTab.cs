/*
 * Rebuilds the A/B test list each time the tab is enabled. Every existing row under the container
 * is destroyed, then one DebugABTestEntry is instantiated and initialised for each test in
 * ABTestManager.tests, in array order.
 */
using PlayFab;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DebugConsoleABTestsTab : DebugConsoleTabPanel {
    [SerializeField]
    Transform TestsContainer;

    [SerializeField]
    DebugABTestEntry TestEntryPrefab;

    void OnEnable() {
        UpdateTests();
    }

    void UpdateTests() {
        foreach (Transform child in TestsContainer.transform) {
            Destroy(child.gameObject);
        }

        for (int i = 0; i < ABTestManager.tests.Length; i++) {
            ABTest test = ABTestManager.tests[i];
            DebugABTestEntry testEntry = Instantiate(TestEntryPrefab, TestsContainer);
            testEntry.Init(test);
        }
    }
}
