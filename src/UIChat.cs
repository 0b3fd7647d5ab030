using System;

/// <summary>
/// The chat tab of the messages window. unreaded and unreadedChatEvent tell the window of chat
/// messages not yet read.
/// </summary>
public class UIChat : UIObject
{
	public static event Action<string> unreadedChatEvent;

	public static bool unreaded;
}
