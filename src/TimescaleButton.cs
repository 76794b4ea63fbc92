/*
 * A button that toggles Time.timeScale between 1 and 2 and labels itself Fast or Normal. It polls
 * every frame, so time-scale changes made elsewhere also update the label.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimescaleButton : MonoBehaviour {

    [SerializeField]
    Text buttonLabel;

    float lastTimeScaleValue;

	void Awake () {
        GetComponent<Button>().onClick.AddListener(HandleClick);
        UpdateTimeScale();
	}
	
	void Update () {
        if(lastTimeScaleValue != Time.timeScale)
        {
            UpdateTimeScale();
        }
	}

    void UpdateTimeScale()
    {
        // Any scale of 2 or more reads Fast; for example, 1.5 still reads Normal.
        if(Time.timeScale >= 2)
        {
            buttonLabel.text = "Fast";
        }
        else
        {
            buttonLabel.text = "Normal";
        }

        lastTimeScaleValue = Time.timeScale;
    }

    void HandleClick()
    {
        // Any value other than exactly 1, such as 0.5 or 3, is reset to 1.
        if(Time.timeScale == 1)
        {
            Time.timeScale = 2;
        }
        else
        {
            Time.timeScale = 1;
        }

        UpdateTimeScale();
    }
}
