using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using Xunit;

public class BattleTests
{
	/// Starts the game as the dedicated battle server does, on "damaged-station", until its five
	/// bots are in.
	static void StartServer(GameServer server, int battleTime, int maxKillsPerRound)
	{
		Play.Reset();
		GameObject application = new GameObject("application");
		application.AddComponent<GameNetworking>();
		ApplicationManager manager = application.AddComponent<ApplicationManager>();
		manager.isServer = true;
		manager.battleTime = battleTime;
		manager.maxKillsPerRound = maxKillsPerRound;
		ApplicationManager.currentMap = "damaged-station";
		application.AddComponent<BackendManager>().host = "http://127.0.0.1:" + server.port;
		application.AddComponent<ResourceManager>();
		application.AddComponent<ResourceBuildManager>();
		application.AddComponent<GoogleServiceManager>();
		application.AddComponent<CanvasGroup>();
		application.AddComponent<UIGlobalScreenFade>();
		// Five bots means the start is over; the tests read their ClientInfo and spawn points from
		// here on.
		Assert.True(Play.UntilAnswered(() => LevelManager.Instance != null && LevelManager.Instance.clientsInfo.Count == 5));
	}

	/// Runs a test on the battle server that StartServer starts against a game-server stand-in,
	/// and stops both after it.
	static void OnBattleServer(int battleTime, int maxKillsPerRound, System.Action<GameServer> test)
	{
		GameServer server = GameServer.Start(new GameServer.Settings { port = 0 });
		// Subscribed before StartServer so that the scenes its start loads are laid too; the
		// finally removes it, so a later test does not lay scenes twice.
		SceneManager.sceneLoaded += Scenes.Lay;
		try {
			StartServer(server, battleTime, maxKillsPerRound);
			test(server);
		} finally {
			SceneManager.sceneLoaded -= Scenes.Lay;
			server.Stop();
		}
	}

	static SpaceShipFighter Bot(int connectionId)
	{
		return ((GameObject)AIShipFighter.bots[connectionId]).GetComponent<SpaceShipFighter>();
	}

	/// Turns every bot's AI off, so that the test moves them and fires for them.
	static void StopBots()
	{
		foreach (int id in AIShipFighter.bots.Keys) {
			Bot(id).GetComponent<AIShipFighter>().enabled = false;
		}
	}

	static ClientInfo Info(int connectionId)
	{
		// The asset id that this ClientInfo is stored under is built from the connection id.
		return LevelManager.Instance.GetClientInfo(NetworkHash128.Parse("player-ship " + connectionId));
	}

	[Fact]
	public void BotsFightARoundOnTheServerUntilTheTimerEnds()
	{
		OnBattleServer(45, 20, server => {
			Dictionary<int, GameObject> spawned = new Dictionary<int, GameObject>();
			foreach (int id in AIShipFighter.bots.Keys) {
				spawned[id] = Bot(id).gameObject;
				// A bot with connection id n starts at spawn point n - 1.
				Assert.Equal(LevelManager.Instance.spawnPoints[id - 1].position, spawned[id].transform.position);
			}

			bool flown = false, locked = false, fired = false, hit = false, respawned = false;
			Assert.True(Play.Until(() => {
				foreach (int id in AIShipFighter.bots.Keys) {
					SpaceShipFighter ship = Bot(id);
					// A bot can be gone for a frame around its death and respawn.
					if (ship == null) {
						continue;
					}
					flown |= Vector3.Distance(ship.transform.position, LevelManager.Instance.spawnPoints[id - 1].position) > 100f;
					locked |= ship.currentTarget != null;
					// A fired charge leaves currentChargeCount below chargeCount.
					fired |= ship.weapons.Exists(w => w != null && w.currentChargeCount < w.chargeCount);
					hit |= ship.currentHullArmor < ship.hullArmor;
					// A respawn brings a new GameObject; a ship that is not yet enabled does not
					// count as respawned.
					respawned |= ship.gameObject != spawned[id] && ship.enabled;
				}
				// A 45 second battle is given 60 seconds of play to end on its timer.
				return LevelManager.battleIsComplete;
			}, 60f));

			Assert.True(flown && locked && fired && hit && respawned);
			Assert.True(LevelManager.Instance.clientsInfo.Values.Sum(c => c.kills) > 0);
			Assert.True(LevelManager.Instance.firstTeamKills + LevelManager.Instance.secondTeamKills > 0);
			Assert.Equal(0, LevelManager.Instance.timer);
			Assert.True(Play.UntilAnswered(() => Engine.quitRequested));
			// Exactly one battle is pushed, and it holds no entries.
			Assert.Empty(server.pushedBattles.Single());
		});
	}

	[Fact]
	public void DamageGoesToTheShieldFirstAndItsOverflowToTheHull()
	{
		Play.Reset();
		HttpFullGameData data = ShipTests.LayBuilders();
		SpaceShipFighter ship = ResourceBuildManager.Instance.BuildFullConstructionSpaceShipFighter(new HttpShipset(data.ships.First(s => s.name == "hawk")), ResourceBuildManager.BuildType.network);
		ship.Init();
		ship.onBoardFireResist = 1f;
		// Worked example: capacity 500 and shieldDamageFactor 2 leave 500 - 200 = 300 after 100
		// damage.
		float shield = ship.shieldCapacity - 100f * ship.shieldDamageFactor;

		ship.ApplyDamage(new AttackArgs { damage = 100f });
		Assert.Equal(shield, ship.currentShieldCapacity, 3);
		Assert.Equal(ship.hullArmor, ship.currentHullArmor);

		ship.ApplyDamage(new AttackArgs { damage = 1000f });
		Assert.Equal(0f, ship.currentShieldCapacity);
		// The remaining shield soaks shield / shieldDamageFactor of raw damage. With 300 and 2 it
		// soaks 150, so 850 reaches the hull; at hullArmorDamageFactor 0.5 the hull loses 425.
		Assert.Equal(ship.hullArmor - (1000f - shield / ship.shieldDamageFactor) * ship.hullArmorDamageFactor, ship.currentHullArmor, 3);
	}

	/// A bot's gun fired at another bot placed ahead of it: the charges find its collider by raycast
	/// and the hit reaches its shield.
	[Fact]
	public void ChargesFiredAtAShipHitItsColliderAndDamageIt()
	{
		OnBattleServer(600, 20, server => {
			StopBots();
			SpaceShipFighter shooter = Bot(6), target = Bot(7);
			// 300 units straight ahead on the shooter's forward axis, so its shots travel at the
			// target.
			target.transform.position = shooter.transform.position + shooter.transform.forward * 300f;
			Assert.True(Play.Until(() => {
				// Fires every frame until the target's shield drops, for at most 10 seconds.
				shooter.ActivateWeapon(0);
				return target.currentShieldCapacity < target.shieldCapacity;
			}, 10f));
		});
	}

	/// A bot closer to its target than its fire range's minimum heads for a retreat point, which
	/// lies within its patrol range (2000) of its home at the origin.
	[Fact]
	public void ABotTooCloseToItsTargetFliesToARetreatPointNearItsHome()
	{
		OnBattleServer(600, 20, server => {
			StopBots();
			SpaceShipFighter bot = Bot(6), target = Bot(7);
			AIShipFighter ai = bot.GetComponent<AIShipFighter>();
			// Far from the origin, so a point heading back home cannot be mistaken for one near
			// the bot.
			bot.transform.position = new Vector3(0f, 0f, 10000f);
			target.transform.position = bot.transform.position + bot.transform.forward * 60f;
			Vector3 direction = Vector3.zero;
			bot.SetDirectionEvent += d => direction = d;
			ai.State = AIShipFighter.AIState.patrol;
			ai.enabled = true;
			Assert.True(Play.Until(() => ai.state == AIShipFighter.AIState.changeOfPosition, 1f));
			// One more step, so that SetDirectionEvent reports the direction chosen in the new
			// state.
			Engine.Step(Engine.frameTime);
			// 2100 is the patrol range of 2000 with 100 to spare.
			Assert.InRange((bot.transform.position + direction / 100f).magnitude, 0f, 2100f);
		});
	}

	/// Bots with their AI off; the hits go through the server's damage command as a charge sends it.
	[Fact]
	public void KillsAndTeamKillsScoreTheKillLimitGivesTheBonusOnceAndARejoinerGetsHisRecordBack()
	{
		OnBattleServer(600, 1, server => {
			StopBots();
			System.Action<int, int, float> hit = (attacker, receiver, damage) => Bot(attacker).networkBehaviour.CmdDamage(new AttackArgs { damage = damage, attacker = Bot(attacker).networkBehaviour.netId, receiver = Bot(receiver).networkBehaviour.netId });

			// A team kill: the attacker gets -1 kills and negative exp, the victim a death, and
			// the second team's count drops.
			hit(10, 8, 5000f);
			Assert.Equal(new[] { -1, 1, -1 }, new[] { Info(10).kills, Info(8).deaths, LevelManager.Instance.secondTeamKills });
			Assert.True(Info(10).exp < 0);

			hit(9, 6, 800f);
			// Bot 9 damages bot 6 first and bot 7 finishes it, so bot 7 has the kill and bot 9
			// only points. Bot 7's points are 1.5 times bot 9's, within rounding.
			hit(7, 6, 800f);
			Assert.Equal(new[] { 1, 0, 1 }, new[] { Info(7).kills, Info(9).kills, LevelManager.Instance.firstTeamKills });
			Assert.InRange(Info(7).points, (int)(Info(9).points * 1.5f), (int)((Info(9).points + 1) * 1.5f));
			Assert.True(Info(9).points > 0);

			// This kill ends the battle; the test then waits for the server to quit.
			hit(9, 10, 5000f);
			Assert.True(Play.UntilAnswered(() => Engine.quitRequested));
			foreach (int id in new[] { 7, 9 }) {
				Assert.True(Info(id).win);
				// Worked example: 100 points give (100 + 250) * 1.3 = 455 exp for a winner.
				Assert.Equal((int)((Info(id).points + 250f) * 1.3f), Info(id).exp);
			}
			Assert.False(Info(6).win);
			// Exactly one battle is pushed.
			Assert.Single(server.pushedBattles);

			ClientInfo record = Info(7);
			LevelManager.Instance.RemoveClientInfo(7);
			// Rejoining with the same asset id and user id brings back the stored kills, deaths,
			// points, exp and credits.
			LevelManager.Instance.AddClientInfo(new ClientInfo { assetId = record.assetId, connectionId = 7, userId = record.userId, group = 1, shipConfig = record.shipConfig });
			Assert.Equal(new[] { record.kills, record.deaths, record.points, record.exp, record.credits }, new[] { Info(7).kills, Info(7).deaths, Info(7).points, Info(7).exp, Info(7).credits });
		});
	}
}
