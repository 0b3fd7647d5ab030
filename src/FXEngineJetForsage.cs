/*
 * Plays the jet spark particles while the owning ship is in forsage mode, and stops them when
 * forsage ends or the ship is disabled.
 */
using UnityEngine;

public class FXEngineJetForsage : MonoBehaviour
{
	public SpaceShip owner;
	public ParticleSystem jetSparks;

	public void Start()
	{
		owner.ForsageModeEvent += OnForsageMode;
		owner.DisableSpaceObjectEvent += OnDisableSpaceObject;
	}

	public void OnDestroy()
	{
		owner.ForsageModeEvent -= OnForsageMode;
		owner.DisableSpaceObjectEvent -= OnDisableSpaceObject;
	}

	public void OnForsageMode(bool inputForsage)
	{
		if (inputForsage)
			jetSparks.Play();
		else
			jetSparks.Stop();
	}

	public void OnDisableSpaceObject(SpaceObject owner)
	{
		jetSparks.Stop();
	}
}
