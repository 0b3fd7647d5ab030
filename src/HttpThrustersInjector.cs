/*
 * Holds a thrusters injector's mass and boost factor from the backend and copies them, as floats,
 * onto a ThrustersInjector before running the optional callback.
 */
using UnityEngine;

public class HttpThrustersInjector : HttpBaseResponse
{
	public double boostFactor;

	public double mass;

	public string name;

	public HttpThrustersInjector()
	{

	}

	public void Configure(ThrustersInjector input, System.Action callback)
	{
		input.mass = (float) mass;
		input.boostFactor = (float) boostFactor;

		if (callback != null)
		{
			callback();
		}
	}
}
