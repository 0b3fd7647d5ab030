using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Callback helpers: delays, chains of steps and named timers. The delays run as coroutines on a
/// hidden object that is kept across scene loads.
/// </summary>
public static class Corousync
{
	private class Runner : MonoBehaviour
	{
	}

	private static Runner m_runner;
	private static Dictionary<string, float> m_timers = new Dictionary<string, float>();

	private static Runner runner
	{
		get {
			if (m_runner == null) {
				GameObject go = new GameObject("Corousync");
				UnityEngine.Object.DontDestroyOnLoad(go);
				m_runner = go.AddComponent<Runner>();
			}
			return m_runner;
		}
	}

	public static Coroutine Wait(float seconds, Action callback)
	{
		return runner.StartCoroutine(WaitProcess(seconds, callback));
	}

	private static IEnumerator WaitProcess(float seconds, Action callback)
	{
		yield return new WaitForSeconds(seconds);
		callback();
	}

	public static void StopCorousync(Coroutine coroutine)
	{
		runner.StopCoroutine(coroutine);
	}

	/// <summary>
	/// Runs the steps one after another: each starts when the one before calls its next.
	/// </summary>
	public static void Waterfall(params Action<Action>[] steps)
	{
		Next(steps, 0);
	}

	private static void Next(Action<Action>[] steps, int index)
	{
		if (index < steps.Length) {
			steps[index](() => Next(steps, index + 1));
		}
	}

	/// <summary>
	/// Starts every step at once and calls done, if any, once each step has called its next.
	/// </summary>
	public static void WaitForComplete(Action done, params Action<Action>[] steps)
	{
		int left = steps.Length;
		foreach (Action<Action> step in steps) {
			bool called = false;
			step(() => {
				if (called) {
					return;
				}
				called = true;
				if (--left == 0 && done != null) {
					done();
				}
			});
		}
	}

	public static void StartTimer(string name)
	{
		m_timers[name] = Time.time;
	}

	/// <summary>
	/// Seconds since the timer of that name started; 0 for a timer not running.
	/// </summary>
	public static float GetTimer(string name)
	{
		float start;
		return m_timers.TryGetValue(name, out start) ? Time.time - start : 0f;
	}

	public static void StopTimer(string name)
	{
		m_timers.Remove(name);
	}
}
