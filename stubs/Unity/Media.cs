// Stand-in for the Unity engine (UnityEngine): textures that keep RGBA32 pixels (PNG in and out with
// StbImageSharp / StbImageWriteSharp), render textures and Blit, sprites, audio and Resources.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    /// <summary>
    /// Keeps images as RGBA32 byte arrays that PNG data is decoded into and encoded from, copies
    /// them between textures with Blit and ReadPixels, and only records or fabricates audio and
    /// resources.
    /// </summary>
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }

    public enum RenderTextureFormat { ARGB32 = 0, Default = 7, ARGBFloat = 11 }

    public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }

    /// <summary>Pixels are RGBA32, rows stored top row first; (x, y) coordinates count from the bottom row like Unity.</summary>
    public class Texture : Object
    {
        internal byte[] pixels = new byte[0];
        private int w, h;

        public int width => w;
        public int height => h;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        internal void Resize(int width, int height)
        {
            w = width;
            h = height;
            pixels = new byte[width * height * 4];
        }

        internal int Index(int x, int y) => ((h - 1 - y) * w + x) * 4;
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { Resize(width, height); }

        /// <summary>
        /// A no-op here; Unity's Apply uploads changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        /// <summary>Copies pixels from RenderTexture.active (source rect) to (destX, destY) of this texture.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            // With no active render texture this returns without copying, whereas Unity reads from
            // the screen.
            if (from == null) return;
            for (int j = 0; j < (int)source.height; j++)
            {
                for (int i = 0; i < (int)source.width; i++)
                {
                    int sx = (int)source.x + i, sy = (int)source.y + j, dx = destX + i, dy = destY + j;
                    if (sx < 0 || sy < 0 || sx >= from.width || sy >= from.height || dx >= width || dy >= height) continue;
                    Array.Copy(from.pixels, from.Index(sx, sy), pixels, Index(dx, dy), 4);
                }
            }
        }

        internal bool Load(byte[] data)
        {
            ImageResult image;
            try { image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            Resize(image.Width, image.Height);
            pixels = image.Data;
            return true;
        }

        internal byte[] Png()
        {
            using var stream = new MemoryStream();
            new ImageWriter().WritePng(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }
    }

    public static class ImageConversion
    {
        /// <summary>Decodes PNG/JPG bytes; the texture takes the image's size. False if the bytes are no image.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data) => tex.Load(data);
        public static byte[] EncodeToPNG(this Texture2D tex) => tex.Png();
    }

    public sealed class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }

        public RenderTexture(int width, int height, int depth) { Resize(width, height); }

        public static RenderTexture GetTemporary(int width, int height) => new RenderTexture(width, height, 0);

        /// <summary>
        /// Format and readWrite are ignored here; Unity builds the texture with them.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite) =>
            new RenderTexture(width, height, depthBuffer);

        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public static class Graphics
    {
        /// <summary>Copies the source's pixels into dest, scaled (nearest neighbour).</summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
            if (source.width == 0 || source.height == 0) return;
            for (int y = 0; y < dest.height; y++)
                for (int x = 0; x < dest.width; x++)
                    Array.Copy(source.pixels, source.Index(x * source.width / dest.width, y * source.height / dest.height), dest.pixels, dest.Index(x, y), 4);
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot };
    }

    public sealed class AudioClip : Object
    {
        /// <summary>
        /// Always 0 here; Unity gives the clip's length in seconds.
        /// </summary>
        public float length => 0f;
    }

    /// <summary>Plays nothing; names of the clips played (unmuted) go to EngineHost.Played.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
            Record(clip);
        }

        public void Stop() => isPlaying = false;

        public void PlayOneShot(AudioClip clip) => Record(clip);

        private void Record(AudioClip played)
        {
            if (played != null && !mute) EngineHost.Played.Add(played.name);
        }
    }

    public static class Resources
    {
        /// <summary>No assets here: a blank placeholder Sprite or AudioClip named after the path's last part, else null.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (typeof(T) == typeof(Sprite))
            {
                Sprite sprite = Sprite.Create(new Texture2D(4, 4) { name = name }, new Rect(0f, 0f, 4f, 4f), new Vector2(0.5f, 0.5f));
                sprite.name = name;
                return (T)(Object)sprite;
            }
            if (typeof(T) == typeof(AudioClip)) return (T)(Object)new AudioClip { name = name };
            return null;
        }
    }
}
