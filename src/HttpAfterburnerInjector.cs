/*
 * Holds an afterburner injector's backend data and copies its mass and boost factor, narrowed to
 * float, onto an AfterburnerInjector, then runs the optional callback.
 */
using UnityEngine;

public class HttpAfterburnerInjector : HttpBaseResponse
{
	public double boostFactor;

	public double mass;

	public string name;

	public HttpAfterburnerInjector()
	{

	}

	public void Configure(AfterburnerInjector input, System.Action callback)
	{
		input.mass = (float) mass;
		input.boostFactor = (float) boostFactor;

		if (callback != null)
		{
			callback();
		}
	}
}
