using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// One-shot uploader of the user's profile picture, as ImageBankUploader does for the bank form:
/// Initialize makes its own GameObject, the setters chain, and the object destroys itself once the
/// server replies.
/// </summary>
public class ImageUploaderProfile : MonoBehaviour
{
    Texture2D imageTexture;
    string fileName = "defaultImageName", fieldName;
    ImageTypeProfile imageType;
    string url;
    string userId;

    UnityAction<string> OnErrorAction;
    UnityAction<string> OnCompleteAction;

    public static ImageUploaderProfile Initialize()
    {
        GameObject gameObject = new GameObject("ImageUploaderProfile");
        ImageUploaderProfile uploader = gameObject.AddComponent<ImageUploaderProfile>();
        return uploader;
    }

    public ImageUploaderProfile SetUrl(string serverUrl)
    {
        url = serverUrl;
        return this;
    }

    public ImageUploaderProfile SetUserID(string userId)
    {
        this.userId = userId;
        return this;
    }

    public ImageUploaderProfile SetTexture(Texture2D texture)
    {
        imageTexture = texture;
        return this;
    }

    public ImageUploaderProfile SetFileName(string filename)
    {
        fileName = filename;
        return this;
    }

    public ImageUploaderProfile SetFieldName(string fieldName)
    {
        this.fieldName = fieldName;
        return this;
    }

    public ImageUploaderProfile SetType(ImageTypeProfile type)
    {
        imageType = type;
        return this;
    }

    public ImageUploaderProfile OnError(UnityAction<string> action)
    {
        OnErrorAction = action;
        return this;
    }

    public ImageUploaderProfile OnComplete(UnityAction<string> action)
    {
        OnCompleteAction = action;
        return this;
    }

    public void Upload()
    {
        if (url == null)
        {
            Debug.LogError("Url is not assigned, use SetUrl( url ) to set it. ");
        }
        StopAllCoroutines();
        StartCoroutine(StartUploading());
    }

    IEnumerator StartUploading()
    {
        WWWForm form = new WWWForm();
        byte[] bytes = null;

        Texture2D textureToProcess = GetTextureCopy(imageTexture);

        switch (imageType)
        {
            case ImageTypeProfile.PNG:
                bytes = textureToProcess.EncodeToPNG();
                break;
            case ImageTypeProfile.JPG:
                bytes = textureToProcess.EncodeToJPG();
                break;
        }
        string imgType = imageType.ToString().ToLower();

        form.AddField("user_id", userId);

        form.AddBinaryData(fieldName, bytes, fileName + "." + imgType, "image/" + imgType);

        WWW w = new WWW(url, form);

        yield return w;

        if (w.error != null)
        {
            if (OnErrorAction != null)
            {
                OnErrorAction.Invoke(w.error);
            }
        }
        else
        {
            if (OnCompleteAction != null)
            {
                OnCompleteAction.Invoke(w.text);
            }
        }

        w.Dispose();
        Destroy(gameObject);
    }

    Texture2D GetTextureCopy(Texture2D source)
    {
        RenderTexture temporaryTexture = RenderTexture.GetTemporary(source.width, source.height, 0, RenderTextureFormat.Default, RenderTextureReadWrite.Linear);
        Graphics.Blit(source, temporaryTexture);
        RenderTexture previousRenderTexture = RenderTexture.active;
        RenderTexture.active = temporaryTexture;
        Texture2D readableTexture = new Texture2D(source.width, source.height);
        readableTexture.ReadPixels(new Rect(0, 0, temporaryTexture.width, temporaryTexture.height), 0, 0);
        readableTexture.Apply();
        RenderTexture.active = previousRenderTexture;
        RenderTexture.ReleaseTemporary(temporaryTexture);
        return readableTexture;
    }
}

/// <summary>
/// The picture's encoding; its lower-case name is also the file extension and MIME subtype.
/// </summary>
public enum ImageTypeProfile
{
    PNG,
    JPG
}
