using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One weapon's gauges on the HUD: heat (above 1 the gun overheats), charges left, warm-up, and the
/// reloading sign between the weapon's reload events.
/// </summary>
public class HUDWeaponMarker : MonoBehaviour
{
	public HUDRadialMarker heating;
	public HUDRadialMarker preparation;
	public Text chargeCount;
	public GameObject reloading;

	public void ReloaingStart (int moduleId)
	{
		reloading.SetActive (true);
	}

	public void ReloaingStop (int moduleId)
	{
		reloading.SetActive (false);
	}

	public void SetHeating (float value)
	{
		heating.inputValue = value;
	}

	public void SetChargeCount (int count)
	{
		chargeCount.text = count.ToString ();
	}

	public void SetPreparation (float value)
	{
		preparation.inputValue = value;
	}

	/// The slot has lost its weapon: the gauges go empty.
	public void Disable ()
	{
		SetHeating (0);
		SetPreparation (0);
		chargeCount.text = string.Empty;
	}

	public void Hide ()
	{
		gameObject.SetActive (false);
	}
}
