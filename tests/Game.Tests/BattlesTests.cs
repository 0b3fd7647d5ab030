using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

public class BattlesTests
{
	const string Key = "test-battles-key";

	static BattlesClient Lay(int port)
	{
		new GameObject("dispatcher").AddComponent<UnityMainThreadDispatcher>();
		BattlesClient client = new GameObject("battles-client").AddComponent<BattlesClient>();
		client.host = "127.0.0.1";
		client.port = port;
		client.key = Key;
		return client;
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
				RC4 encoder = new RC4(Encoding.UTF8.GetBytes(Key));
				Func<string, byte[]> encode = json => encoder.Encode(Encoding.UTF8.GetBytes(json), Encoding.UTF8.GetByteCount(json));
				string status = "{\"messageType\":1,\"playersOnline\":3,\"playersInQueue\":1}";
				server.GetStream().Write(encode(status.Substring(0, 20)));
				Play.Until(() => false, 0.2f);
				Assert.Empty(statuses);
				server.GetStream().Write(encode(status.Substring(20)));
				Assert.True(Play.Until(() => statuses.Count == 1, 30f));
				server.GetStream().Write(encode("{\"messageType\":2,\"host\":\"127.0.0.1\",\"port\":7801,\"map\":\"a}\\\"{b\"}{\"messageType\":1,\"playersOnline\":4}"));
				Assert.True(Play.Until(() => statuses.Count == 2 && joins.Count == 1, 30f));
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

	[Fact]
	public void RefusedConnectionRaisesConnectEventFalse()
	{
		Play.Reset();
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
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
			Assert.Equal(new[] { false }, connects);
		} finally {
			BattlesClient.connectEvent -= onConnect;
		}
	}
}
