/*
 * Throttle control for the player's ship. A vertical drag changes throttle directly. A single tap
 * calls ForsageStart after doubleClickDelay, and a second tap within that delay sets throttle to
 * zero instead. The label eases toward the value given through SetThrottle.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

public class HUDThrottleButton : MonoBehaviour, IPointerClickHandler, IDragHandler, IEndDragHandler {
	public Text throttleValue;

	public float smooth;
	public float doubleClickDelay;

	public float throttle;
	protected float m_throttle;

	private bool m_isDrag;
	public void OnDrag(PointerEventData eventData) {
		// Dragging the full screen height changes throttle by 5, so 54 px on a 1080 px high screen
		// adds 0.25.
		PlayerInput.Instance.SetThrottle (PlayerInput.Instance.spaceShip.spaceShipPhysicalBasedModel.throttle +  eventData.delta.y / Screen.height * 5.0f);
		m_isDrag = true;
	}

	public void OnEndDrag(PointerEventData eventData) {
		m_isDrag = false;
	}

	private Coroutine m_clickTimer = null;
	public void OnPointerClick (PointerEventData eventData) {
		// The click that follows a drag is swallowed rather than counted as a tap.
		if (m_isDrag) {
			m_isDrag = false;
			return;
		}
		// A pending timer means this is the second tap, so the single-tap action is cancelled.
		if (m_clickTimer != null) {
			StopCoroutine(m_clickTimer);
			m_clickTimer = null;
			OnZeroThrottle();
		} else {
			m_clickTimer = StartCoroutine(ClickTimerProcess());
		}
	}

	IEnumerator ClickTimerProcess () {
		yield return new WaitForSeconds(doubleClickDelay);
		OnForsage ();
		m_clickTimer = null;
	}

	public void OnForsage () {
		PlayerInput.Instance.ForsageStart ();
	}

	public void OnZeroThrottle () {
		PlayerInput.Instance.SetThrottle (0);
	}

	public void SetThrottle(float inputThrottle) {
		throttle = inputThrottle;
	}

	public void Update () {
		// The label eases by smooth × deltaTime per frame and truncates toward zero, so 0.99 shows
		// "0".
		m_throttle = Mathf.Lerp(m_throttle, throttle, smooth * Time.deltaTime);
		throttleValue.text = ((int)m_throttle).ToString ();
	}
}
