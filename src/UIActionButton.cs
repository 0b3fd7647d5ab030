using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A button that hands its parameters to a callback: its Button's onClick calls ButtonAction.
/// SetParams keeps its string under "params"; AddParams adds further keys.
/// </summary>
public class UIActionButton : MonoBehaviour
{
	public Button button;
	public Text label;
	public Animator animator;

	protected Hashtable m_buttonParams = new Hashtable();

	private Action<Hashtable> m_callback;

	public void SetCallback(Action<Hashtable> callback)
	{
		m_callback = callback;
	}

	public void SetText(string text)
	{
		label.text = text;
	}

	public void SetParams(string buttonParams)
	{
		m_buttonParams["params"] = buttonParams;
	}

	public void AddParams(string key, string value)
	{
		m_buttonParams[key] = value;
	}

	/// Whether the button's animation (drawing the eye to it) plays.
	public void SetPlayAnimation(bool play)
	{
		animator.enabled = play;
	}

	public virtual void ButtonAction()
	{
		if (m_callback != null) {
			m_callback(m_buttonParams);
		}
	}
}
