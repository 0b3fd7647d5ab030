/*
 * Holds a sighting system's accuracy and mass from the backend and copies them, as floats, onto a
 * SightingSystem before running the optional callback.
 */
using UnityEngine;

public class HttpSightingSystem : HttpBaseResponse
{
	public double accuracy;

	public double mass;

	public string name;

	public HttpSightingSystem()
	{

	}

	public void Configure(SightingSystem input, System.Action callback)
	{
		input.mass = (float) mass;
		input.accuracy = (float) accuracy;

		if (callback != null)
		{
			callback();
		}
	}
}
