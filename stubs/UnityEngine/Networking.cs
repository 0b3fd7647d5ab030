// Stand-in for the Unity engine's high-level networking (UnityEngine.Networking) in one process:
// a host is a server plus its own local client, with no transport between machines. Messages go
// through a real binary round trip (NetworkWriter to NetworkReader) straight to the other end's
// handler; the client copy of a spawned object is the server's object itself, so a ClientRpc
// message reaches the delegate registered for its hash on that object. A client started to an
// address where no host runs in this process is refused: OnClientDisconnect follows a frame later.
// A plain stand-in written from the game's calls, not Unity itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine.Networking
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SyncVarAttribute : Attribute
	{
		public string hook;
	}

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class CommandAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ClientRpcAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ServerCallbackAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class NetworkSettingsAttribute : Attribute
	{
		public int channel;
		public float sendInterval = 0.1f;
	}

	/// Settings the game gives the transport; one process has no transport, so they are only kept.
	public class ConnectionConfig
	{
		public bool IsAcksLong;
		public ushort MaxSentMessageQueueSize;
		public byte MaxCombinedReliableMessageCount;
		public byte NetworkDropThreshold;
		public byte OverflowDropThreshold;
	}

	public enum ReactorModel { SelectReactor, FixRateReactor }

	public class GlobalConfig
	{
		public ushort MaxPacketSize;
		public ushort ReactorMaximumReceivedMessages;
		public ushort ReactorMaximumSentMessages;
		public ReactorModel ReactorModel;
		public uint ThreadAwakeTimeout;
	}

	[Serializable]
	public struct NetworkInstanceId
	{
		internal readonly uint m_value;

		internal NetworkInstanceId(uint value) { m_value = value; }

		public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) { return a.m_value == b.m_value; }
		public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) { return a.m_value != b.m_value; }
		public override bool Equals(object obj) { return obj is NetworkInstanceId && this == (NetworkInstanceId)obj; }
		public override int GetHashCode() { return (int)m_value; }
	}

	[Serializable]
	public struct NetworkHash128
	{
		internal ulong m_high;
		internal ulong m_low;

		/// 32 hex digits, right-aligned; any other character counts as 0.
		public static NetworkHash128 Parse(string text)
		{
			NetworkHash128 hash = new NetworkHash128();
			foreach (char c in text.PadLeft(32, '0').Substring(0, 32)) {
				hash.m_high = hash.m_high << 4 | hash.m_low >> 60;
				hash.m_low = hash.m_low << 4 | (uint)(Uri.IsHexDigit(c) ? Uri.FromHex(c) : 0);
			}
			return hash;
		}
	}

	public class NetworkWriter
	{
		readonly MemoryStream m_stream = new MemoryStream();
		readonly BinaryWriter m_writer;

		public NetworkWriter() { m_writer = new BinaryWriter(m_stream, Encoding.UTF8); }

		public byte[] ToArray()
		{
			m_writer.Flush();
			return m_stream.ToArray();
		}

		public void Write(short value) { m_writer.Write(value); }
		public void Write(ushort value) { m_writer.Write(value); }
		public void Write(bool value) { m_writer.Write(value); }
		public void Write(float value) { m_writer.Write(value); }
		/// A null string goes as an empty one.
		public void Write(string value) { m_writer.Write(value ?? ""); }
		public void Write(Vector3 value) { Write(value.x); Write(value.y); Write(value.z); }
		public void Write(NetworkInstanceId value) { WritePackedUInt32(value.m_value); }

		public void Write(NetworkHash128 value)
		{
			m_writer.Write(value.m_high);
			m_writer.Write(value.m_low);
		}

		/// Seven bits a byte, so small values take one byte.
		public void WritePackedUInt32(uint value) { m_writer.Write7BitEncodedInt((int)value); }

		/// A field of a message that declares no serializer: strings and ints here, the game's own
		/// types by the weaver's _Write<Type>_None / _WriteArray<Type>_None of their assembly.
		internal void WriteField(Type type, object value)
		{
			if (type == typeof(string)) {
				Write((string)value);
			} else if (type == typeof(int)) {
				WritePackedUInt32((uint)(int)value);
			} else {
				NetworkReader.Generated("_Write", type).Invoke(null, new object[] { this, value });
			}
		}
	}

	public class NetworkReader
	{
		readonly BinaryReader m_reader;

		public NetworkReader(byte[] buffer) { m_reader = new BinaryReader(new MemoryStream(buffer), Encoding.UTF8); }

		public short ReadInt16() { return m_reader.ReadInt16(); }
		public ushort ReadUInt16() { return m_reader.ReadUInt16(); }
		public bool ReadBoolean() { return m_reader.ReadBoolean(); }
		public float ReadSingle() { return m_reader.ReadSingle(); }
		public string ReadString() { return m_reader.ReadString(); }
		public Vector3 ReadVector3() { return new Vector3(ReadSingle(), ReadSingle(), ReadSingle()); }
		public NetworkInstanceId ReadNetworkId() { return new NetworkInstanceId(ReadPackedUInt32()); }
		public NetworkHash128 ReadNetworkHash128() { return new NetworkHash128 { m_high = m_reader.ReadUInt64(), m_low = m_reader.ReadUInt64() }; }
		public uint ReadPackedUInt32() { return (uint)m_reader.Read7BitEncodedInt(); }

		public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
		{
			TMsg msg = new TMsg();
			msg.Deserialize(this);
			return msg;
		}

		internal object ReadField(Type type)
		{
			if (type == typeof(string)) {
				return ReadString();
			}
			if (type == typeof(int)) {
				return (int)ReadPackedUInt32();
			}
			return Generated("_Read", type).Invoke(null, new object[] { this });
		}

		internal static MethodInfo Generated(string prefix, Type type)
		{
			Type element = type.IsArray ? type.GetElementType() : type;
			string name = prefix + (type.IsArray ? "Array" : "") + element.Name + "_None";
			return element.Assembly.GetType("Unity.GeneratedNetworkCode", true).GetMethod(name);
		}
	}

	public abstract class MessageBase
	{
		/// Stands in for the serializer the weaver writes into a message that declares none: its
		/// public fields in order.
		public virtual void Serialize(NetworkWriter writer)
		{
			foreach (FieldInfo f in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
				writer.WriteField(f.FieldType, f.GetValue(this));
			}
		}

		public virtual void Deserialize(NetworkReader reader)
		{
			foreach (FieldInfo f in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
				f.SetValue(this, reader.ReadField(f.FieldType));
			}
		}
	}

	public class NetworkMessage
	{
		public short msgType;
		public NetworkConnection conn;
		public NetworkReader reader;

		public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new() { return reader.ReadMessage<TMsg>(); }
	}

	public delegate void NetworkMessageDelegate(NetworkMessage netMsg);
	public delegate GameObject SpawnDelegate(Vector3 position, NetworkHash128 assetId);
	public delegate void UnSpawnDelegate(GameObject spawned);

	/// One end of a connection; what it sends goes to the handlers of the other end.
	public class NetworkConnection
	{
		public int connectionId;
		internal Dictionary<short, NetworkMessageDelegate> m_handlers;
		internal NetworkConnection m_peer;

		public bool Send(short msgType, MessageBase msg)
		{
			NetworkWriter writer = new NetworkWriter();
			msg.Serialize(writer);
			NetworkMessageDelegate handler;
			if (m_peer == null || !m_peer.m_handlers.TryGetValue(msgType, out handler)) {
				Debug.LogError("Unknown message ID " + msgType + " connId:" + connectionId);
				return false;
			}
			handler(new NetworkMessage { msgType = msgType, conn = m_peer, reader = new NetworkReader(writer.ToArray()) });
			return true;
		}

		/// Ends the connection for both ends: the server and the client are told, as after a drop.
		public void Disconnect()
		{
			NetworkConnection peer = m_peer;
			if (peer == null) {
				return;
			}
			m_peer = peer.m_peer = null;
			NetworkConnection server = m_handlers == NetworkServer.s_handlers ? this : peer;
			NetworkServer.s_connections.Remove(server);
			NetworkManager.singleton.OnServerDisconnect(server);
			NetworkManager.singleton.OnClientDisconnect(server == this ? peer : this);
		}
	}

	public class NetworkClient
	{
		public static bool active { get; internal set; }

		public NetworkConnection connection = new NetworkConnection();

		public NetworkClient() { connection.m_handlers = new Dictionary<short, NetworkMessageDelegate>(); }

		public void RegisterHandler(short msgType, NetworkMessageDelegate handler) { connection.m_handlers[msgType] = handler; }
	}

	public static class NetworkServer
	{
		internal static readonly Dictionary<short, NetworkMessageDelegate> s_handlers = new Dictionary<short, NetworkMessageDelegate>();
		internal static readonly List<NetworkConnection> s_connections = new List<NetworkConnection>();
		static readonly Dictionary<NetworkInstanceId, GameObject> s_objects = new Dictionary<NetworkInstanceId, GameObject>();
		static uint s_lastNetId;
		internal static int s_port;

		static NetworkServer() { Engine.reset += Reset; }

		public static bool active { get; private set; }
		public static ReadOnlyCollection<NetworkConnection> connections { get { return s_connections.AsReadOnly(); } }

		internal static void Listen(int port)
		{
			active = true;
			s_port = port;
		}

		/// Stops the server and forgets its handlers, connections and objects; the local client too.
		internal static void Reset()
		{
			active = false;
			NetworkClient.active = false;
			s_handlers.Clear();
			s_connections.Clear();
			s_objects.Clear();
		}

		public static void RegisterHandler(short msgType, NetworkMessageDelegate handler) { s_handlers[msgType] = handler; }

		public static GameObject FindLocalObject(NetworkInstanceId netId)
		{
			GameObject go;
			return s_objects.TryGetValue(netId, out go) && go != null ? go : null;
		}

		public static void Spawn(GameObject obj) { Spawn(obj, obj.GetComponent<NetworkIdentity>().m_assetId); }

		/// Gives the object a netId and starts it on the server, then on the local client, which
		/// shares it.
		public static void Spawn(GameObject obj, NetworkHash128 assetId)
		{
			NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
			if (!active) {
				Debug.LogError("SpawnObject for " + obj.name + ", NetworkServer is not active. Cannot spawn objects without an active server.");
				return;
			}
			if (s_objects.ContainsKey(identity.m_netId)) {
				return;
			}
			identity.m_assetId = assetId;
			identity.m_netId = new NetworkInstanceId(++s_lastNetId);
			identity.m_isServer = true;
			s_objects[identity.m_netId] = obj;
			foreach (NetworkBehaviour b in obj.GetComponents<NetworkBehaviour>()) {
				b.OnStartServer();
			}
			if (NetworkClient.active) {
				foreach (NetworkBehaviour b in obj.GetComponents<NetworkBehaviour>()) {
					b.OnStartClient();
				}
			}
		}

		/// Spawns every object of the scene that has a NetworkIdentity and is not spawned yet.
		public static void SpawnObjects()
		{
			foreach (GameObject go in Engine.Live()) {
				if (go.GetComponent<NetworkIdentity>() != null) {
					Spawn(go);
				}
			}
		}

		/// The object stays, no longer networked.
		public static void UnSpawn(GameObject obj)
		{
			NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
			s_objects.Remove(identity.m_netId);
			identity.m_netId = new NetworkInstanceId();
			identity.m_isServer = identity.m_isLocalPlayer = false;
			identity.m_connectionToClient = null;
		}

		/// Every connection in this process is the local client's, so the object becomes its local
		/// player.
		public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId, NetworkHash128 assetId)
		{
			NetworkIdentity identity = player.GetComponent<NetworkIdentity>();
			identity.m_connectionToClient = conn;
			Spawn(player, assetId);
			identity.m_isLocalPlayer = true;
			foreach (NetworkBehaviour b in player.GetComponents<NetworkBehaviour>()) {
				b.OnStartLocalPlayer();
			}
			return true;
		}

		/// The old player object is left as it is.
		public static bool ReplacePlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId, NetworkHash128 assetId)
		{
			return AddPlayerForConnection(conn, player, playerControllerId, assetId);
		}

		internal static void DestroyPlayersForConnection(NetworkConnection conn)
		{
			foreach (GameObject go in new List<GameObject>(s_objects.Values)) {
				if (go != null && go.GetComponent<NetworkIdentity>().m_connectionToClient == conn) {
					UnSpawn(go);
					Object.Destroy(go);
				}
			}
		}
	}

	public static class ClientScene
	{
		/// Nothing to get ready for: the host's objects are already the client's.
		public static bool Ready(NetworkConnection conn) { return true; }

		/// The extra message goes to the server's OnServerAddPlayer as bytes.
		public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId, MessageBase extraMessage)
		{
			NetworkWriter writer = new NetworkWriter();
			extraMessage.Serialize(writer);
			NetworkManager.singleton.OnServerAddPlayer(readyConn.m_peer, playerControllerId, new NetworkReader(writer.ToArray()));
			return true;
		}

		/// In one process the client copy of a spawned object is the server's own, so no spawn
		/// handler is ever asked for one.
		public static void RegisterSpawnHandler(NetworkHash128 assetId, SpawnDelegate spawnHandler, UnSpawnDelegate unspawnHandler) { }

		public static GameObject FindLocalObject(NetworkInstanceId netId) { return NetworkClient.active ? NetworkServer.FindLocalObject(netId) : null; }
	}

	public static class NetworkCRC
	{
		/// The script table only lets peers check that they agree; one process has one side.
		public static void RegisterBehaviour(string name, int channel) { }
	}

	public sealed class NetworkIdentity : MonoBehaviour
	{
		internal NetworkHash128 m_assetId;
		[NonSerialized] internal NetworkInstanceId m_netId;
		[NonSerialized] internal bool m_isServer;
		[NonSerialized] internal bool m_isLocalPlayer;
		[NonSerialized] internal NetworkConnection m_connectionToClient;

		public NetworkInstanceId netId { get { return m_netId; } }
		public NetworkHash128 assetId { get { return m_assetId; } }
		public bool isServer { get { return m_isServer && NetworkServer.active; } }
		public bool isLocalPlayer { get { return m_isLocalPlayer; } }
		public NetworkConnection connectionToClient { get { return m_connectionToClient; } }
	}

	[RequireComponent(typeof(NetworkIdentity))]
	public class NetworkBehaviour : MonoBehaviour
	{
		public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);

		static readonly Dictionary<int, KeyValuePair<Type, CmdDelegate>> s_rpcs = new Dictionary<int, KeyValuePair<Type, CmdDelegate>>();

		[NonSerialized] uint m_syncVarDirtyBits;

		NetworkIdentity identity { get { return GetComponent<NetworkIdentity>(); } }

		public bool isServer { get { return identity.isServer; } }
		public bool isLocalPlayer { get { return identity.isLocalPlayer; } }
		public NetworkInstanceId netId { get { return identity.netId; } }
		public NetworkConnection connectionToClient { get { return identity.connectionToClient; } }
		protected uint syncVarDirtyBits { get { return m_syncVarDirtyBits; } }

		public virtual void OnStartServer() { }
		public virtual void OnStartClient() { }
		public virtual void OnStartLocalPlayer() { }
		public virtual bool OnSerialize(NetworkWriter writer, bool initialState) { return false; }
		public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }

		/// The class's [NetworkSettings] sendInterval.
		public virtual float GetNetworkSendInterval()
		{
			NetworkSettingsAttribute settings = (NetworkSettingsAttribute)Attribute.GetCustomAttribute(GetType(), typeof(NetworkSettingsAttribute));
			return settings == null ? 0.1f : settings.sendInterval;
		}

		protected void SetSyncVar<T>(T value, ref T fieldValue, uint dirtyBit)
		{
			if (!EqualityComparer<T>.Default.Equals(value, fieldValue)) {
				m_syncVarDirtyBits |= dirtyBit;
				fieldValue = value;
			}
		}

		protected static void RegisterRpcDelegate(Type invokeClass, int cmdHash, CmdDelegate func)
		{
			s_rpcs[cmdHash] = new KeyValuePair<Type, CmdDelegate>(invokeClass, func);
		}

		/// Reads the message's header (size, message type, RPC hash, netId) and hands the rest to
		/// the delegate registered for the hash, on the local client's copy of the object.
		protected void SendRPCInternal(NetworkWriter writer, int channelId, string rpcName)
		{
			if (!isServer) {
				Debug.LogWarning("ClientRpc call on un-spawned object " + name);
				return;
			}
			if (!NetworkClient.active) {
				return;
			}
			NetworkReader reader = new NetworkReader(writer.ToArray());
			reader.ReadInt16();
			reader.ReadInt16();
			KeyValuePair<Type, CmdDelegate> rpc = s_rpcs[(int)reader.ReadPackedUInt32()];
			GameObject target = ClientScene.FindLocalObject(reader.ReadNetworkId());
			rpc.Value((NetworkBehaviour)target.GetComponent(rpc.Key), reader);
		}
	}

	public class NetworkManager : MonoBehaviour
	{
		public static NetworkManager singleton;

		public string networkAddress = "localhost";
		public int networkPort = 7777;
		public bool isNetworkActive;
		public NetworkClient client;
		public ConnectionConfig connectionConfig = new ConnectionConfig();
		public GlobalConfig globalConfig = new GlobalConfig();

		static NetworkManager() { Engine.reset += () => singleton = null; }

		void Awake() { singleton = this; }

		/// A server and its local client: OnStartServer, OnStartClient, then OnServerConnect and
		/// OnClientConnect for the host's own connection.
		public NetworkClient StartHost()
		{
			NetworkServer.Listen(networkPort);
			isNetworkActive = true;
			OnStartServer();
			StartLocalClient();
			ConnectLocal();
			return client;
		}

		public NetworkClient StartClient()
		{
			isNetworkActive = true;
			StartLocalClient();
			if (NetworkServer.active && NetworkServer.s_port == networkPort) {
				ConnectLocal();
			} else {
				StartCoroutine(Refuse(client));
			}
			return client;
		}

		void StartLocalClient()
		{
			client = new NetworkClient();
			NetworkClient.active = true;
			OnStartClient(client);
		}

		void ConnectLocal()
		{
			NetworkConnection server = new NetworkConnection { m_handlers = NetworkServer.s_handlers, m_peer = client.connection };
			client.connection.m_peer = server;
			NetworkServer.s_connections.Add(server);
			OnServerConnect(server);
			OnClientConnect(client.connection);
		}

		IEnumerator Refuse(NetworkClient refused)
		{
			yield return null;
			if (client == refused) {
				OnClientDisconnect(refused.connection);
			}
		}

		public void StopHost()
		{
			NetworkServer.Reset();
			StopClient();
		}

		public void StopClient()
		{
			isNetworkActive = false;
			NetworkClient.active = false;
			client = null;
		}

		public virtual void OnStartServer() { }
		public virtual void OnStartClient(NetworkClient client) { }
		public virtual void OnServerConnect(NetworkConnection conn) { }
		public virtual void OnClientConnect(NetworkConnection conn) { }
		public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId, NetworkReader extraMessageReader) { }
		public virtual void OnServerSceneChanged(string sceneName) { }
		public virtual void OnClientSceneChanged(NetworkConnection conn) { }

		/// The connection's player objects go with it.
		public virtual void OnServerDisconnect(NetworkConnection conn) { NetworkServer.DestroyPlayersForConnection(conn); }

		public virtual void OnClientDisconnect(NetworkConnection conn) { StopClient(); }
	}
}
