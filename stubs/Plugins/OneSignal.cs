// Stand-in for the OneSignal push-notification plug-in: no service is reached. It keeps the
// handlers that the init chain gives and the last tags sent; Deliver hands it a notification as the
// service would deliver it (the host's or a test's call), and the handlers run on it.
using System.Collections.Generic;

public class OneSignal
{
	public enum LOG_LEVEL { NONE, FATAL, ERROR, WARN, INFO, DEBUG, VERBOSE }
	public enum OSInFocusDisplayOption { None, InAppAlert, Notification }

	public delegate void NotificationReceived(OSNotification notification);
	public delegate void NotificationOpened(OSNotificationOpenedResult result);

	static NotificationReceived s_received;
	static NotificationOpened s_opened;

	/// The tags last sent.
	public static Dictionary<string, string> tags { get; private set; }

	public static void SetLogLevel(LOG_LEVEL logLevel, LOG_LEVEL visualLevel) { }

	public static Builder StartInit(string appId, string googleProjectNumber) { return new Builder(); }

	public static void SendTags(Dictionary<string, string> tags) { OneSignal.tags = new Dictionary<string, string>(tags); }

	/// A notification with the given data: received by the running game, or, when opened, tapped by
	/// the player in the notification list.
	public static void Deliver(Dictionary<string, object> additionalData, bool opened)
	{
		OSNotification notification = new OSNotification { payload = new OSNotificationPayload { additionalData = additionalData } };
		if (opened) {
			if (s_opened != null) s_opened(new OSNotificationOpenedResult { notification = notification });
		} else if (s_received != null) {
			s_received(notification);
		}
	}

	public class Builder
	{
		NotificationReceived m_received;
		NotificationOpened m_opened;

		public Builder InFocusDisplaying(OSInFocusDisplayOption option) { return this; }
		public Builder HandleNotificationReceived(NotificationReceived handler) { m_received = handler; return this; }
		public Builder HandleNotificationOpened(NotificationOpened handler) { m_opened = handler; return this; }

		public void EndInit()
		{
			s_received = m_received;
			s_opened = m_opened;
		}
	}
}

public class OSNotification
{
	public OSNotificationPayload payload;
}

public class OSNotificationPayload
{
	public Dictionary<string, object> additionalData;
}

public class OSNotificationOpenedResult
{
	public OSNotification notification;
}
