/*
 * Shows a full-screen overlay loaded from the Resources prefab, optionally with a localized
 * message, and destroys it on Dismiss. Show sets the message right after instantiating, and Start
 * then uses it to show or hide the message box. Awake takes the canvas sorting order from
 * LayerOrderTracker.NextOrderInLayer.
 */
using UnityEngine;

public class ActivityOverlay : MonoBehaviour
{
    [SerializeField]
    private GameObject messageContainer;
    [SerializeField]
    private TMPro.TMP_Text messageLabel;

    private string message;

    public static ActivityOverlay Show( string message = null )
    {
        var prefab = Resources.Load<ActivityOverlay>( "Prefabs/ActivityOverlay" );
        var instance = Instantiate( prefab );
        // Instantiate runs Awake but not Start, so Start still sees the message set here.
        instance.message = message;
        return instance;
    }

	// Use this for initialization
	void Awake()
    {
        GetComponent<Canvas>().sortingOrder = LayerOrderTracker.NextOrderInLayer;
        GetComponent<Canvas>().worldCamera = Camera.main;
        transform.SetAsLastSibling();
    }

    void Start()
    {
        if(message == null)
        {
            messageContainer.SetActive( false );
        }
        else
        {
            messageContainer.SetActive( true );
            messageLabel.text = LocalizationManager.GetLocalizedString( message );
        }
	}

    public void Dismiss()
    {
        // Unity's overloaded equality makes this true once the object is destroyed, so a repeated
        // Dismiss does nothing.
        if(this == null)
        {
            return;
        }
        DestroyObject( gameObject );
    }
}
