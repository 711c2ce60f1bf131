// Stands in for the Unity engine's textures, sprites, cameras and renderers (UnityEngine; the engine
// and its renderer are not rebuilt). Textures hold real pixels, row 0 at the bottom, and read and
// write PNG; nothing is drawn.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat { RGBA32 }

    public enum FilterMode { Point, Bilinear }

    public class Texture : Object
    {
        public int width { get; protected set; }

        public int height { get; protected set; }

        public FilterMode filterMode { get; set; }
    }

    public class Texture2D : Texture
    {
        private Color32[] pixels;

        /// <summary>
        /// mipChain and linear are ignored here and mipmapCount stays 1, whereas Unity builds a mip
        /// chain when mipChain is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipChain = true, bool linear = false)
        {
            this.format = format;
            Resize(width, height);
        }

        public TextureFormat format { get; }

        public int mipmapCount => 1;

        /// <summary>
        /// Coordinates are not clamped or wrapped here: an x past the width reads the next row, and
        /// an index outside the array throws. Unity clamps or repeats by wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) => pixels[y * width + x];

        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;

        public Color32[] GetPixels32() => (Color32[]) pixels.Clone();

        public void SetPixels32(Color32[] colors) => pixels = (Color32[]) colors.Clone();

        /// <summary>
        /// Empty here, since the pixel array is all there is; Unity uploads it to the GPU.
        /// </summary>
        public void Apply() { }

        public bool Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
            return true;
        }

        public byte[] EncodeToPNG()
        {
            var data = new byte[width * height * 4];
            for (int i = 0; i < pixels.Length; i++)
            {
                var c = pixels[(height - 1 - i / width) * width + i % width];
                data[i * 4] = c.r;
                data[i * 4 + 1] = c.g;
                data[i * 4 + 2] = c.b;
                data[i * 4 + 3] = c.a;
            }

            var stream = new MemoryStream();
            new ImageWriter().WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }

        /// <summary>Decodes a PNG or JPEG, taking its size.</summary>
        public bool LoadImage(byte[] data)
        {
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }

            Resize(image.Width, image.Height);
            for (int i = 0; i < pixels.Length; i++)
            {
                int j = ((height - 1 - i / width) * width + i % width) * 4;
                pixels[i] = new Color32(image.Data[j], image.Data[j + 1], image.Data[j + 2], image.Data[j + 3]);
            }

            return true;
        }
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }

        /// <summary>
        /// The texture and pivot are dropped and only the rect is kept, unlike Unity's sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { rect = rect };
    }

    public static class Graphics
    {
        public static void CopyTexture(Texture src, Texture dst) => ((Texture2D) dst).SetPixels32(((Texture2D) src).GetPixels32());
    }

    /// <summary>Orthographic: orthographicSize is half the view height in world units.</summary>
    public class Camera : Component
    {
        public float orthographicSize = 5;
        public float nearClipPlane = 0.3f;

        public static Camera main => FindObjectOfType<Camera>();

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float unit = 2 * orthographicSize / Screen.height;
            var c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
        }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Canvas : Component
    {
        public static void ForceUpdateCanvases() { }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    public class Grid : Component { }

    /// <summary>Loads a file:// address at once; texture decodes it.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly byte[] bytes;

        public WWW(string url)
        {
            var path = new Uri(url).LocalPath;
            bytes = File.Exists(path) ? File.ReadAllBytes(path) : null;
        }

        public override bool keepWaiting => false;

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                return bytes != null && t.LoadImage(bytes) ? t : null;
            }
        }

        public void Dispose() { }
    }
}

namespace UnityEngine.Tilemaps
{
    public class Tilemap : Component { }
}
