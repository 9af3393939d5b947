namespace IrasBasic
{
	/// <summary>
	/// Ids under which the app posts its notifications.
	/// </summary>
	internal enum NotificationTypes
	{
		/// <summary>
		/// The event notifications (IrasBasicApp.ShowNotification posts them under id 0).
		/// </summary>
		NotificationIdIndividual = 0,
		/// <summary>
		/// The ongoing notification of the background service (IrasBasicApp.ShowForegroundNotification, IrasBackgroundService.StartForeground).
		/// </summary>
		NotificationIdPersistent = 345345
	}
}
