// Stand-in for the Google Analytics v4 Unity plugin: a hit's fields, kept only to be logged.
using System.Collections.Generic;

public abstract class HitBuilder<T> where T : HitBuilder<T>
{
    readonly List<string> fields = new List<string>();

    protected T Set(string field, object value) { fields.Add(field + "=" + value); return (T)this; }

    public T SetCustomMetric(int index, string value) { return Set("cm" + index, value); }

    public T SetCustomDimension(int index, string value) { return Set("cd" + index, value); }

    public override string ToString() { return string.Join(" ", fields); }
}
