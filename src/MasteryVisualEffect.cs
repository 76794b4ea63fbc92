/*
 * Animates a mastery progress bar from a starting value to an ending value out of a maximum, then
 * tells its Animator how many rings were earned. SetValues picks normal or prestige sprites by
 * mastery level and starts the UpdateSliderValue coroutine. The coroutine lerps the slider as a
 * fraction of the maximum and switches the text label to the end value near the finish.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public class MasteryVisualEffect : VisualEffect
{
	[SerializeField]
	private TextMeshProUGUI textMesh;
	[SerializeField]
	private TextMeshProUGUI ringLabel;
	[SerializeField]
	private GameObject ringLabelContainer;
	[SerializeField]
	private Slider slider;
	[SerializeField]
	private Image barFill;
	[SerializeField]
	private Sprite normalBar;
	[SerializeField]
	private Sprite prestigeBar;
	[SerializeField]
	private Image barBackground;
	[SerializeField]
	private Sprite normalBarBackground;
	[SerializeField]
	private Sprite prestigeBarBackground;

	[SerializeField]
	float duration = 1;

	[SerializeField]
	float labelUpdateTime = .9f;

	Animator animator;

	int maxValue;
	int startingValue;
	int endingValue;
	int masteryLevel;

	private void Awake ()
	{
		animator = GetComponent<Animator>();
	}

	public void SetValues(int starting, int ending, int max, int masteryLevel)
	{
		startingValue = starting;
		endingValue = ending;
		maxValue = max;

		this.masteryLevel = masteryLevel;

		if (masteryLevel > 0)
		{
			ringLabelContainer.SetActive(true);
			barFill.sprite = prestigeBar;
			barBackground.sprite = prestigeBarBackground;
		}
		else
		{
			ringLabelContainer.SetActive(false);
			barFill.sprite = normalBar;
			barBackground.sprite = normalBarBackground;
		}

		UpdateRingLabel(masteryLevel);

		// StartCoroutine runs the coroutine to its first yield immediately, so this raw value is
		// replaced at once by startingValue / maxValue.
		slider.value = startingValue;
		UpdateLabel(startingValue);
		StartCoroutine(UpdateSliderValue());
	}

	public IEnumerator UpdateSliderValue()
	{
		float startingPercent = (float)startingValue / maxValue;
		float endingPercent = (float)endingValue / maxValue;

		float totalTime = 0;

		slider.value = startingPercent;

		while (totalTime < duration)
		{
			// Checked before the time step, so the label switches on the first frame that begins
			// at or after labelUpdateTime. The call after the loop covers a duration shorter than
			// labelUpdateTime.
			if (totalTime >= labelUpdateTime)
			{
				UpdateLabel(endingValue);
			}

			totalTime += Time.deltaTime;

			var newValue = Mathf.Lerp(startingPercent, endingPercent, totalTime / duration);
			// Past a full bar the fraction wraps. With start 80, end 120, max 100 and duration 1,
			// t = 0.75 gives 1.1, shown as 0.1, and the end gives 1.2, shown as 0.2. Lerp clamps
			// t, so the last frame lands on the end fraction.
			if(newValue > 1.0f && endingValue >= maxValue)
			{
				newValue %= 1.0f;
			}

			slider.value = newValue;
			yield return null;
		}
		UpdateLabel(endingValue);

		// The value is 0 when the maximum is not reached, 1 when it is reached at level 0, and 2
		// when it is reached at a prestige level.
		var ringAnim = 0;
		if(endingValue >= maxValue)
		{
			if (masteryLevel == 0)
			{
				ringAnim = 1;
			} else
			{
				ringAnim = 2;
			}
		}
		animator.SetInteger("Int-RingsEarned", ringAnim);

		animator.SetTrigger("Trigger-Done");
	}

	void UpdateLabel(int value)
	{
		textMesh.text = string.Format("{0}/{1}", value, maxValue);
	}

	public void IncrementRingLabel()
	{
		// Shows masteryLevel + 1 without changing the stored level; for example, level 2 displays
		// x3.
		UpdateRingLabel(masteryLevel + 1);
	}

	void UpdateRingLabel(int level)
	{
		if (level > 0)
		{
			ringLabel.text = string.Format("x{0}", level);
		}
	}
}
