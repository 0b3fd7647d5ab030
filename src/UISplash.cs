/// <summary>
/// A loading screen's splash picture; UIGlobalLoadingScreen makes a copy of one and fades it.
/// </summary>
public class UISplash : UIObject
{
}
