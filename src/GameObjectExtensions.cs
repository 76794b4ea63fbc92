/*
 * Thin wrappers that start iTween scale, fade and color tweens on a GameObject by building
 * iTween's hashtable of named arguments, with linear easing as the default.
 */
using UnityEngine;

public static class GameObjectExtensions
{
    public static void ScaleTo(this GameObject go, float scale, float time, iTween.EaseType easeType = iTween.EaseType.linear)
    {
        // A uniform scale is expanded to all three axes, so 2 becomes (2, 2, 2).
        go.ScaleTo(Vector3.one * scale, time, easeType);
    }

    public static void ScaleTo(this GameObject go, Vector3 scale, float time, iTween.EaseType easeType = iTween.EaseType.linear)
    {
        iTween.ScaleTo(go, iTween.Hash(
            "time", time,
            "scale", scale,
            "isLocal", true,
            "easeType", easeType));
    }

    public static void ScaleFrom(this GameObject go, float scale, float time, iTween.EaseType easeType = iTween.EaseType.linear)
    {
        // ScaleFrom animates from the given scale back to the object's current scale, which is the
        // reverse direction of ScaleTo.
        go.ScaleFrom(Vector3.one * scale, time, easeType);
    }

    public static void ScaleFrom(this GameObject go, Vector3 scale, float time, iTween.EaseType easeType = iTween.EaseType.linear)
    {
        iTween.ScaleFrom(go, iTween.Hash(
            "time", time,
            "scale", scale,
            "isLocal", true,
            "easeType", easeType));
    }

    public static void FadeTo(this GameObject go, float alpha, float time, iTween.EaseType easeType = iTween.EaseType.linear)
    {
        iTween.FadeTo(go, iTween.Hash(
            "time", time,
            "alpha", alpha,
            "isLocal", true,
            "easeType", easeType));
    }

    public static void ColorFrom(this GameObject go, Color color, float time, iTween.EaseType easeType = iTween.EaseType.linear)
    {
        // Unlike the other wrappers, this call passes no isLocal argument.
        iTween.ColorFrom(go, iTween.Hash(
            "color", color,
            "time", time,
            "easeType", easeType));
    }
}
