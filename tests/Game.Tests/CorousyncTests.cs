/*
 * Checks the Corousync step helpers after a Play.Reset: Waterfall starts each step only once the
 * step before calls its next, WaitForComplete starts every step and calls done once all have
 * signalled, and Wait fires by frame time unless StopCorousync cancels it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CorousyncTests
{
	[Fact]
	public void WaterfallRunsStepsInOrderEachAfterTheOnesBefore()
	{
		Play.Reset();
		List<string> log = new List<string>();
		Action last = null;

		Corousync.Waterfall(
			(next) => { log.Add("a"); last = next; },
			(next) => { log.Add("b"); next(); },
			(next) => { log.Add("c"); });

		Assert.Equal(new[] { "a" }, log);
		last();
		Assert.Equal(new[] { "a", "b", "c" }, log);
	}

	[Fact]
	public void WaitForCompleteStartsAllStepsAndCallsDoneOnceAfterTheLast()
	{
		Play.Reset();
		int done = 0;
		List<Action> nexts = new List<Action>();

		Corousync.WaitForComplete(() => done++, (next) => nexts.Add(next), (next) => nexts.Add(next));

		Assert.Equal(2, nexts.Count);
		nexts[1]();
		// A second signal from the same step must not count toward completion.
		nexts[1]();
		Assert.Equal(0, done);
		nexts[0]();
		Assert.Equal(1, done);
		// A null done must be accepted when the step finishes at once.
		Corousync.WaitForComplete(null, (next) => next());
	}

	[Fact]
	public void WaitFiresAfterItsDelayInFrameTimeStopCancelsItAndTimersCountIt()
	{
		Play.Reset();
		float firedAt = -1f;
		bool stoppedFired = false;

		Corousync.Wait(1f, () => firedAt = Time.time);
		Coroutine stopped = Corousync.Wait(0.5f, () => stoppedFired = true);
		Corousync.StartTimer("t");
		Corousync.StopCorousync(stopped);
		Engine.Run(0.9f);
		Assert.Equal(-1f, firedAt);

		Assert.True(Play.Until(() => firedAt >= 0f, 1f));
		// The upper bound allows one frame of overshoot past the one-second delay.
		Assert.InRange(firedAt, 0.999f, 1f + Engine.frameTime);
		Assert.False(stoppedFired);
		Assert.Equal(firedAt, Corousync.GetTimer("t"));
	}
}
