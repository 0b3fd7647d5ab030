/*
 * Eases engine flare brightness toward a level set by the ship's throttle and forsage events, and
 * feeds it to every flare in jetsFlare each frame.
 */
using UnityEngine;

public class FXEngineJetFlare : MonoBehaviour
{
	public SpaceShip owner;
	public FXFlareIntensity[] jetsFlare;

	float targetThrottle;
	float forsageThrottle;
	public float throttle { get; private set; }

	public void Start()
	{
		owner.SetThrottleEvent += OnThrottleChange;
		owner.ForsageModeEvent += OnForsageMode;
		owner.DisableSpaceObjectEvent += OnDisableSpaceObject;
		owner.DestroyShipEvent += OnShipDestroy;

		// Network-type objects start at full target throttle rather than zero.
		if (owner.objectType == ResourceBuildManager.BuildType.network)
		{
			targetThrottle = 1;
		}
	}

	public void OnDestroy()
	{
		owner.SetThrottleEvent -= OnThrottleChange;
		owner.ForsageModeEvent -= OnForsageMode;
		owner.DisableSpaceObjectEvent -= OnDisableSpaceObject;
		owner.DestroyShipEvent -= OnShipDestroy;
	}

	public void OnShipDestroy()
	{
		// Unparenting lets the flare outlive the destroyed ship while it fades to idle.
		transform.SetParent(null);
		targetThrottle = 0;
		forsageThrottle = 0;
	}

	public void OnThrottleChange(float inputThrottle)
	{
		targetThrottle = inputThrottle;
	}

	public void OnForsageMode(bool inputForsage)
	{
		if (inputForsage)
		{
			forsageThrottle = 0.5f;
		}
		else
		{
			forsageThrottle = 0f;
		}
	}

	public void OnDisableSpaceObject(SpaceObject owner)
	{
		targetThrottle = 0f;
		forsageThrottle = 0f;
		Destroy(gameObject, 12f);
	}

	public void Update()
	{
		// The target is a 0.1 idle floor plus throttle plus the 0.5 forsage bonus, so full
		// throttle with forsage aims at 1.6.
		throttle = Mathf.Lerp(throttle, 0.1f + targetThrottle + forsageThrottle, 5f * Time.deltaTime);

		foreach (var jetFlare in jetsFlare)
		{
			jetFlare.SetEngineFlareStrength(throttle);
		}
	}
}
