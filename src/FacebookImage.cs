/*
 * Holds an image's width, height and url, read from JSON by field name.
 */
using Newtonsoft.Json;

[JsonObject]
public class FacebookImage
{
    [JsonProperty]
    public int width;
    [JsonProperty]
    public int height;
    [JsonProperty]
    public string url;
}
