/*
 * Each Load overload passes its defaults, RGBA32 and bilinear filtering, on to the three-argument
 * Load. A texture that Load returns stays in Created until it is given to UnloadAsset.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Assets.FenvilorLib.Unity3D.ResourcesHelpers
{
    /// <summary>
    /// Builds uncompressed textures at run time from the images under Resources (an extension in the
    /// path is ignored); unloading destroys them, and hands anything else to Resources.UnloadAsset.
    /// </summary>
    public static class ResourcesWrapper
    {
        private static readonly HashSet<Object> Created = new HashSet<Object>();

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
            // For example, "Cards/cat.png" loads "Cards/cat", because Resources paths carry no
            // extension.
            var image = Resources.Load<Texture2D>(extension.Length > 0 ? path.Substring(0, path.Length - extension.Length) : path);
            var texture = new Texture2D(image.width, image.height, format, false);
            texture.name = image.name;
            texture.filterMode = filterMode;
            // Reading the pixels requires the imported image to be readable.
            texture.SetPixels32(image.GetPixels32());
            // Apply sends the copied pixels to the graphics card; until then they exist only in
            // memory.
            texture.Apply();
            Created.Add(texture);
            return texture;
        }

        public static void UnloadAsset(Object asset)
        {
            if (asset == null)
            {
                return;
            }
            // Remove tests whether the texture is in Created and drops it from the set in one
            // step.
            if (Created.Remove(asset))
            {
                Object.Destroy(asset);
            }
            else
            {
                Resources.UnloadAsset(asset);
            }
        }
    }
}
