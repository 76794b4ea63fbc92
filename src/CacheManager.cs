/*
 * Stores textures as PNG files under Unity's temporary cache path, one subfolder per category, and
 * reads them back with an optional age limit. Reads delete files older than the limit and return
 * null for them, as for missing files. Writes replace any existing file and log failures instead
 * of throwing.
 */
using UnityEngine;
using System;
using System.IO;

public class CacheManager {
    private static string PathForCategory(string category) {
        string path = Application.temporaryCachePath;
        return Path.Combine(path, category);
    }

    private static string PathForName(string name, string category) {
        return Path.Combine(PathForCategory(category), name);
    }

    /// <summary>
    /// ttl is in seconds and 0 means no limit; age counts from the file's creation time, and a file
    /// exactly ttl seconds old still loads. For ttl 3600, a file created 7200 seconds ago is
    /// deleted and null is returned.
    /// </summary>
    public static Texture2D textureNamed(string name, string category, uint ttl=0) {
        Texture2D texture = null;
        string path = PathForName(name, category);
        if (File.Exists(path))
        {
            bool expired = false;
            if (ttl > 0) {
                FileInfo fi = new FileInfo(path);
                double diffSecs = (DateTime.UtcNow - fi.CreationTimeUtc).TotalSeconds;
                if (ttl < diffSecs) {
                    File.Delete(path);
                    expired = true;
                }
            }
            if (!expired) {
                using (FileStream fs = new FileStream(path, FileMode.Open)) {
                    using (BinaryReader reader = new BinaryReader(fs)) {
                        // The 2x2 size is a placeholder; LoadImage resizes the texture to the
                        // stored image.
                        texture = new Texture2D(2,2);
                        byte[] data = reader.ReadBytes((int)reader.BaseStream.Length);
                        texture.LoadImage(data);
                    }
                }
            }
        }
        return texture;
    }

    public static void setTextureNamed(Texture2D texture, string name, string category)
    {
        try {
            string dir = PathForCategory(category);
            string path = PathForName(name, category);
            byte[] data = texture.EncodeToPNG();
            if (!Directory.Exists(dir)) {
                Directory.CreateDirectory(dir);
            }
            if (File.Exists(path)) {
                // Removed first because FileMode.CreateNew throws when the file exists.
                File.Delete(path);
            }
               
            using (FileStream fs = new FileStream(path, FileMode.CreateNew)) {
                using (BinaryWriter writer = new BinaryWriter(fs)) {
                    writer.Write(data);
                }
            }
        } catch (Exception e) {
            Debug.LogException(e);
        }
    }
}
