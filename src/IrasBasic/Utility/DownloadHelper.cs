/*
 * Starts downloads with notification ids counting up from 12340 and passes each completed Download
 * to the one registered IDownloadFinished listener. Register must run before any download
 * completes, and a later Register replaces the earlier listener.
 */
using System;
namespace IrasBasic.Utility {
    public interface IDownloadFinished {
        void DownloadFinished (Download _download);
    }
	internal sealed class DownloadHelper {
        private static int MyNotifyId = 12340;
        private static IDownloadFinished m_DownloadFinished;

        public DownloadHelper () {
        }

        public static void Register(IDownloadFinished _interface)
        {
            m_DownloadFinished = _interface;
        }

		public static Download StartDownload (string _url, string _saveas, string _title, string _mimetype, string _path) {
            // Each download gets its own id (12340, 12341, ...), so its notification does not
            // overwrite another's.
            int _notifyid = MyNotifyId;
            MyNotifyId++;
			Download _download = new Download (_url, _saveas, _title, _mimetype, _path, _notifyid);
			_download.DownloadCompleted += DownloadCompleteHandler;
			_download.Start ();
            return _download;
		}

        private static void DownloadCompleteHandler (object _sender, EventArgs _args) {
            // The sender is the Download that raised the event.
            m_DownloadFinished.DownloadFinished(_sender as Download);
		}
	}
}
