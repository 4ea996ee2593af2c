// Stand-in for Unity 4's legacy networking (Network, NetworkView, MasterServer): in-process with
// one peer. RPCs run the [RPC] method on the view's object for All/AllBuffered, and for Server
// when this peer is the server; messages to Others are recorded. The messages Unity sends
// (OnServerInitialized, OnConnectedToServer, OnDisconnectedFromServer, OnMasterServerEvent ...)
// arrive at the end of the frame. A view belongs to the peer whose Network.Instantiate made it,
// else to the server (player 0, as this peer is until it joins one); isMine: it belongs to Network.player.
// An RPC with an argument of a type Unity's RPCs do not carry is not sent, and an error is logged.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// RPCMode, and so the RPC overloads below, offer no AllBuffered or OthersBuffered variant with
    /// Unity's Except option, unlike the library enum.
    /// </summary>
    public enum RPCMode { Server = 0, Others = 1, OthersBuffered = 5, All = 2, AllBuffered = 6 }
    public enum NetworkConnectionError { NoError = 0, CreateSocketOrThreadFailure = -1, AlreadyConnectedToAnotherServer = -5, ConnectionFailed = 15, TooManyConnectedPlayers = 18, InvalidPassword = 23 }
    public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }
    public enum NetworkPeerType { Disconnected, Server, Client, Connecting }
    public enum MasterServerEvent { RegistrationFailedGameName, RegistrationFailedGameType, RegistrationFailedNoServer, RegistrationSucceeded, HostListReceived }
    public enum NetworkStateSynchronization { Off, ReliableDeltaCompressed, Unreliable }
    public enum ConnectionTesterStatus
    {
        Error = -2, Undetermined = -1, PrivateIPNoNATPunchthrough = 0, PrivateIPHasNATPunchThrough = 1, PublicIPIsConnectable = 2,
        PublicIPPortBlocked = 3, PublicIPNoServerStarted = 4, LimitedNATPunchthroughPortRestricted = 5, LimitedNATPunchthroughSymmetric = 6,
        NATpunchthroughFullCone = 7, NATpunchthroughAddressRestrictedCone = 8
    }

    public struct NetworkPlayer
    {
        internal int index;
        public string ipAddress { get { return "127.0.0.1"; } }
        public int port { get { return 25001; } }
        public string guid { get { return index.ToString(); } }
        public string externalIP { get { return ipAddress; } }
        public override string ToString() { return index.ToString(); }
        public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.index == b.index; }
        public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.index != b.index; }
        public override bool Equals(object o) { return o is NetworkPlayer && ((NetworkPlayer)o).index == index; }
        public override int GetHashCode() { return index; }
    }

    public struct NetworkViewID
    {
        internal int id;
        /// <summary>
        /// isMine is always true here; Unity's NetworkViewID tells whether this peer allocated the
        /// ID.
        /// </summary>
        public bool isMine { get { return true; } }
        public override string ToString() { return "ViewID " + id; }
    }

    public struct NetworkMessageInfo
    {
        public NetworkPlayer sender;
        public double timestamp;
        public NetworkView networkView;
    }

    public class HostData
    {
        public bool useNat;
        public string gameType, gameName, comment, guid = "";
        public int connectedPlayers = 1, playerLimit = 8, port = 25001;
        public string[] ip = { "127.0.0.1" };
        public bool passwordProtected;
    }

    public class NetworkView : Behaviour
    {
        static int nextView = 1;
        internal static NetworkPlayer instantiating;
        public Component observed;
        public NetworkStateSynchronization stateSynchronization = NetworkStateSynchronization.ReliableDeltaCompressed;
        public int group;
        public NetworkViewID viewID = new NetworkViewID { id = nextView++ };
        readonly NetworkPlayer creator = instantiating;     // readonly, so Instantiate does not copy the original's
        public bool isMine { get { return owner == Network.player; } }
        public NetworkPlayer owner { get { return creator; } }

        // The types Unity's RPCs carry; bool too, as the game's NetSetPosition and QuitAllClients send one.
        static readonly Type[] carried = { typeof(int), typeof(float), typeof(string), typeof(NetworkPlayer), typeof(NetworkViewID), typeof(Vector3), typeof(Quaternion), typeof(bool) };
        /// <summary>As Unity, an RPC with an argument of another type is not sent: an error is logged.</summary>
        static bool Refused(string name, object[] args)
        {
            object odd = args.FirstOrDefault(a => a != null && !carried.Contains(a.GetType()));
            if (odd != null) Debug.LogError("Sending RPC '" + name + "' failed because '" + odd.GetType().Name + "' parameter is not supported");
            return odd != null;
        }

        public void RPC(string name, RPCMode mode, params object[] args)
        {
            if (Refused(name, args)) return;
            Network.Sent.Add(name + " " + mode); Network.SentArgs.Add(args);
            bool local = mode == RPCMode.All || mode == RPCMode.AllBuffered || (mode == RPCMode.Server && Network.isServer);
            if (local) Deliver(name, args);
        }
        public void RPC(string name, NetworkPlayer target, params object[] args)
        {
            if (Refused(name, args)) return;
            Network.Sent.Add(name + " " + target); Network.SentArgs.Add(args);
            if (target.index == Network.player.index) Deliver(name, args);
        }

        /// <summary>Runs the [RPC] method of this view's object as a message from the other peer would.</summary>
        public void Deliver(string name, params object[] args)
        {
            foreach (var mb in GetComponents<MonoBehaviour>())
            {
                MethodInfo m = mb.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == name && x.GetCustomAttributes(typeof(RPC), true).Length > 0);
                if (m == null) continue;
                var ps = m.GetParameters();
                object[] call = args;
                if (ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(NetworkMessageInfo))
                    call = args.Concat(new object[] { new NetworkMessageInfo { sender = Network.player, networkView = this, timestamp = Time.time } }).ToArray();
                try { m.Invoke(mb, call); }
                catch (TargetInvocationException e) { Host.Errors.Add(e.InnerException); Debug.LogError(e.InnerException.ToString()); }
                return;
            }
            Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to '" + name + "'");
        }
    }

    public static class Network
    {
        static readonly List<Action> messages = new List<Action>();
        static readonly List<NetworkPlayer> peers = new List<NetworkPlayer>();
        static int lastPeer;
        public static bool isServer, isClient;
        public static string incomingPassword = "";
        public static int maxConnections;
        /// <summary>What the connection test reports.</summary>
        public static ConnectionTesterStatus TestResult = ConnectionTesterStatus.PublicIPIsConnectable;
        /// <summary>What a Connect meets: another value than NoError sends OnFailedToConnect with it, and this peer stays disconnected.</summary>
        public static NetworkConnectionError ConnectError = NetworkConnectionError.NoError;
        /// <summary>Every RPC sent, as "name mode".</summary>
        public static readonly List<string> Sent = new List<string>();
        /// <summary>The arguments of each RPC in Sent.</summary>
        public static readonly List<object[]> SentArgs = new List<object[]>();

        internal static void Reset()
        {
            messages.Clear(); peers.Clear(); Sent.Clear(); SentArgs.Clear(); isServer = isClient = false; incomingPassword = ""; lastPeer = 0;
            ConnectError = NetworkConnectionError.NoError;
            TestResult = ConnectionTesterStatus.PublicIPIsConnectable; MasterServer.Reset();
        }
        internal static void Pump()
        {
            var now = messages.ToArray();
            messages.Clear();
            foreach (var m in now) m();
        }
        internal static void Later(Action a) { messages.Add(a); }
        static void Broadcast(string message, object arg = null)
        {
            messages.Add(() => Host.SendAll(message, arg));
        }

        public static NetworkPlayer player { get { return new NetworkPlayer { index = isClient ? 1 : 0 }; } }
        public static NetworkPlayer[] connections { get { return peers.ToArray(); } }
        public static NetworkPeerType peerType { get { return isServer ? NetworkPeerType.Server : isClient ? NetworkPeerType.Client : NetworkPeerType.Disconnected; } }
        /// <summary>
        /// Fixed false in this stub, unlike Unity, which checks this machine's network interfaces.
        /// </summary>
        public static bool HavePublicAddress() { return false; }
        /// <summary>
        /// The set TestResult comes back at once; Unity's connection test reports Undetermined
        /// until its test finishes.
        /// </summary>
        public static ConnectionTesterStatus TestConnection(bool forceTest = false) { return TestResult; }
        public static ConnectionTesterStatus TestConnectionNAT(bool forceTest = false) { return TestResult; }

        /// <summary>
        /// listenPort and useNat are ignored, and no socket is opened, unlike Unity.
        /// </summary>
        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
        {
            if (isServer || isClient) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
            isServer = true; maxConnections = connections;
            Broadcast("OnServerInitialized");
            return NetworkConnectionError.NoError;
        }
        /// <summary>The host side: another peer joins this server (each with a new index, as Unity gives).</summary>
        public static NetworkPlayer AddPeer()
        {
            var p = new NetworkPlayer { index = ++lastPeer };
            peers.Add(p);
            Broadcast("OnPlayerConnected", p);
            return p;
        }
        public static NetworkConnectionError Connect(HostData host, string password = "") { return Connect(host.ip[0], host.port, password); }
        public static NetworkConnectionError Connect(string[] ip, int port, string password = "") { return Connect(ip[0], port, password); }
        public static NetworkConnectionError Connect(string ip, int port, string password = "")
        {
            if (isServer || isClient) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
            if (ConnectError != NetworkConnectionError.NoError) { Broadcast("OnFailedToConnect", ConnectError); return NetworkConnectionError.NoError; }
            isClient = true;
            peers.Clear(); peers.Add(new NetworkPlayer { index = 0 });
            Broadcast("OnConnectedToServer");
            return NetworkConnectionError.NoError;
        }
        /// <summary>
        /// The timeout is ignored: disconnection happens at once, whereas Unity waits up to timeout
        /// milliseconds for the notification to go out.
        /// </summary>
        public static void Disconnect(int timeout = 200)
        {
            if (!isServer && !isClient) return;
            if (isServer) MasterServer.UnregisterHost();
            isServer = isClient = false; peers.Clear();
            Broadcast("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
        }
        /// <summary>
        /// sendDisconnectionNotification is ignored; the removed peer is simply dropped from
        /// connections.
        /// </summary>
        public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification)
        {
            if (peers.Remove(target)) Broadcast("OnPlayerDisconnected", target);
        }
        public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group)
        {
            return InstantiateAs(player, prefab, position, rotation, group);
        }
        /// <summary>Host side: another peer's Network.Instantiate arriving here; the views made are that peer's.</summary>
        public static Object InstantiateAs(NetworkPlayer peer, Object prefab, Vector3 position, Quaternion rotation, int group)
        {
            Object o; GameObject go; NetworkView view;
            NetworkView.instantiating = peer;
            try
            {
                o = Object.Instantiate(prefab, position, rotation);
                go = o as GameObject ?? ((Component)o).gameObject;
                view = go.networkView ?? go.AddComponent<NetworkView>();
            }
            finally { NetworkView.instantiating = new NetworkPlayer(); }
            var info = new NetworkMessageInfo { sender = peer, networkView = view, timestamp = Time.time };
            foreach (var mb in go.GetComponents<MonoBehaviour>()) Host.Send(mb, "OnNetworkInstantiate", info);
            return o;
        }
        /// <summary>
        /// Only the local copy is destroyed; Unity's Network.Destroy also removes the object on
        /// every other peer.
        /// </summary>
        public static void Destroy(GameObject go) { Object.Destroy(go); }
        /// <summary>
        /// These three do nothing here, whereas Unity destroys the view's or player's networked
        /// objects and removes buffered RPCs.
        /// </summary>
        public static void Destroy(NetworkViewID id) { }
        public static void DestroyPlayerObjects(NetworkPlayer p) { }
        public static void RemoveRPCs(NetworkPlayer p) { }
        /// <summary>
        /// Plain frame time here, not Unity's network time synchronized with the server.
        /// </summary>
        public static double time { get { return Time.time; } }
    }

    /// <summary>
    /// Registration and host lists stay in this process's memory, whereas Unity talks to a master
    /// server at ipAddress and port.
    /// </summary>
    public static class MasterServer
    {
        static readonly List<HostData> registered = new List<HostData>();
        static HostData[] received = new HostData[0];
        static HostData mine;
        public static int updateRate;
        public static string ipAddress = "127.0.0.1";
        public static int port = 23466;

        internal static void Reset() { registered.Clear(); received = new HostData[0]; mine = null; }
        static void Tell(MasterServerEvent e)
        {
            Network.Later(() => Host.SendAll("OnMasterServerEvent", e));
        }
        public static void RegisterHost(string gameType, string gameName, string comment = "")
        {
            if (mine == null) { mine = new HostData(); registered.Add(mine); }
            mine.gameType = gameType; mine.gameName = gameName; mine.comment = comment;
            mine.connectedPlayers = Network.connections.Length + 1; mine.playerLimit = Network.maxConnections + 1;
            Tell(MasterServerEvent.RegistrationSucceeded);
        }
        public static void UnregisterHost() { registered.Remove(mine); mine = null; }
        public static void RequestHostList(string gameType)
        {
            received = registered.Where(h => h.gameType == gameType).ToArray();
            Tell(MasterServerEvent.HostListReceived);
        }
        public static HostData[] PollHostList() { return received; }
        public static void ClearHostList() { received = new HostData[0]; }
        /// <summary>Host side: a host registered by another peer.</summary>
        public static void AddHost(HostData h) { registered.Add(h); }
    }
}
