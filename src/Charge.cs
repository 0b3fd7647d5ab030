/*
 * Base behaviour for networked shots. Each instance registers under its synced internalId in a
 * static table, and any duplicate destroys itself. StartCharge activates a shot once and schedules
 * its removal after timeLife. Only the local copy raycasts ahead each frame. On a hit it runs the
 * subclass OnHit hook, spawns a random impact effect and passes the hit to the owner's
 * SpaceShipNetworkBehaviour through CmdHit. Subclasses move the object and decide damage.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Sync updates for this behaviour use channel 3 and are sent at most every 0.1 seconds.
/// </summary>
[NetworkSettings(channel = 3, sendInterval = 0.1f)]
public class Charge : NetworkBehaviour {

	/// <summary>
	/// Maps each internalId to its live Charge, and is shared by all instances.
	/// </summary>
	public static Hashtable charges = new Hashtable();
    
    // public vars
    public float damage;
    public float chargeSpeed;
    public float timeLife;

    [SyncVar]
    public NetworkIdentity owner;
	[SyncVar]
    public Quaternion startRotation;
    [SyncVar]
    public string internalId;

    public MonoBehaviour[] metalHitFxs;
    public MonoBehaviour[] groundHitFxs;

	public bool local;
    public bool chargeIsActive {
        get;
        protected set;
    }
    public bool useTraceHide;
    protected SpaceShipNetworkBehaviour networkOwner;
    protected Transform m_startPoint;
    public Vector3 WorldSpeed {
        get {
            return transform.TransformDirection(Vector3.forward * chargeSpeed);
        }
    }

	/// <summary>
	/// A second object with an already registered internalId destroys itself, so only the first
	/// copy stays in the table.
	/// </summary>
	public void Start() {
        if (!charges.Contains(internalId)) {
            charges.Add(internalId, this);
            if (useTraceHide) {
                string[] id = internalId.Split('-');
                int.Parse(id[id.Length - 1]);
            }
        }
        else {
            Destroy(gameObject);
        }
    }

    public override void OnStartClient() {
        base.OnStartClient();

        // local object has local motion
        if (!local) {
            transform.rotation = startRotation;
        }
    }

	public void ShowTrace(bool show) {
        MeshRenderer[] mRenderers = GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer r in mRenderers) {
            r.enabled = show;
        }
    }

    public void StartCharge(Transform startPoint, NetworkIdentity inputOwner) {
        StartCharge(startPoint, null, inputOwner);
    }

    public void StartCharge(Transform startPoint, NetworkIdentity inputTarget, NetworkIdentity inputOwner) {
        // Repeated calls are ignored once the charge is active. A null startPoint or owner keeps
        // the previously set value.
        if (chargeIsActive) {
            return;
        }

        chargeIsActive = true;
        if (startPoint != null) {
            m_startPoint = startPoint;
        }

        if (inputOwner != null) {
            owner = inputOwner;
        }

        OnChargeStart(m_startPoint, inputTarget);

        // The lifetime starts here; for example, a timeLife of 2 removes the object two seconds
        // after StartCharge.
        Destroy(gameObject, timeLife);
    }
    
    public virtual void CheckCollision() {
        if (!local) {
            return;
        }

        // remote go just fling
        if (chargeIsActive) {
            // raycast to collision            
            RaycastHit info;
            // The ray covers twice the distance moved in one frame and checks only layer 8 and the
            // Ship layer. For example, a speed of 50 at 0.02 s per frame gives a 2-unit ray.
            if (Physics.Raycast(transform.position, WorldSpeed.normalized, out info, WorldSpeed.magnitude * Time.deltaTime * 2.0f, (1 << 8) | (1 << (int)Layers.Ship))) {
                // Colliders with the system physic material or the Player tag are passed through.
                if (info.collider.material.name != "system (Instance)" && info.transform.tag != "Player") {
                    Hit(info);
                }                
            }
        }
    }

    public void Hit(RaycastHit hit) {
        if (owner == null) {
            return;
        }

        // networkOwner has to be set before OnHit, because subclasses send damage through it.
        networkOwner = owner.GetComponent<SpaceShipNetworkBehaviour>();
        // search metal
        OnHit(hit);

        int index = 0;
        FXController hitFx = null;
        switch (hit.collider.material.name) {
            case "metal (Instance)":
                // choose random fx
                index = Random.Range(0, metalHitFxs.Length);            
                // Random.Range with ints excludes the upper bound, so the index stays inside the
                // array. The same index is also passed to CmdHit.
                hitFx = Instantiate(metalHitFxs[index], hit.point, Quaternion.LookRotation(hit.normal)) as FXController;
                break;

            case "ground (Instance)":
                // choose random fx
                index = Random.Range(0, groundHitFxs.Length);            
                hitFx = Instantiate(groundHitFxs[index], hit.point, Quaternion.LookRotation(hit.normal)) as FXController;
                break;

            default:
                // choose random fx
                index = Random.Range(0, groundHitFxs.Length);            
                hitFx = Instantiate(groundHitFxs[index], hit.point, Quaternion.LookRotation(hit.normal)) as FXController;
                break;
        }

        // Parenting first makes localPosition and localRotation relative to the hit object, and
        // those are the values CmdHit sends.
        hitFx.transform.parent = hit.transform;
        hitFx.Play();


        NetworkIdentity identity = hit.transform.GetComponent<NetworkIdentity>();
        if (identity != null) {
            networkOwner.CmdHit(identity.netId, hitFx.transform.localPosition, hitFx.transform.localRotation, hit.collider.material.name, index, internalId);
        }
        else {
            // A target without a NetworkIdentity is sent with a default NetworkInstanceId.
            networkOwner.CmdHit(default(NetworkInstanceId), hitFx.transform.localPosition, hitFx.transform.localRotation, hit.collider.material.name, index, internalId);         
        }
        
        
        SpaceObject spaceObject = hit.transform.GetComponent<SpaceObject>();
        if (spaceObject != null && HUDMarkersController.Instance != null) {
            HUDMarkersController.Instance.HitMarker(spaceObject);
        }        


        Destroy(hitFx.gameObject, 3f);
    }

    public virtual void OnHit(RaycastHit hit) {
        // to override
    }

    public virtual void OnChargeStart(Transform startPoint, NetworkIdentity inputTarget) {
        //to override
    }

    public void OnDestroy() {
        if (!charges.Contains(internalId)) {
            return;
        }

        // Only the stored instance removes the entry, so destroying a duplicate leaves the
        // original registered.
        if (charges[internalId].Equals(this)) {
            charges.Remove(internalId);
        }
    }
}
