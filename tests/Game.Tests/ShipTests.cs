/*
 * Builds ships from the bundled game data without a network. One test assembles a hangar ship from
 * a shipset with its modules and then swaps one module. The other builds an AI bot from a rank
 * preset. LayBuilders sets up the three managers and loads the data before either test builds
 * anything, and it is public and static so other test classes can reuse it.
 */
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

public class ShipTests
{
	/// The managers a scene keeps for building ships, with the game data loaded.
	public static HttpFullGameData LayBuilders()
	{
		GameObject managers = new GameObject("managers");
		managers.AddComponent<BackendManager>();
		managers.AddComponent<ResourceManager>();
		managers.AddComponent<ResourceBuildManager>();
		// The JSON in LocalData.game is parsed and handed to BackendManager before any lookup such
		// as GetShipFighter or GetShipPhysicalBasedModel runs.
		HttpFullGameData data = JsonMapper.ToObject<HttpFullGameData>(LocalData.game);
		BackendManager.LoadLocalFullGameData(data);
		return data;
	}

	static HttpModule Module(HttpFullGameData data, string name)
	{
		// First throws if no module has that name, so a renamed module fails the test here.
		return data.modules.First(m => m.name == name);
	}

	[Fact]
	public void HangarShowsTheShipsetsShipWithItsModulesAndSwapsOne()
	{
		Play.Reset();
		HttpFullGameData data = LayBuilders();
		// The builder and its mounting point are laid before the static ChangeShip call that uses
		// them.
		new GameObject("hangar").AddComponent<HangarShipBuilder>().shipMountingPoint = new GameObject("mounting-point").transform;
		HttpShip kestrel = data.ships.First(s => s.name == "kestrel");
		HttpShipFighter fighter = BackendManager.GetShipFighter(kestrel.shipFighterId);

		HangarShipBuilder.ChangeShip(new HttpShipset {
			shipId = kestrel._id,
			weapons = new[] { Module(data, "pulse-gun")._id },
			subsystems = new[] { Module(data, "shield-extender")._id, Module(data, "hull-optimization")._id, Module(data, "empty-subsystem")._id }
		});

		SpaceShipFighter ship = HangarShipBuilder.loadedShip;
		Assert.Equal(fighter.hullArmor, ship.hullArmor);
		// Compared to three decimals, since these are float sums and products: capacity plus the
		// extender's shield, and mass times one minus the optimization's factor.
		Assert.Equal(fighter.shieldCapacity + data.shieldextenders[0].shield, ship.shieldCapacity, 3);
		Assert.Equal(BackendManager.GetShipPhysicalBasedModel(kestrel.shipPhysicalBasedModelId).mass * (1 - data.hulloptimizations[0].massFactor), ship.mass, 3);
		Assert.Equal(new[] { fighter.weaponSlots, fighter.subsystemSlots }, new[] { ship.weapons.Count, ship.subsystems.Count });
		Gun gun = Assert.IsType<Gun>(ship.weapons[0]);
		Assert.Equal(50f, gun.charge.damage);
		Assert.Same(ship.weaponMountingPoints[0], gun.transform.parent);
		// The third subsystem was given the empty module, so its slot holds null.
		Assert.Null(ship.subsystems[2]);
		Assert.False(ship.enabled);

		HangarShipBuilder.ChangeModule(Module(data, "rail-gun"), 0);
		Engine.Step(Engine.frameTime);
		// A destroyed Unity object compares equal to null only through its overloaded ==, so
		// Assert.Null would not see it; the frame step lets the destroy take effect.
		Assert.True(gun == null);
		Assert.Equal(200f, ship.weapons[0].charge.damage);
	}

	[Fact]
	public void ABotIsBuiltFlownByItsAiThatSeeksTargets()
	{
		Play.Reset();
		LayBuilders();
		GameObject application = new GameObject("application");
		application.AddComponent<GameNetworking>();
		application.AddComponent<ApplicationManager>().rank = 2;

		SpaceShipFighter ship = ResourceBuildManager.Instance.BuildFullConstructionSpaceShipFighter(AIShipFighter.secondRankShipConfig[0], ResourceBuildManager.BuildType.ai);

		Assert.Equal(ResourceBuildManager.BuildType.ai, ship.objectType);
		Assert.Equal(700f, ship.GetComponent<AIShipFighter>().maxFireRange);
		Assert.Equal(2000f, ship.GetComponentInChildren<AIAutoTargetExtension>(true).targetingRange);
		Assert.Equal(2, ship.weapons.Count(w => w != null && w.enabled));
		// The built bot is left inactive.
		Assert.False(ship.gameObject.activeSelf);
	}
}
