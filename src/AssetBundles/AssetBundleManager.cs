using UnityEngine;

namespace AssetBundles
{
	public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
	{
		public abstract T GetAsset<T>() where T : UnityEngine.Object;
	}

    public class LoadedAssetBundle
    {
        public AssetBundle m_AssetBundle;
        public int m_ReferencedCount;
        internal event System.Action unload;

        public LoadedAssetBundle(AssetBundle assetBundle)
        {
            m_AssetBundle = assetBundle;
            // The creator holds the first reference.
            m_ReferencedCount = 1;
        }

        internal void OnUnload()
        {
            // Passing false frees the bundle but leaves assets already loaded from it alive.
            // Listeners are notified afterwards.
            m_AssetBundle.Unload(false);
            if (unload != null)
                unload();
        }
    }
}
