/*
 * A button that signs out of Facebook and removes itself once the user is signed out.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugFacebookLogout : MonoBehaviour {

	void Start ()
    {
        GetComponent<Button>().onClick.AddListener(Logout);
	}

    void Logout()
    {
        FacebookManager.Signout();

        // The object is destroyed only if the user is already signed out when Signout returns.
        if(!FacebookManager.IsSignedIn)
        {
            Destroy(gameObject);
        }
    }

}
