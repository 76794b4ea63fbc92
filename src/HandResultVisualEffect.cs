/*
 * Displays a hand's result text; assignments are ignored when no text mesh is set.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HandResultVisualEffect : VisualEffect
{
	public string amount
	{
		set 
		{
			if (textMesh != null)
			{
			    textMesh.text = value;
			}
		}
	}

	[SerializeField]
	private TextMeshPro textMesh;
}
