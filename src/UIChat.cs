using System;

/// <summary>
/// The chat tab of the messages window. unreaded and unreadedChatEvent tell the window of chat
/// messages not yet read.
/// </summary>
public class UIChat : UIObject
{
	public static event Action<string> unreadedChatEvent;

	public static bool unreaded;

	public void Start()
	{
		BattlesClient.chatEvent += OnChatMessage;
	}

	public void OnDestroy()
	{
		BattlesClient.chatEvent -= OnChatMessage;
	}

	void OnChatMessage(BattlesChatMessage message)
	{
		unreaded = true;
		if (unreadedChatEvent != null) {
			unreadedChatEvent(message.message);
		}
	}

	/// Showing the tab reads its messages.
	public override void Show(float alpha, float time, Action callback)
	{
		if (alpha == 1f) {
			unreaded = false;
		}
		base.Show(alpha, time, callback);
	}
}
