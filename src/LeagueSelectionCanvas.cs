/*
 * Holds the league pages and shows one at a time. The current page is placed at the local origin
 * and every other page at a fixed offset to the right. Start builds a single page from the first
 * prefab and marks it as both first and last league, so its arrows are removed and there is
 * nowhere to move. RefreshLeagues passes each page's buy-in refresh through.
 */
using System.Collections.Generic;
using UnityEngine;

public class LeagueSelectionCanvas : MonoBehaviour
{
	[SerializeField]
	private RectTransform content;
	[SerializeField]
	private LeagueSelection[] leagueSelectionPrefabs;


	private int currentLeague = 0;
	private Vector3 offscreenRight;

    List<LeagueSelection> leagueSelections = new List<LeagueSelection>();

	private void Start()
	{
		offscreenRight = new Vector3(2000, 0, 0);
		var leagueSelection = Instantiate(leagueSelectionPrefabs[0]);
		leagueSelection.leagueSelectionCanvas = this;
		leagueSelection.transform.SetParent(content, false);
		leagueSelection.transform.localPosition = offscreenRight;
		leagueSelection.isMinLeague = true;
		leagueSelection.isMaxLeague = true;
		leagueSelections.Add(leagueSelection);

		CenterCurrentLeague(false);
	}

	public void MoveNext()
	{
		// The index is clamped to the last page. With one page, Count - 1 is 0, so currentLeague
		// stays 0 and no repositioning happens.
		var nextLeague = Mathf.Min(currentLeague + 1, leagueSelections.Count - 1);
		if (currentLeague != nextLeague)
		{
			currentLeague = nextLeague;
			CenterCurrentLeague();
		}
	}

	public void MovePrev()
	{
		// The index is clamped at 0, so moving back from the first page changes nothing.
		var previousLeague = Mathf.Max(currentLeague - 1, 0);
		if (currentLeague != previousLeague)
		{
			currentLeague = previousLeague;
			CenterCurrentLeague();
		}
	}

	private void CenterCurrentLeague(bool animated = true)
	{
		for (int i = 0; i < leagueSelections.Count; i++)
		{
			if (i == currentLeague)
				leagueSelections[i].transform.localPosition = Vector3.zero;
			else
				leagueSelections[i].transform.localPosition = offscreenRight;
		}
	}

	public void ShowFirstLeague()
	{
		if (!gameObject.activeSelf)
			gameObject.SetActive(true);

		currentLeague = 0;
		CenterCurrentLeague(false);
	}

	public void ShowLeague(string leagueId, bool animated = false)
	{
		if (leagueId != null)
		{
			currentLeague = 0;

			CenterCurrentLeague(animated);
		}
	}

    public void RefreshLeagues()
    {
        for (int i = 0; i < leagueSelections.Count; i++)
            leagueSelections[i].RefreshBuyins();
    }
}
