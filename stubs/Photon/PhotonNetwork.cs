// Stand-in for Photon PUN's client (PhotonNetwork, MonoBehaviourPunCallbacks, PhotonHandler, ServerSettings), talking to stubs/Relay.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    // Wire: every message is an Int32 length, then that many bytes: an op byte and its fields (BinaryWriter).
    // To the relay: 1 hello(userId), 2 joinRandom(maxPlayers, props), 3 create(maxPlayers, props), 4 leave,
    // 5 flags(open, visible), 6 event(code, typeCode, bytes). From it: 1 welcome, 2 joined(room, created, actor,
    // master, others as (actor, userId)), 3 noMatch, 4 entered(actor, userId), 5 left(actor, master), 6 youLeft,
    // 7 event(code, typeCode, bytes). props: count, then (key, "Type:value") strings.
    public static class PhotonNetwork
    {
        const int Off = 0, Connecting = 1, Ready = 2, Busy = 3, Joined = 4;
        static int state;
        static TcpClient tcp;
        static PhotonHandler handler;
        static readonly List<object> targets = new List<object>();
        internal static readonly ConcurrentQueue<Action> Inbox = new ConcurrentQueue<Action>();

        public static ServerSettings PhotonServerSettings = new ServerSettings();
        public static Player LocalPlayer { get; } = new Player(-1, Guid.NewGuid().ToString());
        public static Room CurrentRoom { get; private set; }
        public static bool IsConnected => state >= Ready;
        public static bool IsConnectedAndReady => state == Ready || state == Joined;
        public static bool IsMasterClient => LocalPlayer.IsMasterClient;
        public static Player[] PlayerList => CurrentRoom == null ? new Player[0] : CurrentRoom.Players.Values.OrderBy(p => p.ActorNumber).ToArray();

        public static void AddCallbackTarget(object target) { if (!targets.Contains(target)) targets.Add(target); }
        public static void RemoveCallbackTarget(object target) => targets.Remove(target);

        public static bool ConnectUsingSettings()
        {
            if (tcp != null) return false;
            if (handler == null)
            {
                var go = new GameObject("PhotonMono");
                handler = go.AddComponent<PhotonHandler>();
                UnityEngine.Object.DontDestroyOnLoad(go);
            }
            string address = Environment.GetEnvironmentVariable("PHOTON_RELAY");
            if (string.IsNullOrEmpty(address)) address = "127.0.0.1:5055";
            int colon = address.LastIndexOf(':');
            var c = tcp = new TcpClient();
            state = Connecting;
            new Thread(() => Receive(c, address.Substring(0, colon), int.Parse(address.Substring(colon + 1)))) { IsBackground = true }.Start();
            return true;
        }

        /// <summary>
        /// Unlike PUN, no OnDisconnected callback follows, because this stub has none, and
        /// IsConnected turns false at once.
        /// </summary>
        public static void Disconnect()
        {
            if (tcp == null) return;
            tcp.Close();
            tcp = null;
            state = Off;
            LocalPlayer.ActorNumber = -1;
            if (CurrentRoom == null) return;
            CurrentRoom = null;
            Inbox.Enqueue(() => Each<IMatchmakingCallbacks>(t => t.OnLeftRoom()));
        }

        public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
        {
            if (state != Ready) return false;
            state = Busy;
            Send(2, w => { w.Write(expectedMaxPlayers); WriteProps(w, expectedCustomRoomProperties); });
            return true;
        }

        // Callers pass no name: the relay names the room.
        public static bool CreateRoom(string roomName, RoomOptions roomOptions)
        {
            // Only MaxPlayers and CustomRoomProperties are sent, so other RoomOptions such as
            // IsOpen or IsVisible are dropped. A null roomOptions throws here, while PUN accepts
            // null.
            if (state != Ready) return false;
            state = Busy;
            Send(3, w => { w.Write(roomOptions.MaxPlayers); WriteProps(w, roomOptions.CustomRoomProperties); });
            return true;
        }

        public static bool LeaveRoom()
        {
            if (state != Joined) return false;
            state = Busy;
            Send(4);
            return true;
        }

        // Only ReceiverGroup.Others is used by callers; the relay forwards to the others in the room.
        public static bool RaiseEvent(byte eventCode, object eventContent, RaiseEventOptions raiseEventOptions, SendOptions sendOptions)
        {
            // A null eventContent throws here, while PUN can send null. sendOptions is ignored,
            // since every message goes over the one TCP stream.
            if (CurrentRoom == null) return false;
            var (type, serialize) = PhotonPeer.Serializers[eventContent.GetType()];
            byte[] data = serialize(eventContent);
            Send(6, w => { w.Write(eventCode); w.Write(type); w.Write(data.Length); w.Write(data); });
            return true;
        }

        internal static void SendRoomFlags(Room room)
        {
            if (room == CurrentRoom) Send(5, w => { w.Write(room.IsOpen); w.Write(room.IsVisible); });
        }

        static void WriteProps(BinaryWriter w, Hashtable props)
        {
            w.Write(props?.Count ?? 0);
            foreach (var p in props ?? new Hashtable())
            {
                w.Write(p.Key.ToString());
                w.Write(p.Value?.GetType().Name + ":" + Convert.ToString(p.Value, CultureInfo.InvariantCulture));
            }
        }

        static void Send(byte op, Action<BinaryWriter> body = null) => Send(tcp, op, body);

        static void Send(TcpClient c, byte op, Action<BinaryWriter> body)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            w.Write(0);
            w.Write(op);
            body?.Invoke(w);
            ms.Position = 0;
            w.Write((int)ms.Length - 4);
            try { lock (c) c.GetStream().Write(ms.GetBuffer(), 0, (int)ms.Length); }
            catch (Exception) { } // the reader thread reports the lost connection
        }

        // Background thread: connects, then queues each message for the main thread (PhotonHandler.Update).
        static void Receive(TcpClient c, string host, int port)
        {
            try
            {
                c.Connect(host, port);
                Send(c, 1, w => w.Write(LocalPlayer.UserId));
                var r = new BinaryReader(c.GetStream());
                while (true)
                {
                    byte[] msg = r.ReadBytes(r.ReadInt32());
                    Inbox.Enqueue(() => { if (c == tcp) Handle(new BinaryReader(new MemoryStream(msg))); });
                }
            }
            catch (Exception e)
            {
                Inbox.Enqueue(() =>
                {
                    if (c != tcp) return;
                    Debug.LogError("Photon: connection to the relay lost: " + e.Message);
                    Disconnect();
                });
            }
        }

        static void Handle(BinaryReader r)
        {
            switch (r.ReadByte())
            {
                case 1:
                    state = Ready;
                    Each<IConnectionCallbacks>(t => t.OnConnectedToMaster());
                    break;
                case 2:
                    var room = new Room(r.ReadString());
                    bool created = r.ReadBoolean();
                    LocalPlayer.ActorNumber = r.ReadInt32();
                    room.MasterClientId = r.ReadInt32();
                    room.Players[LocalPlayer.ActorNumber] = LocalPlayer;
                    for (int n = r.ReadInt32(); n > 0; n--)
                    {
                        var p = new Player(r.ReadInt32(), r.ReadString());
                        room.Players[p.ActorNumber] = p;
                    }
                    CurrentRoom = room;
                    state = Joined;
                    if (created) Each<IMatchmakingCallbacks>(t => t.OnCreatedRoom());
                    Each<IMatchmakingCallbacks>(t => t.OnJoinedRoom());
                    break;
                case 3:
                    state = Ready;
                    Each<IMatchmakingCallbacks>(t => t.OnJoinRandomFailed(ErrorCode.NoRandomMatchFound, "No match found"));
                    break;
                case 4:
                    var entered = new Player(r.ReadInt32(), r.ReadString());
                    CurrentRoom.Players[entered.ActorNumber] = entered;
                    Each<IInRoomCallbacks>(t => t.OnPlayerEnteredRoom(entered));
                    break;
                case 5:
                    CurrentRoom.Players.Remove(r.ReadInt32(), out var left);
                    int master = r.ReadInt32();
                    bool switched = master != CurrentRoom.MasterClientId;
                    CurrentRoom.MasterClientId = master;
                    Each<IInRoomCallbacks>(t => t.OnPlayerLeftRoom(left));
                    if (switched) Each<IInRoomCallbacks>(t => t.OnMasterClientSwitched(CurrentRoom.Players[master]));
                    break;
                case 6:
                    // As PUN, leaving a room goes back to the master server: OnLeftRoom, then OnConnectedToMaster.
                    CurrentRoom = null;
                    LocalPlayer.ActorNumber = -1;
                    state = Ready;
                    Each<IMatchmakingCallbacks>(t => t.OnLeftRoom());
                    Each<IConnectionCallbacks>(t => t.OnConnectedToMaster());
                    break;
                case 7:
                    byte code = r.ReadByte();
                    var deserialize = PhotonPeer.Deserializers[r.ReadByte()];
                    var ev = new EventData { Code = code, CustomData = deserialize(r.ReadBytes(r.ReadInt32())) };
                    Each<IOnEventCallback>(t => t.OnEvent(ev));
                    break;
            }
        }

        // A copy, so targets may be added or removed by the callbacks themselves.
        static void Each<T>(Action<T> call)
        {
            foreach (var t in targets.ToArray()) if (t is T target) call(target);
        }
    }

    // The hidden "PhotonMono" object's component: hands the relay's messages to the game during the frame loop.
    public class PhotonHandler : MonoBehaviour
    {
        void Update()
        {
            while (PhotonNetwork.Inbox.TryDequeue(out var action)) action();
        }
    }

    /// <summary>
    /// A plain object that fills only AppIdChat, from PHOTON_CHAT_APPID, or empty when that is
    /// unset. PUN loads its ServerSettings as an asset from Resources.
    /// </summary>
    public class ServerSettings
    {
        public AppSettings AppSettings = new AppSettings { AppIdChat = Environment.GetEnvironmentVariable("PHOTON_CHAT_APPID") ?? "" };
    }

    /// <summary>
    /// Unlike PUN's class, it has no OnDisconnected, OnRoomListUpdate or property-update callbacks,
    /// and this stub never calls OnJoinedLobby, OnCreateRoomFailed or OnJoinRoomFailed.
    /// </summary>
    public class MonoBehaviourPunCallbacks : MonoBehaviour, IConnectionCallbacks, IMatchmakingCallbacks, IInRoomCallbacks
    {
        public virtual void OnEnable() => PhotonNetwork.AddCallbackTarget(this);
        public virtual void OnDisable() => PhotonNetwork.RemoveCallbackTarget(this);
        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnCreateRoomFailed(short returnCode, string message) { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnJoinRoomFailed(short returnCode, string message) { }
        public virtual void OnJoinRandomFailed(short returnCode, string message) { }
        public virtual void OnLeftRoom() { }
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
        public virtual void OnMasterClientSwitched(Player newMasterClient) { }
    }
}
