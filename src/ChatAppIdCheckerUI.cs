/*
 * Runs every frame, in edit mode too. It shows a red warning in Description while the Photon Chat
 * AppId is empty and clears it once the AppId is set; without a Description it does nothing.
 */
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;


[ExecuteInEditMode]
public class ChatAppIdCheckerUI : MonoBehaviour
{
    public Text Description;

    public void Update()
    {
        if (string.IsNullOrEmpty(PhotonNetwork.PhotonServerSettings.AppSettings.AppIdChat))
        {
            if (this.Description != null)
            {
                this.Description.text = "<Color=Red>WARNING:</Color>\nPlease setup a Chat AppId in the PhotonServerSettings file.";
            }
        }
        else if (this.Description != null)
        {
            this.Description.text = string.Empty;
        }
    }
}
