using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the menu hangar's panels: Show and Hide fade the CanvasGroup after a delay. A later call
/// takes over from one still waiting or fading, and every callback given runs once the last one
/// has finished.
/// </summary>
public class UIElement : MonoBehaviour
{
	public float fadeTime = 0.2f;

	private CanvasGroup m_canvasGroup;
	private int m_fade;
	private Action m_completeEvent;

	public virtual void Awake()
	{
		m_canvasGroup = GetComponent<CanvasGroup>();

		if (m_canvasGroup == null) {
			Debug.LogErrorFormat("{0} {1} - {2}: can't get CanvasGroup component", DateTime.Now.ToString("MM/dd/yy H:mm:ss zzz"), GetType().Name, name);
		}
	}

	public void Show(float delay = 0f, Action callback = null)
	{
		Fade(delay, 1f, fadeTime, callback);
	}

	public void Hide(float delay = 0f, Action callback = null)
	{
		Fade(delay, 0f, fadeTime, callback);
	}

	/// <summary>
	/// With immediately the element is hidden at the end of the delay without fading.
	/// </summary>
	public void Hide(float delay, bool immediately, Action callback)
	{
		Fade(delay, 0f, immediately ? 0f : fadeTime, callback);
	}

	private void Fade(float delay, float alpha, float time, Action callback)
	{
		m_completeEvent += callback;
		StartCoroutine(FadeProcess(++m_fade, delay, alpha, time));
	}

	/// <summary>
	/// Quits at its next step once a later Fade has started.
	/// </summary>
	private IEnumerator FadeProcess(int fade, float delay, float alpha, float time)
	{
		if (delay > 0f) {
			yield return new WaitForSeconds(delay);
		}

		float startTime = Time.time;
		float startAlpha = m_canvasGroup != null ? m_canvasGroup.alpha : alpha;
		while (fade == m_fade && m_canvasGroup != null && startTime + time > Time.time) {
			m_canvasGroup.alpha = Mathf.Lerp(startAlpha, alpha, (Time.time - startTime) / time);
			yield return null;
		}
		if (fade != m_fade) {
			yield break;
		}
		if (m_canvasGroup != null) {
			m_canvasGroup.alpha = alpha;
			m_canvasGroup.interactable = alpha == 1f;
			m_canvasGroup.blocksRaycasts = alpha == 1f;
		}

		if (m_completeEvent != null) {
			Action onDone = m_completeEvent;
			m_completeEvent = null;
			onDone();
		}
	}
}
