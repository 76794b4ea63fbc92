using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Keeps a horizontal ScrollRect settled on whole grid cells. Snap positions are zero or negative
/// content x, one cell width apart.
/// </summary>
[RequireComponent(typeof(ScrollRect))]
public class ViewportSnap : MonoBehaviour, IEndDragHandler, IBeginDragHandler
{
    [SerializeField] private float snapTime = 0.5f;
    private ScrollRect scrollRect = null;
    private float lastX = 0f;
    private bool dragging = false;
    private GridLayoutGroup grid = null;

    /// <summary>
    /// Size of one item
    /// </summary>
    private float snapSize
    {
        get
        {
            // Returns -1 when there is no grid or the step is zero; UpdatePos refuses to snap on a
            // value of zero or below.
            if (grid == null || grid.cellSize.x + grid.spacing.x == 0)
            {
                return -1f;
            }

            return grid.cellSize.x + grid.spacing.x;
        }
    }

    /// <summary>
    /// The number of items beyond those that fit in the viewport.
    /// </summary>
    private int MaxSnaps
    {
        get
        {
            int numberOfItems = grid.transform.childCount;
            // Example: 10 children, a 450 wide viewport and a 100 step show 4 whole items, so
            // there are 6 snaps.
            int numberOfShownItems = Mathf.FloorToInt(scrollRect.viewport.rect.width / snapSize);

            return Mathf.Max(numberOfItems - numberOfShownItems, 0);
        }
    }

    private void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();
        grid = scrollRect.content.GetComponent<GridLayoutGroup>();

        if (grid == null)
        {
            Debug.LogErrorFormat("Viewport Snap: No grid layout on content tranform '{0}'", scrollRect.content.name);
        }
    }

    /// <summary>
    /// Scroll to given item.
    /// </summary>
    /// <param name="index">The index of the item. Will be clamped. 0 is the first item.</param>
    public void ScrollToItem(int index)
    {
        index = Mathf.Clamp(index, 0, MaxSnaps);

        // Wrapping the jump in a begin and end drag starts the snap coroutine. With velocity
        // zeroed it settles at exactly that item.
        OnBeginDrag(null);
        scrollRect.velocity = Vector2.zero;
        Vector2 vec = scrollRect.content.anchoredPosition;
        vec.x = -snapSize * index;
        scrollRect.content.anchoredPosition = vec;
        OnEndDrag(null);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        dragging = true;
        lastX = scrollRect.content.transform.localPosition.x;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        dragging = false;
        // The content moving toward positive x counts as left, which biases the rounding toward
        // the earlier item.
        StartCoroutine(UpdatePos((lastX - scrollRect.content.transform.localPosition.x) < 0f));
    }

    public void Update()
    {
        Vector2 pos = scrollRect.content.anchoredPosition;
        float currentSnaps = pos.x / snapSize;
        // Dragging may pull the content at most one step past either end. Once released, inertia
        // is also stopped there.
        if (currentSnaps > 1f)
        {
            pos.x = snapSize * 1f;
			
			if (!dragging)
			{
				scrollRect.velocity = Vector2.zero;
			}
        }
        else if (currentSnaps < -(MaxSnaps + 1))
        {
            pos.x = snapSize * -(MaxSnaps + 1);

			if (!dragging)
			{
				scrollRect.velocity = Vector2.zero;
			}
        }

        scrollRect.content.anchoredPosition = pos;
    }

    public void OnEnable()
    {
        dragging = false;
    }

    private IEnumerator UpdatePos(bool isLeft)
    {
        if (snapSize <= 0f)
        {
            Debug.LogError("Viewport Snap: Snap size not set, make sure the content has a GridLayout");
            yield break;
        }

        // Waits until inertia is slower than one step per snapTime.
        while (Mathf.Abs(scrollRect.velocity.x) > (snapSize * 1f) / snapTime)
        {
            yield return null;
        }

        scrollRect.velocity = Vector2.zero;
        float posX = scrollRect.content.anchoredPosition.x;
        float snaps = posX / snapSize;

        // Bias rounding towards the drag direction
        if (isLeft)
        {
            // Example: step 100, x -130 gives -1.3. Left makes -1.05, which snaps to -100;
            // otherwise -1.55 snaps to -200.
            snaps += 0.25f;
        }
        else
        {
            snaps -= 0.25f;
        }

        snaps = Mathf.Round(snaps);
        snaps = Mathf.Clamp(snaps, -MaxSnaps, 0);

        float value = snaps * snapSize;
        float accumulator = 0f;

        while (accumulator < snapTime)
        {
            yield return null;
            // A new drag cancels the settle animation.
            if (dragging)
            {
                yield break;
            }

            accumulator += Time.deltaTime;
            Vector2 vec = scrollRect.content.anchoredPosition;
            vec.x = Mathf.Lerp(posX, value, Mathf.Min(accumulator / snapTime, 1));
            scrollRect.content.anchoredPosition = vec;
        }
    }
}
