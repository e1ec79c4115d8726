using System.IO;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.ResourcesHelpers
{
    /// <summary> Loads images from Resources by path (an extension is ignored) and unloads them. </summary>
    public static class ResourcesWrapper
    {
        public static Object Load(string path)
        {
            return Load(path, TextureFormat.RGBA32, FilterMode.Bilinear);
        }

        public static Object Load(string path, TextureFormat format)
        {
            return Load(path, format, FilterMode.Bilinear);
        }

        public static Object Load(string path, TextureFormat format, FilterMode filterMode)
        {
            var extension = Path.GetExtension(path);
            return Resources.Load<Texture2D>(extension.Length > 0 ? path.Substring(0, path.Length - extension.Length) : path);
        }

        public static void UnloadAsset(Object asset)
        {
            if (asset != null)
            {
                Resources.UnloadAsset(asset);
            }
        }
    }
}
