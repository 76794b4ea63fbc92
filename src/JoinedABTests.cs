/*
 * JSON record of a joined test: a bucket number, a cohort name and a value.
 */
using Newtonsoft.Json;

[JsonObject(MemberSerialization.OptIn)]
public class JoinedABTests
{
    [JsonProperty]
    public int bucket;
    
    [JsonProperty]
    public string cohort; 
    
    [JsonProperty]
    public string value;
}
