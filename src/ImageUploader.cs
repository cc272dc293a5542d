using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// One-shot uploader of the PAN form and its picture, as ImageBankUploader does for the bank form.
/// </summary>
public class ImageUploader : ImageFormUploader<ImageUploader, ImageType>
{
    public ImageUploader SetMyform(VerifyPanForm myform)
    {
        // The form's image field stays out: the picture itself goes in its own file field.
        fields.Add(("user_id", myform.user_id.ToString()));
        fields.Add(("pan_name", myform.pan_name));
        fields.Add(("pan_number", myform.pan_number));
        fields.Add(("date_of_birth", myform.date_of_birth));
        fields.Add(("state", myform.state));
        return this;
    }
}

/// <summary>
/// One-shot multipart uploader of form fields and a picture: Initialize makes its own GameObject,
/// the setters chain, and the object destroys itself once the server replies.
/// </summary>
public abstract class ImageFormUploader<TUploader, TImageType> : MonoBehaviour where TUploader : ImageFormUploader<TUploader, TImageType>
{
    Texture2D imageTexture;
    string fileName = "defaultImageName", fieldName;
    TImageType imageType;
    string url;
    protected readonly List<(string name, string value)> fields = new List<(string, string)>();

    UnityAction<string> OnErrorAction;
    UnityAction<string> OnCompleteAction;

    public static TUploader Initialize()
    {
        GameObject gameObject = new GameObject(typeof(TUploader).Name);
        return gameObject.AddComponent<TUploader>();
    }

    public TUploader SetUrl(string serverUrl)
    {
        url = serverUrl;
        return (TUploader)this;
    }

    public TUploader SetTexture(Texture2D texture)
    {
        imageTexture = texture;
        return (TUploader)this;
    }

    public TUploader SetFileName(string filename)
    {
        fileName = filename;
        return (TUploader)this;
    }

    public TUploader SetFieldName(string fieldName)
    {
        this.fieldName = fieldName;
        return (TUploader)this;
    }

    public TUploader SetType(TImageType type)
    {
        imageType = type;
        return (TUploader)this;
    }

    public TUploader OnError(UnityAction<string> action)
    {
        OnErrorAction = action;
        return (TUploader)this;
    }

    public TUploader OnComplete(UnityAction<string> action)
    {
        OnCompleteAction = action;
        return (TUploader)this;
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
        Texture2D textureToProcess = GetTextureCopy(imageTexture);
        // The type's name is PNG or JPG; lower-cased it is also the extension and MIME subtype.
        string imgType = imageType.ToString().ToLower();
        byte[] bytes = imgType == "png" ? textureToProcess.EncodeToPNG() : textureToProcess.EncodeToJPG();
        Destroy(textureToProcess);

        foreach (var field in fields)
        {
            form.AddField(field.name, field.value);
        }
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
