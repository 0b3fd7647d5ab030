/*
 * Keeps one HUD target marker per space object in a static table keyed by instance ID. Markers are
 * created as objects appear and deleted when objects are destroyed or disabled. The controller
 * also relays the radar's locking, locked and lost events, and hits, to the matching marker with
 * lock and hit sounds. Init needs the player's ship to exist already, and OnDestroy unhooks the
 * same events.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class HUDMarkersController : MonoBehaviour {
	public CanvasGroup MarkersCanvas;
	public Transform markersContainer;
	public Camera gameCamera;
	public Camera hudCamera;
	
	public Color friendlyColor;
	public Color unknownColor;
	public Color enemyColor;
	
	public RectTransform markerTemplate;
	
	public SFXPlayer lockingAudio;
	public SFXPlayer hitAudio;
	
	/// <summary>
	/// This table is static, so it outlives any single controller; only the OnDestroy of the
	/// current Instance replaces it.
	/// </summary>
	public static Hashtable markers = new Hashtable();
	
	public static HUDMarkersController Instance {
		get;
		private set;
	}

	Radar m_radar;

	public void Init () {
		// The first controller to run Init stays Instance, and later ones don't replace it.
		if (Instance == null) {
			Instance = this;
		}

		// A stored preference sets marker opacity, defaulting to fully opaque.
		MarkersCanvas.alpha = PlayerPrefs.GetFloat ("markers-light-intensity", 1f);

		m_radar = PlayerInput.Instance.spaceShip.GetRadar ();
		if (m_radar != null) {
			m_radar.TargetLockingStartEvent += MarkerLockingProcessStart;
			m_radar.TargetLockedEvent += MarkerLocked;
			m_radar.TargetLostEvent += MarkerResetLocking;
		}

		SpaceObject.CreateSpaceObjectEvent += CreateMarker;
		SpaceObject.DestroySpaceObjectEvent += DestroyMarker;
		// Objects that existed before the subscription above get their markers here.
		foreach (DictionaryEntry item in SpaceObject.spaceObjects) {
			CreateMarker(item.Value as SpaceObject);
		}
	}

	public void OnDestroy() {
		DestroyAllMarkers ();
		if (Instance == this) {
			Instance = null;
			markers = new Hashtable();
		}

		SpaceObject.CreateSpaceObjectEvent -= CreateMarker;
		SpaceObject.DestroySpaceObjectEvent -= DestroyMarker;

		if (m_radar != null) {
			m_radar.TargetLockingStartEvent -= MarkerLockingProcessStart;
			m_radar.TargetLockedEvent -= MarkerLocked;
			m_radar.TargetLostEvent -= MarkerResetLocking;
		}
	}

	public void CreateMarker(SpaceObject owner) {
		// Only the local player's own object is skipped, and an object tagged "info" always gets a
		// marker.
		if (owner.tag != "info" && owner.networkBehaviour.isLocalPlayer) {
			return;
		}	
		
		RectTransform newMarker = Instantiate (markerTemplate);
		
		newMarker.transform.SetParent (markersContainer);
		newMarker.transform.localScale = markerTemplate.transform.localScale;
		newMarker.transform.localPosition = Vector3.zero;
		newMarker.transform.localRotation = Quaternion.identity;
		
		HUDTargetMarker marker = newMarker.GetComponent<HUDTargetMarker>();
		
		marker.Init(owner);
		owner.DisableSpaceObjectEvent += DestroyMarker;
		
		// Hashtable.Add throws if this instance ID already has a marker.
		markers.Add(owner.GetInstanceID(), marker);
		
		// Group None gets the unknown colour; any other group is friendly when it matches the
		// local ship's group and enemy otherwise.
		switch(owner.objectGroup) {
		case (int)SpaceObject.ObjectGroup.None:
			marker.SetColor(unknownColor);
			break;
		default:
			if(owner.objectGroup == SpaceShipNetworkBehaviour.Local.owner.objectGroup) {
				marker.SetColor(friendlyColor);
			}
			else {
				marker.SetColor(enemyColor);
			}
			break;
		}

	}
	
	public void MarkerLockingProcessStart(SpaceObject owner) {
		// The Hashtable indexer returns null for a missing key, so events for objects without a
		// marker are ignored.
		HUDTargetMarker marker = markers [owner.GetInstanceID ()] as HUDTargetMarker;
		if (marker == null) {
			return;
		}
		
		lockingAudio.Play ();
		marker.Locking ();
	}
	
	public void MarkerLocked(SpaceObject owner) {
		HUDTargetMarker marker = markers [owner.GetInstanceID ()] as HUDTargetMarker;
		if (marker == null) {
			return;
		}
		
		lockingAudio.Stop ();
		marker.Locked ();
	}
	
	public void MarkerResetLocking(SpaceObject owner) {
		if (owner == null) {
			return;
		}
		
		// The lock sound stops even when the lost target has no marker.
		lockingAudio.Stop ();
		HUDTargetMarker marker = markers [owner.GetInstanceID ()] as HUDTargetMarker;
		if (marker == null) {
			return;
		}
		
		marker.ResetLock ();
	}
	
	public void HitMarker(SpaceObject owner) {
		if (owner == null) {
			return;
		}
		
		HUDTargetMarker marker = markers [owner.GetInstanceID ()] as HUDTargetMarker;
		
		if (marker == null) {
			return;
		}
		
		hitAudio.Play ();
		marker.Hit ();
	}
	
	/// <summary>
	/// This overload takes no owner and clears every marker.
	/// </summary>
	public void DestroyMarker() {
		DestroyAllMarkers ();
	}
	
	public void DestroyMarker(SpaceObject owner) {
		// The handler is unhooked before the lookup, so it is removed even when no marker is
		// found.
		owner.DisableSpaceObjectEvent -= DestroyMarker;
		HUDTargetMarker marker = markers [owner.GetInstanceID ()] as HUDTargetMarker;
		if (marker == null) {
			return;
		}
		
		markers.Remove(owner.GetInstanceID());
		marker.Delete ();
	}

	public void DestroyAllMarkers() {
		// Markers are destroyed and their owners unhooked, but the table is cleared only in
		// OnDestroy when this is Instance.
		foreach (DictionaryEntry entry in markers) {
			HUDTargetMarker marker = entry.Value as HUDTargetMarker;
			marker.target.DisableSpaceObjectEvent -= DestroyMarker;
			marker.Delete ();
		}
	}
}
