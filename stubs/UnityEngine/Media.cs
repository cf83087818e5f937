// Stand-in for the Unity engine's textures, renderers and WWW: a renderer only keeps its texture; Texture2D decodes
// PNG and JPEG with StbImageSharp to learn its size; WWW is an HTTP GET with HttpClient (which honours http_proxy).
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using StbImageSharp;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Only the size is read; Unity's LoadImage also replaces the texture's pixels.
        /// </summary>
        public bool LoadImage(byte[] data)
        {
            try
            {
                ImageResult image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
                width = image.Width;
                height = image.Height;
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class Renderer : Component
    {
        public Material material = new Material();
    }

    public class WWW
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task<byte[]> download;

        public WWW(string url)
        {
            download = client.GetByteArrayAsync(url);
        }

        public bool isDone { get { return download.IsCompleted; } }

        public byte[] bytes { get { return download.IsCompletedSuccessfully ? download.Result : new byte[0]; } }

        public int size { get { return bytes.Length; } }

        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        public string error { get { return download.IsFaulted ? download.Exception.GetBaseException().Message : null; } }
    }
}
