/*
 * A chip image shown while dragging or after a click. The click animation tweens it to a local
 * position over 0.5 seconds and destroys it after 0.45 seconds; disabling it also destroys it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DraggingBetChip : MonoBehaviour
{
	[SerializeField]
	private Image chipImage;

	public Sprite image
	{
		get
		{
			return chipImage.sprite;
		}
		set
		{
			chipImage.sprite = value;
		}
	}

	public void AnimateClick(Vector3 position)
	{
		StartCoroutine(AnimateClickInternal(position));
	}

	void OnDisable()
	{
		Destroy(gameObject);
	}

	private IEnumerator AnimateClickInternal(Vector3 position)
	{
		iTween.MoveTo(gameObject, iTween.Hash(
			"position", position,
			"isLocal", true,
			"time", 0.5f
			));

		yield return new WaitForSeconds(0.45f);

		Destroy(gameObject);
	}
}
