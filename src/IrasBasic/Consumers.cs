/*
 * Internal callback contracts and shared enums. The consumer interfaces are implemented by objects
 * that need to hear about configuration, media cache, download, display, panel and project store
 * changes. The file also holds the log category enum, the connection state enum and an event
 * delegate whose arguments carry no data.
 */
using System;
using IrasBasic.Utility;

namespace IrasBasic
{
	internal interface IConfigurationConsumer
	{
		void ConfigurationChanged();
		void UiChanged();
		void TextUpdate();
	}

	internal interface ICachedMediaItemsConsumer
	{
		void CachedMediaItemsProgessChanged();
	}

	internal interface IDownloadFinishedConsumer
	{
		void DownloadFinished(Download dl);
	}

	/// <summary>
	/// The category tags each entry for Logger.Write.
	/// </summary>
	internal enum LogCategory
	{
		General,
		Startup,
		Shutdown,
		Connection,
		Communication,
		Notification,
		Project,
		Settings,
		Import,
		Download,
		Media,
		Speech,
		Display,
		Events,
		Error,
		Debug,
		Preferences,
		Controller,
		Database
	}

	internal interface IDisplayConsumer
	{
		void LedChanged();
		void DisplayChanged();
	}

	internal enum ConnectionState
	{
		/// <summary>
		/// Unknown is the default ConnectionState value, because it is listed first and so equals
		/// 0.
		/// </summary>
		Unknown,
		Disconnected,
		Connecting,
		Connected
	}

	internal interface IPanelConsumer
	{
		void LedChanged();
		void KeyChanged();
		void TextsChanged();
		void ForceClose();
	}

	internal delegate void IrasEventHandler(Object sender, IrasEventArgs e);

	/// <summary>
	/// Arguments of an IrasEventHandler call; they carry nothing beyond EventArgs.
	/// </summary>
	internal sealed class IrasEventArgs : EventArgs
	{
	}

	internal interface IProjectStoreConsumer
	{
		void SelectedProjectChanged(IrasProject project);
		void ProjectListChanged();
	}
}
