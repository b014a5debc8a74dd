// Stand-in for UnityEngine.Resources: the game's own prefabs, which the host provides as assets.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>
        /// The host's call: puts one of the game's assets under its resource path.
        /// </summary>
        public static void Add(string path, Object asset)
        {
            (asset as GameObject)?.MarkAsset();
            assets[path] = asset;
        }

        public static T? Load<T>(string path) where T : Object
        {
            return assets.TryGetValue(path, out var asset) ? asset as T : null;
        }

        /// <summary>
        /// Scene objects and assets alike.
        /// </summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Object.all.OfType<T>().ToArray();
        }
    }
}
