/*
 * An empty abstract class with no members, meant to be derived from, never created directly.
 */
namespace AssetBundles
{
	public abstract class AssetBundleLoadOperation
	{
	}
}
