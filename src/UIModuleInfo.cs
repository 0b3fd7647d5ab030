/*
 * Shows a module's stats on a fixed row of radial gauges and can overlay a second module's stats
 * for comparison. ShowModule first hides and defaults every gauge, then looks up the module type
 * and sends the matching detail record to a per-type Show method. That method activates the gauges
 * the type uses and fills each one with a localized label and value. Compare routes the same way
 * but writes to the gauges without resetting them, so it builds on whatever ShowModule last set
 * up.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIModuleInfo : UIObject {
    public UIRadialInfo[] radialsInfo;

	#region Public methods

    /// <summary>
    /// Gauge slots are fixed by index for each type, so projectiles need at least nine entries in
    /// radialsInfo.
    /// </summary>
    public void ShowModule(HttpModule baseModule)
    {
        ResetInfo();

        // Empty weapon and subsystem placeholders end with every gauge reset and left hidden,
        // because ResetInfo has already run.
        if( baseModule.name == "empty-weapon" || baseModule.name == "empty-subsystem")
        {
            foreach(var radialInfo in radialsInfo)
            {
                radialInfo.Reset();
            }
            return;
        }

        HttpModuleType moduleType = BackendManager.GetModuleType(baseModule.moduleTypeId);

        // Names are matched exactly and case-sensitively. A type name that matches no case leaves
        // all gauges hidden.
        switch(moduleType.name)
        {
            case "projectile":
                ShowProjectile(BackendManager.GetProjectile(baseModule.moduleDetailId));
                break;
            case "radar":
                ShowRadar(BackendManager.GetRadar(baseModule.moduleDetailId));
            break;
            case "sightingSystem":
                ShowSightingSystem(BackendManager.GetSightingSystem(baseModule.moduleDetailId));
            break;
            case "afterburnerinjector":
                ShowAfterburnerinjector(BackendManager.GetAfterburnerInjector(baseModule.moduleDetailId));
            break;
            case "engineinjector":
                ShowEngineinjector(BackendManager.GetEngineInjector(baseModule.moduleDetailId));
            break;
            case "hulloptimization":
                ShowHulloptimization(BackendManager.GetHullOptimization(baseModule.moduleDetailId));
            break;
            case "thrustersinjector":
                ShowThrustersinjector(BackendManager.GetThrustersInjector(baseModule.moduleDetailId));
            break;
            case "shieldextender":
                ShowShieldextender(BackendManager.GetShieldExtender(baseModule.moduleDetailId));
            break;
            case "shieldrecharger":
                ShowShieldrecharger(BackendManager.GetShieldRecharger(baseModule.moduleDetailId));
            break;
        }
    }

    /// <summary>
    /// Unlike ShowModule, this neither resets the gauges nor checks for empty placeholders. It only
    /// activates the gauges its type uses and passes them the second module's values.
    /// </summary>
    public void Compare(HttpModule compareModule)
    {
        HttpModuleType moduleType = BackendManager.GetModuleType(compareModule.moduleTypeId);

        switch(moduleType.name)
        {
            case "projectile":
                CompareProjectile(BackendManager.GetProjectile(compareModule.moduleDetailId));
                break;
            case "radar":
                CompareRadar(BackendManager.GetRadar(compareModule.moduleDetailId));
            break;
            case "sightingSystem":
                CompareSightingSystem(BackendManager.GetSightingSystem(compareModule.moduleDetailId));
            break;
            case "afterburnerinjector":
                CompareAfterburnerinjector(BackendManager.GetAfterburnerInjector(compareModule.moduleDetailId));
            break;
            case "engineinjector":
                CompareEngineinjector(BackendManager.GetEngineInjector(compareModule.moduleDetailId));
            break;
            case "hulloptimization":
                CompareHulloptimization(BackendManager.GetHullOptimization(compareModule.moduleDetailId));
            break;
            case "thrustersinjector":
                CompareThrustersinjector(BackendManager.GetThrustersInjector(compareModule.moduleDetailId));
            break;
            case "shieldextender":
                CompareShieldextender(BackendManager.GetShieldExtender(compareModule.moduleDetailId));
            break;
            case "shieldrecharger":
                CompareShieldrecharger(BackendManager.GetShieldRecharger(compareModule.moduleDetailId));
            break;
        }
    }

	/// <summary>
	/// Restores each gauge's default value and hides it. Without this, gauges left over from a
	/// previously shown type with more stats would stay visible.
	/// </summary>
	public void ResetInfo()
	{
        foreach(var radialInfo in radialsInfo)
        {
            radialInfo.SetDefaultValue();
            radialInfo.gameObject.SetActive(false);
        }
	}

	/// <summary>
	/// Calls each gauge's own Reset and leaves its active state unchanged, unlike ResetInfo.
	/// </summary>
	public void Reset()
	{
        foreach(var radialInfo in radialsInfo)
        {
            radialInfo.Reset();
        }
	}
	public void ShowProjectile(HttpProjectile projectile)
    {
        // A projectile whose charge path is empty has no Charge. Otherwise the prefab is loaded
        // through ResourceManager, with the path given as both arguments, and it must carry a
        // Charge component.
        Charge charge = string.IsNullOrEmpty(projectile.pathToCharge) ? null : ResourceManager.Instance.LoadGameObject(projectile.pathToCharge, projectile.pathToCharge).GetComponent<Charge>();
        // Projectiles use all nine gauges, indices 0 to 8.
        radialsInfo[0].gameObject.SetActive(true);
        radialsInfo[1].gameObject.SetActive(true);
        radialsInfo[2].gameObject.SetActive(true);
        radialsInfo[3].gameObject.SetActive(true);
        radialsInfo[4].gameObject.SetActive(true);
        radialsInfo[5].gameObject.SetActive(true);
        radialsInfo[6].gameObject.SetActive(true);
        radialsInfo[7].gameObject.SetActive(true);
        radialsInfo[8].gameObject.SetActive(true);
        // Mass, accuracy, recharge time, preparation time and heating pass true as Init's third
        // argument; the other stats leave it out.
        radialsInfo[0].Init(BackendManager.GetDescriptionByCode("mass"), (float) projectile.mass, true);
        // Without a charge, damage, fire rate, accuracy and heating all show 0 instead of being
        // computed.
        radialsInfo[1].Init(BackendManager.GetDescriptionByCode("damage-per-shot"), charge == null ? 0 : (float) charge.damage);
        radialsInfo[2].Init(BackendManager.GetDescriptionByCode("tracking-speed"), (float) projectile.trackingSpeed);
        // Shows the reciprocal of tempOfFire times 60, so tempOfFire 0.5 gives 1 / 0.5 * 60 = 120.
        // A tempOfFire of 0 yields infinity in double arithmetic rather than an exception.
        radialsInfo[3].Init(BackendManager.GetDescriptionByCode("temp-of-fire"), charge == null ? 0 : (float) (1d / projectile.tempOfFire * 60d ));
        // The cast binds before the multiplication, so dispersion becomes a float and is then
        // scaled by 10; 0.25 shows as 2.5.
        radialsInfo[4].Init(BackendManager.GetDescriptionByCode("accuracy-of-fire"), charge == null ? 0 : (float) projectile.dispersion * 10, true);
        radialsInfo[5].Init(BackendManager.GetDescriptionByCode("charge-count"), projectile.chargeCount);
        radialsInfo[6].Init(BackendManager.GetDescriptionByCode("recharge-time"), (float) projectile.rechargeTime, true);
        radialsInfo[7].Init(BackendManager.GetDescriptionByCode("preparation-time"), (float) projectile.preparationTime, true);
        // Divides heating by overHeating and multiplies by the reciprocal of tempOfFire. For
        // example, heating 3, overHeating 100 and tempOfFire 0.5 give 0.03 * 2 = 0.06.
        radialsInfo[8].Init(BackendManager.GetDescriptionByCode("heating"), charge == null ? 0 : (float) (projectile.heating / projectile.overHeating * (1d / projectile.tempOfFire)), true );
    }

    public void CompareProjectile(HttpProjectile projectile)
    {
        // As in ShowProjectile, a projectile with no charge path has no charge.
        Charge charge = string.IsNullOrEmpty(projectile.pathToCharge) ? null : ResourceManager.Instance.LoadGameObject(projectile.pathToCharge, projectile.pathToCharge).GetComponent<Charge>();
        radialsInfo[0].gameObject.SetActive(true);
        radialsInfo[1].gameObject.SetActive(true);
        radialsInfo[2].gameObject.SetActive(true);
        radialsInfo[3].gameObject.SetActive(true);
        radialsInfo[4].gameObject.SetActive(true);
        radialsInfo[5].gameObject.SetActive(true);
        radialsInfo[6].gameObject.SetActive(true);
        radialsInfo[7].gameObject.SetActive(true);
        radialsInfo[8].gameObject.SetActive(true);
        // Uses the same slots and formulas as ShowProjectile, so each value lands on the gauge
        // that holds the matching shown stat.
        radialsInfo[0].Compare(BackendManager.GetDescriptionByCode("mass"), (float) projectile.mass);
        radialsInfo[1].Compare(BackendManager.GetDescriptionByCode("damage-per-shot"), charge == null ? 0 : (float) charge.damage);
        radialsInfo[2].Compare(BackendManager.GetDescriptionByCode("tracking-speed"), (float) projectile.trackingSpeed);
        radialsInfo[3].Compare(BackendManager.GetDescriptionByCode("temp-of-fire"), charge == null ? 0 : (float) (1d / projectile.tempOfFire * 60d ));
        radialsInfo[4].Compare(BackendManager.GetDescriptionByCode("accuracy-of-fire"), charge == null ? 0 : (float) projectile.dispersion * 10);
        radialsInfo[5].Compare(BackendManager.GetDescriptionByCode("charge-count"), projectile.chargeCount);
        radialsInfo[6].Compare(BackendManager.GetDescriptionByCode("recharge-time"), (float) projectile.rechargeTime);
        radialsInfo[7].Compare(BackendManager.GetDescriptionByCode("preparation-time"), (float) projectile.preparationTime);
        radialsInfo[8].Compare(BackendManager.GetDescriptionByCode("heating"), charge == null ? 0 : (float) (projectile.heating / projectile.overHeating * (1d / projectile.tempOfFire)) );
    }

    /// <summary>
    /// Radar uses gauges 0 to 3, and the lockingField value appears under the field-of-view label.
    /// </summary>
    public void ShowRadar(HttpRadar radar)
    {
        radialsInfo[0].gameObject.SetActive(true);
        radialsInfo[1].gameObject.SetActive(true);
        radialsInfo[2].gameObject.SetActive(true);
        radialsInfo[3].gameObject.SetActive(true);
        radialsInfo[0].Init(BackendManager.GetDescriptionByCode("mass"), (float) radar.mass, true);
        radialsInfo[1].Init(BackendManager.GetDescriptionByCode("locking-range"), (float) radar.lockingRange);
        radialsInfo[2].Init(BackendManager.GetDescriptionByCode("locking-speed"), (float) radar.lockingSpeed, true);
        radialsInfo[3].Init(BackendManager.GetDescriptionByCode("radar-field-of-view"), (float) radar.lockingField);
    }

    /// <summary>
    /// Mirrors ShowRadar slot by slot, with no third Init flag passed.
    /// </summary>
    public void CompareRadar(HttpRadar radar)
    {
        radialsInfo[0].gameObject.SetActive(true);
        radialsInfo[1].gameObject.SetActive(true);
        radialsInfo[2].gameObject.SetActive(true);
        radialsInfo[3].gameObject.SetActive(true);
        radialsInfo[0].Compare(BackendManager.GetDescriptionByCode("mass"), (float) radar.mass);
        radialsInfo[1].Compare(BackendManager.GetDescriptionByCode("locking-range"), (float) radar.lockingRange);
        radialsInfo[2].Compare(BackendManager.GetDescriptionByCode("locking-speed"), (float) radar.lockingSpeed);
        radialsInfo[3].Compare(BackendManager.GetDescriptionByCode("radar-field-of-view"), (float) radar.lockingField);
    }

    /// <summary>
    /// Sighting systems fill gauges 0 and 1, and the accuracy field appears under the
    /// resistance-to-ew label.
    /// </summary>
    public void ShowSightingSystem(HttpSightingSystem sightingSystem)
    {
        radialsInfo[0].gameObject.SetActive(true);
        radialsInfo[1].gameObject.SetActive(true);
        radialsInfo[0].Init(BackendManager.GetDescriptionByCode("mass"), (float) sightingSystem.mass, true);
        radialsInfo[1].Init(BackendManager.GetDescriptionByCode("resistance-to-ew"), (float) sightingSystem.accuracy);
    }

    /// <summary>
    /// Mirrors ShowSightingSystem on gauges 0 and 1.
    /// </summary>
    public void CompareSightingSystem(HttpSightingSystem sightingSystem)
    {
        radialsInfo[0].gameObject.SetActive(true);
        radialsInfo[1].gameObject.SetActive(true);
        radialsInfo[0].Compare(BackendManager.GetDescriptionByCode("mass"), (float) sightingSystem.mass);
        radialsInfo[1].Compare(BackendManager.GetDescriptionByCode("resistance-to-ew"), (float) sightingSystem.accuracy);
    }

    /// <summary>
    /// From here on each module type fills only gauges 0 and 1: mass and one effect value.
    /// </summary>
    public void ShowAfterburnerinjector(HttpAfterburnerInjector afterburnerinjector)
    {
        radialsInfo[0].gameObject.SetActive(true);
        radialsInfo[1].gameObject.SetActive(true);
        radialsInfo[0].Init(BackendManager.GetDescriptionByCode("mass"), (float) afterburnerinjector.mass, true);
        // The string overload attaches "%" as the unit. boostFactor is passed unscaled, so the
        // gauge receives the backend number as stored.
        radialsInfo[1].Init(BackendManager.GetDescriptionByCode("afterburner-power"), (float) afterburnerinjector.boostFactor, "%");
    }

    public void CompareAfterburnerinjector(HttpAfterburnerInjector afterburnerinjector)
    {
        radialsInfo[0].gameObject.SetActive(true);
        radialsInfo[1].gameObject.SetActive(true);
        radialsInfo[0].Compare(BackendManager.GetDescriptionByCode("mass"), (float) afterburnerinjector.mass);
        // The comparison keeps the same "%" unit so both values are shown alike.
        radialsInfo[1].Compare(BackendManager.GetDescriptionByCode("afterburner-power"), (float) afterburnerinjector.boostFactor, "%");
    }

    public void ShowEngineinjector(HttpEngineInjector engineInjector)
    {
        radialsInfo[0].gameObject.SetActive(true);
        radialsInfo[1].gameObject.SetActive(true);
        radialsInfo[0].Init(BackendManager.GetDescriptionByCode("mass"), (float) engineInjector.mass, true);
        // Engine injectors show their boostFactor under the full-speed label.
        radialsInfo[1].Init(BackendManager.GetDescriptionByCode("full-speed"), (float) engineInjector.boostFactor, "%");
    }

    public void CompareEngineinjector(HttpEngineInjector engineInjector)
    {
        radialsInfo[0].gameObject.SetActive(true);
        radialsInfo[1].gameObject.SetActive(true);
        radialsInfo[0].Compare(BackendManager.GetDescriptionByCode("mass"), (float) engineInjector.mass);
        // Mirrors ShowEngineinjector slot by slot, including the "%" unit.
        radialsInfo[1].Compare(BackendManager.GetDescriptionByCode("full-speed"), (float) engineInjector.boostFactor, "%");
    }

    public void ShowHulloptimization(HttpHullOptimization hulloptimization)
    {
        radialsInfo[0].gameObject.SetActive(true);
        radialsInfo[1].gameObject.SetActive(true);
        radialsInfo[0].Init(BackendManager.GetDescriptionByCode("mass"), (float) hulloptimization.mass, true);
        // Hull optimization shows massFactor instead of a boost factor, also with "%".
        radialsInfo[1].Init(BackendManager.GetDescriptionByCode("hull-optimization"), (float) hulloptimization.massFactor, "%");
    }

    public void CompareHulloptimization(HttpHullOptimization hulloptimization)
    {
        radialsInfo[0].gameObject.SetActive(true);
        radialsInfo[1].gameObject.SetActive(true);
        radialsInfo[0].Compare(BackendManager.GetDescriptionByCode("mass"), (float) hulloptimization.mass);
        // Mirrors ShowHulloptimization, comparing massFactor on gauge 1.
        radialsInfo[1].Compare(BackendManager.GetDescriptionByCode("hull-optimization"), (float) hulloptimization.massFactor, "%");
    }

    public void ShowThrustersinjector(HttpThrustersInjector thrustersinjector)
    {
        radialsInfo[0].gameObject.SetActive(true);
        radialsInfo[1].gameObject.SetActive(true);
        radialsInfo[0].Init(BackendManager.GetDescriptionByCode("mass"), (float) thrustersinjector.mass, true);
        // Thruster injectors show their boostFactor under the agility label.
        radialsInfo[1].Init(BackendManager.GetDescriptionByCode("agility"), (float) thrustersinjector.boostFactor, "%");
    }

    public void CompareThrustersinjector(HttpThrustersInjector thrustersinjector)
    {
        radialsInfo[0].gameObject.SetActive(true);
        radialsInfo[1].gameObject.SetActive(true);
        radialsInfo[0].Compare(BackendManager.GetDescriptionByCode("mass"), (float) thrustersinjector.mass);
        // Mirrors ShowThrustersinjector slot by slot, including the "%" unit.
        radialsInfo[1].Compare(BackendManager.GetDescriptionByCode("agility"), (float) thrustersinjector.boostFactor, "%");
    }

    public void ShowShieldextender(HttpShieldExtender shieldExtender)
    {
        radialsInfo[0].gameObject.SetActive(true);
        radialsInfo[1].gameObject.SetActive(true);
        radialsInfo[0].Init(BackendManager.GetDescriptionByCode("mass"), (float) shieldExtender.mass, true);
        // Shield capacity uses the plain overload, so it has no unit suffix.
        radialsInfo[1].Init(BackendManager.GetDescriptionByCode("shield-capacity"), (float) shieldExtender.shield);
    }

    public void CompareShieldextender(HttpShieldExtender shieldExtender)
    {
        radialsInfo[0].gameObject.SetActive(true);
        radialsInfo[1].gameObject.SetActive(true);
        radialsInfo[0].Compare(BackendManager.GetDescriptionByCode("mass"), (float) shieldExtender.mass);
        // Mirrors ShowShieldextender, with no unit on gauge 1.
        radialsInfo[1].Compare(BackendManager.GetDescriptionByCode("shield-capacity"), (float) shieldExtender.shield);
    }

    public void ShowShieldrecharger(HttpShieldRecharger shieldRecharger)
    {
        radialsInfo[0].gameObject.SetActive(true);
        radialsInfo[1].gameObject.SetActive(true);
        radialsInfo[0].Init(BackendManager.GetDescriptionByCode("mass"), (float) shieldRecharger.mass, true);
        // Shield rechargers show their boostFactor as a percentage under the shield-recharging
        // label.
        radialsInfo[1].Init(BackendManager.GetDescriptionByCode("shield-recharging"), (float) shieldRecharger.boostFactor, "%");
    }

    public void CompareShieldrecharger(HttpShieldRecharger shieldRecharger)
    {
        radialsInfo[0].gameObject.SetActive(true);
        radialsInfo[1].gameObject.SetActive(true);
        radialsInfo[0].Compare(BackendManager.GetDescriptionByCode("mass"), (float) shieldRecharger.mass);
        // Mirrors ShowShieldrecharger slot by slot, including the "%" unit.
        radialsInfo[1].Compare(BackendManager.GetDescriptionByCode("shield-recharging"), (float) shieldRecharger.boostFactor, "%");
    }

	#endregion
}
