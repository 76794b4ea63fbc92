/*
 * Lays out active children left to right in one row, with positions relative to the container's
 * centre, and reports the row's width through SizeThatFits.
 */
using UnityEngine;

[ExecuteInEditMode]
public class HorizontalFlowLayout : FlowLayout
{
  private float VerticalPositionForChild(RectTransform r)
  {
    RectTransform flow = (RectTransform)transform;
    if (isTop)
    {
      // Puts the child's top edge padding.top below the container top; height 100, a child of 20
      // with pivot 0.5 and padding 5 give y 35.
      return flow.rect.height / 2f - r.rect.height * (1f - r.pivot.y) - padding.top;
    }
    else if (isMiddle)
    {
      return (r.pivot.y - 0.5f) * r.rect.height;
    }
    else if (isBottom)
    {
      return -flow.rect.height / 2f + r.rect.height * r.pivot.y + padding.bottom;
    }
    else
    {
      return 0f;
    }
  }

  private float CalculateInitialStartingX()
  {
    RectTransform flow = (RectTransform)transform;
    if (isLeft)
    {
      return -flow.rect.width / 2f + padding.left;
    }
    else if (isCenter)
    {
      return -CalculateRequiredWidth() / 2f + padding.left;
    }
    else
    {
      return flow.rect.width / 2f - CalculateRequiredWidth() + padding.left;
    }
  }

  private float CalculateRequiredWidth()
  {
    float requiredWidth = 0f;
    int activeChildrenCount = 0;
    foreach (RectTransform child in transform)
    {
      if (child.gameObject.activeInHierarchy)
      {
        requiredWidth += child.rect.width * child.localScale.x;
        activeChildrenCount++;
      }
    }

    // With no active child this term subtracts one spacing.
    requiredWidth += (activeChildrenCount - 1) * spacing;
    requiredWidth += padding.left + padding.right;

    return requiredWidth;
  }

  public override Vector2 SizeThatFits()
  {
    RectTransform flow = (RectTransform)transform;
    Vector2 size = flow.rect.size;

    size.x = CalculateRequiredWidth();

    return size;
  }

  protected override void UpdateLayout()
  {
    float startingX = CalculateInitialStartingX();

    foreach (RectTransform child in transform)
    {
      if (child.gameObject.activeInHierarchy)
      {
        Rect rect = child.rect;
        float width = rect.width * child.localScale.x;
        // Adds the pivot share of the scaled width to turn the running left edge into a pivot
        // position. For two centred 40-wide children with spacing 10 and padding 5 on each side,
        // start -45 gives x -25, then start 5 gives x 25.
        float x = startingX + width * child.pivot.x;
        float y = VerticalPositionForChild(child);
        child.localPosition = new Vector3(x, y);

        startingX += width + spacing;
      }
    }
  }
}
