/*
 * Lays out a player's hands as card fans: one fan at start, more as hands are split. RearrangeFans
 * is the central step, run after every change to the hand list or active index: it picks a split
 * configuration by hand count, sets each fan's width and scale, positions it, lifts the active
 * hand's card sorting order above the others and has every fan rearrange its cards. Split, AddFan
 * and Clear change the list and then call it, and Clear always leaves exactly one fan.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerHandsController : MonoBehaviour
{
    [SerializeField]
    private float maxWidth;

    [SerializeField]
    private Vector3 cardCheckOffset;

    [SerializeField, Header("Connections")]
    private CardFanController cardFanPrefab;

    [SerializeField]
    private Transform activeHandLocation;

    [SerializeField]
    private Transform singleHandLocation;

    [SerializeField]
    private GameObject activeHandBackgroundFader;

    [SerializeField]
    private SpriteRenderer betCircle;

    
    Vector3 defaultHandScale;

    [SerializeField]
    float activeHandScale = 2f;

    [SerializeField]
    float singleHandScale = 1.2f;

    [SerializeField, Header("Card Check Params")]
    float cardCheckDuration = 1f;

    [SerializeField]
    float cardCheckScale = 1.1f;

    /// <summary>
    /// List order is table order; index 0 is the original hand and a split inserts right after the
    /// hand it came from.
    /// </summary>
    [System.NonSerialized]
    public List<CardFanController> hands = new List<CardFanController>();

    public SpriteRenderer BetCircle
    {
        get
        {
            return betCircle;
        }
    }

    void Awake()
    {
        if (activeHandBackgroundFader != null)
            activeHandBackgroundFader.SetActive(false);
    }

    /// <summary>
    /// Layout for one hand count: the scale for non-active split hands and one position per hand,
    /// in hand order.
    /// </summary>
    [System.Serializable]
    private class SplitConfig
    {
        [HideInInspector]
        public string name;

        [HideInInspector]
        public int numberOfHands;

        public float handScale = 1f;

        public List<Transform> handPositions = new List<Transform>();
    }

    /// <summary>
    /// Entry i serves i + 2 hands, so entry 0 is the two-hand split; handPositions is padded with
    /// nulls up to that count, every unset slot is logged, and extra slots are kept.
    /// </summary>
    void OnValidate()
    {
        for (int i = 0; i < SplitConfigurations.Length; i++)
        {
            int handNum = i + 2;
            SplitConfigurations[i].name = string.Format("{0} hand split", handNum);
            SplitConfigurations[i].numberOfHands = handNum;

            while (SplitConfigurations[i].handPositions.Count < handNum)
            {
                SplitConfigurations[i].handPositions.Add(null);
            }

            for (int j = 0; j < SplitConfigurations[i].handPositions.Count; j++)
            {
                if (SplitConfigurations[i].handPositions[j] == null)
                {
                    Debug.LogErrorFormat("Hand position {0} for {1} hand split is not set", j, handNum);
                }
            }
        }
    }

    [SerializeField]
    private SplitConfig[] SplitConfigurations = new SplitConfig[0];

    /// <summary>
    /// -1 means no active hand; any assignment, even of the same value, re-runs the layout.
    /// </summary>
    private int _activeHandId = -1;
    public int activeHandId
    {
        get
        {
            return _activeHandId;
        }
        set
        {
            _activeHandId = value;
            RearrangeFans();
        }
    }

    void Start()
    {
        // The first fan must exist before layout, since RearrangeFans reads hands[0].
        CreateInitialFan();
        RearrangeFans();        
    }

    private void CreateInitialFan()
    {
        CardFanController newFan = this.CreateFan();
        hands.Add(newFan);
    }

    public void AddFan()
    {
        CardFanController newFan = this.CreateFan();
        newFan.localScale = Vector3.one * activeHandScale;
        hands.Add(newFan);
        RearrangeFans();
    }

    private CardFanController CreateFan()
    {
        CardFanController newFan = Instantiate(cardFanPrefab);
        newFan.transform.SetParent(transform);
        return newFan;
    }

    void RearrangeFans()
    {
        SplitConfig config = null;
        if(hands.Count > 1)
        {
            // With 3 hands the index is 1, the "3 hand split" entry; if too few entries exist the
            // method logs and leaves every fan as it was.
            int handSplitIndex = hands.Count - 2;
            if(handSplitIndex >= SplitConfigurations.Length)
            {
                Debug.LogErrorFormat("HandController not configured for {0} hands", hands.Count);
                return;
            }
            config = SplitConfigurations[handSplitIndex];
        }

        int maxOrder = 0;

        // When split, each fan may use only half the width, e.g. maxWidth 8 gives each fan 4.
        float newMaxWidth = hands.Count == 1 ? maxWidth : maxWidth / 2f;        

        for (int i = 0; i < hands.Count; i++)
        {
            hands[i].maxWidth = newMaxWidth; 

            if (hands.Count > 1)
            {
                hands[i].localScale = Vector3.one * config.handScale;

                if (i != activeHandId)
                {
                    hands[i].isActive = false;

                    // maxOrder gathers the highest sorting order among inactive hands' cards, and
                    // only when some hand is active; otherwise it stays 0.
                    if (activeHandId != -1)
                    {
                        for (int k = 0; k < hands[i].cards.Count; k++)
                        {
                            maxOrder = Mathf.Max(maxOrder, hands[i].cards[k].orderInLayer);
                        }
                    }
                }
                else
                {
                    hands[i].isActive = true;
                    hands[i].localScale = Vector3.one * activeHandScale;                    
                }
            }
            else
            {
                // A lone hand keeps the single-hand scale until it is both active and holding
                // cards.
                if (activeHandId == -1 || hands[0].cards.Count == 0)
                {
                    hands[i].localScale = Vector3.one * singleHandScale;
                }
                else
                {
                    hands[i].localScale = Vector3.one * activeHandScale;
                }
            }
        }

        if (hands.Count == 1)
        {
            hands[0].transform.position = singleHandLocation.position;
        }
        else
        {
            for (int i = 0; i < hands.Count; i++)
            {
                hands[i].transform.position = config.handPositions[i].position;
            }
        }

        // Gated on hands[0] holding cards, so before any card arrives nothing moves to the active
        // spot; when it applies, it overrides the active hand's configured position.
        if (activeHandId != -1 && hands[0].cards.Count > 0)
        {
            hands[activeHandId].transform.position = activeHandLocation.position;

            for (int i = 0; i < hands[activeHandId].cards.Count; i++)
            {
                // Add to maxOrder if it's lower than it, and update the maxOrder
                if (hands[activeHandId].cards[i].orderInLayer < maxOrder)
                {
                    // With maxOrder 5 and active cards at orders 2 and 3, they become 6 and 7; a
                    // card already at 5 or above keeps its order.
                    hands[activeHandId].cards[i].orderInLayer = ++maxOrder;
                }                
            }
        }

        for (int i = 0; i < hands.Count; i++)
        {
            hands[i].RearrangeCards();
        }
    }

    private Vector2 size
    {
        get
        {
            return new Vector2(maxWidth, 1f);
        }
    }

    void OnDrawGizmosSelected()
    {
        // Draw a yellow square at the transform's position
        Gizmos.color = Color.yellow;
        Vector3 realSize = Vector3.Scale(size, transform.localScale);
        Vector3[] points = new Vector3[]
        {
            new Vector3(transform.position.x - realSize.x/2f, transform.position.y - realSize.y/2f),
            new Vector3(transform.position.x - realSize.x/2f, transform.position.y + realSize.y/2f),
            new Vector3(transform.position.x + realSize.x/2f, transform.position.y + realSize.y/2f),
            new Vector3(transform.position.x + realSize.x/2f, transform.position.y - realSize.y/2f)
        };

        for (int i = 0; i < points.Length; i++)
        {
            Gizmos.DrawLine(points[i], points[(i + 1) % points.Length]);
        }

        if (hands != null)
        {
            // One color per hand index, so the preview covers up to four hands.
            Color[] handColors = new Color[]
            {
                Color.green,
                Color.blue,
                Color.gray,
                Color.white
            };

            for (int i = 0; i < hands.Count; i++)
            {
                Gizmos.color = handColors[i];
                Gizmos.DrawSphere(hands[i].transform.position, 1f);
            }
        }
    }

    /// <summary>
    /// The new fan goes right after the split hand, shifting later hands up one index; it takes
    /// that hand's last card and the same bet, and both fans are marked split. Splitting hand 0 of
    /// two hands gives three, laid out by the "3 hand split" entry.
    /// </summary>
    public CardFanController Split(int handId)
    {
        int newIndex = handId + 1;

        CardFanController currentHand = hands[handId];
        CardFanController newFan = CreateFan();

        currentHand.isSplit = true;
        newFan.isSplit = true;

        hands.Insert(newIndex, newFan);

        newFan.Add(currentHand.RemoveLastCard());
        newFan.bet = currentHand.bet;


        RearrangeFans();

        return newFan;
    }

    public void SetBet(int amount)
    {
        hands[0].bet = amount;
    }

    public void Clear()
    {
        for (int i = 0; i < hands.Count; i++)
        {
            hands[i].Clear();
        }

        // Every fan is destroyed and the list emptied before a fresh initial fan is made, so
        // references to old fans no longer point at live hands.
        while (hands.Count > 0)
        {
            Destroy(hands[0].gameObject);
            hands.RemoveAt(0);
        }

        CreateInitialFan();
        RearrangeFans();
    }

    public WaitForEffectCompletion ShowCardCheck(int handId)
    {
        // Uses this controller's offset, scale and duration for the given hand index's card check.
        return hands[handId].ShowCardCheck(cardCheckOffset, cardCheckScale, cardCheckDuration);
    }
}
