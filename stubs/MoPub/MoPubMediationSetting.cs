// Stand-in for the MoPub Unity SDK: per-network mediation options (key/value pairs).
using System.Collections.Generic;

public class MoPubMediationSetting : Dictionary<string, object>
{
    public MoPubMediationSetting(string adVendor) { this["adVendor"] = adVendor; }
}
