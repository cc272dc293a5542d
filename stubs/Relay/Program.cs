// Stand-in for the Photon game server: a relay on 127.0.0.1 that holds rooms, matches players and forwards events.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

// Wire (as stubs/Photon/PhotonNetwork.cs): an Int32 length, then an op byte and its fields (BinaryWriter/BinaryReader).
int port = args.Length > 0 ? int.Parse(args[0]) : 5055;
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"relay listening on 127.0.0.1:{port}");
while (true)
{
    var client = new Client(listener.AcceptTcpClient());
    new Thread(client.Run) { IsBackground = true }.Start();
}

class Room
{
    public string Name;
    public byte MaxPlayers;
    public bool Open = true, Visible = true;
    public Dictionary<string, string> Props;
    public List<Client> Players = new List<Client>();
    public int Master, NextActor = 1;
}

class Client
{
    static readonly List<Room> Rooms = new List<Room>(); // the room table; its lock guards every room and send
    readonly TcpClient tcp;
    string userId = "?";
    Room room;
    int actor;

    public Client(TcpClient tcp) { this.tcp = tcp; }

    public void Run()
    {
        var r = new BinaryReader(tcp.GetStream());
        try
        {
            while (true)
            {
                var msg = new BinaryReader(new MemoryStream(r.ReadBytes(r.ReadInt32())));
                lock (Rooms) Handle(msg);
            }
        }
        catch (Exception) { }
        lock (Rooms)
        {
            Console.WriteLine($"disconnected {userId}");
            // A lost connection drops the player from the room at once, as an explicit leave does.
            // A Photon room with a PlayerTtl keeps such a player inactive, which this relay never
            // does.
            Leave();
        }
        tcp.Close();
    }

    void Handle(BinaryReader r)
    {
        switch (r.ReadByte())
        {
            case 1:
                userId = r.ReadString();
                Console.WriteLine($"connected {userId}");
                Send(1);
                break;
            case 2:
                byte max = r.ReadByte();
                var want = ReadProps(r);
                var found = Rooms.FirstOrDefault(x => x.Open && x.Visible && (x.MaxPlayers == 0 || x.Players.Count < x.MaxPlayers)
                    && (max == 0 || x.MaxPlayers == max) && want.All(p => x.Props.TryGetValue(p.Key, out var v) && v == p.Value));
                if (found != null) Join(found, false);
                else
                {
                    Console.WriteLine($"no random match for {userId} ({string.Join(", ", want)})");
                    Send(3);
                }
                break;
            case 3:
                var created = new Room { Name = Guid.NewGuid().ToString(), MaxPlayers = r.ReadByte(), Props = ReadProps(r) };
                Rooms.Add(created);
                Console.WriteLine($"room {created.Name} created by {userId} (max {created.MaxPlayers}; {string.Join(", ", created.Props)})");
                Join(created, true);
                break;
            case 4:
                Leave();
                Send(6);
                break;
            case 5 when room != null:
                room.Open = r.ReadBoolean();
                room.Visible = r.ReadBoolean();
                Console.WriteLine($"room {room.Name} open={room.Open} visible={room.Visible}");
                break;
            case 6 when room != null:
                byte code = r.ReadByte(), type = r.ReadByte();
                byte[] data = r.ReadBytes(r.ReadInt32());
                // Each other player in the room gets the event. Photon's server sends by the
                // receiver group in the raise options, but this message holds no group, so the
                // sender never gets its own event.
                var others = room.Players.Where(x => x != this).ToList();
                foreach (var o in others) o.Send(7, w => { w.Write(code); w.Write(type); w.Write(data.Length); w.Write(data); });
                Console.WriteLine($"event {code} ({data.Length} bytes) from actor {actor} to {others.Count} in {room.Name}");
                break;
        }
    }

    void Join(Room target, bool created)
    {
        room = target;
        actor = room.NextActor++;
        if (created) room.Master = actor;
        foreach (var o in room.Players) o.Send(4, w => { w.Write(actor); w.Write(userId); });
        Send(2, w =>
        {
            w.Write(room.Name);
            w.Write(created);
            w.Write(actor);
            w.Write(room.Master);
            w.Write(room.Players.Count);
            foreach (var o in room.Players) { w.Write(o.actor); w.Write(o.userId); }
        });
        room.Players.Add(this);
        Console.WriteLine($"{userId} joined {room.Name} as actor {actor} ({room.Players.Count} players)");
    }

    void Leave()
    {
        if (room == null) return;
        room.Players.Remove(this);
        Console.WriteLine($"{userId} (actor {actor}) left {room.Name}");
        if (room.Players.Count == 0)
        {
            Rooms.Remove(room);
            Console.WriteLine($"room {room.Name} removed");
        }
        else
        {
            if (room.Master == actor) room.Master = room.Players.Min(x => x.actor);
            foreach (var o in room.Players) o.Send(5, w => { w.Write(actor); w.Write(room.Master); });
        }
        room = null;
    }

    static Dictionary<string, string> ReadProps(BinaryReader r)
    {
        var props = new Dictionary<string, string>();
        for (int n = r.ReadInt32(); n > 0; n--) props[r.ReadString()] = r.ReadString();
        return props;
    }

    void Send(byte op, Action<BinaryWriter> body = null)
    {
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms);
        w.Write(0);
        w.Write(op);
        body?.Invoke(w);
        ms.Position = 0;
        w.Write((int)ms.Length - 4);
        try { tcp.GetStream().Write(ms.GetBuffer(), 0, (int)ms.Length); }
        catch (Exception) { } // its own thread notices the lost connection
    }
}
