/// <summary>
/// Hands out canvas sorting orders, each above the last, so the newest overlay draws on top. They
/// start above the orders set in the prefabs.
/// </summary>
public static class LayerOrderTracker
{
    private static int orderInLayer = 1000;

    public static int NextOrderInLayer { get { return ++orderInLayer; } }
}
