using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A HUD element that shows its value in a Text.
/// </summary>
public class HUDText : MonoBehaviour
{
	public Text text;

	public void SetText (string inputText)
	{
		text.text = inputText;
	}
}
