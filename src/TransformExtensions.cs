/*
 * A depth-first search for the first component of a type on a transform or its descendants, plus
 * Transform overloads that forward tween calls to the GameObject extensions.
 */
using UnityEngine;

public static class TransformExtensions
{

    public static T FindFirstChildComponent<T>(this Transform t)
        where T : MonoBehaviour
    {
        return t.FindFirstChildComponent<T>(t);
    }

    /// <summary>
    /// The node itself is checked before its children, and each child's subtree is searched fully
    /// before the next child. The parent argument only carries the extension call along and is
    /// never read.
    /// </summary>
    private static T FindFirstChildComponent<T>(this Transform parent, Transform node)
        where T : MonoBehaviour
    {
        T obj = node.GetComponent<T>();
        if (obj != null)
        {
            return obj;
        }
        foreach (Transform child in node)
        {
            obj = parent.FindFirstChildComponent<T>(child);
            if (obj != null)
            {
                return obj;
            }
        }
        return null;
    }

    public static void ScaleTo(this Transform t, Vector3 scale, float time, iTween.EaseType easeType = iTween.EaseType.linear)
    {
        t.gameObject.ScaleTo(scale, time, easeType);
    }

    public static void ScaleFrom(this Transform t, Vector3 scale, float time, iTween.EaseType easeType = iTween.EaseType.linear)
    {
        t.gameObject.ScaleFrom(scale, time, easeType);
    }

    public static void FadeTo(this Transform t, float alpha, float time, iTween.EaseType easeType = iTween.EaseType.linear)
    {
        t.gameObject.FadeTo(alpha, time, easeType);
    }
}
