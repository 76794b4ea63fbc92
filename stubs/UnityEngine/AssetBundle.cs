// Stand-in for the Unity engine: asset bundles and WWW. Bundles are engine art: each loads blank, its assets blank placeholders.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        /// <summary>
        /// Never reads the file and never gives null, unlike Unity, which returns null when a
        /// bundle cannot be loaded; every asset it loads is a blank placeholder.
        /// </summary>
        public static AssetBundle LoadFromFile(string path) { return new AssetBundle { name = Path.GetFileName(path) }; }

        public T LoadAsset<T>(string assetName) where T : Object { return (T)LoadAsset(assetName, typeof(T)); }

        public Object LoadAsset(string assetName, Type type) { return Placeholders.Blank(type, assetName); }

        public Object[] LoadAllAssets() { return new Object[0]; }

        public string[] GetAllAssetNames() { return new string[0]; }

        public string[] GetAllScenePaths() { return new string[0]; }

        public void Unload(bool unloadAllLoadedObjects) { }
    }

    // There is no network but the registries: a file:// URL is read, any other answers an error.
    public class WWW : CustomYieldInstruction
    {
        readonly byte[] m_bytes;

        public WWW(string url)
        {
            this.url = url;
            if (url != null && url.StartsWith("file://") && File.Exists(url.Substring(7))) m_bytes = File.ReadAllBytes(url.Substring(7));
            else error = "Cannot connect to destination host";
        }

        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

        public string url { get; private set; }

        public string error { get; private set; }

        public byte[] bytes { get { return m_bytes ?? new byte[0]; } }

        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

        public Texture2D texture { get { var t = new Texture2D(); t.LoadImage(m_bytes); return t; } }

        public AssetBundle assetBundle { get { return m_bytes == null ? null : new AssetBundle { name = Path.GetFileName(url) }; } }

        /// <summary>
        /// Finished as soon as it is made, unlike Unity's WWW, which downloads across frames.
        /// </summary>
        public override bool keepWaiting { get { return false; } }
    }
}

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly System.Collections.Generic.Dictionary<string, object> m_fields = new System.Collections.Generic.Dictionary<string, object>();

        public void AddField(string fieldName, string value) { m_fields[fieldName] = value; }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { m_fields[fieldName] = contents; }
    }
}
