// Stand-in for the Unity engine: UnityEngine.Material, a holder of the textures set on it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        const string MainTex = "_MainTex";

        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

        public Material()
        {
        }

        /// <summary>A copy of source: its name and texture settings.</summary>
        public Material(Material source)
        {
            name = source.name;
            textures = new Dictionary<string, Texture>(source.textures);
            offsets = new Dictionary<string, Vector2>(source.offsets);
            scales = new Dictionary<string, Vector2>(source.scales);
        }

        /// <summary>True for _MainTex and for any property set on this material.</summary>
        public bool HasProperty(string name)
        {
            return name == MainTex || textures.ContainsKey(name) || offsets.ContainsKey(name) || scales.ContainsKey(name);
        }

        public Texture GetTexture(string name)
        {
            Texture texture;
            return textures.TryGetValue(name, out texture) ? texture : null;
        }

        public void SetTexture(string name, Texture value) { textures[name] = value; }

        public Vector2 GetTextureOffset(string name)
        {
            Vector2 offset;
            return offsets.TryGetValue(name, out offset) ? offset : Vector2.zero;
        }

        public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }

        public Vector2 GetTextureScale(string name)
        {
            Vector2 scale;
            return scales.TryGetValue(name, out scale) ? scale : Vector2.one;
        }

        public void SetTextureScale(string name, Vector2 value) { scales[name] = value; }
    }
}
