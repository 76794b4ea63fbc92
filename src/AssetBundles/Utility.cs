using UnityEngine;

namespace AssetBundles
{
	public static class Utility
	{
		// The folder under AssetBundles/ that holds the bundles built for this platform.
		public static string GetPlatformName()
		{
			switch (Application.platform)
			{
				case RuntimePlatform.Android:
					return "Android";
				case RuntimePlatform.IPhonePlayer:
					return "iOS";
				case RuntimePlatform.WebGLPlayer:
					return "WebGL";
				case RuntimePlatform.OSXPlayer:
					return "OSX";
				default:
					return "Windows";
			}
		}
	}
}
