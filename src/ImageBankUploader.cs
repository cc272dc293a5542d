/*
 * Uploads an image together with bank-account form fields to a server as a multipart POST. A
 * caller creates the component on a new GameObject through Initialize, supplies url, form,
 * texture, names, image type and callbacks through chained setters, then calls Upload. The
 * coroutine copies the texture into a readable one, encodes it, builds the form, waits for the
 * request, invokes the error or complete callback if one is set, and then destroys its own
 * GameObject, so each instance serves a single upload.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class ImageBankUploader : MonoBehaviour
{
    Texture2D imageTexture;
    /// <summary>
    /// fileName stays "defaultImageName" unless SetFileName is called; the extension is appended at
    /// upload time.
    /// </summary>
    string fileName = "defaultImageName", fieldName;
    ImageBankType ImageBankType;
    string url;
    VerifyBankForm bankFrom;

    UnityAction<string> OnErrorAction;
    UnityAction<string> OnCompleteAction;

    /// <summary>
    /// Each call creates a separate GameObject carrying this component, which lives until its
    /// upload finishes.
    /// </summary>
    public static ImageBankUploader Initialize()
    {
        GameObject gameObject = new GameObject("ImageBankUploader");
        return gameObject.AddComponent<ImageBankUploader>();
    }

    public ImageBankUploader SetUrl(string serverUrl)
    {
        url = serverUrl;
        return this;
    }

    public ImageBankUploader SetMyform(VerifyBankForm myform)
    {
        bankFrom = myform;
        return this;
    }

    public ImageBankUploader SetTexture(Texture2D texture)
    {
        imageTexture = texture;
        return this;
    }

    public ImageBankUploader SetFileName(string filename)
    {
        fileName = filename;
        return this;
    }

    public ImageBankUploader SetFieldName(string fieldName)
    {
        this.fieldName = fieldName;
        return this;
    }

    public ImageBankUploader SetType(ImageBankType type)
    {
        this.ImageBankType = type;
        return this;
    }

    public ImageBankUploader OnError(UnityAction<string> action)
    {
        OnErrorAction = action;
        return this;
    }

    public ImageBankUploader OnComplete(UnityAction<string> action)
    {
        OnCompleteAction = action;
        return this;
    }

    public void Upload()
    {
        // A missing url is only logged; the coroutine is still started.
        if(url == null)
        {
            Debug.LogError("Url is not assigned, use SetUrl( url ) to set it. ");
        }
        // Stopping existing coroutines means a second Upload call on the same instance replaces
        // any upload still in progress.
        StopAllCoroutines();
        StartCoroutine(StartUploading());
    }

    IEnumerator StartUploading()
    {
        Debug.Log("robin form : start upload ");

        WWWForm form = new WWWForm();
        byte[] bytes = null;

        // Encoding works on a copy made through GetTextureCopy, so the source texture does not
        // need to be CPU-readable; the copy is destroyed right after encoding.
        Texture2D textureToProcess = GetTextureCopy(imageTexture);

        // Only PNG and JPG are handled here; any other value leaves bytes null.
        switch (this.ImageBankType)
        {
            case ImageBankType.PNG:
                bytes = textureToProcess.EncodeToPNG();
                break;
            case ImageBankType.JPG:
                bytes = textureToProcess.EncodeToJPG();
                break;
        }
        Destroy(textureToProcess);
        // The lowercased enum name, for example "png", serves as both the extension and the MIME
        // subtype, giving "defaultImageName.png" and "image/png".
        string imgType = this.ImageBankType.ToString().ToLower();

		form.AddField("user_id", bankFrom.user_id);
		form.AddField("account_no", bankFrom.account_no);
		form.AddField("ifsc_code", bankFrom.ifsc_code);
		form.AddField("bank_name", bankFrom.bank_name);
		form.AddField("branch", bankFrom.branch);

		form.AddBinaryData(fieldName, bytes, fileName + "." + imgType, "image/" + imgType);

        Debug.Log("robin bank form : url =" + url + "request =" + JsonUtility.ToJson(bankFrom) + "id =" + bankFrom.user_id);

        WWW w = new WWW(url, form);

        // Yielding the WWW suspends the coroutine until the request completes.
        yield return w;

        // A non-null error goes to OnErrorAction, and otherwise the response text goes to
        // OnCompleteAction; an unset callback is skipped without notice.
        if (w.error != null)
        {
            if (OnErrorAction != null)
            {
                OnErrorAction.Invoke(w.error);
                Debug.Log("Robin Bank ERROR: " + w.error);
            }
        }
        else
        {
            if (OnCompleteAction != null)
            {
                OnCompleteAction.Invoke(w.text);
                Debug.Log("Robin Bank : " + w.text);
            }
        }

        // Disposing the request and destroying the GameObject ends this uploader, so it cannot be
        // reused afterwards.
        w.Dispose();
        Destroy(gameObject);
    }

    /// <summary>
    /// Draws source into a same-sized temporary render texture with Blit and reads the pixels back
    /// into a new Texture2D, which the caller owns and must destroy.
    /// </summary>
    Texture2D GetTextureCopy(Texture2D source)
    {
        //Create a RenderTexture with the same dimensions as the original texture
        RenderTexture temporaryTexture = RenderTexture.GetTemporary(source.width, source.height, 0, RenderTextureFormat.Default, RenderTextureReadWrite.Linear);
        Graphics.Blit(source, temporaryTexture);
        // The active render texture is saved and restored so that ReadPixels reads from the
        // temporary target without disturbing other rendering.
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
