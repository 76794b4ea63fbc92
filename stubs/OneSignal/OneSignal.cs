// Stand-in for the OneSignal push SDK: initialisation and tags are logged, nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public static class OneSignal
{
    public class Builder
    {
        public void EndInit() { Debug.Log("OneSignal: initialised"); }
    }

    public static Builder StartInit(string appId) { return new Builder(); }

    public static void SendTags(Dictionary<string, string> tags)
    {
        Debug.Log("OneSignal: tags " + string.Join(", ", tags));
    }
}
