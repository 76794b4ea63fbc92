/*
 * Animates trailing dots on the attached text label, going from none up to maxEllipsisCount and
 * back again every updateDuration seconds. Update compares the label with the last text it wrote
 * itself and treats any other text as a new base value.
 */
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TMP_Text))]
public class EllipsisAnimator : MonoBehaviour
{
    [SerializeField]
    private int maxEllipsisCount = 3;
    [SerializeField]
    private float updateDuration = 0.1f;

    float nextFireDate;
    int ellipsisCount;
    TMP_Text label;
    string initialValue;
    string lastTextValue;


    private void Start()
    {
        label = GetComponent<TMP_Text>();
    }

    // Update is called once per frame
    void Update ()
    {
        // Text set from elsewhere differs from lastTextValue, so it becomes the new base and the
        // cycle restarts with no dots.
        if(label.text != lastTextValue)
        {
            initialValue = label.text;
            lastTextValue = label.text;
            ellipsisCount = 0;
            nextFireDate = Time.time + updateDuration;
        }
        else if( nextFireDate <= Time.time )
        {
            // With maxEllipsisCount 3 the count runs 1, 2, 3, 0, so every fourth tick restores the
            // bare text.
            ellipsisCount = ( ellipsisCount + 1 ) % ( maxEllipsisCount + 1 );

            if ( ellipsisCount == 0 )
            {
                label.text = initialValue;
                lastTextValue = initialValue;
            }
            else
            {
                var newValue = initialValue + new string( '.', ellipsisCount );
                label.text = newValue;
                lastTextValue = newValue;
            }
            nextFireDate = Time.time + updateDuration;
        }
	}
}
