/*
 * Relays one ship's actions over Unity networking between the client that controls it, the server
 * and every other client. Events raised by the SpaceShipFighter owner are caught by the Push
 * methods, which send Commands to the server or, for server-side events, ClientRpc calls directly.
 * The server then broadcasts ClientRpc calls, and most handlers skip the local player because it
 * has already applied the change itself. Handlers are hooked in OnStartClient and
 * OnStartLocalPlayer or OnStartAI, and unhooked in OnDestroy. The static Local property and events
 * expose the local player's instance to other code.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// GetNetworkSendInterval in CmdThrottle returns this 0.1 s interval, so throttle broadcasts happen
/// at most about ten times a second.
/// </summary>
[NetworkSettings(channel = 1, sendInterval = 0.1f)]
public class SpaceShipNetworkBehaviour : NetworkBehaviour
{
    /// <summary>
    /// Raised on every client when RpcLocking arrives on this ship's object; the id is that of the
    /// ship that locked on or released.
    /// </summary>
    public Action<bool, NetworkInstanceId> LockingEvent;

    public SpaceShipFighter owner;

    public static Action StartLocalPlayerEvent;
    public static Action DestroyLocalPlayerEvent;

    /// <summary>
    /// Set by the first local player to start and cleared only by that same instance in OnDestroy,
    /// so a later local player does not replace it while it is set.
    /// </summary>
    public static SpaceShipNetworkBehaviour Local
    {
        get;
        private set;
    }

    /// <summary>
    /// Server-side time of the last throttle broadcast.
    /// </summary>
    private float syncTime;
    /// <summary>
    /// Combined with GetInstanceID to give each shot an id, so instance 1234 firing three times
    /// gives "1234-0", "1234-1" and "1234-2"; the hit path uses this id to find the same charge in
    /// Charge.charges.
    /// </summary>
    private int chargeCounter;

    public override void OnStartClient()
    {
        base.OnStartClient();
        owner.OnStartClient();

        // Each Push method then checks isLocalPlayer or isServer to decide whether this copy sends
        // anything.
        owner.ForsageModeEvent += PushForsage;
        owner.SetThrottleEvent += PushThrottle;
        owner.FireOnBoardNetworkEvent += PushFire;
        owner.DisableSpaceObjectEvent += PushShipDisable;
        owner.DestroyShipEvent += PushDestroy;
    }

    public override void OnStartLocalPlayer()
    {
        if (Local == null)
        {
            Local = this;
        }
        if (isLocalPlayer && StartLocalPlayerEvent != null)
        {
            StartLocalPlayerEvent();
        }
        base.OnStartLocalPlayer();
        owner.OnStartLocalPlayer();

        // Weapon events are hooked only on the local player here, or in OnStartAI for bots, so
        // remote copies never send shot commands; empty weapon slots are skipped.
        for (int i = 0; i < owner.weapons.Count; i++)
        {
            if (owner.weapons[i] == null) continue;
            owner.weapons[i].WeaponActivateEvent += PushActivateWeapon;
        }
    }

    public void OnStartAI()
    {
        for (int i = 0; i < owner.weapons.Count; i++)
        {
            if (owner.weapons[i] == null) continue;
            owner.weapons[i].WeaponActivateEvent += PushActivateWeapon;
        }
    }

    /// <summary>
    /// Removes the same handlers that were added at start; removing a handler that was never added
    /// leaves a C# delegate unchanged.
    /// </summary>
    public void OnDestroy()
    {
        if (Local == this)
        {
            Local = null;
            if (DestroyLocalPlayerEvent != null)
            {
                DestroyLocalPlayerEvent();
            }
        }

        owner.ForsageModeEvent -= PushForsage;
        owner.SetThrottleEvent -= PushThrottle;
        owner.FireOnBoardNetworkEvent -= PushFire;
        owner.DisableSpaceObjectEvent -= PushShipDisable;
        owner.DestroyShipEvent -= PushDestroy;
        for (int i = 0; i < owner.weapons.Count; i++)
        {
            if (owner.weapons[i] == null) continue;
            owner.weapons[i].WeaponActivateEvent -= PushActivateWeapon;
        }
    }

    #region Forsage
    public void PushForsage(bool forsage)
    {
        if (!isLocalPlayer) return;
        // Only switching forsage on is relayed; switching it off sends nothing.
        if (!forsage) return;
        CmdForsage(forsage);
    }

    [Command]
    public void CmdForsage(bool forsage)
    {
        RpcForsage(forsage);
    }

    [ClientRpc]
    public void RpcForsage(bool forsage)
    {
        // The local player has already run forsage, so only the other copies call owner.Forsage.
        if (isLocalPlayer) return;
        owner.Forsage();
    }
    #endregion

    #region Throttle
    public void PushThrottle(float inputThrottle)
    {
        if (!isLocalPlayer) return;
        // Nothing is sent when ApplicationManager reports this process as the server.
        if (ApplicationManager.Instance.isServer) return;
        CmdThrottle(inputThrottle);
    }

    [Command]
    public void CmdThrottle(float inputThrottle)
    {
        // Drops updates that arrive too soon: after a broadcast at 5.00, a call at 5.05 fails 5.05
        // > 5.10 and is dropped, while one at 5.11 is sent.
        if (Time.time > syncTime + GetNetworkSendInterval())
        {
            RpcThrottle(inputThrottle);
            syncTime = Time.time;
        }
    }

    [ClientRpc]
    public void RpcThrottle(float inputThrottle)
    {
        if (isLocalPlayer) return;
        owner.SetThrottle(inputThrottle);
    }
    #endregion

    #region Weapons
    public void PushActivateWeapon(int moduleId)
    {
        // Only bot ships and the local player's ship send shots.
        if (owner.objectType != ResourceBuildManager.BuildType.ai && !isLocalPlayer) return;

        string chargeId = string.Format("{0}-{1}", GetInstanceID(), chargeCounter);
        ++chargeCounter;

        // A pure client spawns its own charge with the shared id and plays the weapon at once,
        // without waiting for the server.
        if (!isServer)
        {
            Charge charge = owner.weapons[moduleId].Shoot().GetComponent<Charge>();
            charge.internalId = chargeId;
            charge.local = true;

            owner.weapons[moduleId].ForceActivateWeapon(moduleId);
        }

        // The client's current charge rotation is sent so that the server's charge starts with the
        // same aim.
        CmdActivateWeapon(moduleId, Quaternion.Euler(owner.weapons[moduleId].chargeRotation), chargeId);
    }

    [Command]
    public void CmdActivateWeapon(int moduleId, Quaternion rotation, string inputChargeId)
    {
        // Module indices come from the client, so values out of range or pointing at empty slots
        // are ignored before indexing.
        if (moduleId < 0 || moduleId >= owner.weapons.Count || owner.weapons[moduleId] == null) return;
        Charge charge = owner.weapons[moduleId].Shoot().GetComponent<Charge>();
        // Bot charges are marked local on the server because the server runs the bots; a player's
        // charge is local here only when the host is that player.
        if (owner.objectType == ResourceBuildManager.BuildType.ai)
        {
            charge.local = true;
        }
        else
        {
            charge.local = isLocalPlayer;
        }
        charge.startRotation = rotation;
        charge.internalId = inputChargeId;
        owner.weapons[moduleId].ForceActivateWeapon(moduleId);
        // Remote clients play the weapon through the RPC, and Spawn replicates the server's charge
        // to them.
        RpcActivateWeapon(moduleId);
        NetworkServer.Spawn(charge.gameObject);
    }

    [ClientRpc]
    public void RpcActivateWeapon(int moduleId)
    {
        // The shooting client played the weapon in PushActivateWeapon; on the host
        // CmdActivateWeapon already called Shoot, so only pure clients call ShootCounter.
        if (isLocalPlayer) return;
        owner.weapons[moduleId].ForceActivateWeapon(moduleId);
        if (isServer) return;
        owner.weapons[moduleId].ShootCounter();
    }
    #endregion

    #region Hit
    // Charge [Local]: [ChargeNetworked] -> [Player]
    // Remote:  [ChargeNetworked] -> [Player]
    //                            -> [Player]
    // [ChargeNetworked] -> [SpaceShip]->[SpaceShipNetworkedBehaviour]->[CmdHit] -> Server-> [RpcHit] -> [SpaceShip]   
    //                                                                                       -> [RpcHit] -> [SpaceShip]   
    //                                                                                       -> [RpcHit] -> [SpaceShip]    
    [Command]
    public void CmdHit(NetworkInstanceId target, Vector3 position, Quaternion rotation, string collideMaterial, int prefabId, string internalId)
    {
        // The server hides the charge that caused the hit, found by its shared id.
        if (Charge.charges.Contains(internalId))
        {
            ((Charge)Charge.charges[internalId]).gameObject.SetActive(false);
        }
        RpcHit(target, position, rotation, collideMaterial, prefabId, internalId);
    }

    [ClientRpc]
    public void RpcHit(NetworkInstanceId target, Vector3 position, Quaternion rotation, string collideMaterial, int prefabId, string internalId)
    {
        // The client that fired skips this.
        if (isLocalPlayer) return;

        try
        {
            FXController hitFX = null;
            // The effect prefab comes from the charge of weapon slot 0, or slot 1 when slot 0 is
            // empty, indexed by prefabId.
            MonoBehaviour fx = owner.weapons[0] != null ? owner.weapons[0].charge.metalHitFxs[prefabId] : owner.weapons[1].charge.metalHitFxs[prefabId];
            switch (collideMaterial)
            {
                case "metal (Instance)":
                    hitFX = Instantiate(fx, Vector3.zero, Quaternion.identity) as FXController;
                    break;
                case "ground (Instance)":
                    hitFX = Instantiate(fx, Vector3.zero, Quaternion.identity) as FXController;
                    break;
                default:
                    hitFX = Instantiate(fx, Vector3.zero, Quaternion.identity) as FXController;
                    break;
            }

            // When the target is found, the effect is parented to it and position and rotation are
            // relative to it; otherwise it has no parent and the values act as world coordinates.
            GameObject receiver = ClientScene.FindLocalObject(target);
            if (receiver != null)
            {
                hitFX.transform.parent = ClientScene.FindLocalObject(target).transform;
            }

            hitFX.transform.localPosition = position;
            hitFX.transform.localRotation = rotation;
            hitFX.Play();
            if (Charge.charges[internalId] != null)
            {
                ((Charge)Charge.charges[internalId]).gameObject.SetActive(false);
            }
            // The effect object is destroyed three seconds later.
            Destroy(hitFX.gameObject, 3.0f);
        }
        catch (Exception e)
        {
            // Failures are logged and not rethrown, so a failed effect does not stop the RPC
            // handler with an exception.
            Debug.LogException(e);
        }
    }
    #endregion

    #region Damage

    // Player -> [CmdDamage] -> Server -> SpaceShip.ApplyDamage ( [RpcDamage] ) -> Receiver 
    // [RpcDamage]  Server -> Receiver
    //              Server -> Ally
    //              Server -> Enemy            
    [Command]
    public void CmdDamage(AttackArgs attackArgs)
    {
        // The receiver is resolved on the server from its network id; if it is not found, the
        // damage is ignored.
        GameObject receiverGO = NetworkServer.FindLocalObject(attackArgs.receiver);
        if (receiverGO == null) return;

        SpaceShip receiver = receiverGO.GetComponent<SpaceShip>();
        // ApplyDamage hands back the shield and structure amounts, which are sent through the
        // receiver's own behaviour so that the RPC lands on the receiver's object on each client.
        receiver.ApplyDamage(attackArgs, (float shieldDamage, float structureDamage) =>
        {
            receiver.GetComponent<SpaceShipNetworkBehaviour>().RpcDamage(shieldDamage, structureDamage, attackArgs);
        });
    }

    [ClientRpc]
    public void RpcDamage(float shieldDamage, float structureDamage, AttackArgs attackArgs)
    {
        // Only the client that controls the receiver applies the damage; the host skips it.
        if (isServer) return;
        if (!isLocalPlayer) return;

        owner.ForceApplyDamage(shieldDamage, structureDamage, attackArgs);
    }

    // Player -> SpaceShip.ApplyDamage -> [CmdFireDamage] -> Server -> [RpcDamage] -> Receiver 

    [Command]
    public void CmdFireDamage(float shieldDamage, float structureDamage, AttackArgs attackArgs)
    {
        // The damage was computed by the caller, so the server only forwards it to the receiver's
        // object.
        GameObject receiverGO = NetworkServer.FindLocalObject(attackArgs.receiver);
        if (receiverGO != null)
        {
            receiverGO.GetComponent<SpaceShipNetworkBehaviour>().RpcDamage(shieldDamage, structureDamage, attackArgs);
        }
    }

    [ClientRpc]
    public void RpcFireDamage(float shieldDamage, float structureDamage, AttackArgs attackArgs)
    {
        // not need to apply debug direction
        attackArgs.attackDirection *= 0.0f;
        owner.ForceApplyDamage(shieldDamage, structureDamage, attackArgs);
    }
    #endregion

    #region AssistFire
    public void PushFire(bool fire)
    {
        // Assist-fire state comes from the server and is broadcast to all clients, including the
        // host.
        if (!isServer) return;
        RpcFire(fire);
    }

    [ClientRpc]
    public void RpcFire(bool fire)
    {
        owner.ForceFire(fire);
    }
    #endregion

    #region LockState

    [Command]
    public void CmdLocking(bool isLocked, NetworkInstanceId targetInstanceId)
    {
        // The RPC is sent on the target's object with the locker's netId, so LockingEvent fires
        // for the ship being locked.
        GameObject receiverGO = NetworkServer.FindLocalObject(targetInstanceId);
        if (receiverGO != null)
        {
            receiverGO.GetComponent<SpaceShipNetworkBehaviour>().RpcLocking(isLocked, netId);
        }
    }

    [ClientRpc]
    public void RpcLocking(bool isLocked, NetworkInstanceId targetInstanceId)
    {
        if (LockingEvent != null)
        {
            LockingEvent(isLocked, targetInstanceId);
        }
    }
    #endregion

    #region Disable
    public void PushShipDisable(SpaceObject disabledObject)
    {
        // The server chooses a respawn path by ship type and then tells all clients to disable the
        // ship, passing the last attack so the camera can show it.
        if (!isServer) return;
        NetworkIdentity identity = GetComponent<NetworkIdentity>();
        if (owner.objectType == ResourceBuildManager.BuildType.ai)
        {
            GameNetworking.Instance.RespawnBot(identity);
        }
        else
        {
            GameNetworking.Instance.RespawnPlayer(identity.assetId, identity.connectionToClient);
        }
        RpcShipDisable(owner.GetLastAttackArgs());
    }

    [ClientRpc]
    public void RpcShipDisable(AttackArgs attackArgs)
    {
        owner.ForceDisableSpaceObject();
        // Only the player whose ship was disabled gets the camera view and has the results table
        // hidden.
        if (isLocalPlayer)
        {
            HandheldCameraController.Instance.Show(transform.position, owner.velocity, attackArgs);
            UIBattleResultsTable.Instance.HideForce();
        }
    }
    #endregion

    #region Destroy

    public void PushDestroy()
    {
        if (!isServer) return;
        RpcDestroy();
    }

    [ClientRpc]
    public void RpcDestroy()
    {
        // PushDestroy runs only on the server, so here only pure clients call DestroyShip.
        if (isServer) return;
        owner.DestroyShip();
    }
    #endregion
}
