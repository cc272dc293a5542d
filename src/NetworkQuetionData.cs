/*
 * Question payload whose code is the QuetionData entry of the CustomDataCode enum.
 */
using System;

[Serializable]
public class NetworkQuetionData : CustomNetwrokData
{
    public NetworkQuetionData(string json) : base(json)
    {
    }

    /// <summary>
    /// The global:: prefix is needed because this property's own name hides the enum type.
    /// </summary>
    public override int CustomDataCode => (int)global::CustomDataCode.QuetionData;

 
}
