/// <summary>
/// The transactions tab of the messages window.
/// </summary>
public class UITransactionsLog : UIObject
{
}
