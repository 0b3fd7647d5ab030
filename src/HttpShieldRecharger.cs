/*
 * Holds a shield recharger's mass and boost factor and copies them, as floats, onto a
 * ShieldRecharger before running the optional callback.
 */
using UnityEngine;

public class HttpShieldRecharger : HttpBaseResponse
{
	public double boostFactor;

	public double mass;

	public string name;

	public HttpShieldRecharger()
	{

	}

	public void Configure(ShieldRecharger input, System.Action callback)
	{
		input.mass = (float) mass;
		input.boostFactor = (float) boostFactor;

		if (callback != null)
		{
			callback();
		}
	}
}
