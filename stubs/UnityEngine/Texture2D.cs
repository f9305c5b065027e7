// Stand-in for the Unity engine: UnityEngine.Texture2D, a size and a format, no pixels.
namespace UnityEngine
{
    public class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            this.format = format;
        }
    }
}
