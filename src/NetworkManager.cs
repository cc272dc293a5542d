/*
 * Photon callback component that only forwards OnEnable to its base class.
 */
using Photon.Pun;
using UnityEngine;
public class NetworkManager : MonoBehaviourPunCallbacks
{
    public override void OnEnable()
    {
        base.OnEnable();
     }
}
