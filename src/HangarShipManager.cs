/*
 * Keeps one preview ship mounted in the hangar and edits its module slots. LoadShip has
 * ResourceBuildManager build a ship from a ship set and parents it at the mounting point. After a
 * Corousync wait, it notifies UIMainMenuController and runs the caller's callback. RemoveShip
 * destroys that object and clears loadedShip and loadedHttpShip together. The module methods map a
 * backend module type name to a build call, then connect or disconnect a weapon or subsystem on
 * loadedShip, so they rely on LoadShip having run first.
 */
using System;
using UnityEngine;

public class HangarShipManager : MonoBehaviour
{
    public Transform shipMountingPoint;

    /// <summary>
    /// The built ship object. It is null before LoadShip builds one and after RemoveShip, and every
    /// module method acts on it.
    /// </summary>
    public SpaceShipFighter loadedShip { get; private set; }
    public HttpShipset loadedHttpShip { get; private set; }

    #region Ship
    public void LoadShip(HttpShipset shipSet, Action callback)
    {
        HttpShip shipInfo = BackendManager.GetShip(shipSet.shipId);
        // A set holding the empty-ship placeholder builds nothing. The UI is refreshed from the
        // user's current set instead of shipSet, the callback runs at once, and any ship already
        // mounted stays in place.
        if (shipInfo.name == "empty-ship")
        {
            UIMainMenuController.Instance.OnShipUpdate(UserManager.Instance.GetCurrentShipSet());
            callback();
            return;
        }

        // Clears any previous ship so that only one stays mounted.
        RemoveShip();

        loadedShip = ResourceBuildManager.Instance.BuildFullConstructionSpaceShipFighter(shipSet, ResourceBuildManager.BuildType.dummy);
        loadedHttpShip = shipSet;

        // Position is local, so the ship sits exactly on the mount point. Rotation is set in world
        // space, so the ship faces the world axes whatever the mount's own rotation.
        loadedShip.transform.parent = shipMountingPoint;
        loadedShip.transform.localPosition = Vector3.zero;
        loadedShip.transform.rotation = Quaternion.identity;
        loadedShip.gameObject.SetActive(true);

        loadedShip.HangarModulesInit();

        // The UI update and the callback run only after the Corousync wait, so neither has
        // happened yet when LoadShip returns.
        Corousync.Wait(1f, () =>
        {
            UIMainMenuController.Instance.OnShipUpdate(shipSet);
            callback();
        });
    }

    public void RemoveShip()
    {
        if (loadedShip == null)
        {
            return;
        }

        Destroy(loadedShip.gameObject);
        loadedHttpShip = null;
        loadedShip = null;
    }

    /// <summary>
    /// RemoveShip runs first because LoadShip returns early for an empty-ship set without removing
    /// anything. This way a reset to an empty slot still clears the hangar.
    /// </summary>
    public void ResetShip(Action callback)
    {
        RemoveShip();
        LoadShip(UserManager.Instance.GetCurrentShipSet(), callback);
    }
    #endregion

    #region Module
    public void SetModuleToSlot(HttpModule moduleInfo, int slotId, Action callback)
    {
        HttpModuleType type = BackendManager.GetModuleType(moduleInfo.moduleTypeId);
        // Matching is on the exact type name. Weapons use ConnectWeapon and every other listed
        // type uses ConnectSubsystem. A name not listed builds nothing, yet the callback below
        // still runs.
        switch (type.name)
        {
            case "projectile":
            case "launcher":
                var weapon = ResourceBuildManager.Instance.BuildGun(moduleInfo, ResourceBuildManager.BuildType.dummy);
                ResourceBuildManager.Instance.ConnectWeapon(loadedShip, weapon, slotId);
                break;

            case "radar":
                var radar = ResourceBuildManager.Instance.BuildRadar(moduleInfo, ResourceBuildManager.BuildType.dummy);
                ResourceBuildManager.Instance.ConnectSubsystem(loadedShip, radar, slotId);
                break;

            case "sightingSystem":
                var sightingSystem = ResourceBuildManager.Instance.BuildSightingSystem(moduleInfo, ResourceBuildManager.BuildType.dummy);
                ResourceBuildManager.Instance.ConnectSubsystem(loadedShip, sightingSystem, slotId);
                break;

            case "afterburnerinjector":
                var afterburnerInjector = ResourceBuildManager.Instance.BuildAfterburnerInjector(moduleInfo, ResourceBuildManager.BuildType.dummy);
                ResourceBuildManager.Instance.ConnectSubsystem(loadedShip, afterburnerInjector, slotId);
                break;

            case "engineinjector":
                var engine = ResourceBuildManager.Instance.BuildEngineInjector(moduleInfo, ResourceBuildManager.BuildType.dummy);
                ResourceBuildManager.Instance.ConnectSubsystem(loadedShip, engine, slotId);
                break;

            case "hulloptimization":
                var hull = ResourceBuildManager.Instance.BuildHullOptimization(moduleInfo, ResourceBuildManager.BuildType.dummy);
                ResourceBuildManager.Instance.ConnectSubsystem(loadedShip, hull, slotId);
                break;
            case "thrustersinjector":
                var thrust = ResourceBuildManager.Instance.BuildThrustersInjector(moduleInfo, ResourceBuildManager.BuildType.dummy);
                ResourceBuildManager.Instance.ConnectSubsystem(loadedShip, thrust, slotId);
                break;

            case "shieldextender":
                var shieldExtender = ResourceBuildManager.Instance.BuildShieldExtender(moduleInfo, ResourceBuildManager.BuildType.dummy);
                ResourceBuildManager.Instance.ConnectSubsystem(loadedShip, shieldExtender, slotId);
                break;

            case "shieldrecharger":
                var shieldRecharger = ResourceBuildManager.Instance.BuildShieldRecharger(moduleInfo, ResourceBuildManager.BuildType.dummy);
                ResourceBuildManager.Instance.ConnectSubsystem(loadedShip, shieldRecharger, slotId);
                break;

        }

        // Here callback may be null, while LoadShip invokes its callback without a check.
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Disconnects by slot only. moduleInfo serves just to pick the weapon or subsystem side, and
    /// an unlisted type name does nothing.
    /// </summary>
    public void RemoveModuleFormSlot(HttpModule moduleInfo, int slotId)
    {
        HttpModuleType type = BackendManager.GetModuleType(moduleInfo.moduleTypeId);
        switch (type.name)
        {
            case "projectile":
            case "launcher":
                ResourceBuildManager.Instance.DisconnectWeapon(loadedShip, slotId);
                break;

            case "radar":
            case "sightingSystem":
            case "afterburnerinjector":
            case "engineinjector":
            case "hulloptimization":
            case "thrustersinjector":
            case "shieldextender":
            case "shieldrecharger":
                ResourceBuildManager.Instance.DisconnectSubsystem(loadedShip, slotId);
                break;
        }
    }

    /// <summary>
    /// SetModuleToSlot connects without clearing the slot, so the old module is disconnected first.
    /// </summary>
    public void ResetModule(HttpModule module, int slotId, Action callback)
    {
        RemoveModuleFormSlot(module, slotId);

        SetModuleToSlot(module, slotId, callback);
    }
    #endregion
}
