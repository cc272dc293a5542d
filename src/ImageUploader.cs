using System.Collections;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// One-shot uploader of the PAN form and its picture, as ImageBankUploader does for the bank form:
/// Initialize makes its own GameObject, the setters chain, and the object destroys itself once the
/// server replies.
/// </summary>
public class ImageUploader : MonoBehaviour
{
    Texture2D imageTexture;
    string fileName = "defaultImageName", fieldName;
    ImageType imageType;
    string url;
    VerifyPanForm panForm;

    UnityAction<string> OnErrorAction;
    UnityAction<string> OnCompleteAction;

    public static ImageUploader Initialize()
    {
        GameObject gameObject = new GameObject("ImageUploader");
        ImageUploader uploader = gameObject.AddComponent<ImageUploader>();
        return uploader;
    }

    public ImageUploader SetUrl(string serverUrl)
    {
        url = serverUrl;
        return this;
    }

    public ImageUploader SetMyform(VerifyPanForm myform)
    {
        panForm = myform;
        return this;
    }

    public ImageUploader SetTexture(Texture2D texture)
    {
        imageTexture = texture;
        return this;
    }

    public ImageUploader SetFileName(string filename)
    {
        fileName = filename;
        return this;
    }

    public ImageUploader SetFieldName(string fieldName)
    {
        this.fieldName = fieldName;
        return this;
    }

    public ImageUploader SetType(ImageType type)
    {
        imageType = type;
        return this;
    }

    public ImageUploader OnError(UnityAction<string> action)
    {
        OnErrorAction = action;
        return this;
    }

    public ImageUploader OnComplete(UnityAction<string> action)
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
            case ImageType.PNG:
                bytes = textureToProcess.EncodeToPNG();
                break;
            case ImageType.JPG:
                bytes = textureToProcess.EncodeToJPG();
                break;
        }
        string imgType = imageType.ToString().ToLower();

        // The form's image field stays out: the picture itself goes in its own file field.
        form.AddField("user_id", panForm.user_id);
        form.AddField("pan_name", panForm.pan_name);
        form.AddField("pan_number", panForm.pan_number);
        form.AddField("date_of_birth", panForm.date_of_birth);
        form.AddField("state", panForm.state);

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
public enum ImageType
{
    PNG,
    JPG
}
