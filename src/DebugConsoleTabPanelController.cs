/*
 * Keeps one debug console panel visible at a time. A panel without a parent is moved under the
 * panel container, every other panel is hidden, and the matching tab button is drawn white while
 * the rest turn gray. Start selects the first button, so a panel is showing from the start.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugConsoleTabPanelController : MonoBehaviour {

    [SerializeField]
    RectTransform tabButtons;
    [SerializeField]
    RectTransform tabPanels;

    DebugConsoleTabButton FirstTabButton
    {
        get
        {
            // Only the first child is read, and its component is returned even if that child has
            // none; with no children the result is null.
            foreach(Transform child in tabButtons)
            {
                return child.GetComponent<DebugConsoleTabButton>();
            }
            return null;
        }
    }

    void Start()
    {
        FirstTabButton.Select();
    }

    public void SelectTabPanel(DebugConsoleTabPanel tabPanel)
    {
        // A panel that a tab button has just instantiated has no parent yet. Passing false keeps
        // its layout values relative to the new container.
        if(tabPanel.transform.parent == null)
        {
            tabPanel.transform.SetParent(tabPanels, false);
        }

        foreach(Transform child in tabPanels)
        {
            child.gameObject.SetActive(child == tabPanel.transform);
        }

        // Each button is matched to the panel by its tab reference, so a button that has not
        // created its panel yet is drawn gray.
        foreach(Transform tabButtonT in tabButtons)
        {
            DebugConsoleTabButton tabButton = tabButtonT.GetComponent<DebugConsoleTabButton>();
            ColorBlock cb = tabButton.button.colors;

            if(tabButton.tab == tabPanel)
            {
                cb.normalColor = Color.white;
            }
            else
            {
                cb.normalColor = Color.gray;
            }

            tabButton.button.colors = cb;
        }
    }
}
