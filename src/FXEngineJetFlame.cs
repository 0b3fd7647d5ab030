/*
 * Drives the z scale of each jet flame object from the owner ship's throttle. Ship events set a
 * target throttle and an afterburner boost, and Update eases the displayed throttle toward their
 * sum times flameSize.
 */
using UnityEngine;

public class FXEngineJetFlame : MonoBehaviour {
	public float throttle 
	{
		get;
		private set;
	}

	public SpaceShip owner;
	public ParticleSystem[] jetsFlame; 
	private float targetThrottle;
	private float forsageThrottle;

	public Vector3[] initialScale;

	public float flameSize = 1;

	public void Start()
	{
		if(owner.objectType == ResourceBuildManager.BuildType.network)
		{
			// Network ships start with a visible flame before any throttle event arrives.
			targetThrottle = 1.25f;
		}

		owner.SetThrottleEvent	   += OnThrottleChange;
        owner.ForsageModeEvent += OnForsageMode;
        owner.DisableSpaceObjectEvent += OnDisableSpaceObject;

		
		// Original scales are captured once, so Update replaces only z and keeps x and y.
		initialScale = new Vector3[jetsFlame.Length];
		
		for (int i = 0; i < initialScale.Length; i++)
			initialScale[i] = jetsFlame[i].transform.localScale;
	}
	
	public void OnDestroy()
	{
		owner.SetThrottleEvent		-= OnThrottleChange;
		owner.ForsageModeEvent		-= OnForsageMode;
        owner.DisableSpaceObjectEvent -= OnDisableSpaceObject;
	}
	
	public void OnThrottleChange(float inputThrottle)
	{		
		targetThrottle = inputThrottle;
	}

	public void OnForsageMode(bool inputForsage)
	{
		if(inputForsage == true)
		{
			forsageThrottle = 1.5f;
		}
		else
		{
			forsageThrottle = 0f;
		}
	}

	public void OnDisableSpaceObject(SpaceObject owner)
	{
		targetThrottle = 0;
		forsageThrottle = 0;
	}
	
	public void Update()
	{
		// Moves 5·deltaTime of the remaining gap each frame; for example, target 1 plus boost 1.5
		// with flameSize 1 eases toward 2.5.
		throttle = Mathf.Lerp(throttle, (targetThrottle + forsageThrottle) * flameSize, 5 * Time.deltaTime);

		for (int i = 0; i < initialScale.Length; i++)
		{
			Vector3 scale = initialScale[i];
			scale.z = throttle;
			jetsFlame[i].transform.localScale = scale;
		}
	}
}
