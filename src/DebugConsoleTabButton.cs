/*
 * A tab button that creates its panel from a prefab on the first click, reuses that instance on
 * later clicks, and passes it to the controller to show.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class DebugConsoleTabButton : MonoBehaviour
{
    public DebugConsoleTabPanelController tabController;
    public DebugConsoleTabPanel tabPrefab;

    /// <summary>
    /// This field is not serialized, so a fresh button starts with no panel; the controller
    /// compares it by reference to decide which button is highlighted.
    /// </summary>
    [System.NonSerialized]
    public DebugConsoleTabPanel tab;
    [HideInInspector]
    public Button button;

    void Awake()
    {
        button = GetComponent<Button>();
        button.onClick.AddListener(Select);
    }

    public void Select()
    {
        if (tab == null)
        {
            tab = Instantiate(tabPrefab);
        }

        tabController.SelectTabPanel(tab);
    }
}
