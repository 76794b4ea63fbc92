/*
 * Stacks active children in one column, relative to the container's centre. UpdateLayout picks a
 * top, middle or bottom starting point and steps through the children in sibling order, and
 * SizeThatFits reports the column's height.
 */
using UnityEngine;

[ExecuteInEditMode]
public class VerticalFlowLayout : FlowLayout
{
  private float HorizontalPositionForChild(RectTransform r)
  {
    RectTransform flow = (RectTransform)transform;
    if (isLeft)
    {
      return -flow.rect.width / 2f + r.rect.width * r.pivot.x + padding.left;
    }
    else if (isCenter)
    {
      return (r.pivot.x - 0.5f) * r.rect.width;
    }
    else if (isRight)
    {
      return flow.rect.width / 2f - r.rect.width * (1f - r.pivot.x) - padding.right;
    }
    else
    {
      return 0f;
    }
  }

  private float CalculateRequiredHeight()
  {
    // Sums unscaled heights and the gaps between them, with no padding; with no active child the
    // result is minus one spacing.
    float requiredHeight = 0f;
    int activeChildrenCount = 0;
    foreach (RectTransform child in transform)
    {
      if (child.gameObject.activeInHierarchy)
      {
        requiredHeight += child.rect.height;
        activeChildrenCount++;
      }
    }

    requiredHeight += (activeChildrenCount - 1) * spacing;

    return requiredHeight;
  }

  public override Vector2 SizeThatFits()
  {
    RectTransform flow = (RectTransform)transform;

    Vector2 size = flow.rect.size;
    size.y = CalculateRequiredHeight();

    return size;
  }

  protected override void UpdateLayout()
  {
    RectTransform flow = (RectTransform)transform;
    // If no vertical flag is set, no branch runs and the children keep their positions.
    if (isTop)
    {
      float childColumnY = flow.rect.height / 2f - padding.top;

      foreach (RectTransform child in transform)
      {
        if (child.gameObject.activeInHierarchy)
        {
          Rect rect = child.rect;
          float x = HorizontalPositionForChild(child);
          float y = childColumnY - rect.height * (1f - child.pivot.y);
          child.localPosition = new Vector3(x, y);

          childColumnY -= rect.height + spacing;
        }
      }
    }
    else if (isMiddle)
    {
      // Starts half the column height above centre so the block is centred. Heights 30 and 20 with
      // spacing 10 give a column of 60 and a start of 30, which yields y values 15 and -20 for
      // pivot 0.5.
      float childColumnY = CalculateRequiredHeight() / 2f;

      foreach (RectTransform child in transform)
      {
        if (child.gameObject.activeInHierarchy)
        {
          Rect rect = child.rect;
          float x = HorizontalPositionForChild(child);
          float y = childColumnY - rect.height * (1f - child.pivot.y) ;
          child.localPosition = new Vector3(x, y);

          childColumnY -= rect.height + spacing;
        }
      }
    }
    else if (isBottom)
    {
      // Walks upward from the bottom, so the first sibling ends up lowest, the reverse of the top
      // branch.
      float childColumnY = -flow.rect.height / 2f + padding.bottom;

      foreach (RectTransform child in transform)
      {
        if (child.gameObject.activeInHierarchy)
        {
          Rect rect = child.rect;
          float x = HorizontalPositionForChild(child);
          float y = childColumnY + rect.height * child.pivot.y;
          child.localPosition = new Vector3(x, y);

          childColumnY += rect.height + spacing;
        }
      }
    }
  }

}
