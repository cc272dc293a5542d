/*
 * Lets a UI Image show a picture picked from the device gallery. OpenGallery opens the picker, and
 * the chosen file is loaded at most 512 pixels on a side and set as the Image's override sprite.
 * Nothing is uploaded or saved.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfilePictureHolder : MonoBehaviour
{
private WebRequestHandler webRequestHandler;
private Image ProfilePicSelected;
private Texture2D textureImage;

private void Awake()
{
    
    ProfilePicSelected = GetComponent<Image>();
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
        if (path != null)
        {
            Texture2D texture = GetImageFromGallary(maxSize, path);
            if (texture == null)
            {
                // An unreadable file is logged and the Image keeps its current sprite.
                Debug.Log("Couldn't load texture from " + path);
                return;
            }
            ProfilePicSelected.overrideSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
    }, "Select a image", "image/png");
    
}

private Texture2D GetImageFromGallary(int maxSize, string path)
{
    return NativeGallery.LoadImageAtPath(path, maxSize, false);
}



}
