/*
 * Starts the client from its first-scene objects with the tutorial marked done, then checks the
 * bundled data and how notifications are kept. StartClient resets the world and PlayerPrefs and
 * steps frames, for up to 5 s of game time, until the active scene is the start screen. Each test
 * begins from that point.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
	/// The client's first-scene objects. ApplicationManager's own Start loads the bundled data and,
	/// with the tutorial done, goes on to the start screen.
	static ApplicationManager StartClient()
	{
		Play.Reset();
		PlayerPrefs.SetString("tutorial", "true");
		GameObject application = new GameObject("application");
		application.AddComponent<GameNetworking>();
		ApplicationManager manager = application.AddComponent<ApplicationManager>();
		application.AddComponent<ResourceManager>();
		application.AddComponent<GoogleServiceManager>();
		Assert.True(Play.Until(() => SceneManager.GetActiveScene().name == "start-screen", 5f));
		return manager;
	}

	[Fact]
	public void BundledDataGivesTextsInTheChosenLanguageRanksAndEveryNamedItem()
	{
		StartClient();
		// With no language chosen the texts come in Russian; setting lang to 2 and calling
		// Locale.Init again gives English.
		Assert.Equal("Ошибка", BackendManager.GetDescriptionByCode("error"));
		PlayerPrefs.SetInt("lang", 2);
		Locale.Init();
		Assert.Equal("Error", BackendManager.GetDescriptionByCode("error"));

		// Ranks go by score thresholds: 1999 is still rank 1, 2000 is rank 2, and a very large
		// score stays at rank 5.
		Assert.Equal("1", BackendManager.GetRank(1999).name);
		Assert.Equal("2", BackendManager.GetRank(2000).name);
		Assert.Equal("5", BackendManager.GetRank(1000000).name);

		Assert.Equal("empty-ship", BackendManager.GetShip("57bd489b595141bc305cf5a7").name);
		HttpShipset[][] presets = { AIShipFighter.firstRankShipConfig, AIShipFighter.secondRankShipConfig, AIShipFighter.thirdRankShipConfig, AIShipFighter.fourthRankShipConfig, AIShipFighter.fifthRankShipConfig };
		// Each preset's ship, fighter, physical model, modules and module types must resolve, so a
		// missing entry fails here on null.
		foreach (HttpShipset set in presets.SelectMany(p => p)) {
			HttpShip ship = BackendManager.GetShip(set.shipId);
			Assert.NotNull(BackendManager.GetShipFighter(ship.shipFighterId)._id);
			Assert.NotNull(BackendManager.GetShipPhysicalBasedModel(ship.shipPhysicalBasedModelId)._id);
			foreach (string id in set.weapons.Concat(set.subsystems)) {
				Assert.NotNull(BackendManager.GetModuleType(BackendManager.GetModule(id).moduleTypeId).name);
			}
		}
	}

	[Fact]
	public void NotificationOutsideTheHangarIsKeptForLater()
	{
		ApplicationManager manager = StartClient();
		OneSignal.Deliver(new Dictionary<string, object> { { "battleId", "b1" } }, false);
		Assert.Equal("b1", manager.scheduledTasks["battleId"]);
		// The first scene laid again: its manager goes at once and leaves the kept one the notifications.
		new GameObject("application").AddComponent<ApplicationManager>();
		OneSignal.Deliver(new Dictionary<string, object> { { "battleId", "b2" }, { "shop", "s1" } }, false);
		// The shop task is read from the first manager, which still got the second delivery.
		Assert.Equal("s1", manager.scheduledTasks["shop"]);
	}
}
