// Stand-in for the Unity engine: UnityEngine.Resources. Serves the assets the scene code registers
// by path (prefabs) and the text files under EngineHost.resourcesFolder as TextAssets, and finds the
// scene's components of a type.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly List<KeyValuePair<string, Object>> registered = new List<KeyValuePair<string, Object>>();
        static readonly Dictionary<string, TextAsset> texts = new Dictionary<string, TextAsset>();

        /// <summary>Stand-in only: makes asset loadable by path (no extension, "/" between folders).</summary>
        public static void Register(string path, Object asset)
        {
            registered.Add(new KeyValuePair<string, Object>(path, asset));
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        /// <summary>Every asset of type T under the folder (and its subfolders), in path order.</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string folder = path.TrimEnd('/');
            List<KeyValuePair<string, Object>> found = new List<KeyValuePair<string, Object>>();
            foreach (KeyValuePair<string, Object> entry in registered)
            {
                if (folder.Length == 0 || entry.Key == folder || entry.Key.StartsWith(folder + "/", StringComparison.Ordinal))
                {
                    Object asset = AsType(entry.Value, typeof(T));
                    if (asset != null)
                    {
                        found.Add(new KeyValuePair<string, Object>(entry.Key, asset));
                    }
                }
            }
            if (typeof(T).IsAssignableFrom(typeof(TextAsset)))
            {
                string directory = Path.Combine(EngineHost.resourcesFolder, folder);
                if (Directory.Exists(directory))
                {
                    foreach (string file in Directory.GetFiles(directory, "*", SearchOption.AllDirectories))
                    {
                        string relative = Path.GetRelativePath(EngineHost.resourcesFolder, file).Replace('\\', '/');
                        string assetPath = relative.Substring(0, relative.Length - Path.GetExtension(relative).Length);
                        found.Add(new KeyValuePair<string, Object>(assetPath, LoadText(assetPath)));
                    }
                }
            }
            return found.OrderBy(entry => entry.Key, StringComparer.Ordinal).Select(entry => (T)entry.Value).ToArray();
        }

        public static ResourceRequest LoadAsync(string path)
        {
            return new ResourceRequest(Load(path, typeof(Object)));
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return new ResourceRequest(Load(path, typeof(T)));
        }

        /// <summary>The scene's components of type T, inactive ones included (prefab assets are kept apart).</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Engine.components.Where(c => !c.destroyed && !c.owner.isAsset).OfType<T>().ToArray();
        }

        /// <summary>Nothing to unload; done on the next frame.</summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }

        static Object Load(string path, Type type)
        {
            foreach (KeyValuePair<string, Object> entry in registered)
            {
                if (entry.Key == path)
                {
                    Object asset = AsType(entry.Value, type);
                    if (asset != null)
                    {
                        return asset;
                    }
                }
            }
            return type.IsAssignableFrom(typeof(TextAsset)) ? LoadText(path) : null;
        }

        /// <summary>The asset itself if it is of the type; for a component type, that component of a GameObject asset.</summary>
        static Object AsType(Object asset, Type type)
        {
            if (type.IsInstanceOfType(asset))
            {
                return asset;
            }
            GameObject gameObject = asset as GameObject;
            if (gameObject != null && typeof(Component).IsAssignableFrom(type))
            {
                return gameObject.GetComponent(type);
            }
            return null;
        }

        /// <summary>The file at path with any extension, as a TextAsset named after the file; null when none.</summary>
        static TextAsset LoadText(string path)
        {
            TextAsset asset;
            if (texts.TryGetValue(path, out asset))
            {
                return asset;
            }
            string directory = Path.Combine(EngineHost.resourcesFolder, Path.GetDirectoryName(path) ?? "");
            string name = Path.GetFileName(path);
            if (!Directory.Exists(directory) || name.Length == 0)
            {
                return null;
            }
            string file = Directory.GetFiles(directory, name + ".*").OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
            if (file == null)
            {
                return null;
            }
            asset = new TextAsset(File.ReadAllText(file));
            asset.name = name;
            texts[path] = asset;
            return asset;
        }

        internal static void Clear()
        {
            registered.Clear();
            texts.Clear();
        }
    }
}
