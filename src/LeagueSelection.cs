/*
 * One page of the league carousel. On Start it removes the right arrow when marked as the last
 * league and the left arrow when marked as the first, then builds buy-in panels under content. The
 * creating canvas sets the non-serialized fields before this Start runs. The arrows call back into
 * that canvas, and RefreshBuyins redraws every panel built here.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class LeagueSelection : MonoBehaviour
{
	[System.NonSerialized]
	public LeagueSelectionCanvas leagueSelectionCanvas;

	[System.NonSerialized]
	public LeagueDefinition league;

	[System.NonSerialized]
	public bool isMaxLeague;

	[System.NonSerialized]
	public bool isMinLeague;

	[SerializeField]
	private RectTransform content;

	[SerializeField]
	private Button leftButton;

	[SerializeField]
	private Button rightButton;

	[SerializeField, Header("Prefabs")]
	private BuyinPanel[] buyinPanelPrefabs;


	private List<BuyinPanel> buyinPanels = new List<BuyinPanel>();


	private void Start()
	{
		if (isMaxLeague)
			DestroyObject(rightButton.gameObject);
		if (isMinLeague)
			DestroyObject(leftButton.gameObject);

		var buyinDefinitions = LeagueManager.GetBuyinDefinitions();
		// Definitions and prefabs are paired by index, so the panel count is the shorter array's
		// length. For example, 4 definitions and 3 prefabs give 3 panels.
		for (int i = 0; i < buyinDefinitions.Length && i < buyinPanelPrefabs.Length; ++i)
		{
			var panel = Instantiate(buyinPanelPrefabs[i]);
			panel.buyin = buyinDefinitions[i];
			panel.transform.SetParent(content, false);
			buyinPanels.Add(panel);
		}

	}

	public void RefreshBuyins()
	{
		for (int i = 0; i < buyinPanels.Count; i++)
			buyinPanels[i].Refresh(false, false);
	}

	public void NextLeague()
	{
		leagueSelectionCanvas.MoveNext();
	}

	public void PreviousLeague()
	{
		leagueSelectionCanvas.MovePrev();
	}


}
