/*
 * Holds a projectile weapon's backend figures, copies them onto a Gun as floats, and then loads
 * its charge.
 */
using UnityEngine;

public class HttpProjectile : HttpBaseResponse
{
	public double trackingSpeed;
	public double dispersion;
	public double recoilPower;

	public double cooling;
	public double heating;
	public double overHeating;
	public double rechargeTime;

	public double tempOfFire;
	public double preparationTime;
	public int chargeCount;

	public double mass;

	public string pathToCharge;

	public string name;

	public HttpProjectile()
	{

	}

	public void ConfigureProjectile(Gun input, System.Action callback)
	{
		input.mass = (float) mass;
		input.chargeCount = chargeCount;
		input.preparationTime = (float) preparationTime;
		input.tempOfFire = (float) tempOfFire;
		input.rechargeTime = (float) rechargeTime;
		input.overHeating = (float) overHeating;
		input.heating = (float) heating;
		input.cooling = (float) cooling;
		input.recoilPower = (float) recoilPower;
		input.trackingSpeed = (float) trackingSpeed;
		input.dispersion = (float) dispersion;
		// The charge loads asynchronously, and the callback runs only after input.charge is set,
		// so callers must wait for it. The second argument is the second '/'-separated part of
		// pathToCharge, such as "b" for "a/b/c", so the path needs at least one '/'.
		ResourceManager.Instance.LoadGameObject(
			pathToCharge,
			pathToCharge.Split('/')[1],
			(GameObject loadedCharge) =>
			{
				loadedCharge.SetActive(true);
				input.charge = loadedCharge.GetComponent<Charge>();
				callback();
			}
		);
	}
}
