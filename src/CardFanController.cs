using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

// One hand on the table: its cards fanned out side by side, its bet (chips and token) and its
// count. PlayerHandsController creates one per hand and lays the fans out.
public class CardFanController : MonoBehaviour
{
    [SerializeField]
    private ChipStackController chipStack;

    [SerializeField]
    private BetTokenController betToken;

    [SerializeField]
    private TMP_Text countLabel;

    [SerializeField]
    private GameObject activeHighlight;

    [SerializeField]
    private GameObject splitMarker;

    // Distance between card centres, narrowed when the cards would not fit in maxWidth.
    [SerializeField]
    private float cardSpacing = 0.6f;

    [SerializeField]
    private float rearrangeDuration = 0.25f;

    [System.NonSerialized]
    public List<CardController> cards = new List<CardController>();

    float _maxWidth;
    int _bet;

    public float maxWidth
    {
        set
        {
            _maxWidth = value;
        }
    }

    public Vector3 localScale
    {
        get
        {
            return transform.localScale;
        }
        set
        {
            transform.localScale = value;
        }
    }

    public bool isActive
    {
        set
        {
            if (activeHighlight != null)
            {
                activeHighlight.SetActive(value);
            }
        }
    }

    public bool isSplit
    {
        set
        {
            if (splitMarker != null)
            {
                splitMarker.SetActive(value);
            }
        }
    }

    // A bet of 0 clears the chips and hides the token.
    public int bet
    {
        get
        {
            return _bet;
        }
        set
        {
            _bet = value;
            chipStack.SetBet(_bet);
            if (_bet > 0)
            {
                betToken.currentBet = _bet;
            }
            else
            {
                betToken.Hide();
            }
        }
    }

    public void RearrangeCards()
    {
        LayoutCards(rearrangeDuration);
    }

    // Centres the cards on the fan, e.g. two cards sit half a spacing either side of it.
    void LayoutCards(float duration)
    {
        float spacing = cardSpacing;
        if (cards.Count > 1)
        {
            spacing = Mathf.Min(cardSpacing, _maxWidth / (cards.Count - 1));
        }
        for (int i = 0; i < cards.Count; i++)
        {
            var position = new Vector3((i - (cards.Count - 1) / 2f) * spacing, 0f, 0f);
            cards[i].AnimateToPosition(position, duration);
            cards[i].AnimateToRotation(Quaternion.identity, duration);
            cards[i].AnimateToScale(Vector3.one, duration);
        }
    }

    // Takes the card from wherever it is and animates it into its place over duration.
    public void AddInPlace(CardController card, float duration)
    {
        Add(card);
        LayoutCards(duration);
    }

    // Attaches the card only; it moves at the next RearrangeCards.
    public void Add(CardController card)
    {
        card.transform.SetParent(transform, true);
        cards.Add(card);
    }

    public CardController RemoveLastCard()
    {
        var card = cards[cards.Count - 1];
        cards.RemoveAt(cards.Count - 1);
        return card;
    }

    public CardController ControllerForCard(Card card)
    {
        return cards.Find(cc => cc.Card.id == card.id);
    }

    public void UpdateCount(string count)
    {
        countLabel.text = count;
    }

    public void ShowLoss()
    {
        cards.ForEach(cc => cc.isLost = true);
    }

    public void ShowBust()
    {
        cards.ForEach(cc => cc.isBust = true);
    }

    public void ShowBlackjack()
    {
        cards.ForEach(cc => cc.isBlackjack = true);
    }

    public void Clear()
    {
        cards.ForEach(cc => cc.Destroy());
        cards.Clear();
        bet = 0;
        UpdateCount(string.Empty);
    }

    // The dealer's peek: the hole card lifts by offset and grows by scale, then settles back.
    // The wait completes once it is back, at once if there is no hole card.
    public WaitForEffectCompletion ShowCardCheck(Vector3 offset, float scale, float duration)
    {
        var wait = new WaitForEffectCompletion();
        StartCoroutine(CardCheck(offset, scale, duration / 2f, wait));
        return wait;
    }

    IEnumerator CardCheck(Vector3 offset, float scale, float halfDuration, WaitForEffectCompletion wait)
    {
        if (cards.Count > 1)
        {
            var holeCard = cards[1];
            var position = holeCard.transform.localPosition;
            var cardScale = holeCard.localScale;
            holeCard.AnimateToPosition(position + offset, halfDuration);
            holeCard.AnimateToScale(cardScale * scale, halfDuration);
            yield return new WaitForSeconds(halfDuration);
            holeCard.AnimateToPosition(position, halfDuration);
            holeCard.AnimateToScale(cardScale, halfDuration);
            yield return new WaitForSeconds(halfDuration);
        }
        wait.Complete();
    }
}
