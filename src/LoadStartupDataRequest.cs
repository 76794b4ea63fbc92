/*
 * Request and result models for loading startup data. The request lists catalog versions, and the
 * result pairs each returned catalog version with its GetCatalogItemsResult.
 */
using Newtonsoft.Json;
using PlayFab.ClientModels;

[JsonObject(MemberSerialization.OptIn)]
public class LoadStartupDataRequest
{
    [JsonProperty]
    public string[] catalogVersions;
}

[JsonObject(MemberSerialization.OptIn)]
public class LoadStartupDataResult
{
    [JsonProperty]
    public CachedCatalogItemResult[] catalogs;
}

[JsonObject(MemberSerialization.OptIn)]
public class CachedCatalogItemResult
{
    [JsonProperty]
    public string CatalogVersion;

    [JsonProperty]
    public GetCatalogItemsResult Result;
}
