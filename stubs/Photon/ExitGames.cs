// Stand-in for ExitGames.Client.Photon: Hashtable, EventData, SendOptions and custom type registration.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    /// <summary>
    /// A missing key throws KeyNotFoundException in this stub, unlike Photon's Hashtable, whose
    /// indexer gives null.
    /// </summary>
    public class Hashtable : Dictionary<object, object> { }

    public class EventData
    {
        public byte Code;
        public object CustomData;
    }

    public struct SendOptions { public static readonly SendOptions SendReliable = new SendOptions(); }

    public delegate byte[] SerializeMethod(object customObject);
    public delegate object DeserializeMethod(byte[] serializedCustomObject);

    public class PhotonPeer
    {
        internal static readonly Dictionary<Type, (byte Code, SerializeMethod Serialize)> Serializers = new Dictionary<Type, (byte, SerializeMethod)>();
        internal static readonly Dictionary<byte, DeserializeMethod> Deserializers = new Dictionary<byte, DeserializeMethod>();

        // As PUN: a type or code that is registered already keeps its first registration (false).
        public static bool RegisterType(Type customType, byte code, SerializeMethod serializeMethod, DeserializeMethod constructor)
        {
            if (Serializers.ContainsKey(customType) || Deserializers.ContainsKey(code)) return false;
            Serializers[customType] = (code, serializeMethod);
            Deserializers[code] = constructor;
            return true;
        }
    }
}
