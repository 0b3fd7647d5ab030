/*
 * Gives an animation event a public no-argument method to call; the method does nothing.
 */
using UnityEngine;

public class StartScreenLogoAnimationHandler : MonoBehaviour
{
	public void OnAnimationEvent()
	{
	}
}
