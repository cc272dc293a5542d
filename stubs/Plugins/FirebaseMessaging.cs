// Stand-in for Firebase Cloud Messaging: a push service that never delivers a token or a message here.
using System;

namespace Firebase.Messaging
{
    public static class FirebaseMessaging
    {
        // Subscribers are never called: no token and no message ever arrives here.
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived { add { } remove { } }
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived { add { } remove { } }
    }

    public class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; }
    }

    public class MessageReceivedEventArgs : EventArgs
    {
    }
}
