// Stand-in for the Firebase Analytics and Messaging SDKs: each call prints one line and is recorded;
// the host hands a message to the game's handlers through FirebaseMessaging.Receive.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Firebase.Analytics
{
    public class Parameter
    {
        public string name, value;
        public Parameter(string name, string value) { this.name = name; this.value = value; }
    }

    public static class FirebaseAnalytics
    {
        public static readonly List<string> logged = new List<string>();

        static void Record(string line)
        {
            Console.WriteLine("analytics: " + line);
            logged.Add(line);
        }

        /// <summary>
        /// Unlike the Firebase SDK, which sends the event to Analytics, this stub only prints it
        /// and appends a line to logged.
        /// </summary>
        public static void LogEvent(string name) => Record(name);
        public static void LogEvent(string name, string parameterName, string parameterValue) => Record($"{name} {parameterName}={parameterValue}");
        public static void LogEvent(string name, params Parameter[] parameters) => Record(name + string.Concat(parameters.Select(p => $" {p.name}={p.value}")));
        public static void SetUserProperty(string name, string property) => Record($"user {name}={property}");
        internal static void Reset() => logged.Clear();
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessage
    {
        public bool NotificationOpened { get; set; }
        public IDictionary<string, string> Data { get; set; } = new Dictionary<string, string>();
    }

    public class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; set; }
    }

    public class MessageReceivedEventArgs : EventArgs
    {
        public FirebaseMessage Message { get; set; }
    }

    public static class FirebaseMessaging
    {
        /// <summary>
        /// TokenReceived is never raised here, whereas the SDK raises it when it gets a
        /// registration token.
        /// </summary>
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

        /// <summary>Host side: a push message arrives.</summary>
        public static void Receive(FirebaseMessage message)
        {
            Console.WriteLine("push message: opened=" + message.NotificationOpened);
            MessageReceived?.Invoke(null, new MessageReceivedEventArgs { Message = message });
        }

        internal static void Reset()
        {
            TokenReceived = null;
            MessageReceived = null;
        }
    }
}
