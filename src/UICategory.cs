/// <summary>
/// A screen of the menu hangar that shows for the menu states of its widget type.
/// </summary>
public class UICategory : UIWidget
{
}
