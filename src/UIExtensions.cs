/*
 * Horizontal scrolling helpers for ScrollRect that turn a content x position into the normalized
 * scroll value, plus a conversion of a RectTransform's position into another rect's local space.
 * CenterOnChild computes a child's center, CenterOnHorizontalPosition turns that center into the
 * view's left edge, and SetHorizontalOffset turns that edge into a clamped 0..1 value.
 */
using UnityEngine;
using UnityEngine.UI;

public static class UIExtensions
{
    public static void CenterOnChild(this ScrollRect scrollRect, RectTransform child)
    {
        RectTransform content = scrollRect.content;
        // Only direct children of the content are accepted; any other object logs an error and
        // leaves the scroll unchanged.
        if (child.transform.parent != content)
        {
            Debug.LogError("Invalid child object specified");
            return;
        }

        float scrollWidth = content.rect.width;
        // Child midpoint in the content plus half the content width. E.g. a child at x 0 with xMin
        // -50, xMax 50 and width 1000 gives 500.
        float childCenter = child.localPosition.x + (child.rect.xMax + child.rect.xMin + scrollWidth) / 2f;
        scrollRect.CenterOnHorizontalPosition(childCenter);
    }

    public static float HorizontalOffsetForCenter(this ScrollRect scrollRect, float x)
    {
        RectTransform content = scrollRect.content;
        float scrollWidth = content.rect.width;
        float viewWidth = (scrollRect.transform as RectTransform).rect.width;
        // Same conversion as CenterOnHorizontalPosition followed by SetHorizontalOffset, but
        // without clamping, so the result can fall outside 0..1.
        return (x - viewWidth / 2f) / (scrollWidth - viewWidth);
    }

    public static void CenterOnHorizontalPosition(this ScrollRect scrollRect, float x)
    {
        float viewWidth = (scrollRect.transform as RectTransform).rect.width;
        // Subtracting half the view width turns the wanted center into the view's left edge; for
        // example, a center of 500 in a 300-wide view gives an offset of 350.
        scrollRect.SetHorizontalOffset(x - viewWidth / 2);
    }

    public static void SetHorizontalOffset(this ScrollRect scrollRect, float x)
    {
        RectTransform content = scrollRect.content;
        float scrollWidth = content.rect.width;
        float viewWidth = (scrollRect.transform as RectTransform).rect.width;
        // The scrollable range is the content width minus the view width. For example, content
        // 1000 and view 300 give a range of 700, so an offset of 350 maps to 0.5.
        float horizontalScrollNormalizedPosition = x / (scrollWidth - viewWidth);
        horizontalScrollNormalizedPosition = Mathf.Clamp(horizontalScrollNormalizedPosition, 0, 1);
        scrollRect.horizontalNormalizedPosition = horizontalScrollNormalizedPosition;
    }

    private static Vector2 switchToRectTransform(RectTransform from, RectTransform to)
    {
        Vector2 localPoint;
        Vector2 fromPivotDerivedOffset = new Vector2(from.rect.width * from.pivot.x + from.rect.xMin, from.rect.height * from.pivot.y + from.rect.yMin);
        // The null camera maps the world position straight to screen space, as for a screen-space
        // overlay canvas. The point is then mapped into the target rect's local space and combined
        // with the target's anchored position and its pivot offset.
        Vector2 screenP = RectTransformUtility.WorldToScreenPoint(null, from.position);
        screenP += fromPivotDerivedOffset;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(to, screenP, null, out localPoint);
        Vector2 pivotDerivedOffset = new Vector2(to.rect.width * to.pivot.x + to.rect.xMin, to.rect.height * to.pivot.y + to.rect.yMin);
        return to.anchoredPosition + localPoint - pivotDerivedOffset;
    }

    public static Vector2 LocalCenter(this RectTransform rt)
    {
        Vector2 localPoint;
        Vector2 fromPivotDerivedOffset = new Vector2(rt.rect.width * rt.pivot.x + rt.rect.xMin, rt.rect.height * rt.pivot.y + rt.rect.yMin);
        Vector2 screenP = RectTransformUtility.WorldToScreenPoint(null, rt.position);
        screenP += fromPivotDerivedOffset;
        // The result is in the parent's local space; a parent that is not a RectTransform becomes
        // null here.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(rt.parent as RectTransform, screenP, null, out localPoint);
        return localPoint;
    }
}
