/*
 * Holds a hull optimization's backend data and copies its mass and mass factor, as floats, onto a
 * HullOptimization before running the optional callback.
 */
using UnityEngine;

public class HttpHullOptimization : HttpBaseResponse
{
	public double massFactor;

	public double mass;

	public string name;

	public HttpHullOptimization()
	{

	}

	public void Configure(HullOptimization input, System.Action callback)
	{
		input.mass = (float) mass;
		input.massFactor = (float) massFactor;

		if (callback != null)
		{
			callback();
		}
	}
}
