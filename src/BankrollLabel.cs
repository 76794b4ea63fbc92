/*
 * Shows an integer amount in a text label, either at once or by counting toward it over
 * updateDuration seconds. SetValue and Start write the text directly. Assigning amount stops any
 * running count and starts a new one from the last shown value. previousValue holds what the label
 * last displayed, so the update sound plays only when the shown number goes up.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using FMODUnity;

[RequireComponent(typeof(TMP_Text))]
public class BankrollLabel : MonoBehaviour
{
	[SerializeField]
	private StudioEventEmitter UpdateSound;

	private TMP_Text label;

	private int currentValue;
	private int previousValue;

	[SerializeField]
	float updateDuration = 1.5f;

	Coroutine animateUpdateCoroutine;

	public void SetValue(int v)
	{
		currentValue = v;
		UpdateValue(false);
	}

	public int amount
	{
		get
		{
			return currentValue;
		}
		set
		{
			currentValue = value;
			UpdateValue(true);
		}
	}

	void Awake()
	{
		label = GetComponent<TMP_Text>();
	}

	void Start()
	{
		UpdateValue();
	}

	IEnumerator AnimateUpdates(int curValue, int finalValue)
	{
		// The rate per second: counting from 100 to 400 over 1.5 seconds gives 200 per second.
		float speed = ((float)(finalValue - curValue)) / updateDuration;
		float elapsed = 0;
		int value = curValue;
		while (elapsed < updateDuration)
		{
			elapsed += Time.deltaTime;
			// CeilToInt rounds each frame's step up, so the values in between can pass the target;
			// the line after the loop writes the exact final value.
			value += Mathf.CeilToInt(speed * Time.deltaTime);
			UpdateLabel(value, false);
			yield return null;
		}
		UpdateLabel(finalValue, false);
		if (finalValue > curValue && UpdateSound != null)
		{
			UpdateSound.Play();
		}
	}

	void UpdateLabel(int value, bool playSound = true)
	{
		string text = value.ToStringC();
		if (text != label.text)
		{
			label.text = text;
			if (playSound && value > previousValue && UpdateSound != null)
			{
				UpdateSound.Play();
			}
		}
		// This is stored even when the text did not change, so the next count starts from here.
		previousValue = value;
	}

	void UpdateValue(bool animated = false)
	{
		if (animateUpdateCoroutine != null)
		{
			StopCoroutine(animateUpdateCoroutine);
			animateUpdateCoroutine = null;
		}

		if (animated)
		{
			animateUpdateCoroutine = StartCoroutine(AnimateUpdates(previousValue, currentValue));
		}
		else
		{
			UpdateLabel(currentValue);
		}
	}

	public void Clear()
	{
		currentValue = 0;
		previousValue = 0;
		label.text = string.Empty;
	}

	void OnDestroy()
	{
		NotificationManager.RemoveObserver(this);
	}
}
