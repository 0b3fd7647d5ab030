/*
 * Holds a shield extender's shield value and mass and copies them, as floats, onto a
 * ShieldExtender before running the optional callback.
 */
using UnityEngine;

public class HttpShieldExtender : HttpBaseResponse
{
	public double shield;

	public double mass;

	public string name;

	public HttpShieldExtender()
	{

	}

	public void Configure(ShieldExtender input, System.Action callback)
	{
		input.mass = (float) mass;
		input.shield = (float) shield;

		if (callback != null)
		{
			callback();
		}
	}
}
