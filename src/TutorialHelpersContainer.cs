using UnityEngine;

/// <summary>
/// Holds the tutorial's helpers (hints pointing at the controls) as its children.
/// </summary>
public class TutorialHelpersContainer : MonoBehaviour
{
	public void Hide()
	{
		foreach (Transform helper in transform) {
			helper.gameObject.SetActive(false);
		}
	}
}
