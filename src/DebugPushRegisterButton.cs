/*
 * A button label that reads Unregister or Register from the registration state and refreshes only
 * when that state changes between frames.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class DebugPushRegisterButton : MonoBehaviour {

	public Text label;

	bool lastRegistered;

	void Start()
    {
        StateUpdated();
    }

    /// <summary>
    /// As written this always returns true, so the label stays on Unregister and Update never
    /// refreshes it.
    /// </summary>
    bool IsRegistered
    {
        get
        {
            return true;
        }
    }

	void StateUpdated ()
    {
        if (IsRegistered)
        {
            label.text = "Unregister";
        }
        else
        {
            label.text = "Register";
        }

        lastRegistered = IsRegistered;
	}

	void Update()
	{
		if (lastRegistered != IsRegistered)
		{
			StateUpdated();
        }
	}

}
