using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// Drives the engine stand-in's frame loop for the tests: a fresh world and PlayerPrefs folder per
/// test, and stepping until a condition holds.
public static class Play
{
	public static void Reset()
	{
		Engine.Reset();
		PlayerPrefs.folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
	}

	/// Steps frames until the condition holds or the game time runs out; says whether it held. Each
	/// frame also lets a millisecond of real time pass, so servers on other threads keep up.
	public static bool Until(Func<bool> condition, float seconds)
	{
		for (float end = Time.time + seconds; !condition(); ) {
			if (Time.time >= end) {
				return false;
			}
			Engine.Step(Engine.frameTime);
			System.Threading.Thread.Sleep(1);
		}
		return true;
	}

	/// The same, slowly enough (5 ms of real time a frame) for a server's answer to come within
	/// the game's request timeout of 30 s of game time.
	public static bool UntilAnswered(Func<bool> condition, float seconds = 30f)
	{
		return Until(() => { System.Threading.Thread.Sleep(4); return condition(); }, seconds);
	}
}
