/*
 * Per-target HUD marker. Each frame it shows the distance, moves to the target's screen point, and
 * points an off-screen helper at the target. It also stretches a lead indicator from the marker
 * toward the radar's intercept point. LateUpdate's line-of-sight raycast sets the hidden flag.
 * Update combines that flag with a ±960 by ±540 local-position check and passes the result to the
 * Animator as bools. Lock state and hits also go to the Animator, while radar events feed the
 * radial lock progress.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class HUDTargetMarker : MonoBehaviour {
	public Animator currentAnimator;
	public Transform helperPivot;
	public Transform marker;
	public CanvasGroup helperCanvasGroup;
	public Text targetName;
	public Text targetDistance;
	public HUDRadialMarker lockingProgress;
	public RectTransform preemptionMarker;

	public Text[] m_makerTexts;
	public Image[] m_makerImages;

	public SpaceObject target;

	private Radar m_radar;

	private bool m_isHide;
	
	public void Init (SpaceObject inputOwner) {
		target = inputOwner;
		m_radar = PlayerInput.Instance.spaceShip.GetRadar();
		if (m_radar != null) {
			m_radar.TargetLockingEvent += SetLockingProgress;
			m_radar.TargetLostEvent += SetLockingProgress;
		}
		// Targets not tagged "info" are named from the client info found by their network asset
		// ID.
		if (inputOwner.tag != "info") {
			SetTargetName (BackendManager.GetDescriptionByCode (LevelManager.Instance.GetClientInfo (inputOwner.GetComponent<NetworkIdentity>().assetId).userName));
		}
	}

	public void SetLockingProgress(float progress) {
		lockingProgress.inputValue = progress;
	}

	/// <summary>
	/// This overload handles TargetLostEvent: it ignores its argument, so any loss resets progress
	/// to zero.
	/// </summary>
	public void SetLockingProgress(SpaceObject target) {
		lockingProgress.inputValue = 0;
	}
	
	public void TargetVisible() {
		m_isHide = false;
	}
	
	public void TargetInvisible() {
		m_isHide = true;
	}

	public void SetColor(Color color) {
		foreach (Text text in m_makerTexts) {
			text.color = color;
		}
		
		foreach (Image image in m_makerImages) {
			image.color = color;
		}
	}

	void Show () {
		currentAnimator.SetBool ("isShow", true);
	}
	
	void Hide () {
		currentAnimator.SetBool ("isShow", false);
	}

	void ShowHelper() {
		currentAnimator.SetBool ("showHelper", true);
	}

	void HideHelper() {
		currentAnimator.SetBool ("showHelper", false);
	}
	
	public void Locking() {
		currentAnimator.SetFloat ("locking-progress", 0.5f);
	}
	
	public void Locked () {
		currentAnimator.SetFloat ("locking-progress", 1.0f);
	}
	
	public void ResetLock () {
		currentAnimator.SetFloat ("locking-progress", 0.0f);
	}
	
	public void Hit () {
		currentAnimator.SetTrigger ("hit");
	}

	public void Delete() {
		Destroy(gameObject);
	}

	public void OnDestroy() {
		if (m_radar != null) {
			m_radar.TargetLockingEvent -= SetLockingProgress;
			m_radar.TargetLostEvent -= SetLockingProgress;			
		}
	}

	public void SetTargetName(string inputTargetName) {
		targetName.text = inputTargetName;
	}

	public void SetDistance (float distance) {
		string distanceValue = string.Empty;
		// Above 1000 m the distance shows in km with two decimals: 1234.5 becomes 123.45, rounds
		// to 123, then 1.23, shown as "1.23km". Exactly 1000 or less shows whole metres, so 999.6
		// shows "1000m".
		if (distance > 1000) {
			distance *= 0.1f;
			distance = Mathf.Round (distance) * 0.01f;
			distanceValue = distance.ToString ("F2") + "km";
		} else {
			distance = Mathf.Round(distance);
			distanceValue = distance.ToString("F0") + "m";
		}
		targetDistance.text = distanceValue;
	}

	public void Update() {

		if (PlayerInput.Instance == null || PlayerInput.Instance.spaceShip == null || target == null || HUDMarkersController.Instance == null
			||
			HUDMarkersController.Instance.hudCamera == null || HUDMarkersController.Instance.gameCamera == null || preemptionMarker == null) {
			return;
		}

		SetDistance (Vector3.Distance (PlayerInput.Instance.spaceShip.transform.position, target.transform.position));

		Vector3 pos = HUDMarkersController.Instance.hudCamera.WorldToScreenPoint (target.transform.position);
		
		// The offset is measured from screen centre. For targets behind the camera (negative z),
		// the y offset and the angle's sign are flipped to offset the mirrored projection.
		Vector3 dir = pos - new Vector3 (Screen.width, Screen.height) * 0.5f;
		dir.y *= Mathf.Sign(dir.z);
		float angle = Vector2.Angle (Vector3.up, dir) * Mathf.Sign (-dir.x) * Mathf.Sign(dir.z);

		// The helper eases toward the new angle at 10 × deltaTime per frame instead of snapping.
		helperPivot.localRotation = Quaternion.Lerp (helperPivot.localRotation, Quaternion.Euler (Vector3.forward * angle), 10 * Time.deltaTime);

		Vector2 position = HUDMarkersController.Instance.gameCamera.WorldToScreenPoint(target.transform.position);
		marker.position = position;

		Vector2 dirPreemption = Vector2.zero;
		if (m_radar != null ) {
			Vector2 point = HUDMarkersController.Instance.gameCamera.WorldToScreenPoint (m_radar.interceptPoint);
			dirPreemption = point - position;
			// The lead bar's rotation comes from the angle between screen-up and the
			// marker-to-intercept direction, signed by x and offset from 270.
			float preemtAngle = 270 - Vector2.Angle (Vector2.up, dirPreemption.normalized) * Mathf.Sign(dirPreemption.x);
			Vector3 euler = Vector3.forward * preemtAngle;

			preemptionMarker.localRotation = Quaternion.Euler(euler);

			Vector2 size = preemptionMarker.sizeDelta;
		
			// Bar length is scaled to a 1080 px high reference, so a 200 px gap on a 2160 px high
			// screen gives a width of 100.
			size.x = Vector2.Distance (point, position) * (1080.0f / Screen.height);
			preemptionMarker.sizeDelta = size;
		}

		// A target hidden by line of sight hides both marker and helper. Otherwise, leaving the
		// ±960 by ±540 area or being behind the HUD camera swaps the marker for the helper.
		if (m_isHide) {
			Hide ();
			HideHelper ();
		} else if (Mathf.Abs (marker.localPosition.x) > 960 || Mathf.Abs (marker.localPosition.y) > 540 || pos.z < 0) {
			Hide ();
			ShowHelper ();
		} else {
			Show ();
			HideHelper ();
		}
	}

	public void LateUpdate() {
		if (target == null || HUDMarkersController.Instance == null || HUDMarkersController.Instance.gameCamera == null) {
			return;
		}
		RaycastHit hit;
		// The ray runs from the game camera toward the target, up to 50000 units, skipping the
		// Weapon layer. A first hit on the Ship layer or layer 11 makes the target visible. A hit
		// on the player's own ship leaves the previous state unchanged. Any other hit, or no hit,
		// hides the target.
		Physics.Raycast (HUDMarkersController.Instance.gameCamera.transform.position, target.transform.position - HUDMarkersController.Instance.gameCamera.transform.position, out hit, 50000, ~(1 << (int)Layers.Weapon));
		Debug.DrawRay (HUDMarkersController.Instance.gameCamera.transform.position, target.transform.position - HUDMarkersController.Instance.gameCamera.transform.position, Color.cyan);
		if (hit.transform != null) {
			if (hit.transform.gameObject.layer == (int)Layers.Ship || hit.transform.gameObject.layer == 11) {
				if (PlayerInput.Instance != null && hit.transform == PlayerInput.Instance.spaceShip.transform) {
					return;
				}
				TargetVisible ();
			} else {
				TargetInvisible ();
			}
		} else {
			TargetInvisible ();
		}
	}
}
