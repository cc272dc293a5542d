using System;
using System.Collections;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The scene's one web client, on the object "WebRequestHandler". Every reply comes back through a
/// coroutine, so callbacks run on the main thread.
/// </summary>
public class WebRequestHandler : MonoBehaviour
{
    /// <summary>
    /// Posts the JSON body, then calls back with the reply's text and whether the request succeeded.
    /// </summary>
    public void Post(string url, string json, Action<string, bool> onComplete)
    {
        UnityWebRequest request = new UnityWebRequest(url, "POST");
        request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(json));
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");
        StartCoroutine(SendRequest(request, onComplete));
    }

    public void Get(string url, Action<string, bool> onComplete)
    {
        StartCoroutine(SendRequest(UnityWebRequest.Get(url), onComplete));
    }

    IEnumerator SendRequest(UnityWebRequest request, Action<string, bool> onComplete)
    {
        using (request)
        {
            yield return request.SendWebRequest();

            bool success = !request.isNetworkError && !request.isHttpError;
            if (!success)
            {
                Debug.Log("Request to " + request.url + " failed: " + request.error);
            }
            onComplete(request.downloadHandler.text, success);
        }
    }

    /// <summary>
    /// Calls back with a Sprite of the whole picture; a failed download or an unreadable picture
    /// gives no call.
    /// </summary>
    public void DownloadImage(string url, Action<Sprite> onComplete)
    {
        StartCoroutine(DownloadImageRequest(url, onComplete));
    }

    IEnumerator DownloadImageRequest(string url, Action<Sprite> onComplete)
    {
        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            yield return request.SendWebRequest();

            Texture2D texture = new Texture2D(2, 2);
            if (request.isNetworkError || request.isHttpError || !texture.LoadImage(request.downloadHandler.data))
            {
                Debug.Log("Image " + url + " could not be loaded: " + request.error);
                yield break;
            }
            onComplete(Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)));
        }
    }

    /// <summary>
    /// The app's own version code: Application.version holds a whole number.
    /// </summary>
    public static int GetVersionCode()
    {
        return int.Parse(Application.version);
    }

    /// <summary>
    /// Writes the picture as PNG to fileName + ".png" under Application.persistentDataPath.
    /// </summary>
    public void SaveTextureToFile(Texture2D texture, string fileName)
    {
        string path = Path.Combine(Application.persistentDataPath, fileName + ".png");
        File.WriteAllBytes(path, texture.EncodeToPNG());
        Debug.Log("Saved picture to " + path);
    }
}
