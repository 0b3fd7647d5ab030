using UnityEngine.UI;

/// <summary>
/// The menu hangar's panel of details on a ship or module: a heading and its text.
/// </summary>
public class UIDetailedInfo : UIElement
{
	public Text label;
	public Text content;

	public void SetContentText(string inputLabel, string inputContent)
	{
		label.text = inputLabel;
		content.text = inputContent;
	}
}
