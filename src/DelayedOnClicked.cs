/*
 * Re-raises this object's Button click through its own serialized event after a delay given in
 * seconds, scheduled by AppController.RunAfterDelay.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class DelayedOnClicked : MonoBehaviour
{
    public float delay = 1f;

    /// <summary>
    /// FormerlySerializedAs keeps listeners that were saved under the old field name onClick.
    /// </summary>
    [SerializeField]
    [FormerlySerializedAs("onClick")]
    private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

    // Start is called before the first frame update
    void Start()
    {
        GetComponent<Button>().onClick.AddListener(HandleClick);
    }

    void HandleClick()
    {
        AppController.RunAfterDelay(delay, () =>
        {
            m_OnClick.Invoke();
        });
    }

    /// <summary>
    /// A concrete UnityEvent subclass marked Serializable, so Unity can serialize the event and
    /// show it in the Inspector.
    /// </summary>
    [Serializable]
    public class ButtonClickedEvent : UnityEvent
    {
    }
}
