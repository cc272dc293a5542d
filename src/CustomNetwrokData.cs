/*
 * Abstract network payload that carries one JSON string; each subclass supplies the numeric code
 * that identifies its kind of data.
 */
using ExitGames.Client.Photon;
using Photon.Pun;
using UnityEngine;

[System.Serializable]
public abstract  class CustomNetwrokData {
        private string json;

        public abstract int CustomDataCode { get; }
        public CustomNetwrokData(string json)
        {
            this.json = json;
        }
        public string Json
        {
            get
            {
                return json;
            }
        }
}
