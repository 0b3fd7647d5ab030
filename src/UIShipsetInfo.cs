using UnityEngine;

/// <summary>
/// Shows a shipset's stats, the ship with what its modules add (HttpShipset.CalculateStats), on
/// radial gauges, and compares another set against them, as UIModuleInfo does for modules. The
/// gauges follow the order of s_labels, so the array must hold at least that many.
/// </summary>
public class UIShipsetInfo : UIObject {
	public UIRadialInfo[] radialsInfo;

	/// <summary>
	/// Description codes of the gauges, in the order Stats returns the values.
	/// </summary>
	static readonly string[] s_labels = { "mass", "agility", "full-speed", "forsage_power", "shield_capacity", "hull", "damage-per-second", "damage-per-shot" };

	/// <summary>
	/// Where a lower value is better (only mass).
	/// </summary>
	static readonly bool[] s_invert = { true, false, false, false, false, false, false, false };

	/// <summary>
	/// An empty ship leaves the gauges reset and hidden.
	/// </summary>
	public void ShowShipset(HttpShipset shipset) {
		float[] stats = Stats(shipset);
		for (int i = 0; i < s_labels.Length; i++) {
			radialsInfo[i].SetDefaultValue();
			radialsInfo[i].gameObject.SetActive(stats != null);
			if (stats != null) {
				radialsInfo[i].Init(BackendManager.GetDescriptionByCode(s_labels[i]), stats[i], s_invert[i]);
			}
		}
	}

	/// <summary>
	/// Overlays the set's values on the gauges ShowShipset set up; an empty ship returns them to the
	/// shown values.
	/// </summary>
	public void Compare(HttpShipset shipset) {
		float[] stats = Stats(shipset);
		if (stats == null) {
			Reset();
			return;
		}
		for (int i = 0; i < s_labels.Length; i++) {
			radialsInfo[i].gameObject.SetActive(true);
			radialsInfo[i].Compare(BackendManager.GetDescriptionByCode(s_labels[i]), stats[i]);
		}
	}

	public void Reset() {
		foreach (var radialInfo in radialsInfo) {
			radialInfo.Reset();
		}
	}

	/// <summary>
	/// Mass, agility, speed and afterburner as the older ship panel (UIShipInfoOld) reckons them,
	/// shield, hull, damage per second and per volley; null for an empty ship. The ship's records
	/// are cloned because CalculateStats adds the modules into the records it is given.
	/// </summary>
	float[] Stats(HttpShipset shipset) {
		HttpShip ship = BackendManager.GetShip(shipset.shipId);
		if (ship.name == "empty-ship") {
			return null;
		}
		HttpShipFighter fighter = SupportMethods.DeepClone(BackendManager.GetShipFighter(ship.shipFighterId));
		HttpShipPhysicalBasedModel model = SupportMethods.DeepClone(BackendManager.GetShipPhysicalBasedModel(ship.shipPhysicalBasedModelId));
		float dps, alphaStrike;
		shipset.CalculateStats(out dps, out alphaStrike, ref fighter, ref model);

		float mass = (float)model.mass;
		float mobilePower = (float)(model.pitch + model.yaw + model.roll) / 3f;
		float maxMobilePower = (float)(model.maxPitch + model.maxYaw + model.maxRoll) / 3f;
		float forwardSpeed = (float)model.enginePower / mass / 0.8f;
		return new float[] {
			mass,
			(mobilePower + maxMobilePower) / (mass - 40f) * 0.33f,
			forwardSpeed - forwardSpeed * 0.016f,
			(float)model.forsagePower * 100f - 100f,
			fighter.shieldCapacity,
			fighter.hullArmor,
			dps,
			alphaStrike
		};
	}
}
