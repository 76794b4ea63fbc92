/*
 * Sets a chip-stack animator parameter between 0 and 9 from the current bet. The size of one step
 * is computed once from the config and multiplied the same way as displayed values.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChipStackController : MonoBehaviour
{
	[SerializeField]
	private Animator stackAnim;

	[SerializeField]
	private GameObject stackAnimHolder;

	ReferencePositions referencePositions;

	private const int maxAnim = 9;
	private const string betParam = "INT-Bet";

	int _currentBet;

	float _betIncAmount = -1;
	private float betIncAmount
	{
		get
		{
			if (_betIncAmount <= 0)
			{
				GameModeConfig config = GameBoardManager.gameBoard.config;
				// For example, min 10 and max 100 give 90 / 9 = 10 in base units, before
				// multiplying; the division is integer.
				_betIncAmount = GameViewController.GetMultipliedValue((config.baseMaxBet - config.baseMinBet) / maxAnim);
			}
			return _betIncAmount;
		}
	}

	public int currentBet { get { return _currentBet; } }

	public void Start()
	{
		UpdateStack();
	}

	public void IncreaseBet(int amount)
	{
		_currentBet += amount;
		UpdateStack();
	}

	public void SetBet(int amount)
	{
		_currentBet = amount;
		UpdateStack();
	}

	public void ResetBet()
	{
		_currentBet = 0;
		UpdateStack();
	}

	private void UpdateStack()
	{
		if (betIncAmount <= 0)
		{
			Debug.LogError("attempted to update stack before configuration was complete");
			return;
		}

		// With a step of 10, a bet of 34 gives round(3.4) = 3, and a bet of 200 is capped at 9.
		int animAmount = Mathf.Min(Mathf.RoundToInt(_currentBet / betIncAmount), maxAnim);

		if (_currentBet > 0)
		{
			// Any positive bet shows at least one chip, even one far smaller than a step.
			animAmount = Mathf.Max(animAmount, 1);
		}

		stackAnim.SetInteger(betParam, animAmount);
	}
}
