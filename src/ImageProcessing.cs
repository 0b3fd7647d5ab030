using UnityEngine;

/// <summary>
/// Lens-dirt overlay on the object tagged "dirt". The warp overrides its strength while it runs.
/// </summary>
public class ImageProcessing : MonoBehaviour
{
	public bool dirtOverride;
	public float dirtAmount;

	public void OverrideDirt (bool inputOverride, float inputAmount)
	{
		dirtOverride = inputOverride;
		dirtAmount = inputAmount;
	}
}
