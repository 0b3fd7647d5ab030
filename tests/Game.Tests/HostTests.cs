using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class HostTests
{
	/// The start as the README runs it, on free ports: the host lays the first scene, the client
	/// goes to the start screen (the tutorial done), a typed command launches the game, which signs
	/// in as a guest and lands in the hangar with the player's data; a search joins the queue.
	[Fact]
	public void TheClientSignsInFromTheStartScreenLandsInTheHangarAndSearches()
	{
		Play.Reset();
		GameServer game = GameServer.Start(new GameServer.Settings { port = 0 });
		BattlesServer battles = BattlesServer.Start(new BattlesServer.Settings { port = 0, gameServer = "http://127.0.0.1:" + game.port, queueSeconds = 600 });
		try {
			Program.Settings settings = Program.Parse(new[] { "--gameServer", "http://127.0.0.1:" + game.port, "--battlesPort", battles.port.ToString(), "--prefs", PlayerPrefs.folder });
			PlayerPrefs.SetString("tutorial", "true");
			Scenes.LayFirstScene(settings);
			Assert.True(Play.Until(() => SceneManager.GetActiveScene().name == "start-screen", 5f));

			Program.Run("call ApplicationManager LaunchGame");
			UICharacterPanel panel = null;
			Assert.True(Play.UntilAnswered(() => (panel = Object.FindObjectOfType<UICharacterPanel>()) != null && panel.crLabel.currentText.text.EndsWith("150\u00a0000")));

			Assert.Equal(0f, Program.Run("call UIGameSearchWindow Search"));
			Assert.True(Play.UntilAnswered(() => Object.FindObjectOfType<UIGameSearchWindow>().playersInQeueLabel.currentText.text.EndsWith(">1</color>")));
		} finally {
			SceneManager.sceneLoaded -= Scenes.Lay;
			battles.Stop();
			Play.Until(() => !BattlesClient.Instance.Connected, 2f);
			game.Stop();
		}
	}
}
