// Stand-in for Photon Realtime (players, rooms, room options, callback interfaces) as PUN's callers use it.
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Pun;

namespace Photon.Realtime
{
    public interface IConnectionCallbacks { void OnConnectedToMaster(); }

    public interface IMatchmakingCallbacks
    {
        void OnCreatedRoom();
        void OnCreateRoomFailed(short returnCode, string message);
        void OnJoinedRoom();
        void OnJoinRoomFailed(short returnCode, string message);
        void OnJoinRandomFailed(short returnCode, string message);
        void OnLeftRoom();
    }

    public interface IInRoomCallbacks
    {
        void OnPlayerEnteredRoom(Player newPlayer);
        void OnPlayerLeftRoom(Player otherPlayer);
        void OnMasterClientSwitched(Player newMasterClient);
    }

    public interface IOnEventCallback { void OnEvent(EventData photonEvent); }

    public class ErrorCode { public const short NoRandomMatchFound = 32760; }

    public enum ReceiverGroup { Others, All, MasterClient }

    public class RaiseEventOptions { public ReceiverGroup Receivers; }

    public class RoomOptions
    {
        public byte MaxPlayers;
        public int PlayerTtl;
        public Hashtable CustomRoomProperties;
        public string[] CustomRoomPropertiesForLobby;
    }

    public class AppSettings { public string AppIdChat; }

    public class Player
    {
        public int ActorNumber { get; internal set; }
        public string UserId { get; }
        public bool IsMasterClient => PhotonNetwork.CurrentRoom != null && PhotonNetwork.CurrentRoom.MasterClientId == ActorNumber;
        internal Player(int actorNumber, string userId) { ActorNumber = actorNumber; UserId = userId; }
    }

    public class Room
    {
        bool isOpen = true, isVisible = true;
        internal int MasterClientId;
        internal readonly Dictionary<int, Player> Players = new Dictionary<int, Player>();
        /// <summary>
        /// This stub never sets it. Photon Realtime sets it when a room list update drops the room.
        /// </summary>
        public bool RemovedFromList;
        public string Name { get; }
        public int PlayerCount => Players.Count;
        // As on PUN's master client, a change goes to the server, so matchmaking skips a closed or hidden room.
        public bool IsOpen { get => isOpen; set { if (value != isOpen) { isOpen = value; PhotonNetwork.SendRoomFlags(this); } } }
        public bool IsVisible { get => isVisible; set { if (value != isVisible) { isVisible = value; PhotonNetwork.SendRoomFlags(this); } } }
        internal Room(string name) { Name = name; }
    }
}
