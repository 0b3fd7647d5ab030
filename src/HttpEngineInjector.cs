/*
 * Holds an engine injector's backend data and copies its mass and boost factor, as floats, onto an
 * EngineInjector before running the optional callback.
 */
using UnityEngine;

public class HttpEngineInjector : HttpBaseResponse
{
	public double boostFactor;

	public double mass;

	public string name;

	public HttpEngineInjector()
	{

	}

	public void Configure(EngineInjector input, System.Action callback)
	{
		input.mass = (float) mass;
		input.boostFactor = (float) boostFactor;

		if (callback != null)
		{
			callback();
		}
	}
}
