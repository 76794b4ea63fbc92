/*
 * Each time this is enabled, it shows only the character object at the index the A/B test manager
 * returns and hides all the others.
 */
using UnityEngine;

public class CharacterSelector : MonoBehaviour {
    [SerializeField]
    private GameObject[] characters;

    private void OnEnable() {
        int index = ABTestManager.FTUEUseAlternateCharacter();
        // An index past the end of the array falls back to the first character and logs an error.
        if (index >= characters.Length) {
            index = 0;
            Debug.LogError("Missing character assignments", gameObject);
        }
        for (int i = 0; i < characters.Length; ++i) {
            characters[i].SetActive(i == index);
        }
    }
}
