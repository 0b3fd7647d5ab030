/*
 * While a pointer is held on this element, sends the configured message to PlayerInput every
 * frame, plus once on press and once on release.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HUDDownEventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
	public string methodName;
	
	private bool buttonDown;

	public void OnPointerDown(PointerEventData eventData) {
		buttonDown = true;
		Update ();
	}

	public void OnPointerUp(PointerEventData eventData) {
		// Update runs before the flag is cleared, so releasing sends one final message.
		Update ();
		buttonDown = false;
	}

	public void Update() {
		if (buttonDown) {
			PlayerInput.Instance.SendMessage(methodName);
		}
	}
}
