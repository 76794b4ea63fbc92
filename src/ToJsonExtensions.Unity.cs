/*
 * Serializes any object to a JSON string with Newtonsoft.Json, either compact or indented.
 */
using Newtonsoft.Json;

public static class ToJsonExtensions
{
    public static string ToJson(this object o)
    {
        return JsonConvert.SerializeObject(o);
    }

    public static string ToJsonPretty(this object o)
    {
        return JsonConvert.SerializeObject(o, Formatting.Indented);
    }
}
