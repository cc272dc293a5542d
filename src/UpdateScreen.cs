/*
 * Downloads a replacement APK over HTTP, shows its progress, and hands the file to the Android
 * installer, with an error page for when something fails. The class is not a component, so its
 * download coroutine runs on a CoroutineRunner found in the scene. Control flows from Start to
 * StartDownload to DoDownload, and then either to InstallWithFileProvider or to ShowErrorScreen.
 * ShowErrorScreen rewires the Retry button, so that button's action depends on the last failure.
 * APKPath is shared by writing, installing and Destroy.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;
using TMPro;

class UpdateScreen
{
    /// <summary>
    /// Public flag with no readers or writers in this class.
    /// </summary>
    public static bool HasInit = false;
    /// <summary>
    /// Fixed location of the downloaded package; every download overwrites it and Destroy removes
    /// it.
    /// </summary>
    public readonly static string APKPath = $"{Application.persistentDataPath}/update.apk";

    readonly GameObject DownloadPage;
    readonly GameObject ErrorPage;

    readonly Transform Circle;

    readonly Slider ProgressBar;
    readonly TMP_Text Progress;
    readonly TMP_Text ErrorMessage;

    readonly Button ButtonRetry;
    readonly Text RetryText;
    readonly Text CancelText;
    readonly Button ButtonCancel;

    const string URL = "https://quiz.example/build/quizgame.apk";
    readonly CoroutineRunner Runner;
    readonly Transform Updater;

    /// <summary>
    /// Looks up every widget by name under the UpdateScreen child of the given transform, so the
    /// prefab must contain objects with exactly these names.
    /// </summary>
    public UpdateScreen(Transform screen)
    {
        Updater = screen.Find("UpdateScreen");

        DownloadPage = Updater.Find("DownloadPage", true).gameObject;
        ErrorPage = Updater.Find("ErrorPage", true).gameObject;
        Circle = Updater.Find("Circle", true);

        ProgressBar = Updater.Find("Progress", true).GetComponent<Slider>();
        Progress = Updater.Find("ProgressText", true).GetComponent<TMP_Text>();
        ErrorMessage = Updater.Find("ErrorMessage", true).GetComponent<TMP_Text>();

        ButtonRetry = Updater.Find("Retry", true).GetComponent<Button>();
        ButtonCancel = Updater.Find("Exit", true).GetComponent<Button>();

        // StartCoroutine needs a scene component, so DoDownload is hosted on this object.
        Runner = GameObject.Find("CoroutineRunner").GetComponent<CoroutineRunner>();

        RetryText = ButtonRetry.GetComponentInChildren<Text>(true);
        CancelText = ButtonCancel.GetComponentInChildren<Text>(true);


        RetryText.text = "RETRY";
        // Clearing first keeps listeners from stacking when the same button objects are wired
        // again; Retry starts out meaning retry-the-download.
        ButtonRetry.onClick.RemoveAllListeners();
        ButtonRetry.onClick.AddListener(() =>
        {
            StartDownload();
        });

        ButtonCancel.onClick.RemoveAllListeners();
        ButtonCancel.onClick.AddListener(() =>
        {
            Application.Quit();
        });

        ErrorMessage.enableAutoSizing = true;
    }

    /// <summary>
    /// Makes the update UI visible and begins the first download attempt.
    /// </summary>
    public void Start()
    {
        Debug.LogError("Started");
        Updater.gameObject.SetActive(true);
        StartDownload();
    }

    /// <summary>
    /// Removes the downloaded package, if any, before tearing down the UI object.
    /// </summary>
    public void Destroy()
    {
        if (File.Exists(APKPath))
        {
            File.Delete(APKPath);
        }

        Object.Destroy(Updater.gameObject);
    }

    private void SetProgress(float normalized)
    {
        ProgressBar.value = normalized;
        // The 00 format rounds to at least two digits: 0.5 gives "50 %", 0.034 gives "03 %".
        Progress.text = string.Format("{0:00} %", normalized * 100f);
    }

    /// <summary>
    /// Resets the bar and swaps back to the download page before each attempt, so a retry starts
    /// from a clean state.
    /// </summary>
    private void StartDownload()
    {
        SetProgress(0f);
        DownloadPage.SetActive(true);
        ErrorPage.SetActive(false);
        Runner.StartCoroutine(DoDownload());
    }

    /// <summary>
    /// installFail switches Retry to open the download URL in a browser, labelled OPEN; other
    /// failures keep Retry as a new download attempt.
    /// </summary>
    private void ShowErrorScreen(string error, bool installFail)
    {
        if (installFail)
        {
            ButtonRetry.onClick.RemoveAllListeners();
            ButtonRetry.onClick.AddListener(() =>
            {
                Application.OpenURL(URL);
            });

            RetryText.text = "OPEN";
        }
        else
        {
            ButtonRetry.onClick.RemoveAllListeners();
            ButtonRetry.onClick.AddListener(() =>
            {
                StartDownload();
            });

            RetryText.text = "RETRY";
        }

        ErrorMessage.text = error;
        DownloadPage.SetActive(false);
        ErrorPage.SetActive(true);
    }

    /// <summary>
    /// Opens the APK through a content URI made by FileProvider under the authority
    /// "&lt;package&gt;.fileprovider". The read-permission flag lets the installer read a file in
    /// this app's storage. Any Java-side exception lands on the OPEN error page.
    /// </summary>
    void InstallWithFileProvider()
    {
        try
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass(
                                   "com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject context = activity.Call<AndroidJavaObject>("getApplicationContext");
            string packageName = context.Call<string>("getPackageName");
            string authority = packageName + ".fileprovider";

            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            string actionView = intentClass.GetStatic<string>("ACTION_VIEW");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent", actionView);

            int flagNewTask = intentClass.GetStatic<int>("FLAG_ACTIVITY_NEW_TASK");
            int flagGrantReadUriPermission = intentClass.GetStatic<int>("FLAG_GRANT_READ_URI_PERMISSION");

            AndroidJavaObject fileObject = new AndroidJavaObject("java.io.File", APKPath);
            AndroidJavaObject decodeFile = new AndroidJavaClass("android.support.v4.content.FileProvider").CallStatic<AndroidJavaObject>("getUriForFile", context, authority, fileObject);
            intentObject.Call<AndroidJavaObject>("setDataAndType", decodeFile, "application/vnd.android.package-archive");
            intentObject.Call<AndroidJavaObject>("addFlags", flagNewTask);
            intentObject.Call<AndroidJavaObject>("addFlags", flagGrantReadUriPermission);

            activity.Call("startActivity", intentObject);
        }
        catch (System.Exception e)
        {
            ShowErrorScreen(e.ToString(), true);
        }

    }

    void InstallWithPackageInstaller()
    {    
        try
        {
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            string action = intentClass.GetStatic<string>("ACTION_VIEW");
            int flagNewTask = intentClass.GetStatic<int>("FLAG_ACTIVITY_NEW_TASK");

            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent", action);
            AndroidJavaObject javaFileObject = new AndroidJavaObject("java.io.File", APKPath);
            AndroidJavaObject uriObject = new AndroidJavaClass("android.net.Uri").CallStatic<AndroidJavaObject>("fromFile", javaFileObject);
            intentObject.Call<AndroidJavaObject>("setDataAndType", uriObject, "application/vnd.android.package-archive");
            intentObject.Call<AndroidJavaObject>("addFlags", flagNewTask);
            intentObject.Call<AndroidJavaObject>("setClassName", "com.android.packageinstaller", "com.android.packageinstaller.PackageInstallerActivity");
            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivity.Call("startActivity", intentObject);
        }
        catch(System.Exception e)
        {
            ShowErrorScreen(e.ToString(), true);
        }
    }

    IEnumerator DoDownload()
    {
        using (UnityWebRequest www = UnityWebRequest.Get(URL))
        {
            var async = www.SendWebRequest();

            // Polled once per frame, so the bar and spinner (200 degrees per second) update while
            // the request runs.
            while (!async.isDone)
            {
                SetProgress(www.downloadProgress);
                Circle.Rotate(Vector3.forward, Time.deltaTime * 200f);
                yield return null;
            }

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                ShowErrorScreen("Failed to download Update", false);
            }
            else
            {
                // The whole response body is held in memory and written in one go, replacing any
                // earlier file.
                File.WriteAllBytes(APKPath, www.downloadHandler.data);

                try
                {
                    InstallWithFileProvider();
                    Debug.LogError("Success");
                }
                catch (System.Exception e)
                {
                    Debug.LogError("Failed to install APK. Please visit our website and download manually");
                    Debug.LogError(e);
                    ShowErrorScreen(e.ToString(), true);
                }
            }
        }
    }
}
