/*
 * Turns a shipset into a live SpaceShipFighter. The ship record gives the prefab and two
 * configuration records. Each weapon and subsystem id of the shipset is then looked up as a
 * module, built from its prefab, configured from its detail record, and parented to the ship's
 * mount for that slot. The Connect and Disconnect methods keep the ship's weapon and subsystem
 * lists in step with its mounts, so parts can be swapped later.
 */
using System;
using UnityEngine;

/// <summary>
/// Builds ships and modules from the game data: each part's prefab is loaded through
/// ResourceManager, given its record's stats and mounted on its slot of the ship.
/// </summary>
public class ResourceBuildManager : MonoBehaviour
{
	/// <summary>
	/// What a ship is built for: a display model in the hangar, a bot the server flies, or a ship
	/// of the network game.
	/// </summary>
	public enum BuildType { dummy, ai, network }

	public static ResourceBuildManager Instance { get; private set; }

	public void Awake()
	{
		// Only the first awakened copy becomes Instance; later ones leave it alone.
		if (Instance == null) {
			Instance = this;
		}
	}

	public void OnDestroy()
	{
		// Clears Instance only when this copy is the one it holds.
		if (Instance == this) {
			Instance = null;
		}
	}

	/// <summary>
	/// The shipset's ship with a module in each filled slot; it comes inactive, to be placed first.
	/// </summary>
	public SpaceShipFighter BuildFullConstructionSpaceShipFighter(HttpShipset shipset, BuildType type)
	{
		HttpShip ship = BackendManager.GetShip(shipset.shipId);
		Debug.LogFormat("{0} {1} - {2}: build ship {3}, type {4}", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name, ship.name, type);
		// Load instantiates the prefab; it must carry a SpaceShipFighter component.
		SpaceShipFighter fighter = Load(ship.pathToPrefab).GetComponent<SpaceShipFighter>();
		fighter.name = ship.name;
		BackendManager.GetShipFighter(ship.shipFighterId).ConfigureSpaceShipFighter(fighter);
		BackendManager.GetShipPhysicalBasedModel(ship.shipPhysicalBasedModelId).ConfigureSpaceShipFighter(fighter);

		// The list is padded with nulls to the shipset's length, so ConnectWeapon can write by
		// slot index. A module of any other type leaves its slot null: with three weapons whose
		// second is neither projectile nor launcher, the list ends as gun, null, gun.
		fighter.weapons.AddRange(new Weapon[shipset.weapons.Length]);
		for (int i = 0; i < shipset.weapons.Length; i++) {
			HttpModule module = BackendManager.GetModule(shipset.weapons[i]);
			// Only the module type names "projectile" and "launcher" are built as guns.
			switch (BackendManager.GetModuleType(module.moduleTypeId).name) {
			case "projectile":
			case "launcher":
				ConnectWeapon(fighter, BuildGun(module, type), i);
				break;
			}
		}
		// Subsystems are padded the same way, so an unbuilt slot stays null.
		fighter.subsystems.AddRange(new Subsystem[shipset.subsystems.Length]);
		for (int i = 0; i < shipset.subsystems.Length; i++) {
			Subsystem subsystem = BuildSubsystem(BackendManager.GetModule(shipset.subsystems[i]), type);
			if (subsystem != null) {
				ConnectSubsystem(fighter, subsystem, i);
			}
		}
		// The build type is passed on to the ship as well as to each module.
		fighter.SetObjectType(type);
		return fighter;
	}

	/// <summary>
	/// The subsystem of the module's type; null for an empty slot.
	/// </summary>
	private Subsystem BuildSubsystem(HttpModule module, BuildType type)
	{
		// The case strings must equal the module type record's name; any other name falls through
		// to null.
		switch (BackendManager.GetModuleType(module.moduleTypeId).name) {
		case "radar":
			return BuildRadar(module, type);
		case "sightingSystem":
			return BuildSightingSystem(module, type);
		case "afterburnerinjector":
			return BuildAfterburnerInjector(module, type);
		case "engineinjector":
			return BuildEngineInjector(module, type);
		case "hulloptimization":
			return BuildHullOptimization(module, type);
		case "thrustersinjector":
			return BuildThrustersInjector(module, type);
		case "shieldextender":
			return BuildShieldExtender(module, type);
		case "shieldrecharger":
			return BuildShieldRecharger(module, type);
		}
		return null;
	}

	public Gun BuildGun(HttpModule module, BuildType type)
	{
		Gun gun = BuildModule<Gun>(module, type);
		// The projectile record is found by the module's detail id, not by its own id.
		BackendManager.GetProjectile(module.moduleDetailId).ConfigureProjectile(gun, () => { });
		return gun;
	}

	public Radar BuildRadar(HttpModule module, BuildType type)
	{
		Radar radar = BuildModule<Radar>(module, type);
		BackendManager.GetRadar(module.moduleDetailId).ConfigureRadar(radar, null);
		return radar;
	}

	public SightingSystem BuildSightingSystem(HttpModule module, BuildType type)
	{
		SightingSystem sightingSystem = BuildModule<SightingSystem>(module, type);
		BackendManager.GetSightingSystem(module.moduleDetailId).Configure(sightingSystem, null);
		return sightingSystem;
	}

	public AfterburnerInjector BuildAfterburnerInjector(HttpModule module, BuildType type)
	{
		AfterburnerInjector afterburnerInjector = BuildModule<AfterburnerInjector>(module, type);
		BackendManager.GetAfterburnerInjector(module.moduleDetailId).Configure(afterburnerInjector, null);
		return afterburnerInjector;
	}

	public EngineInjector BuildEngineInjector(HttpModule module, BuildType type)
	{
		EngineInjector engineInjector = BuildModule<EngineInjector>(module, type);
		BackendManager.GetEngineInjector(module.moduleDetailId).Configure(engineInjector, null);
		return engineInjector;
	}

	public HullOptimization BuildHullOptimization(HttpModule module, BuildType type)
	{
		HullOptimization hullOptimization = BuildModule<HullOptimization>(module, type);
		BackendManager.GetHullOptimization(module.moduleDetailId).Configure(hullOptimization, null);
		return hullOptimization;
	}

	public ThrustersInjector BuildThrustersInjector(HttpModule module, BuildType type)
	{
		ThrustersInjector thrustersInjector = BuildModule<ThrustersInjector>(module, type);
		BackendManager.GetThrustersInjector(module.moduleDetailId).Configure(thrustersInjector, null);
		return thrustersInjector;
	}

	public ShieldExtender BuildShieldExtender(HttpModule module, BuildType type)
	{
		ShieldExtender shieldExtender = BuildModule<ShieldExtender>(module, type);
		BackendManager.GetShieldExtender(module.moduleDetailId).Configure(shieldExtender, null);
		return shieldExtender;
	}

	public ShieldRecharger BuildShieldRecharger(HttpModule module, BuildType type)
	{
		ShieldRecharger shieldRecharger = BuildModule<ShieldRecharger>(module, type);
		BackendManager.GetShieldRecharger(module.moduleDetailId).Configure(shieldRecharger, null);
		return shieldRecharger;
	}

	/// <summary>
	/// A dummy's module is only shown, so its logic stays off.
	/// </summary>
	private T BuildModule<T>(HttpModule module, BuildType type) where T : SpaceShipModule
	{
		// If the prefab lacks a T component, GetComponent returns null and the next line throws.
		T part = Load(module.pathToPrefab).GetComponent<T>();
		part.name = module.name;
		// Modules built for ai and network ships come enabled.
		part.enabled = type != BuildType.dummy;
		return part;
	}

	private GameObject Load(string path)
	{
		// The second argument is the path's last segment: "a/b/c" gives "c", and a path with no
		// slash gives itself, since LastIndexOf returns -1.
		return Instantiate(ResourceManager.Instance.LoadGameObject(path, path.Substring(path.LastIndexOf('/') + 1)));
	}

	public void ConnectWeapon(SpaceShipFighter ship, Weapon weapon, int slot)
	{
		// Parenting with worldPositionStays false keeps the module's local pose, so it sits on the
		// mount. The slot must be valid in both weaponMountingPoints and weapons.
		weapon.transform.SetParent(ship.weaponMountingPoints[slot], false);
		ship.weapons[slot] = weapon;
	}

	public void ConnectSubsystem(SpaceShipFighter ship, Subsystem subsystem, int slot)
	{
		// Every subsystem shares the one mount; the slot is only its index in the list.
		subsystem.transform.SetParent(ship.subsystemsMountingPoint, false);
		ship.subsystems[slot] = subsystem;
	}

	public void DisconnectWeapon(SpaceShipFighter ship, int slot)
	{
		if (ship.weapons[slot] != null) {
			Destroy(ship.weapons[slot].gameObject);
		}
		// The slot becomes null without removing it, so the other slots keep their indices;
		// Destroy takes effect at the end of the frame.
		ship.weapons[slot] = null;
	}

	public void DisconnectSubsystem(SpaceShipFighter ship, int slot)
	{
		if (ship.subsystems[slot] != null) {
			Destroy(ship.subsystems[slot].gameObject);
		}
		ship.subsystems[slot] = null;
	}
}
