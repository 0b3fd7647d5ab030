/*
 * Spins this object about its local forward axis at a rate that follows the ship's throttle. It
 * uses the same event-set targets and per-frame easing as the engine flare.
 */
using UnityEngine;

public class FXEngineJetRotate : MonoBehaviour
{
	public SpaceShip owner;

	public float speed;

	float targetThrottle;
	float forsageThrottle;
	public float throttle { get; private set; }

	public void Start()
	{
		owner.SetThrottleEvent += OnThrottleChange;
		owner.ForsageModeEvent += OnForsageMode;
		owner.DisableSpaceObjectEvent += OnDisableSpaceObject; 
	}

	public void OnDestroy()
	{
		owner.SetThrottleEvent -= OnThrottleChange;
		owner.ForsageModeEvent -= OnForsageMode;
		owner.DisableSpaceObjectEvent -= OnDisableSpaceObject; 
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
	}

	public void Update()
	{
		// The 0.2 idle floor keeps it turning at 0.2 × speed degrees per second at zero throttle,
		// and full throttle plus forsage approaches 1.7 × speed.
		throttle = Mathf.Lerp(throttle, 0.2f + targetThrottle + forsageThrottle, 5f * Time.deltaTime);
		transform.localRotation *= Quaternion.Euler(Vector3.forward * speed * throttle * Time.deltaTime);
	}
}
