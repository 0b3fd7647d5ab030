using System;
using UnityEngine;

/// <summary>
/// A point on the tutorial's path: once Init, calls back when the local player's ship enters its
/// trigger collider.
/// </summary>
public class PathPointTrigger : MonoBehaviour
{
	public Animator animator;

	private Action m_callback;

	public void Init(Action callback)
	{
		m_callback = callback;
	}

	public void Show()
	{
		animator.SetBool("isShow", true);
	}

	/// Marks this point as the one to fly to.
	public void Select()
	{
		animator.SetBool("isSelect", true);
	}

	void OnTriggerEnter(Collider other)
	{
		if (m_callback != null && other.transform.root.tag == "Player") {
			Action callback = m_callback;
			m_callback = null;
			callback();
		}
	}
}
