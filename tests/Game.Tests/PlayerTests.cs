using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Xunit;

public class PlayerTests
{
	/// The training map as the host lays it, but without the tutorial mission, whose steps would
	/// block the controls.
	static void LayTrainingMap(Scene scene, LoadSceneMode mode)
	{
		Scenes.LayMap(1);
	}

	/// The first scene's objects, started as a first run: the game goes to the training map itself.
	internal static void StartFirstRun()
	{
		GameObject application = new GameObject("application");
		application.AddComponent<GameNetworking>();
		application.AddComponent<ApplicationManager>();
		application.AddComponent<BackendManager>();
		application.AddComponent<ResourceManager>();
		application.AddComponent<ResourceBuildManager>();
		application.AddComponent<GoogleServiceManager>();
		application.AddComponent<UserManager>().userInfo = new UserInfo { userId = "pilot-id", name = "pilot" };
		application.AddComponent<CanvasGroup>();
		application.AddComponent<UIGlobalScreenFade>();
		GameObject loading = new GameObject("loading-screen");
		loading.transform.SetParent(application.transform);
		loading.AddComponent<CanvasGroup>();
		loading.AddComponent<UIGlobalLoadingScreen>();
		Placeholders.Fill(loading);
	}

	[Fact]
	public void TheLocalPlayerFliesFiresSeesAnEnemyAndDiesWithHisHud()
	{
		Play.Reset();
		// A ship that another test registered while inactive stays registered: no OnDestroy runs for it.
		SpaceObject.spaceObjects.Clear();
		SceneManager.sceneLoaded += LayTrainingMap;
		try {
			StartFirstRun();
			Assert.True(Play.Until(() => HUDController.Instance != null, 10f));
			SpaceShipFighter ship = PlayerInput.Instance.spaceShip;
			Assert.Same(SpaceShipNetworkBehaviour.Local.owner, ship);
			Assert.False(HandheldCameraController.Instance.gameObject.activeSelf);
			Assert.Equal("training-navigation", SceneManager.GetActiveScene().name);

			Vector3 start = ship.transform.position;
			PlayerInput.Instance.SetThrottle(1f);
			PlayerInput.Instance.SetDirection(Vector3.right);
			Engine.Run(3f);
			Assert.True(Vector3.Distance(start, ship.transform.position) > 20f);
			Assert.True(Vector3.Dot(ship.transform.forward, Vector3.right) > 0.3f);

			// A second boost while the first runs starts it over.
			float boostTime = ship.spaceShipPhysicalBasedModel.forsageTime;
			PlayerInput.Instance.ForsageStart();
			Engine.Run(boostTime / 2f);
			PlayerInput.Instance.ForsageStart();
			Engine.Run(boostTime * 0.75f);
			Assert.True(ship.forsage);

			Weapon gun = ship.weapons[0];
			HUDWeaponMarker gauge = HUDController.Instance.leftWeaponMarker;
			HUDDownEventTrigger fire = HUDController.Instance.transform.Find("fire").GetComponent<HUDDownEventTrigger>();
			fire.OnPointerDown(null);
			Assert.True(Play.Until(() => gun.currentChargeCount < gun.chargeCount, 5f));
			fire.OnPointerUp(null);
			Engine.Step(Engine.frameTime);
			Assert.True(gun.GetCurrentHeating() > 0f);
			Assert.Equal(gun.GetCurrentHeating(), gauge.heating.inputValue);
			Assert.Equal(gun.currentChargeCount.ToString(), gauge.chargeCount.text);

			SpaceShipFighter enemy = GameNetworking.Instance.SpawnBot("target", AIShipFighter.firstRankShipConfig[0], 2, ship.transform.position + ship.transform.forward * 300f, Quaternion.identity);
			enemy.GetComponent<AIShipFighter>().enabled = false;
			// Under the id that the clients register a spawn handler for (RegisterShipsSpawnHandlers).
			Assert.Equal(NetworkHash128.Parse("player-ship 10"), enemy.GetComponent<NetworkIdentity>().assetId);
			HUDTargetMarker marker = (HUDTargetMarker)HUDMarkersController.markers[enemy.GetInstanceID()];
			Assert.Equal(HUDMarkersController.Instance.enemyColor, marker.m_makerTexts[0].color);

			// The radar locks the enemy past an info object (no fighter) listed ahead of it.
			do {
				GameObject beacon = new GameObject("beacon");
				beacon.tag = "info";
				beacon.AddComponent<SpaceObject>().Init();
			} while (SpaceObject.spaceObjects.Values.Cast<SpaceObject>().First(o => !(o is SpaceShipFighter) || o == enemy) == enemy);
			Assert.True(Play.Until(() => {
				PlayerInput.Instance.SetDirection(enemy.transform.position - ship.transform.position);
				return ship.currentTarget == enemy;
			}, 5f));

			// Kills score (and are told) only in a started battle, which the training never starts.
			LevelManager.Instance.StartBattle();
			UIKillLogController killLog = HUDController.Instance.transform.root.GetComponentInChildren<UIKillLogController>();
			enemy.networkBehaviour.CmdDamage(new AttackArgs { damage = 50000f, attacker = enemy.networkBehaviour.netId, receiver = ship.networkBehaviour.netId });
			Assert.Contains(killLog.GetComponentsInChildren<UIKillLogText2>(), line => line.actionText.text == BackendManager.GetDescriptionByCode("destroyed-by").ToLower());
			Assert.True(HandheldCameraController.Instance.gameObject.activeSelf);
			HUDDeathScreenMessage death = Object.FindObjectOfType<HUDDeathScreenMessage>();
			Assert.True(Play.Until(() => death.mainMessage.text.StartsWith(BackendManager.GetDescriptionByCode("ship-destroyed-by").ToUpper()), 5f));
			Assert.True(HUDController.Instance == null);
		} finally {
			SceneManager.sceneLoaded -= LayTrainingMap;
		}
	}

	/// An AI ship whose name starts like a bot's but isn't one stays down when destroyed.
	[Fact]
	public void OnlyBotsAreRespawned()
	{
		Play.Reset();
		SpaceObject.spaceObjects.Clear();
		UnityAction<Scene, LoadSceneMode> lay = (scene, mode) => Scenes.LayMap(10);
		SceneManager.sceneLoaded += lay;
		try {
			StartFirstRun();
			Assert.True(Play.Until(() => HUDController.Instance != null, 10f));
			SpaceShipFighter ship = PlayerInput.Instance.spaceShip;
			SpaceShipFighter boss = GameNetworking.Instance.SpawnBot("boss", AIShipFighter.firstRankShipConfig[0], 2, ship.transform.position + ship.transform.forward * 300f, Quaternion.identity);
			boss.networkBehaviour.CmdDamage(new AttackArgs { damage = 50000f, attacker = ship.networkBehaviour.netId, receiver = boss.networkBehaviour.netId });
			Engine.Run(11f);
			Assert.Same(boss.gameObject, AIShipFighter.bots[10]);
		} finally {
			SceneManager.sceneLoaded -= lay;
		}
	}
}
