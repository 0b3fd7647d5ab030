// Stand-in for the UnityMainThreadDispatcher plug-in: actions enqueued from any thread run on the
// main thread in the dispatcher's next Update. It lives on a GameObject of its own, which the first
// scene lays, and is kept across scene loads.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnityMainThreadDispatcher : MonoBehaviour
{
	static UnityMainThreadDispatcher s_instance;

	readonly Queue<Action> m_queue = new Queue<Action>();

	/// With none in the scene (any more) the error is logged and the action goes nowhere, as the
	/// engine logs an exception on a background thread and goes on.
	public static UnityMainThreadDispatcher Instance()
	{
		if (s_instance == null) {
			Debug.LogError("UnityMainThreadDispatcher is not in the scene");
			return new UnityMainThreadDispatcher();
		}
		return s_instance;
	}

	void Awake()
	{
		s_instance = this;
		DontDestroyOnLoad(gameObject);
	}

	void OnDestroy()
	{
		if (s_instance == this) {
			s_instance = null;
		}
	}

	public void Enqueue(Action action)
	{
		lock (m_queue) {
			m_queue.Enqueue(action);
		}
	}

	void Update()
	{
		Action[] actions;
		lock (m_queue) {
			actions = m_queue.ToArray();
			m_queue.Clear();
		}
		foreach (Action action in actions) {
			action();
		}
	}
}
