using UnityEngine.UI;

/// <summary>
/// List item button for a ship or shipset, with a subtext under the label (the ship's mark).
/// </summary>
public class UIShipItemButton : UIItemButton
{
    public Text subtextLabel;

    public void SetSubtext(string subtext)
    {
        this.subtextLabel.text = subtext;
    }
}
