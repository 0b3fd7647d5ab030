using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Animates a RectTransform's height to a target over time, with an overridable per-frame hook.
/// </summary>
public class UIRectSizeAnimation : MonoBehaviour {

	public RectTransform rectTransform { get; private set; }
	public AnimationCurve animationCurve;
	private Coroutine resizeProcess;
	private Action completeEvent;

	public float currentHeight {
		get{
			return rectTransform.sizeDelta.y;
		}
	}

	/// <summary>
	/// Init component.
	/// </summary>
	public virtual void Awake() {
		rectTransform = GetComponent<RectTransform>();
		if(rectTransform == null) {
			Debug.LogErrorFormat("{0} {1} - {2}: can't get RectTransform component", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name);
		}
	}

	/// <summary>
	/// Resize to specified height with specified time.
	/// </summary>
	/// <param name="height">Height.</param>
	/// <param name="time">Time.</param>
	/// <param name="callback">Callback.</param>
	public virtual void Resize(float height, float time, Action callback) {
		// Callbacks accumulate, so callers of an overlapping Resize are also notified when the
		// running animation ends.
		completeEvent += callback;
		// Already at target height: all pending callbacks fire immediately.
		if(rectTransform.sizeDelta.y == height) {
			if(completeEvent != null) {
				var action = completeEvent;
				completeEvent = null;
				action();
			}
			return;
		}
		// While a resize runs, a new call only adds its callback; its height is ignored and the
		// running target stands.
		if(resizeProcess != null) return;
		resizeProcess = StartCoroutine(ShowProcess(height, time, () => {
			resizeProcess = null;
			if(completeEvent != null) {
				var action = completeEvent;
				completeEvent = null;
				action();
			}
		}));
	}

	/* OVERRIDE THIS TO IMPLEMENT OWN WIDGET ANIMATIONS */
	protected virtual void OnAnimation(float progress) {

	}

	/* AS COROUTINE ARGUMENT */
	/// <summary>
	/// Shows the process.
	/// </summary>
	/// <returns>The process.</returns>
	/// <param name="height">Height.</param>
	/// <param name="time">Time.</param>
	/// <param name="callback">Callback.</param>
	private IEnumerator ShowProcess(float height, float time, Action callback) {
		var startTime = Time.time;
		var sizeDelta = rectTransform.sizeDelta;
		while(startTime + time > Time.time) {
			float progress = (Time.time - startTime) / time;
			// Lerps from the partly moved height each frame, so the approach is eased further than
			// the curve.
			sizeDelta.y = Mathf.Lerp(sizeDelta.y, height, animationCurve.Evaluate(progress));
			OnAnimation(progress);
			rectTransform.sizeDelta = sizeDelta;
			yield return null;
		}
		// Snaps to the exact height in case the last frame stopped short.
		sizeDelta.y = height;
		rectTransform.sizeDelta = sizeDelta;
		if(callback != null)
			callback();
	}
}
