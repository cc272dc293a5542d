/*
 * Serializable banner reply holding a status flag, a message and a list of image, name and url
 * entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BannerResponse
{
    public bool status;
    public object message;
    public List<BannerData> data;
}

[Serializable]
public class BannerData
{
    public string image;
    public string name;
    public object url;
}
