/*
 * Steers the player's aim with a draggable on-screen strobe. Each drag moves the strobe's screen
 * point, and a ray from the HUD camera through that point gives the direction sent to PlayerInput.
 * UpdateStrobeTransform then places the image back along that direction. Init must run first,
 * because it seeds CurrentDirection from where the image already sits.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class HUDControlStrobe : MonoBehaviour, IDragHandler {
	public RectTransform strobeImage;
	
	public Camera HUDCamera;

	public Vector3 CurrentDirection {
		get;
		private set;
	}
	
	private Vector2 screenStrobePoint;

	public bool underControll;

	public void Init () {

		screenStrobePoint = new Vector2 (Screen.width / 2f, Screen.height / 2f);

		CurrentDirection = Vector3.forward;

		// Set strobe direction
		PlayerInput.Instance.SetDirection (CurrentDirection);

		// Set strobe image pos
		screenStrobePoint = HUDCamera.WorldToScreenPoint (strobeImage.position);
		// The initial forward direction is replaced by the ray through the image's current screen
		// position, so aim starts where the strobe is drawn.
		Ray ray = HUDCamera.ScreenPointToRay (screenStrobePoint);
		CurrentDirection = ray.direction;

		PlayerInput.Instance.SetDirection (CurrentDirection);
	}

	public void OnDrag(PointerEventData eventData) {

		screenStrobePoint = HUDCamera.WorldToScreenPoint (strobeImage.position);
		// The drag delta is scaled by screen height, so a 10 px drag on a 1080 px high screen
		// moves the point about 43 px.
		screenStrobePoint += eventData.delta * Screen.height * 0.004f;

		Ray ray = HUDCamera.ScreenPointToRay (screenStrobePoint);
		CurrentDirection = ray.direction;

		PlayerInput.Instance.SetDirection (CurrentDirection);
	}

	public void UpdateStrobeTransform () {
		// Putting the image 1000 units along the direction makes the next WorldToScreenPoint in
		// OnDrag return the steered point.
		strobeImage.position = CurrentDirection * 1000 + HUDCamera.transform.position;
	}
}
