/*
 * Sends the configured message to PlayerInput once per pointer press on this element.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HUDHitEventTrigger : MonoBehaviour, IPointerDownHandler {
	public string methodName;

	public void OnPointerDown(PointerEventData eventData) {
		PlayerInput.Instance.SendMessage(methodName);
	}
}
