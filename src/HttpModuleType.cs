/*
 * Holds a module type's name, which other code matches against strings such as projectile or
 * radar.
 */
using UnityEngine;

public class HttpModuleType : HttpBaseResponse
{
	public enum ModuleType
	{
		projectile = 1,
		launcher = 2,
		radar = 3,
		sightingSystem = 4
	}

	public string name;

	public HttpModuleType()
	{

	}
}
