/*
 * Extends the ship with weapon and subsystem slots, targeting, and setup for three roles: display
 * dummy, AI-controlled and player. SetObjectType configures components per build type, and
 * SetupTransfrom stores the spawn pose. OnStartClient or OnStartLocalPlayer then initializes
 * modules, refills shield, hull and fuel, and places the ship at that stored pose. Weapons and
 * subsystems are indexed by list position with null slots skipped, and targeting changes are
 * broadcast through the target events. Update drives the per-frame property recalculation,
 * including fuel regeneration.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class SpaceShipFighter : SpaceShip
{
	public SpaceShipFighter ()
	{
	}

	//events
	public Action<SpaceShip> SetTargetEvent;
	public Action<SpaceShip> UnsetTargetEvent;
	//local client only
	public static event Action<SpaceShip> OnLocalPlayerSpawn;

	public int subsystemSlots = 0;
	public int weaponSlots = 0;
	public SpaceShip currentTarget { get; private set; }
	public Transform[] weaponMountingPoints;
	public Transform subsystemsMountingPoint;
	public List<Subsystem> subsystems = new List<Subsystem> ();
	public List<Weapon> weapons = new List<Weapon> ();
	public Transform shipMarker;

	/// <summary>
	/// Spawn pose set by SetupTransfrom; both start paths and the player camera read it, so it must
	/// be set first.
	/// </summary>
	public Vector3 startPositoin;
	public Quaternion startRotation;

	public void SetupTransfrom (Vector3 position, Quaternion rotation)
	{
		startPositoin = position;
		startRotation = rotation;
	}

	public override void SetObjectType (ResourceBuildManager.BuildType type)
	{
		objectType = type;
		switch (objectType) {
		// A dummy is display-only: physics, this script, the flight model, the destroy handler and
		// the VFXs and SFXNear children are switched off, so those children must exist.
		case ResourceBuildManager.BuildType.dummy:
			{
				gameObject.GetComponent<Rigidbody> ().isKinematic = true;
				gameObject.GetComponent<SpaceShipFighter> ().enabled = false;
				gameObject.GetComponent<SpaceShipPhysicalBasedModel> ().enabled = false;
				gameObject.GetComponent<FXSpaceObjectDestroyHandler> ().enabled = false;
				gameObject.transform.FindChild ("VFXs").gameObject.SetActive (false);
				gameObject.transform.FindChild ("SFXNear").gameObject.SetActive (false);
				break;
			}
		case ResourceBuildManager.BuildType.ai:
			{
				// assign AI control over resource
				AIShipFighter ai = gameObject.AddComponent<AIShipFighter> ();
				ai.group = objectGroup;

				// Fire ranges grow with rank: rank 1 gives 100 to 600, ranks 2 and 3 give 150 to
				// 700, rank 4 gives 200 to 750, rank 5 gives 250 to 800, and any other rank gives
				// 150 to 1000.
				switch (ApplicationManager.Instance.rank) {
				case 1:
					ai.maxFireRange = 600;
					ai.minFireRange = 100;
					break;
				case 2:
					ai.maxFireRange = 700;
					ai.minFireRange = 150;
					break;
				case 3:
					ai.maxFireRange = 700;
					ai.minFireRange = 150;
					break;
				case 4:
					ai.maxFireRange = 750;
					ai.minFireRange = 200;
					break;
				case 5:
					ai.maxFireRange = 800;
					ai.minFireRange = 250;
					break;
				default:
					ai.maxFireRange = 1000;
					ai.minFireRange = 150;
					break;
				}
				// A child object at the ship's origin with the same orientation gives the AI
				// automatic targeting within 2000 units.
				AIAutoTargetExtension autoTargetingExtension = new GameObject ("AIAutoTargetExtension").AddComponent<AIAutoTargetExtension> ();
				autoTargetingExtension.transform.SetParent (transform);
				autoTargetingExtension.transform.localPosition = Vector3.zero;
				autoTargetingExtension.transform.localRotation = Quaternion.identity;
				autoTargetingExtension.targetingRange = 2000f;
				gameObject.transform.FindChild ("SFXNear").gameObject.SetActive (false);
				break;
			}
		}
	}

	public void HangarModulesInit ()
	{
		// Each module gets its list index as slot number, so null slots leave gaps rather than
		// shifting later modules.
		for (int i = 0; i < weapons.Count; i++) {
			if (weapons [i] == null) {
				continue;
			}
			weapons [i].Init (this, i);
		}
		for (int i = 0; i < subsystems.Count; i++) {
			if (subsystems [i] == null) {
				continue;
			}
			subsystems [i].Init (this, i);
			subsystems [i].gameObject.SetActive (true);
		}
	}

	public void OnStartClient ()
	{
		Init ();
		// weapons initialization
		for (int i = 0; i < weapons.Count; i++) {
			if (weapons [i] == null) {
				continue;
			}
			// Weapons run only on a server, by either the application-wide or the network flag;
			// clients keep them disabled.
			if (ApplicationManager.Instance.isServer || networkBehaviour.isServer) {
				weapons [i].Init (this, i);
				weapons [i].enabled = true;
			} else {
				weapons [i].enabled = false;
			}
		}
		// all spaceships disabled model logic on start
		gameObject.GetComponent<Rigidbody> ().isKinematic = true;
		gameObject.GetComponent<SpaceShipPhysicalBasedModel> ().enabled = false;

		// subsytems initialization
		for (int i = 0; i < subsystems.Count; i++) {
			if (subsystems [i] == null) {
				continue;
			}
			// Subsystems check only the network server flag, unlike weapons above, which also
			// accept the application flag.
			if (networkBehaviour.isServer) {
				subsystems [i].Init (this, i);
				subsystems [i].gameObject.SetActive (true);
			} else {
				subsystems [i].gameObject.SetActive (false);
			}
		}

		// Shield, hull and fuel are reset to their maxima on every start.
		currentShieldCapacity = shieldCapacity;
		currentHullArmor = hullArmor;
		currentFuel = forsageFuel;

		gameObject.SetActive (true);
		transform.position = startPositoin;
		transform.rotation = startRotation;

		// all ai spaceships enables model logic on start
		if (objectType == ResourceBuildManager.BuildType.ai) {
			// AI ships turn physics back on after the general disable above; the MeshCollider is
			// made convex because Unity requires convex mesh colliders on non-kinematic
			// rigidbodies.
			networkBehaviour.OnStartAI ();
			spaceShipPhysicalBasedModel.Init ();
			gameObject.GetComponent<Rigidbody> ().isKinematic = false;
			gameObject.GetComponent<MeshCollider> ().convex = true;
			gameObject.GetComponent<SpaceShipPhysicalBasedModel> ().enabled = true;
			// The AIShipFighter component exists only if SetObjectType added it for the ai type,
			// so that call must come first.
			gameObject.GetComponent<AIShipFighter> ().Init (Vector3.zero, 2000f);
		}
	}

	public void OnStartLocalPlayer ()
	{
		// The local player initializes every module directly, without the server checks used in
		// OnStartClient.
		spaceShipPhysicalBasedModel.Init ();
		// weapons initialization
		for (int i = 0; i < weapons.Count; i++) {
			if (weapons [i] == null) {
				continue;
			}
			weapons [i].Init (this, i);
			weapons [i].enabled = true;
		}
		// susbsystem initialization
		for (int i = 0; i < subsystems.Count; i++) {
			if (subsystems [i] == null) {
				continue;
			}
			subsystems [i].Init (this, i);
			subsystems [i].gameObject.SetActive (true);
		}

		currentShieldCapacity = shieldCapacity;
		currentHullArmor = hullArmor;
		currentFuel = forsageFuel;

		gameObject.GetComponent<Rigidbody> ().isKinematic = false;
		gameObject.GetComponent<MeshCollider> ().convex = true;
		gameObject.GetComponent<SpaceShipPhysicalBasedModel> ().enabled = true;

		// Input, the child sphere collider and the Player tag mark this ship as locally
		// controlled.
		gameObject.AddComponent<PlayerInput> ().Init ();
		transform.GetComponentInChildren<SphereCollider> ().enabled = true;
		tag = "Player";
		// After the screen fade, the camera prefab loads asynchronously; its first child holds the
		// controller, which is placed at the spawn pose and initialized before OnLocalPlayerSpawn
		// is raised.
		UIGlobalScreenFade.FadeTo (1, 0.5f, () => {
			ResourceManager.Instance.LoadGameObject ("player/player-camera", "Player-camera", (GameObject loadedPlayerCamera) => {
				PlayerCameraController cam = UnityEngine.Object.Instantiate (loadedPlayerCamera).transform.GetChild (0).GetComponent<PlayerCameraController> ();
				cam.transform.position = startPositoin;
				cam.transform.rotation = startRotation;
				cam.gameObject.SetActive (true);
				cam.Init ();
				cam.hudMarkers.Init ();
				if (OnLocalPlayerSpawn != null) {
					OnLocalPlayerSpawn.Invoke (this);
				}
			});
		});
	}

	public SightingSystem GetSightingSystem ()
	{
		// Returns the first SightingSystem or subclass in list order, or null when none; null
		// slots fail the type test.
		foreach (Subsystem system in subsystems) {
			if (system is SightingSystem) {
				return (SightingSystem)system;
			}
		}
		return null;
	}

	public Radar GetRadar ()
	{
		// Same search as GetSightingSystem, returning the first Radar or subclass.
		foreach (Subsystem system in subsystems) {
			if (system is Radar) {
				return (Radar)system;
			}
		}
		return null;
	}

	public void ActivateWeapon (int fireGroup)
	{
		// Fires every weapon assigned to the given group; several weapons can share a group.
		for (int i = 0; i < weapons.Count; i++) {
			if (weapons [i] == null) {
				continue;
			}
			if (weapons [i].fireGroup == fireGroup) {
				weapons [i].ActivateWeapon ();
			}
		}
	}

	public void SetTarget (SpaceShip inputTarget)
	{
		// inputTarget must be non-null, since its name is read for the log.
		Debug.LogFormat ("{0} {1} - {2}: set target to {3}", DateTime.Now.ToString ("MM/dd/yy H:mm:ss zzz"), GetType ().Name, name, inputTarget.name);
		currentTarget = inputTarget;
		if (SetTargetEvent != null) {
			SetTargetEvent.Invoke (currentTarget);
		}
	}

	public void UnsetTarget (SpaceShip inputTarget)
	{
		// Unity's overloaded equality makes this == null true for a destroyed component; in that
		// case, or for a null target, only the event is raised and currentTarget stays as it is.
		if (this == null || inputTarget == null) {
			if (UnsetTargetEvent != null) {
				UnsetTargetEvent.Invoke (inputTarget);
			}
			return;
		}
		Debug.LogFormat ("{0} {1} - {2}: unset target {3}", DateTime.Now.ToString ("MM/dd/yy H:mm:ss zzz"), GetType ().Name, name, inputTarget.name);
		// The target is cleared whatever inputTarget is, without comparing it to currentTarget.
		currentTarget = null;
		if (UnsetTargetEvent != null) {
			UnsetTargetEvent.Invoke (inputTarget);
		}
	}

	public void ResetTarget ()
	{
		foreach (Subsystem system in subsystems) {
			if (system == null) {
				continue;
			}
			// Exact type match, so Radar subclasses are skipped here even though GetRadar would
			// return them.
			if (system.GetType () == typeof(Radar)) {
				((Radar)system).ResetTarget ();
			}
		}
	}

	public int GetCurrentChargeCount ()
	{
		// Sum of current charges across all non-null weapons; 0 when there are none.
		int chargeCount = 0;
		foreach (Weapon weapon in weapons) {
			if (weapon == null) {
				continue;
			}
			chargeCount += weapon.currentChargeCount;
		}
		return chargeCount;
	}

	public void Update ()
	{
		// Runs every frame, so base-class fuel regeneration advances by Time.deltaTime per frame.
		CalculateShipProperties ();
	}

	public string ToSpecificationString ()
	{
		StringBuilder specifications = new StringBuilder ();
		specifications.AppendLine (string.Format ("{0}", BackendManager.GetDescriptionByCode ("hull").ToUpper ()));
		specifications.AppendLine (string.Format ("{0}: {1}MJ", BackendManager.GetDescriptionByCode ("shield_capacity"), shieldCapacity));
		// Damage factors are shown as resistance: a factor of 0.8 displays as 20%.
		specifications.AppendLine (string.Format ("{0}: {1}%", BackendManager.GetDescriptionByCode ("shield_resist"), (1f - shieldDamageFactor) * 100f));
		specifications.AppendLine (string.Format ("{0}: {1}MJ/SEC", BackendManager.GetDescriptionByCode ("shield_recovery"), shieldRecoveryValue));
		specifications.AppendLine (string.Format ("{0}: {1}HP", BackendManager.GetDescriptionByCode ("armor"), hullArmor));
		specifications.AppendLine (string.Format ("{0}: {1}%", BackendManager.GetDescriptionByCode ("armor_resist"), (1f - hullArmorDamageFactor) * 100f));
		// Fuel values are multiplied by 10 and shown as kilograms, so forsageFuel 50 displays as
		// 500KG.
		specifications.AppendLine (string.Format ("{0}: {1}KG", BackendManager.GetDescriptionByCode ("fuel_tank_capacity"), forsageFuel * 10f));
		specifications.AppendLine (string.Format ("{0}: {1}KG", BackendManager.GetDescriptionByCode ("forsage_fuel_consumption"), fuelConsumption * 10f));
		specifications.AppendLine (string.Format ("{0}: {1}KG/SEC", BackendManager.GetDescriptionByCode ("fuel_regeneration"), fuelRegeneration * 10f));
		// Shows onBoardFireResist times 100, so a resist of 0.3 prints as 30%.
		specifications.AppendLine (string.Format ("{0}: {1}%", BackendManager.GetDescriptionByCode ("probably_fire"), onBoardFireResist * 100f));
		return specifications.ToString ();
	}
}
