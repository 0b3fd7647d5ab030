/*
 * Fades a CanvasGroup's alpha toward a target with a coroutine and runs every queued callback once
 * the fade ends. Interaction and raycast blocking are enabled only at full opacity. Awake must run
 * first to cache the CanvasGroup.
 */
using System;
using System.Collections;
using UnityEngine;

public class UIObject : MonoBehaviour
{
	private CanvasGroup canvasGroup;

	private Coroutine showProcess;

	/// <summary>
	/// Callbacks from Show calls made while waiting pile up here; it is cleared before invoking, so
	/// a callback that calls Show again starts a fresh set.
	/// </summary>
	private Action completeEvent;
	
	public float alpha {
		get
		{
			if (canvasGroup == null) {
				throw new Exception("CanvasGroup is null");
			}
			
			return canvasGroup.alpha;
		}
	}
	
	// Called by Unity
	// use base
	public virtual void Awake()
	{
		canvasGroup = GetComponent<CanvasGroup>();

		if (canvasGroup == null) {
			Debug.LogErrorFormat("{0} {1} - {2}: can't get CanvasGroup component", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name);
		}
	}
	
	public virtual void Show()
	{
		Show(1f, 0.2f, null);
	}

	public virtual void Show(float alpha)
	{
		Show(alpha, 0.2f, null);
	}

	public virtual void Show(float alpha, float time)
	{
		Show(alpha, time, null);
	}

	public virtual void Show(float alpha, float time, Action callback)
	{
		// Added before the checks, so a call arriving mid-fade still has its callback run when the
		// running fade ends, though its own target alpha is dropped.
		completeEvent += callback;

		if (canvasGroup != null && canvasGroup.alpha == alpha) { // already in place
			if (completeEvent != null) {
				Action onDone = completeEvent;
				completeEvent = null;
				onDone();
			}
			return;
		}
		
		if (showProcess != null) { // in process
			return;
		}

		// On an inactive object nothing animates and the callback waits for a later Show.
		if (this != null && gameObject.activeInHierarchy) { // can be animated
			showProcess = StartCoroutine(ShowProcess(alpha, time, () => {
				showProcess = null;

				if (completeEvent != null) {
					Action onDone = completeEvent;
					completeEvent = null;
					onDone();
				}
			}));
			// A zero time reaches the target within StartCoroutine, before showProcess is set.
			if (canvasGroup.alpha == alpha) { showProcess = null; }
		}
	}
	
	protected virtual void OnAnimation(float progress) { }

	private IEnumerator ShowProcess(float alpha, float time, Action callback)
	{
		float startTime = Time.time;
		float startAlpha = canvasGroup.alpha;
		while (startTime + time > Time.time) {
			// Mathf.Lerp clamps t to 0..1: fading 0 to 1 over 0.2s gives 0.5 at 0.1s, and
			// OnAnimation receives that alpha, not the fraction.
			float progress = Mathf.Lerp(startAlpha, alpha, (Time.time - startTime) / time);
			OnAnimation(progress);
			canvasGroup.alpha = progress;
			yield return null;
		}
		canvasGroup.alpha = alpha;
		canvasGroup.interactable = canvasGroup.alpha == 1f;
		canvasGroup.blocksRaycasts = canvasGroup.alpha == 1f;
		
		if (callback != null) {
			callback();
		}
	}
}
