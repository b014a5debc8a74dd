// Stand-in for UnityEngine.AssetBundle. The bundle here is a placeholder: a text list of asset
// paths, one a line. Loading an asset gives a blank asset of the asked type, named by its file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private readonly string[] paths;
        private readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        private AssetBundle(string[] paths)
        {
            this.paths = paths;
        }

        /// <summary>
        /// Null where the data holds no asset path.
        /// </summary>
        public static AssetBundle? LoadFromMemory(byte[] binary)
        {
            var paths = Encoding.UTF8.GetString(binary).Split('\n').Select(p => p.Trim()).Where(p => p.Length > 0).ToArray();
            return paths.Length == 0 ? null : new AssetBundle(paths);
        }

        public string[] GetAllAssetNames()
        {
            return paths.Select(p => p.ToLowerInvariant()).ToArray();
        }

        /// <summary>
        /// Finds the asset by its full path or its file name, ignoring case; the same object on every
        /// call, and null when absent.
        /// </summary>
        public Object? LoadAsset(string name, Type type)
        {
            var path = paths.FirstOrDefault(p => string.Equals(p, name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(Path.GetFileName(p), name, StringComparison.OrdinalIgnoreCase));
            if (path == null)
            {
                return null;
            }
            var key = path + "|" + type.FullName;
            if (!loaded.TryGetValue(key, out var asset))
            {
                asset = (Object)Activator.CreateInstance(type);
                asset.name = Path.GetFileNameWithoutExtension(path);
                (asset as GameObject)?.MarkAsset();
                loaded[key] = asset;
            }
            return asset;
        }
    }
}
