// Stand-in for iTween: every tween jumps to its end state at once; "from" tweens and fades end where they started.
using System.Collections;
using UnityEngine;

public static class iTween
{
    public enum EaseType { linear, easeOutBounce }

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    static bool IsLocal(Hashtable args) { return args["isLocal"] is bool b && b; }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        // Only position and isLocal are read. Keys such as time, delay and oncomplete are ignored,
        // so no completion callback ever runs, unlike iTween.
        var position = (Vector3)args["position"];
        if (IsLocal(args)) target.transform.localPosition = position;
        else target.transform.position = position;
    }

    public static void RotateTo(GameObject target, Vector3 rotation, float time) { target.transform.eulerAngles = rotation; }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        var value = args["rotation"];
        var rotation = value is Quaternion q ? q : Quaternion.Euler((Vector3)value);
        if (IsLocal(args)) target.transform.localRotation = rotation;
        else target.transform.rotation = rotation;
    }

    public static void ScaleTo(GameObject target, Hashtable args) { target.transform.localScale = (Vector3)args["scale"]; }

    public static void ScaleFrom(GameObject target, Hashtable args) { }

    public static void FadeTo(GameObject target, Hashtable args) { }

    public static void ColorFrom(GameObject target, Hashtable args) { }

    public static void Stop(GameObject target) { }
}
