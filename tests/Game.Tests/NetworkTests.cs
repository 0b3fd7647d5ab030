using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Xunit;

public class NetworkTests
{
	/// The game hosting itself on a first run: the host's own connection arrives and the players
	/// data its client sends reaches the server's handler. (A LevelManager ClientRpc in the weaver's
	/// CallRpc form ends every battle: BattleTests waits for RpcCompleteBattle.)
	[Fact]
	public void TheHostsClientIsHandledByTheServer()
	{
		Play.Reset();
		SpaceObject.spaceObjects.Clear();
		UnityAction<Scene, LoadSceneMode> lay = (scene, mode) => Scenes.LayMap(1);
		SceneManager.sceneLoaded += lay;
		try {
			PlayerTests.StartFirstRun();
			Assert.True(Play.Until(() => LevelManager.Instance != null && LevelManager.Instance.clientsInfo.Count > 0, 10f));
			Assert.True(NetworkServer.active);
			Assert.Equal(NetworkManager.singleton.client.connection.connectionId, NetworkServer.connections.Single(c => c != null).connectionId);
			ClientInfo player = LevelManager.Instance.clientsInfo.Values.Single();
			Assert.Equal(new[] { "pilot-id", "pilot" }, new[] { player.userId, player.userName });
		} finally {
			SceneManager.sceneLoaded -= lay;
		}
	}
}
