/*
 * Holds a ship's flight figures from the backend and writes them, narrowed to float, onto a
 * SpaceShipFighter.
 */
using UnityEngine;

[System.Serializable]
public class HttpShipPhysicalBasedModel : HttpBaseResponse
{
	public double forsageTime;
	public double forsagePower;

	public double maxRoll;
	public double maxYaw;
	public double maxPitch;

	public double roll;
	public double yaw;
	public double pitch;

	public double enginePower;
	public double mass;

	public string name;

	public HttpShipPhysicalBasedModel()
	{

	}

	public void ConfigureSpaceShipFighter(SpaceShipFighter input)
	{
		// Mass goes to the fighter and to the rigid body of its spaceShipPhysicalBasedModel. The
		// other figures go to the SpaceShipPhysicalBasedModel fetched from the fighter's own game
		// object, so that component must sit on the same object.
		input.mass = (float) mass;
		input.spaceShipPhysicalBasedModel.rigidBody.mass = (float) mass;
		SpaceShipPhysicalBasedModel shipModel = input.GetComponent<SpaceShipPhysicalBasedModel>();
		shipModel.engiePower = (float) enginePower;
		shipModel.pitch = (float) pitch;
		shipModel.yaw = (float) yaw;
		shipModel.roll = (float) roll;
		shipModel.maxPitch = (float) maxPitch;
		shipModel.maxYaw = (float) maxYaw;
		shipModel.maxRoll = (float) maxRoll;
		shipModel.forsagePower = (float) forsagePower;
		shipModel.forsageTime = (float) forsageTime;
	}
}
