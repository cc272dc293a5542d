/*
 * Matchmakes two-player Photon rooms keyed by the id of the selected battle card. After
 * ConnectToMaster succeeds, OnConnectedToMaster registers the custom network types and fires
 * OnConnectPhoton once; JoinRandomRoom then looks for a room whose ID property matches, retrying
 * after a random delay before creating a room itself. CanJoinOrCreate gates every step: while it
 * is false, joins are skipped and any room entered is left. When the room holds two players,
 * OnAllPlayerEnteredRoom fires on each client and the master closes and hides the room. Custom
 * payloads travel as BinaryFormatter bytes and are read back through a binder that limits which
 * types are allowed.
 */
using Photon.Pun;
using ExitGames.Client.Photon;
using Photon.Realtime;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class NetwrokLobbyManager : MonoBehaviourPunCallbacks
{

    public Action OnConnectPhoton = () => { };
    public Action OnAllPlayerEnteredRoom = () => { };
    public Action<Player> OnPlayerExit = (x) => { };
    public bool CanJoinOrCreate = false;
    const string BattleCard_ID = "ID";

    /// <summary>
    /// Built anew on each read from the currently selected battle card, so matchmaking uses
    /// whichever card is selected at call time; the same table filters random joins and seeds newly
    /// created rooms.
    /// </summary>
    private Hashtable BattleCustomProperty
    {
        get
        {
            Hashtable h = new Hashtable();
            h.Add(BattleCard_ID, ScreenController.battleCard.CardData.BattleCardData.id);
            return h;
        }
    }

    int RandomRoomTries = 0; // number of times of random room joining tried, ie more like retried times. try only 2time upto now
   

    public override void OnConnectedToMaster()
    {
        RegisterCustomType(); // just here becase it might not register if done in awake;// becaus phton is strarting foe sure h ere
        RandomRoomTries = 0;
        // Fired and then replaced with a no-op, so a subscriber runs once and not again on a later
        // reconnect to master.
        OnConnectPhoton?.Invoke();
        OnConnectPhoton = () => { };
        Debug.Log("on join lobby");
    }

    public void ConnectToMaster()
    {
        PhotonNetwork.ConnectUsingSettings();
    }

    private void RegisterCustomType()
    {
        // Each type gets its own type code (255, 254, 253) and shares the BinaryFormatter pair
        // below; the codes must be the same on every client.
        PhotonPeer.RegisterType(typeof(NetworkQuetionData), 255, SerializeCustomData, DeSerializeCustomData);
        PhotonPeer.RegisterType(typeof(Answer), 254, SerializeCustomData, DeSerializeCustomData);
        PhotonPeer.RegisterType(typeof(NetworkProfileData), 253, SerializeCustomData, DeSerializeCustomData);
    }

    // after room creation
    public override void OnCreatedRoom()
    {
        Debug.Log("room creation success " + PhotonNetwork.CurrentRoom.Name);
    }

    public override void OnCreateRoomFailed(short returnCode, string message)
    {
        Debug.Log("room creation failed ");
    }

    public override void OnJoinedLobby()
    {
    }

    public void ResetRandomTries()
    {
        RandomRoomTries = 0;
    }

    public override void OnJoinedRoom()
    {
        // A client that joins an existing room sees two players here, while the room creator
        // learns of the opponent in OnPlayerEnteredRoom, so the event fires once on each side.
        if (CanJoinOrCreate)
        {
            if (PhotonNetwork.CurrentRoom.PlayerCount == 2)
            {
                Debug.Log("opponent joined the room");

                OnAllPlayerEnteredRoom.Invoke();
            }
        }
        else
        {
            // With matchmaking switched off, any room entered is left at once.
            PhotonNetwork.LeaveRoom();
        }
    }

    public void JoinRandomRoom()
    {
        if (CanJoinOrCreate)
        {
            // The expected properties restrict the search to rooms with the same battle card ID; 0
            // as the player limit accepts rooms of any size.
            PhotonNetwork.JoinRandomRoom(BattleCustomProperty, 0);
        }
    }

    /// <summary>
    /// The flag is checked both before and after the wait, so clearing it during the 1–3 second
    /// delay cancels the retry.
    /// </summary>
    System.Collections.IEnumerator JoinRandomRoomDelayed(float time)
    {
        if (CanJoinOrCreate)
        {
            yield return new WaitForSeconds(time);
        }

        if (CanJoinOrCreate)
        {
            JoinRandomRoom();
        }
    }

    public override void OnJoinRandomFailed(short returnCode, string message)
    {
        Debug.LogError("Join random room failed\n" + message);
        if (CanJoinOrCreate)
        {
            if (returnCode == ErrorCode.NoRandomMatchFound) // joining random room failed as there is no other room with same properies as this local ones
            {
                // Post-increment: failures with the counter at 0 and at 1 retry, and the third
                // failure (counter at 2) falls through to create a room; any other error code
                // creates one straight away.
                if (RandomRoomTries++ < 2)
                {
                    StartCoroutine(JoinRandomRoomDelayed(UnityEngine.Random.Range(1f, 3f)));
                    return;
                }
            }

            RoomOptions roomOptions = new RoomOptions();
            roomOptions.MaxPlayers = 2;
            roomOptions.CustomRoomProperties = BattleCustomProperty;
            // In milliseconds: a disconnected player keeps their slot for 20 seconds.
            roomOptions.PlayerTtl = 20000;

            // Exposes ID to the lobby so that later JoinRandomRoom calls can match on it.
            roomOptions.CustomRoomPropertiesForLobby = new string[] { BattleCard_ID };


            // A null name lets the server pick a unique room name.
            PhotonNetwork.CreateRoom(null, roomOptions);
        }

    }

    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        Debug.Log("Player left the game");
        OnPlayerExit(otherPlayer);
    }

    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
        if (CanJoinOrCreate)
        {
            Debug.Log("Other joined room " + newPlayer.ActorNumber);
            // Only the master client changes room state; once a second, non-master player arrives,
            // the room is closed, hidden and dropped from lobby lists so no third player can join.
            if (PhotonNetwork.IsMasterClient)
            {
                if (!newPlayer.IsMasterClient)
                {
                    PhotonNetwork.CurrentRoom.IsOpen = false;
                    PhotonNetwork.CurrentRoom.IsVisible = false;
                    PhotonNetwork.CurrentRoom.RemovedFromList = true;
                }
            }

            if (PhotonNetwork.CurrentRoom.PlayerCount == 2)
            {
                Debug.Log("second player joined");

                OnAllPlayerEnteredRoom.Invoke();
            }
        }
        else
        {
            PhotonNetwork.LeaveRoom();
        }
    }

    public override void OnJoinRoomFailed(short returnCode, string message)
    {
        if (CanJoinOrCreate)
        {
            // Falls back to another random search, and OnJoinRandomFailed creates a room if that
            // finds no match.
            JoinRandomRoom();
            Debug.Log("room joined failed ....creating new room");
        }
    }

    public void LeaveRoom()
    {
        PhotonNetwork.LeaveRoom();
    }

    public override void OnLeftRoom()
    {
    }

    // custom data for data transfer
    public static byte[] SerializeCustomData(object obj)
    {
        // A null payload serializes to null instead of being passed to the formatter.
        if (obj == null)
        {
            return null;
        }

        BinaryFormatter binaryFormatter = new BinaryFormatter();

        using (var msStream = new MemoryStream())
        {
            binaryFormatter.Serialize(msStream, obj);
            return msStream.ToArray();
        }
    }

    public static object DeSerializeCustomData(byte[] data)
    {
        BinaryFormatter binaryFormatter = new BinaryFormatter();
        // The binder below is consulted for each type named in the stream.
        binaryFormatter.Binder = new CustomDataBinder();

        using (var msStream = new MemoryStream())
        {
            // The bytes are copied into the stream, which is then rewound so Deserialize reads
            // from the start; data must not be null.
            msStream.Write(data, 0, data.Length);
            msStream.Seek(0, SeekOrigin.Begin);
            return binaryFormatter.Deserialize(msStream);
        }
    }

    // only the game's own types and plain system types may be read from the network
    private sealed class CustomDataBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Resolves the type from its name and assembly; an unresolved name yields null, which
            // fails both checks below and is rejected.
            Type type = Type.GetType(typeName + ", " + assemblyName);
            bool ownType = type != null && type.Assembly == typeof(CustomNetwrokData).Assembly;
            // Core-library types pass only from the System and System.Collections.Generic
            // namespaces, and delegate types and DelegateSerializationHolder are refused even
            // there.
            bool coreType = type != null && type.Assembly == typeof(object).Assembly
                && (type.Namespace == "System" || type.Namespace == "System.Collections.Generic")
                && !typeof(Delegate).IsAssignableFrom(type) && type.Name != "DelegateSerializationHolder";
            if (!ownType && !coreType)
            {
                throw new SerializationException("Type not allowed: " + typeName);
            }
            return type;
        }
    }
}
