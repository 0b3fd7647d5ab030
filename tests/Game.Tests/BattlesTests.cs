using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class BattlesTests
{
	const string Key = "test-battles-key";

	static BattlesClient Lay(int port)
	{
		// Without this dispatcher, the client's socket events would never be raised on the frame
		// loop.
		new GameObject("dispatcher").AddComponent<UnityMainThreadDispatcher>();
		BattlesClient client = new GameObject("battles-client").AddComponent<BattlesClient>();
		client.host = "127.0.0.1";
		client.port = port;
		client.key = Key;
		return client;
	}

	static UIDynamicDescriptionLoader Label()
	{
		GameObject label = new GameObject("label");
		label.AddComponent<Text>();
		UIDynamicDescriptionLoader loader = label.AddComponent<UIDynamicDescriptionLoader>();
		loader.descriptionCode = "players";
		return loader;
	}

	[Fact]
	public void SignedInPlayerIsCountedJoinsTheBattleServerOfTheSettingsAndLeaves()
	{
		Play.Reset();
		GameServer game = GameServer.Start(new GameServer.Settings { port = 0 });
		// The client must end up on battlePort 7801 with this map. A queue of 0.5 seconds lets the
		// match form within the test's wait.
		BattlesServer battles = BattlesServer.Start(new BattlesServer.Settings { port = 0, key = Key, gameServer = "http://127.0.0.1:" + game.port, battlePort = 7801, map = "federal-logistic", queueSeconds = 0.5 });
		List<BattlesStatusMessage> statuses = new List<BattlesStatusMessage>();
		Action<BattlesStatusMessage> onStatus = statuses.Add;
		BattlesClient.statusEvent += onStatus;
		// The 4 ms sleep each frame gives the servers' background threads time to work; each wait
		// is capped at 30 seconds.
		Func<Func<bool>, bool> until = condition => Play.Until(() => { System.Threading.Thread.Sleep(4); return condition(); }, 30f);
		try {
			// The client as it starts: past the tutorial, signed in as a guest, then the hangar.
			PlayerPrefs.SetString("tutorial", "true");
			GameObject application = new GameObject("application");
			application.AddComponent<GameNetworking>();
			application.AddComponent<ApplicationManager>().isGuest = true;
			application.AddComponent<BackendManager>().host = "http://127.0.0.1:" + game.port;
			application.AddComponent<UserManager>().notificationId = "battles-test";
			application.AddComponent<ResourceManager>();
			application.AddComponent<GoogleServiceManager>();
			application.AddComponent<CanvasGroup>().alpha = 0f;
			application.AddComponent<UIGlobalScreenFade>();
			BattlesClient client = Lay(battles.port);
			Assert.True(until(() => SceneManager.GetActiveScene().name == "start-screen"));
			bool signedIn = false;
			// Any failure during sign-in throws and fails the test.
			BackendManager.ServerSideAuthentication(e => throw e, () => BackendManager.FetchFullCharacterData(e => throw e, character => signedIn = true));
			Assert.True(until(() => signedIn));

			GameObject window = new GameObject("game-search-window");
			window.AddComponent<CanvasGroup>().alpha = 0f;
			UIGameSearchWindow search = window.AddComponent<UIGameSearchWindow>();
			search.rankLabel = Label();
			search.playersOnlineLabel = Label();
			search.battlesOnlineLabel = Label();
			search.playersInBattlesLabel = Label();
			search.playersInQeueLabel = Label();
			Placeholders.Fill(window);
			client.Connect();
			// The first status comes on connect and counts this client alone.
			Assert.True(until(() => statuses.Count == 1));
			Assert.Equal(1, statuses[0].playersOnline);
			Assert.EndsWith(">1</color>", search.playersOnlineLabel.currentText.text);

			search.Search();
			Assert.True(until(() => NetworkManager.singleton.networkPort == 7801));
			Assert.Equal("127.0.0.1", NetworkManager.singleton.networkAddress);
			Assert.Equal("federal-logistic", ApplicationManager.currentMap);
			// The three statuses are connect, queued and in battle, as the arrays below show.
			Assert.True(until(() => statuses.Count == 3));
			Assert.Equal(new[] { 0, 1, 0 }, statuses.ConvertAll(s => s.playersInQueue));
			Assert.Equal(new[] { 0, 0, 1 }, statuses.ConvertAll(s => s.playersInBattles));

			BattlesClient.Instance.Leave();
			Assert.True(until(() => statuses.Count == 4));
			Assert.Equal(1, statuses[3].playersOnline);
			// After leaving, the player is still online, but nothing is queued or in battle.
			Assert.Equal(0, statuses[3].playersInQueue + statuses[3].playersInBattles + statuses[3].battlesOnline);
		} finally {
			BattlesClient.statusEvent -= onStatus;
			battles.Stop();
			game.Stop();
			// The link's end goes through the dispatcher before the next test resets the world.
			Play.Until(() => BattlesClient.Instance == null || !BattlesClient.Instance.Connected, 30f);
		}
	}

	[Fact]
	public void ChunksAreSplitIntoWholeMessagesEachDispatchedOnce()
	{
		Play.Reset();
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		BattlesClient client = Lay(((IPEndPoint)listener.LocalEndpoint).Port);
		BackendManager.SetAuth(new HttpAuth("token"));
		List<BattlesStatusMessage> statuses = new List<BattlesStatusMessage>();
		List<BattlesJoinMessage> joins = new List<BattlesJoinMessage>();
		List<bool> connects = new List<bool>();
		Action<BattlesStatusMessage> onStatus = statuses.Add;
		Action<bool> onConnect = connects.Add;
		BattlesClient.statusEvent += onStatus;
		BattlesClient.connectEvent += onConnect;
		try {
			client.Connect();
			using (TcpClient server = listener.AcceptTcpClient()) {
				Assert.True(Play.Until(() => connects.Count == 1, 30f));
				client.Join(joins.Add);
				// RC4 is a stream cipher, so one encoder must carry its state across all the
				// chunks. A new one per chunk would restart the keystream and no longer match the
				// client's decoder.
				RC4 encoder = new RC4(Encoding.UTF8.GetBytes(Key));
				Func<string, byte[]> encode = json => encoder.Encode(Encoding.UTF8.GetBytes(json), Encoding.UTF8.GetByteCount(json));
				string status = "{\"messageType\":1,\"playersOnline\":3,\"playersInQueue\":1}";
				// The message is cut at 20 characters, so no status may be dispatched until the
				// rest arrives.
				server.GetStream().Write(encode(status.Substring(0, 20)));
				// The pause gives an early dispatch of half a message time to show up.
				Play.Until(() => false, 0.2f);
				Assert.Empty(statuses);
				server.GetStream().Write(encode(status.Substring(20)));
				Assert.True(Play.Until(() => statuses.Count == 1, 30f));
				// Two messages come in one chunk, and the map string holds braces and an escaped
				// quote. The split must therefore follow JSON strings rather than count braces.
				server.GetStream().Write(encode("{\"messageType\":2,\"host\":\"127.0.0.1\",\"port\":7801,\"map\":\"a}\\\"{b\"}{\"messageType\":1,\"playersOnline\":4}"));
				Assert.True(Play.Until(() => statuses.Count == 2 && joins.Count == 1, 30f));
				// The pause lets a duplicate dispatch show up before the counts are checked.
				Play.Until(() => false, 0.2f);
				Assert.Equal(new[] { 3, 4 }, statuses.ConvertAll(s => s.playersOnline));
				Assert.Equal(1, statuses[0].playersInQueue);
				Assert.Equal("a}\"{b", Assert.Single(joins).map);
			}
			// The dropped link is reported too.
			Assert.True(Play.Until(() => connects.Count == 2, 30f));
			Assert.Equal(new[] { true, false }, connects);
		} finally {
			BattlesClient.statusEvent -= onStatus;
			BattlesClient.connectEvent -= onConnect;
			listener.Stop();
		}
	}

	/// A link connected again after a disconnect sends the server only what it is given.
	[Fact]
	public void ALinkConnectedAgainSendsOnlyItsOwnData()
	{
		Play.Reset();
		new GameObject("dispatcher").AddComponent<UnityMainThreadDispatcher>();
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		AsyncTCPConnection connection = new AsyncTCPConnection();
		int connects = 0, disconnects = 0;
		connection.connectEvent += () => connects++;
		connection.disconnectEvent += () => disconnects++;
		try {
			connection.Connect("127.0.0.1", port);
			using (TcpClient first = listener.AcceptTcpClient()) {
				Assert.True(Play.Until(() => connects == 1, 30f));
				connection.Disconnect();
				// The closed link's receive ends (a second disconnect) before the link connects again.
				Assert.True(Play.Until(() => disconnects == 2, 30f));
				connection.Connect("127.0.0.1", port);
			}
			using (TcpClient second = listener.AcceptTcpClient()) {
				Assert.True(Play.Until(() => connects == 2, 30f));
				// Only these three bytes may arrive; anything left over from the first link would
				// be read ahead of them.
				connection.Send(new byte[] { 1, 2, 3 });
				byte[] received = new byte[3];
				second.GetStream().ReadExactly(received);
				Assert.Equal(new byte[] { 1, 2, 3 }, received);
			}
		} finally {
			connection.Disconnect();
			listener.Stop();
		}
	}

	[Fact]
	public void RefusedConnectionRaisesConnectEventFalse()
	{
		Play.Reset();
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		// Once the listener stops, nothing listens on the port, so the connect is refused.
		listener.Stop();
		BattlesClient client = Lay(port);
		List<bool> connects = new List<bool>();
		Action<bool> onConnect = connects.Add;
		BattlesClient.connectEvent += onConnect;
		try {
			bool? result = null;
			client.Connect(connected => result = connected);
			Assert.True(Play.Until(() => result.HasValue, 30f));
			Assert.False(result.Value);
			// The callback and the static event each report false exactly once.
			Assert.Equal(new[] { false }, connects);
		} finally {
			BattlesClient.connectEvent -= onConnect;
		}
	}
}
