/*
 * Drives a screen-space marker for one space object. Each LateUpdate moves the marker to the
 * object's screen position and turns an edge arrow toward it. It fades between body and arrow
 * depending on whether the object is ahead of the local ship and inside the screen. It also plays
 * lock-progress animations and a hit blink. Init must run before the first LateUpdate, because it
 * caches the images and animations used there.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class HUDObjectsMarker : MonoBehaviour {
	
	public RectTransform rootTransform;
	public RectTransform body;
	public RectTransform progress;
	public Image hit;

	private Image bodyImage;
	private Image progressImage;
	private Image arrowImage;
	
	public SpaceObject owner;
	public Transform arrow;
	
	public bool isVisible {
		get;
		private set;
	}

	Animation bodyAnimation;
	Animation arrowAnimation;
	Animation progressAnimation;

	public void Init(SpaceObject inputOwner, Transform inputArrow) {

		arrow = inputArrow;

		bodyAnimation = body.GetComponent<Animation>();
		arrowAnimation = arrow.GetComponent<Animation>();
		progressAnimation = progress.GetComponent<Animation>();

		owner = inputOwner;

		bodyImage = body.GetComponent<Image> ();
		progressImage = progress.GetComponent<Image> ();

		arrowImage = arrow.GetChild (0).GetComponent<Image> ();

		// check position and choose visibility
		if (SpaceShipNetworkBehaviour.Local.transform.InverseTransformPoint(owner.transform.position).z > 0) {
			// isVisible is first set to the opposite state, because Show and Hide only act on a
			// change and would otherwise skip their animation.
			isVisible = false;
			Show();
		}
		else {
			isVisible = true;
			Hide();
		}

		UpdateMarker ();
	}

	public void UpdateMarker() {
		if (owner != null) {

			Vector3 screenPos = Vector3.zero;
			if (Camera.main != null) {
				screenPos = Camera.main.WorldToScreenPoint(owner.transform.position);
			}
			// Zeroing depth keeps the marker on the canvas plane.
			screenPos.z *= 0;

			Vector3 dir = Vector3.forward;
			if (Camera.main != null) {
				dir = Camera.main.transform.InverseTransformPoint(owner.transform.position).normalized;
			}
			
			// This is the signed angle from screen-up to the object's camera-space direction. A
			// direction of (0.7, 0.7), up and to the right, gives 45 times the sign of x, so -45
			// degrees.
			float angle = -Vector2.Angle(Vector2.up, dir) * Mathf.Sign(dir.x);

			Vector3 euler = Vector3.forward * angle;
			arrow.localRotation = Quaternion.Euler(euler);

			// "Ahead" is judged from the local ship, while the on-screen test uses the main
			// camera. Only points strictly inside the screen bounds show the body instead of the
			// arrow.
			if(SpaceShipNetworkBehaviour.Local.transform.InverseTransformPoint(owner.transform.position).z > 0) {
				body.gameObject.SetActive(true);
				rootTransform.position = screenPos;
				if(screenPos.x > 0 && screenPos.x < Screen.width && screenPos.y > 0 && screenPos.y < Screen.height) {
					Show();
				}
				else {
					Hide ();
				}
			} else {
				// Behind the ship the body is disabled, leaving only the arrow.
				Hide ();
				body.gameObject.SetActive(false);
			}
		}
	}
	
	public void SetColor(Color color) {
		bodyImage.color = color;
		progressImage.color = color;
		arrowImage.color = color;
	}
	
	void Show () {
		
		if (isVisible == false) {
			bodyAnimation.Play ("bodyFadeIn");
			arrowAnimation.Play ("arrowFadeOut");
			isVisible = true;
		}
	}
	
	void Hide() {
		
		if (isVisible == true) {
			arrow.gameObject.SetActive(true);
			bodyAnimation.Play ("bodyFadeOut");
			arrowAnimation.Play ("arrowFadeIn");
			isVisible = false;
		}

	}
	
	public void Locking() {
		progress.gameObject.SetActive(true);

		progressAnimation.Play ("progressLocking");
	}
	
	public void Locked () {
		progressAnimation.Play ("progressLocked");

	}
	
	public void ResetLock () {
		progressAnimation.Play ("progressFadeOut");

	}
	
	public void Hit () {
		StartCoroutine(HitProcess ());
	}
	
	/// <summary>
	/// The hit image blinks off, on, off, on at 0.075 s steps and ends enabled.
	/// </summary>
	IEnumerator HitProcess () {
		hit.enabled = false;
		yield return new WaitForSeconds(0.075f);
		hit.enabled = true;
		yield return new WaitForSeconds(0.075f);
		hit.enabled = false;
		yield return new WaitForSeconds(0.075f);
		hit.enabled = true;
	}
	
	public void Delete() {
		// The arrow is passed in by Init and may live outside this object, so it is destroyed
		// separately.
		Destroy(arrow.gameObject);
		Destroy(gameObject);

	}

	void LateUpdate() {
		UpdateMarker ();
	}
}
