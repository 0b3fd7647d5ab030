using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The link to the battles (matchmaking) server, kept across scenes: whole JSON messages over
/// AsyncTCPConnection, RC4-encoded under the key shared with the server. Each direction keeps its
/// own RC4, new for each connection.
/// </summary>
public class BattlesClient : MonoBehaviour
{
	public static BattlesClient Instance;

	public static event Action<bool> connectEvent;
	public static event Action<BattlesStatusMessage> statusEvent;
	public static event Action<BattlesChatMessage> chatEvent;

	/// The battles server's IPv4 address and port, and the RC4 key it shares.
	public string host;
	public int port;
	public string key;

	public bool Connected { get { return m_connection != null && m_connection.Connected; } }

	private AsyncTCPConnection m_connection;
	private RC4 m_encoder;
	private RC4 m_decoder;
	private List<byte> m_received;
	private Action<bool> m_connectCallback;
	private Action<BattlesJoinMessage> m_joinCallback;

	void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void Connect()
	{
		Connect(null);
	}

	public void Connect(Action<bool> callback)
	{
		m_connectCallback = callback;
		m_encoder = new RC4(Encoding.UTF8.GetBytes(key));
		m_decoder = new RC4(Encoding.UTF8.GetBytes(key));
		m_received = new List<byte>();
		// Events of an earlier connection are dropped: its RC4 states are gone.
		AsyncTCPConnection connection = m_connection = new AsyncTCPConnection();
		connection.connectEvent += () => { if (connection == m_connection) OnConnect(); };
		connection.receiveEvent += (data) => { if (connection == m_connection) OnReceive(data); };
		connection.disconnectEvent += () => { if (connection == m_connection) OnConnectResult(false); };
		connection.Connect(host, port);
	}

	public void Join(Action<BattlesJoinMessage> callback)
	{
		m_joinCallback = callback;
		Send(new BattlesMessageBase { messageType = BattlesMessageType.Join });
	}

	public void Leave()
	{
		m_joinCallback = null;
		Send(new BattlesMessageBase { messageType = BattlesMessageType.Leave });
	}

	private void Send(BattlesMessageBase message)
	{
		// Leaving after the link dropped is called from the disconnect path; the server has already
		// dropped the player then.
		if (!Connected) {
			return;
		}
		byte[] data = message.ToByteArray();
		m_connection.Send(m_encoder.Encode(data, data.Length));
	}

	private void OnConnect()
	{
		Send(new BattlesVerifyMessage {
			messageType = BattlesMessageType.Verify,
			accessToken = BackendManager.auth.accessToken,
			verifyToken = BackendManager.auth.verifyToken,
			version = Application.version
		});
		OnConnectResult(true);
	}

	private void OnConnectResult(bool connected)
	{
		Debug.LogFormat("{0} {1} - {2}: connected to {3}:{4} - {5}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, host, port, connected);
		Action<bool> callback = m_connectCallback;
		m_connectCallback = null;
		if (callback != null) {
			callback(connected);
		}
		if (connectEvent != null) {
			connectEvent(connected);
		}
	}

	/// <summary>
	/// A chunk may end inside a message or hold several: each whole top-level JSON object is
	/// dispatched, the rest waits for the next chunk.
	/// </summary>
	private void OnReceive(byte[] data)
	{
		m_received.AddRange(m_decoder.Decode(data, data.Length));
		int depth = 0, start = 0;
		bool inString = false, escaped = false;
		List<string> messages = new List<string>();
		for (int i = 0; i < m_received.Count; i++) {
			char c = (char)m_received[i];
			if (escaped) {
				escaped = false;
			} else if (inString) {
				escaped = c == '\\';
				inString = c != '"';
			} else if (c == '"') {
				inString = true;
			} else if (c == '{') {
				depth++;
			} else if (c == '}' && --depth == 0) {
				messages.Add(Encoding.UTF8.GetString(m_received.GetRange(start, i + 1 - start).ToArray()));
				start = i + 1;
			}
		}
		m_received.RemoveRange(0, start);
		foreach (string json in messages) {
			Dispatch(json);
		}
	}

	private void Dispatch(string json)
	{
		switch (new BattlesMessageBase(json).messageType) {
			case BattlesMessageType.Status:
				if (statusEvent != null) {
					statusEvent(new BattlesStatusMessage(json));
				}
				break;
			case BattlesMessageType.Join:
				Action<BattlesJoinMessage> callback = m_joinCallback;
				m_joinCallback = null;
				if (callback != null) {
					callback(new BattlesJoinMessage(json));
				}
				break;
			case BattlesMessageType.Chat:
				if (chatEvent != null) {
					chatEvent(new BattlesChatMessage(json));
				}
				break;
		}
	}
}
