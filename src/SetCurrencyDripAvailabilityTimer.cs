/*
 * On each enable, loads the drip wait time into the sibling countdown.
 */
using UnityEngine;

public class SetCurrencyDripAvailabilityTimer : MonoBehaviour
{
	void OnEnable()
	{
		GetComponent<CountdownTimer>().timeRemaining = CurrencyDripManager.TimeToAvailable;
	}
}
