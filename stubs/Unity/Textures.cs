// Stand-in for the Unity engine: Texture, Texture2D, RenderTexture, Graphics.Blit, Sprite and ImageConversion (PNG/JPG through Stb).
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum RenderTextureFormat { Default = 7 }
    public enum RenderTextureReadWrite { Default, Linear }

    // Pixels are RGBA bytes, top row first; Unity's rectangles count rows from the bottom.
    public class Texture : Object
    {
        internal byte[] pixels;
        public int width { get; private set; }
        public int height { get; private set; }

        internal void SetPixelData(int w, int h, byte[] rgba) { width = w; height = h; pixels = rgba ?? new byte[w * h * 4]; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) => SetPixelData(width, height, null);

        /// <summary>
        /// Does nothing in this stub, unlike Unity, which uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }

        // Copies source (a rectangle of RenderTexture.active) to (destX, destY) of this texture.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var from = RenderTexture.active;
            // With no active RenderTexture this stub copies nothing, unlike Unity, which then
            // reads from the screen.
            if (from == null) return;
            int x = (int)source.x, y = (int)source.y, w = Math.Min((int)source.width, Math.Min(from.width - x, width - destX));
            for (int j = 0; w > 0 && j < (int)source.height && y + j < from.height && destY + j < height; j++)
                Buffer.BlockCopy(from.pixels, ((from.height - 1 - y - j) * from.width + x) * 4, pixels, ((height - 1 - destY - j) * width + destX) * 4, w * 4);
        }
    }

    public class RenderTexture : Texture
    {
        RenderTexture(int width, int height) => SetPixelData(width, height, null);

        public static RenderTexture active { get; set; }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite) =>
            new RenderTexture(width, height);

        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public static class Graphics
    {
        // Nearest-neighbour copy, scaled to dest's size.
        public static void Blit(Texture source, RenderTexture dest)
        {
            for (int y = 0; y < dest.height; y++)
                for (int x = 0; x < dest.width; x++)
                    Buffer.BlockCopy(source.pixels, (y * source.height / dest.height * source.width + x * source.width / dest.width) * 4, dest.pixels, (y * dest.width + x) * 4, 4);
        }
    }

    public class Sprite : Object
    {
        // A blank placeholder of that name (no art), or a sprite made by Create.
        internal Sprite(string name) => this.name = name;

        public Texture2D texture { get; private set; }

        /// <summary>
        /// Ignores rect and pivot, unlike Unity, where rect selects the part of the texture the
        /// sprite shows.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite("") { texture = texture };
    }

    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            ImageResult image;
            try { image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            tex.SetPixelData(image.Width, image.Height, image.Data);
            return true;
        }

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            var stream = new MemoryStream();
            new ImageWriter().WritePng(tex.pixels, tex.width, tex.height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }

        public static byte[] EncodeToJPG(this Texture2D tex)
        {
            var stream = new MemoryStream();
            new ImageWriter().WriteJpg(tex.pixels, tex.width, tex.height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, 75);
            return stream.ToArray();
        }
    }
}
