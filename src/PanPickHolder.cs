/*
 * Lets the player pick a PNG from the device gallery and hands the loaded texture to the scene's
 * WebRequestHandler to be saved under the name "image". OpenGallery opens the NativeGallery
 * picker; its callback loads the chosen file scaled down to at most 512 pixels, and stops with a
 * log message if loading fails.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PanPickHolder : MonoBehaviour
{
      private WebRequestHandler webRequestHandler;
      private Image PanPicSelected;
      private Texture2D textureImage;

      private void Awake()
       {
           PanPicSelected = GetComponent<Image>();
           // Needs a WebRequestHandler in the scene when this component wakes; it is looked up
           // once and cached.
           webRequestHandler = FindObjectOfType<WebRequestHandler>();

       }

       public void OpenGallery()
       {
           PickImage(512);


       }

       private void PickImage(int maxSize)
       {
           NativeGallery.GetImageFromGallery((path) =>
           {
               // A null path means the picker was closed without a choice.
               if (path != null)
               {
                   // Create Texture from selected image
                   Texture2D texture = GetImageFromGallary(maxSize, path);
                   if (texture == null)
                   {
                       Debug.Log("Couldn't load texture from " + path);
                       return;
                   }

                   webRequestHandler.SaveTextureToFile(texture, "image");
               }

           }, "Select a image", "image/png");

       }

       private Texture2D GetImageFromGallary(int maxSize, string path)
       {
           // Arguments: the size cap, a texture left readable, mipmaps generated, and sRGB rather
           // than linear colour.
           return NativeGallery.LoadImageAtPath(path, maxSize, false, true, false);
       }
}
