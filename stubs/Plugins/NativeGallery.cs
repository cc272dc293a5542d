// Stand-in for the NativeGallery plug-in: the phone's gallery picker, answered by the player's `pick FILE|cancel`.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;
using UnityEngine;

public static class NativeGallery
{
    public delegate void MediaPickCallback(string path);

    // The gallery's next answer: set by the player's `pick FILE`, null after `pick cancel` or none.
    public static string NextPick;

    public static void GetImageFromGallery(MediaPickCallback callback, string title = "", string mime = "image/*")
    {
        string path = NextPick;
        NextPick = null;
        callback(path);
    }

    // Decodes the file into a texture no larger than maxSize on its longer side; null when it can't be read.
    public static Texture2D LoadImageAtPath(string imagePath, int maxSize = -1, bool markTextureNonReadable = true, bool generateMipmaps = true, bool linearColorSpace = false)
    {
        byte[] bytes;
        ImageResult image;
        try
        {
            bytes = File.ReadAllBytes(imagePath);
            image = ImageResult.FromMemory(bytes, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
        }
        catch (Exception e)
        {
            Debug.LogError("Couldn't load image at " + imagePath + ": " + e.Message);
            return null;
        }
        int longer = Math.Max(image.Width, image.Height);
        if (maxSize > 0 && longer > maxSize)
        {
            int width = Math.Max(1, image.Width * maxSize / longer), height = Math.Max(1, image.Height * maxSize / longer);
            byte[] pixels = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    Array.Copy(image.Data, ((y * image.Height / height) * image.Width + x * image.Width / width) * 4, pixels, (y * width + x) * 4, 4);
            MemoryStream png = new MemoryStream();
            new ImageWriter().WritePng(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, png);
            bytes = png.ToArray();
        }
        Texture2D texture = new Texture2D(2, 2);
        return texture.LoadImage(bytes) ? texture : null;
    }
}

// The game only imports this namespace; a namespace without a type would not reach other assemblies.
namespace NativeGalleryNamespace
{
    internal class NativeGalleryNamespaceMarker { }
}
