// Stands in for the SmartFox 1.x client's SFSEvent in the game's form: static events, the client first.
using SmartFoxClientAPI.Data;

namespace SmartFoxClientAPI
{
    public class SFSEvent
    {
        public delegate void OnConnectionDelegate(SmartFoxClient client, bool success, bool validProtocol, string error);
        public delegate void OnClientDelegate(SmartFoxClient client);
        public delegate void OnLoginDelegate(SmartFoxClient client, bool success, string name, string error);
        public delegate void OnJoinRoomDelegate(SmartFoxClient client, Room room);
        public delegate void OnMessageDelegate(SmartFoxClient client, string message);
        public delegate void OnRoomListUpdateDelegate(SmartFoxClient client, ParamsHashtable roomList);
        public delegate void OnExtensionResponseDelegate(SmartFoxClient client, object dataObj, string type);
        public delegate void OnPublicMessageDelegate(SmartFoxClient client, string message, User sender, int roomId);

        public static event OnConnectionDelegate onConnection;
        public static event OnClientDelegate onConnectionLost;
        public static event OnLoginDelegate onLogin;
        public static event OnClientDelegate onLogout;
        public static event OnJoinRoomDelegate onJoinRoom;
        public static event OnRoomListUpdateDelegate onRoomListUpdate;
        public static event OnExtensionResponseDelegate onExtensionResponse;
        // The stand-in server sends no SmartFox-level public message or room join error (chat goes
        // through the extension and the lobby join cannot fail), so these two are never raised.
        public static event OnMessageDelegate onJoinRoomError;
        public static event OnPublicMessageDelegate onPublicMessage;
        public static event OnMessageDelegate onDebugMessage;

        internal static void RaiseConnection(SmartFoxClient client, bool success, bool validProtocol, string error)
        {
            OnConnectionDelegate handler = onConnection;
            if (handler != null) handler(client, success, validProtocol, error);
        }

        internal static void RaiseConnectionLost(SmartFoxClient client)
        {
            OnClientDelegate handler = onConnectionLost;
            if (handler != null) handler(client);
        }

        internal static void RaiseLogin(SmartFoxClient client, bool success, string name, string error)
        {
            OnLoginDelegate handler = onLogin;
            if (handler != null) handler(client, success, name, error);
        }

        internal static void RaiseLogout(SmartFoxClient client)
        {
            OnClientDelegate handler = onLogout;
            if (handler != null) handler(client);
        }

        internal static void RaiseJoinRoom(SmartFoxClient client, Room room)
        {
            OnJoinRoomDelegate handler = onJoinRoom;
            if (handler != null) handler(client, room);
        }

        internal static void RaiseRoomListUpdate(SmartFoxClient client, ParamsHashtable roomList)
        {
            OnRoomListUpdateDelegate handler = onRoomListUpdate;
            if (handler != null) handler(client, roomList);
        }

        internal static void RaiseExtensionResponse(SmartFoxClient client, object dataObj, string type)
        {
            OnExtensionResponseDelegate handler = onExtensionResponse;
            if (handler != null) handler(client, dataObj, type);
        }

        internal static void RaiseDebugMessage(SmartFoxClient client, string message)
        {
            OnMessageDelegate handler = onDebugMessage;
            if (handler != null) handler(client, message);
        }
    }
}
