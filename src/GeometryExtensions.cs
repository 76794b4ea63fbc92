/*
 * Rectangle helpers: the overlap of two Rects and its area, and the axis-aligned bounding box of a
 * RectTransform's corners in another RectTransform's local space. Used together, they can measure
 * how much of one UI element lies inside another once both are in the same space.
 */
using UnityEngine;

public static class GeometryExtensions 
{
    public static Rect Intersection(this Rect r, Rect r2)
    {
        Rect rect = new Rect();
        // The overlap on each axis runs from the larger minimum to the smaller maximum; for
        // example, 0..10 and 5..20 overlap on 5..10.
        rect.xMin = Mathf.Max(r.xMin, r2.xMin);
        rect.xMax = Mathf.Min(r.xMax, r2.xMax);
        rect.yMin = Mathf.Max(r.yMin, r2.yMin);
        rect.yMax = Mathf.Min(r.yMax, r2.yMax);

        // Rects that do not touch produce a negative size, which is replaced by an empty rect at
        // the origin so that Area returns 0.
        if(rect.width < 0 || rect.height < 0)
        {
            rect.width = 0;
            rect.height = 0;
            rect.center = Vector2.zero;
        }

        return rect;
    }

    public static float Area(this Rect r)
    {
        return r.width * r.height;
    }

    public static Rect RectInLocalRectangle(this RectTransform rt, Transform transform)
    {
        // A transform that is not a RectTransform becomes null here.
        return rt.RectInLocalRectangle(transform as RectTransform);
    }

    /// <summary>
    /// Axis-aligned box around rt's four world corners in transform's space.
    /// </summary>
    public static Rect RectInLocalRectangle(this RectTransform rt, RectTransform transform)
    {
        Vector3[] points = new Vector3[4];
        rt.GetWorldCorners(points);

        Rect uncroppedBoundingBox = new Rect();

        for (int i = 0; i < points.Length; i++)
        {
            // Each world corner is mapped into the target's local space. Rotation between the two
            // spaces can leave the points not axis-aligned, so the box is seeded from the first
            // corner and then widened with the min and max of the rest.
            points[i] = transform.InverseTransformPoint(points[i]);

            if (i == 0)
            {
                uncroppedBoundingBox.xMin = points[i].x;
                uncroppedBoundingBox.xMax = points[i].x;
                uncroppedBoundingBox.yMin = points[i].y;
                uncroppedBoundingBox.yMax = points[i].y;
            }
            else
            {
                uncroppedBoundingBox.xMin = Mathf.Min(uncroppedBoundingBox.xMin, points[i].x);
                uncroppedBoundingBox.xMax = Mathf.Max(uncroppedBoundingBox.xMax, points[i].x);
                uncroppedBoundingBox.yMin = Mathf.Min(uncroppedBoundingBox.yMin, points[i].y);
                uncroppedBoundingBox.yMax = Mathf.Max(uncroppedBoundingBox.yMax, points[i].y);
            }
        }

        return uncroppedBoundingBox;
    }
}
