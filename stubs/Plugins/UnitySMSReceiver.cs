// Stand-in for the SMS receiver plug-in: an incoming SMS, given by the player's `sms TEXT`.
using System;

public class UnitySMSReceiver
{
    public class SMSReceiveEventArgs : EventArgs
    {
        public string Message;
    }

    public static event EventHandler<SMSReceiveEventArgs> OnSMSReceiveHandler;

    // Raises the event on the calling (main) thread, as the plug-in does when an SMS arrives.
    public static void Receive(string text)
    {
        OnSMSReceiveHandler?.Invoke(null, new SMSReceiveEventArgs { Message = text });
    }
}
