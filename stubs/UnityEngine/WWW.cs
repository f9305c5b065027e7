// Stand-in for the Unity engine: UnityEngine.WWW. Fetches http(s) URLs with HttpClient, and file
// paths (a relative one from the Resources folder) or file:// URLs from disk, when it is made, so
// it is done by the next frame however fast frames run.
using System;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();

        byte[] data;
        string failure;

        public WWW(string url)
        {
            this.url = url;
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                if (EngineHost.offline)
                {
                    failure = "Cannot connect to destination host: offline";
                }
                else
                {
                    Fetch();
                }
            }
            else
            {
                ReadFile();
            }
        }

        public string url { get; private set; }

        /// <summary>
        /// Always true, because the constructor has already finished the fetch or file read; in
        /// Unity isDone stays false while the download runs.
        /// </summary>
        public bool isDone
        {
            get { return true; }
        }

        /// <summary>Null on success, else what went wrong.</summary>
        public string error
        {
            get { return failure; }
        }

        public byte[] bytes
        {
            get { return data ?? new byte[0]; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); }
        }

        /// <summary>A new texture of the PNG's size; null when the data is not a PNG.</summary>
        public Texture2D texture
        {
            get
            {
                int width, height;
                // Only a PNG's size is read, and other data gives null, whereas Unity decodes PNG
                // or JPG pixels and gives a small question-mark image for data it cannot read.
                return ReadPngSize(out width, out height) ? new Texture2D(width, height) : null;
            }
        }

        public void LoadImageIntoTexture(Texture2D tex)
        {
            int width, height;
            // Only the size is set, and only from PNG data; Unity also loads the pixels.
            if (ReadPngSize(out width, out height))
            {
                tex.width = width;
                tex.height = height;
            }
        }

        public void Dispose()
        {
            data = null;
        }

        void Fetch()
        {
            try
            {
                using (HttpResponseMessage response = client.Send(new HttpRequestMessage(HttpMethod.Get, url)))
                using (var body = new MemoryStream())
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                    response.Content.ReadAsStream().CopyTo(body);
                    data = body.ToArray();
                }
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
        }

        void ReadFile()
        {
            string path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? Uri.UnescapeDataString(url.Substring(7)) : url;
            int query = path.IndexOf('?');
            if (query >= 0)
            {
                path = path.Substring(0, query);
            }
            try
            {
                data = File.ReadAllBytes(Path.Combine(EngineHost.resourcesFolder, path));
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
        }

        /// <summary>Width and height from the IHDR chunk that follows the PNG signature.</summary>
        bool ReadPngSize(out int width, out int height)
        {
            byte[] png = bytes;
            width = height = 0;
            byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            if (png.Length < 24)
            {
                return false;
            }
            for (int i = 0; i < signature.Length; i++)
            {
                if (png[i] != signature[i])
                {
                    return false;
                }
            }
            width = png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19];
            height = png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23];
            return true;
        }
    }
}
