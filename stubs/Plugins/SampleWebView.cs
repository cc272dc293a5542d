// Stand-in for the web-view plug-in's SampleWebView: prints the page it would show, then closes it unpaid.
using System;
using System.Collections;
using UnityEngine;

public class SampleWebView : MonoBehaviour
{
    public string Url;
    public Action OnFinishCallback;

    public IEnumerator Start()
    {
        Console.WriteLine("WebView " + Url);
        yield return null;
        // The page is closed at once: no payment is ever made here.
        if (gameObject) Destroy(this);
        if (OnFinishCallback != null) OnFinishCallback();
    }
}
