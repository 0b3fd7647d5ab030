/*
 * Keeps one ship model, built from shipset data, mounted under the scene's mounting point, and
 * swaps its modules as the player changes equipment. ChangeShip and ChangeModule compare the
 * input's hash with the last one applied and skip the work when it matches; ResetShipHash and
 * ResetModuelHash clear those hashes so the next call acts. Loading, removing and changing modules
 * raise onShipBuildEvent with the current ship and its data, or with nulls after a removal. State
 * lives in static fields, while the mounting point comes from the first instance to wake, so
 * LoadShip needs that instance to exist.
 */
using System.Collections.Generic;
using UnityEngine;

public class HangarShipBuilder : MonoBehaviour
{
    private static HangarShipBuilder m_instance;

    public Transform shipMountingPoint;

    public static System.Action<SpaceShipFighter, HttpShipset> onShipBuildEvent;

    /// <summary>
    /// Reads m_instance without a check, so it throws NullReferenceException when no
    /// HangarShipBuilder has woken.
    /// </summary>
    public static Transform getShipMountingPoint
    { get { return m_instance.shipMountingPoint; } }
    public static SpaceShipFighter loadedShip
    { get; private set; }
    public static HttpShipset loadedHttpShip
    { get; private set; }

    /// <summary>
    /// A value of 0 means no ship hash is recorded. For the module hash, 0 is the reset value.
    /// </summary>
    private static int m_shipHash = 0;
    private static int m_moduleHash = 0;

    // Use this for initialization
    void Awake()
    {
        if (m_instance == null)
            m_instance = this;
    }

    void OnDestroy()
    {
        if (m_instance == this)
        {
            m_instance = null;
            // The ship is parented under this instance's mounting point, so the static references
            // are dropped together with the owner.
            loadedShip = null;
            loadedHttpShip = null;
        }
    }

    public static void ResetShipHash()
    {
        m_shipHash = 0;
    }

    public static void ChangeShip(HttpShipset shipSet)
    {
        var hash = shipSet.GetHashCode();

        // Calling ChangeShip twice with the same shipset returns early the second time. If the
        // ship was removed in between, loadedShip is null and the ship is rebuilt even though the
        // hash matches.
        if (loadedShip != null && m_shipHash == hash)
            return;

        m_shipHash = hash;
        RemoveShip();
        LoadShip(shipSet);
    }

    public static void ChangeShip(HttpShip ship)
    {
        var hash = ship.GetHashCode();
        // This overload checks only the hash and wraps the ship in a new HttpShipset before
        // loading.
        if (m_shipHash == hash)
            return;

        m_shipHash = hash;
        RemoveShip();
        LoadShip(new HttpShipset(ship));
    }
    public static void ResetShip()
    {
        ChangeShip(UserManager.Instance.GetCurrentShipSet());
    }

    public static void LoadShip(HttpShipset shipSet)
    {
        // An empty shipId or this fixed id builds nothing and raises no event. After ChangeShip's
        // RemoveShip, the mount is then left empty.
        if (!string.IsNullOrEmpty(shipSet.shipId) && shipSet.shipId != "57bd489b595141bc305cf5a7")
        {
            loadedShip = ResourceBuildManager.Instance.BuildFullConstructionSpaceShipFighter(shipSet, ResourceBuildManager.BuildType.dummy);
            loadedHttpShip = shipSet;

            // The ship is parented first so that localPosition zero places it exactly on the
            // mounting point. Its rotation is then set in world space.
            loadedShip.transform.SetParent(m_instance.shipMountingPoint);
            loadedShip.transform.localPosition = Vector3.zero;
            loadedShip.transform.rotation = Quaternion.identity;
            loadedShip.gameObject.SetActive(true);
            loadedShip.HangarModulesInit();

            if (onShipBuildEvent != null)
                onShipBuildEvent(loadedShip, loadedHttpShip);
        }
    }

    public static void RemoveShip()
    {
        if (loadedShip == null)
            return;

        // Unity's Destroy takes effect at the end of the frame. The references are cleared
        // immediately so that the following LoadShip and the listeners see no ship.
        Destroy(loadedShip.gameObject);
        loadedHttpShip = null;
        loadedShip = null;


        if (onShipBuildEvent != null)
            onShipBuildEvent(null, null);
    }

    public static void ResetModuelHash()
    {
        m_moduleHash = 0;
    }
    public static void ChangeModule(HttpModule module, int slotId)
    {
        // Placeholder modules are ignored before the hash is recorded, so they leave m_moduleHash
        // unchanged.
        if (module == null || module.name == "empty-weapon" || module.name == "empty-subsystem")
            return;

        var hash = module.GetHashCode();
        if (m_moduleHash == hash)
            return;

        m_moduleHash = hash;

        // Removal chooses weapon or subsystem disconnect from the new module's type and acts on
        // slotId, so the slot is cleared before the new module is built into it.
        RemoveModuleFormSlot(module, slotId);
        SetModuleToSlot(module, slotId);
    }

    public static void SetModuleToSlot(HttpModule module, int slotId)
    {
        // Only modules with isWeapon true reach the builders below, the subsystem cases included.
        if (!module.isWeapon)
            return;

        // A type name that matches no case builds nothing, but the event below still fires.
        switch (BackendManager.GetModuleType(module.moduleTypeId).name)
        {
            case "projectile":
            case "launcher":
                var weapon = ResourceBuildManager.Instance.BuildGun(module, ResourceBuildManager.BuildType.dummy);
                ResourceBuildManager.Instance.ConnectWeapon(loadedShip, weapon, slotId);
                break;
            case "radar":
                var radar = ResourceBuildManager.Instance.BuildRadar(module, ResourceBuildManager.BuildType.dummy);
                ResourceBuildManager.Instance.ConnectSubsystem(loadedShip, radar, slotId);
                break;
            case "sightingSystem":
                var sightingSystem = ResourceBuildManager.Instance.BuildSightingSystem(module, ResourceBuildManager.BuildType.dummy);
                ResourceBuildManager.Instance.ConnectSubsystem(loadedShip, sightingSystem, slotId);
                break;
            case "afterburnerinjector":
                var afterburnerInjector = ResourceBuildManager.Instance.BuildAfterburnerInjector(module, ResourceBuildManager.BuildType.dummy);
                ResourceBuildManager.Instance.ConnectSubsystem(loadedShip, afterburnerInjector, slotId);
                break;
            case "engineinjector":
                var engineInjector = ResourceBuildManager.Instance.BuildEngineInjector(module, ResourceBuildManager.BuildType.dummy);
                ResourceBuildManager.Instance.ConnectSubsystem(loadedShip, engineInjector, slotId);
                break;
            case "hulloptimization":
                var hullOptimization = ResourceBuildManager.Instance.BuildHullOptimization(module, ResourceBuildManager.BuildType.dummy);
                ResourceBuildManager.Instance.ConnectSubsystem(loadedShip, hullOptimization, slotId);
                break;
            case "thrustersinjector":
                var thrustersInjector = ResourceBuildManager.Instance.BuildThrustersInjector(module, ResourceBuildManager.BuildType.dummy);
                ResourceBuildManager.Instance.ConnectSubsystem(loadedShip, thrustersInjector, slotId);
                break;
            case "shieldextender":
                var shieldExtender = ResourceBuildManager.Instance.BuildShieldExtender(module, ResourceBuildManager.BuildType.dummy);
                ResourceBuildManager.Instance.ConnectSubsystem(loadedShip, shieldExtender, slotId);
                break;
            case "shieldrecharger":
                var shieldReCharger = ResourceBuildManager.Instance.BuildShieldRecharger(module, ResourceBuildManager.BuildType.dummy);
                ResourceBuildManager.Instance.ConnectSubsystem(loadedShip, shieldReCharger, slotId);
                break;
        }

        if (onShipBuildEvent != null)
            onShipBuildEvent(loadedShip, loadedHttpShip);
    }

    public static void RemoveModuleFormSlot(HttpModule moduleInfo, int slotId)
    {
        RemoveModuleFormSlot(moduleInfo, slotId, false);
    }

    public static void RemoveModuleFormSlot(HttpModule moduleInfo, int slotId, bool resetHash)
    {
        if (moduleInfo == null || !moduleInfo.isWeapon)
            return;

        // Passing true lets ChangeModule re-equip the same module afterwards. Without it, an equal
        // hash would make that call return early.
        if (resetHash)
            m_moduleHash = 0;

        switch (BackendManager.GetModuleType(moduleInfo.moduleTypeId).name)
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

        if (onShipBuildEvent != null)
            onShipBuildEvent(loadedShip, loadedHttpShip);
    }
}
