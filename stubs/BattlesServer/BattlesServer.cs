// Stand-in for the game's battles (matchmaking) server, which can't be had: a TCP server on
// 127.0.0.1 speaking what the game's BattlesClient speaks (whole JSON messages, encoded by the
// game's RC4 under a shared key, one RC4 per direction and connection). A connection's first
// message must be a verify message whose tokens the game-server stand-in accepts, else it is
// closed. It keeps the verified players, sends each the counts whenever they change and every few
// seconds, answers each join, after the queue time of its settings, with the battle server of its
// settings (the game's own program in server mode, which the host runs) and drops a player from
// the queue or battle on leave or disconnect. Told (SendChat, or a line typed into it when it runs
// on its own), it sends every player a chat message as the server's chat would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

public class BattlesServer
{
	/// The game's BattlesMessageType numbers.
	const int Verify = 0, Status = 1, Join = 2, Leave = 3, Chat = 4;

	/// Settings, each also a command-line option of the same name (--port 7000 …).
	public class Settings
	{
		public int port = 7000;
		/// The RC4 key, the game's BattlesClient.key.
		public string key = "local-battles-key";
		/// The game-server stand-in that knows the players' tokens.
		public string gameServer = "http://127.0.0.1:8080";
		/// The battle server a join is sent to.
		public string battleHost = "127.0.0.1";
		public int battlePort = 7777;
		public string map = "damaged-station";
		/// How long a join waits in the queue for its battle before it is answered.
		public double queueSeconds = 1;
		/// How often every player is also sent the counts when nothing changes.
		public double statusSeconds = 5;
	}

	enum Place { Online, Queue, Battle }

	class Player
	{
		public TcpClient client;
		public RC4 encoder;
		public Place place;
		public int joins;
	}

	static readonly HttpClient s_http = new HttpClient();

	readonly Settings m_settings;
	readonly List<Player> m_players = new List<Player>();
	TcpListener m_listener;
	Timer m_statusTimer;

	public int port { get; private set; }

	BattlesServer(Settings settings) { m_settings = settings; }

	/// Starts on 127.0.0.1 at the settings' port (0: a free one, then read port).
	public static BattlesServer Start(Settings settings)
	{
		BattlesServer server = new BattlesServer(settings);
		server.m_listener = new TcpListener(IPAddress.Loopback, settings.port);
		server.m_listener.Start();
		server.port = ((IPEndPoint)server.m_listener.LocalEndpoint).Port;
		new Thread(server.Accept) { IsBackground = true }.Start();
		TimeSpan every = TimeSpan.FromSeconds(settings.statusSeconds);
		server.m_statusTimer = new Timer(state => { lock (server.m_players) { server.SendStatus(); } }, null, every, every);
		Console.WriteLine("battles server stand-in on 127.0.0.1:" + server.port);
		return server;
	}

	public void Stop()
	{
		m_listener.Stop();
		m_statusTimer.Dispose();
		lock (m_players) {
			foreach (Player player in m_players) {
				player.client.Close();
			}
		}
	}

	/// Sends every connected player a chat message.
	public void SendChat(string message)
	{
		lock (m_players) {
			foreach (Player player in m_players) {
				Send(player, new { messageType = Chat, message });
			}
		}
	}

	public static void Main(string[] args)
	{
		Settings settings = new Settings();
		for (int i = 0; i + 1 < args.Length; i += 2) {
			System.Reflection.FieldInfo f = typeof(Settings).GetField(args[i].TrimStart('-'));
			f.SetValue(settings, Convert.ChangeType(args[i + 1], f.FieldType, System.Globalization.CultureInfo.InvariantCulture));
		}
		BattlesServer server = Start(settings);
		for (string line; (line = Console.ReadLine()) != null; ) {
			server.SendChat(line);
		}
		Thread.Sleep(Timeout.Infinite);
	}

	void Accept()
	{
		try {
			while (true) {
				TcpClient client = m_listener.AcceptTcpClient();
				new Thread(() => Serve(client)) { IsBackground = true }.Start();
			}
		} catch (SocketException) {
			// stopped
		}
	}

	/// Reads one connection's chunks, splits them into whole JSON objects and handles each.
	void Serve(TcpClient client)
	{
		Player player = null;
		RC4 decoder = new RC4(Encoding.UTF8.GetBytes(m_settings.key));
		List<byte> received = new List<byte>();
		byte[] buffer = new byte[65536];
		try {
			for (int n; (n = client.GetStream().Read(buffer, 0, buffer.Length)) > 0; ) {
				received.AddRange(decoder.Decode(buffer, n));
				foreach (JsonNode message in Split(received)) {
					int type = (int)message["messageType"];
					if (player == null) {
						if (type != Verify || !Verified(message)) {
							return;
						}
						player = new Player { client = client, encoder = new RC4(Encoding.UTF8.GetBytes(m_settings.key)) };
						lock (m_players) {
							m_players.Add(player);
							SendStatus();
						}
					} else if (type == Join) {
						lock (m_players) {
							Move(player, Place.Queue);
							Answer(player, ++player.joins);
						}
					} else if (type == Leave) {
						lock (m_players) {
							Move(player, Place.Online);
						}
					}
				}
			}
		} catch (Exception e) {
			Console.WriteLine("battles server stand-in: connection dropped - " + e.Message);
		} finally {
			client.Close();
			if (player != null) {
				lock (m_players) {
					m_players.Remove(player);
					SendStatus();
				}
			}
		}
	}

	/// The tokens and version are good when the game-server stand-in serves the character on them.
	bool Verified(JsonNode message)
	{
		HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, m_settings.gameServer + "/character");
		request.Headers.Add("access-token", (string)message["accessToken"]);
		request.Headers.Add("verification-token", (string)message["verifyToken"]);
		request.Headers.Add("version", (string)message["version"]);
		return s_http.Send(request).IsSuccessStatusCode;
	}

	/// After the queue time, sends a player still queued on the same join to the battle server.
	async void Answer(Player player, int join)
	{
		await System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(m_settings.queueSeconds));
		lock (m_players) {
			if (player.place == Place.Queue && player.joins == join && m_players.Contains(player)) {
				Send(player, new { messageType = Join, host = m_settings.battleHost, port = m_settings.battlePort, map = m_settings.map });
				Move(player, Place.Battle);
			}
		}
	}

	void Move(Player player, Place place)
	{
		if (player.place != place) {
			player.place = place;
			SendStatus();
		}
	}

	void SendStatus()
	{
		int inBattles = m_players.Count(p => p.place == Place.Battle);
		object status = new {
			messageType = Status,
			playersOnline = m_players.Count,
			playersInQueue = m_players.Count(p => p.place == Place.Queue),
			playersInBattles = inBattles,
			battlesOnline = inBattles > 0 ? 1 : 0
		};
		foreach (Player player in m_players) {
			Send(player, status);
		}
	}

	static void Send(Player player, object message)
	{
		byte[] data = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(message));
		try {
			player.client.GetStream().Write(player.encoder.Encode(data, data.Length));
		} catch (Exception) {
			// its reader drops it
		}
	}

	/// Takes the whole top-level JSON objects off the front of the bytes.
	static List<JsonNode> Split(List<byte> received)
	{
		List<JsonNode> messages = new List<JsonNode>();
		int depth = 0, start = 0;
		bool inString = false, escaped = false;
		for (int i = 0; i < received.Count; i++) {
			char c = (char)received[i];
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
				messages.Add(JsonNode.Parse(received.GetRange(start, i + 1 - start).ToArray()));
				start = i + 1;
			}
		}
		received.RemoveRange(0, start);
		return messages;
	}
}
