/*
 * Holds a radar's locking figures and mass from the backend. ConfigureRadar copies them, narrowed
 * from double to float, onto a Radar and then runs the callback if one is given.
 */
using UnityEngine;

public class HttpRadar : HttpBaseResponse
{
	public double lockingSpeed;
	public double lockingRange;
	public double lockingField;

	public double mass;

	public string name;

	public HttpRadar()
	{

	}

	public void ConfigureRadar(Radar input, System.Action callback)
	{
		input.lockingField = (float) lockingField;
		input.lockingRange = (float) lockingRange;
		input.lockingSpeed = (float) lockingSpeed;
		input.mass = (float) mass;

		if (callback != null)
		{
			callback();
		}
	}
}
