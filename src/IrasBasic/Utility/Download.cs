/*
 * Runs one HTTP GET download into a file and reports it through a notification and a completion
 * event. Start applies Basic auth taken from the URL's user info, writes the body to
 * path/exportname and points a notification at the file. It then raises DownloadComplete. Notify
 * shares m_builder, so the first call creates the notification and later ones update it. A failure
 * is only logged: no notification is shown and no completion event is raised.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Support.V4.App;
using IrasBasic.Activitys;
using IrasBasic.BackgroundService;
using ModernHttpClient;
using A;

namespace IrasBasic.Utility {
	public class Download {

		#region Constructor
		public Download (string _url, string _exportname, string _title, string _mimetype, string _path, int _notifcationid) {
			m_url = _url;
            m_exportname = _exportname;
			m_title = _title;
			m_mimetype = _mimetype;
			m_path = _path;
			m_notifcationid = _notifcationid;
			m_cancellationsource = new CancellationTokenSource ();
		}
		#endregion

		#region Member
		string m_url;
        string m_exportname;
		string m_title;
		string m_mimetype;
		string m_path;
		int m_notifcationid;
		CancellationTokenSource m_cancellationsource;
        /// <summary>
        /// Null until the first Notify call; later calls update this same notification.
        /// </summary>
        NotificationCompat.Builder m_builder;
        /// <summary>
        /// Null until a download has been written, so FileUri is null before success.
        /// </summary>
        Android.Net.Uri m_uri;
		/// <summary>
		/// Private backing event; outside code subscribes through DownloadCompleted.
		/// </summary>
		private event EventHandler DownloadComplete;
		#endregion

		#region Properties
        public string Exportname {
            get { return m_exportname; }
        }

		public string MimeType {
			get { return m_mimetype; }
		}

		public string Path {
			get { return m_path; }
		}

        public Android.Net.Uri FileUri {
            get { return m_uri; }
        }
		#endregion

        HttpClient DownloadHttpClient () {
    		return new HttpClient (new NativeMessageHandler());
        }

		/// <summary>
		/// async void returns to the caller at the first await; results come only through the
		/// notification and the DownloadComplete event.
		/// </summary>
		public async void Start () {
			using (HttpClient _httpclient = new HttpClient(new NativeMessageHandler ())) {
				try {
					// The 60-second timeout covers the whole request, and a timeout ends in the
					// catch block like any other failure.
					_httpclient.Timeout = TimeSpan.FromMilliseconds (60000.0);

                    System.Uri _apiurl = new System.Uri (m_url);
                    // A URL user part such as "user:pass" becomes a Basic header holding the
                    // Base64 of the ASCII bytes "user:pass"; a value that does not split into
                    // exactly two parts adds no header.
                    if (_apiurl.UserInfo != null) {
						if (_apiurl.UserInfo != String.Empty) {
							string [] _userinfo = _apiurl.UserInfo.Split (':');
							if ((_userinfo != null) && (_userinfo.Length == 2)) {
								string _user = _userinfo [0];
								string _password = _userinfo [1];
								_httpclient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue ("Basic",
	                                Convert.ToBase64String (Encoding.ASCII.GetBytes (String.Format ("{0}:{1}", _user, _password))));
							}
						}
					}

					HttpRequestMessage httpMessage = new HttpRequestMessage (HttpMethod.Get, m_url);
					var response = await _httpclient.SendAsync (httpMessage);
					// An error status ends here like any failure; otherwise the whole body is
					// buffered in memory and written.
					response.EnsureSuccessStatusCode ();
					byte [] data = await response.Content.ReadAsByteArrayAsync ();
					// Any existing file with the same name is overwritten; path and name are
					// joined with "/".
					File.WriteAllBytes (m_path + "/" + m_exportname, data);
					Intent intentOpenFolder = new Intent (Intent.ActionView);
					m_uri = Android.Net.Uri.Parse ("file://" + m_path + "/" + m_exportname);
                    intentOpenFolder.SetDataAndType (m_uri, m_mimetype);
                    intentOpenFolder.SetFlags(ActivityFlags.ClearWhenTaskReset | ActivityFlags.NewTask);

                    PendingIntent pendingIntent = PendingIntent.GetActivity(MainActivity.Instance, 0, intentOpenFolder, PendingIntentFlags.UpdateCurrent);
					// The text is appended directly to the file name, e.g. "report.pdfDone".
					Notify (pendingIntent, "Done");
					NotifyComplete ();
				} catch (Exception _ex) {
					// No completion event is raised here, so a DownloadHelper listener never hears
					// about failed downloads.
					Logger.Write (LogCategory.Download, "DOWNLOAD Exception: " + _ex.Message);
				}
			}
		}

		void Notify (PendingIntent _pendingIntent, string _text) {
			// Ausgelagert, verschiedene Versionsabfragen.
            if (m_builder == null) {
				m_builder = IrasBasicApp.GetInstance().ShowNotification (IrasBackgroundService.ServiceContext, m_title, m_exportname + _text, true, m_notifcationid, IrasBasicApp.NotificationIcon(), _pendingIntent, null, null, false, false);
            } else {
				IrasBasicApp.GetInstance().UpdateNotification (IrasBackgroundService.ServiceContext, m_builder, m_title, m_exportname + _text, m_notifcationid, _pendingIntent);
            }
		}

		void DownloadFileCompleted (object _sender, AsyncCompletedEventArgs _args) {
			Intent openIntent = new Intent (Intent.ActionView);
			m_uri = Android.Net.Uri.Parse ("file://" + m_path + "/" + m_exportname);
			openIntent.SetDataAndType (m_uri, m_mimetype);
			openIntent.SetFlags (ActivityFlags.ClearWhenTaskReset | ActivityFlags.NewTask);
			PendingIntent openPending = PendingIntent.GetActivity (MainActivity.Instance, 0, openIntent, PendingIntentFlags.UpdateCurrent);
			Notify (openPending, "Done");
			NotifyComplete ();
		}

		void ProgressChanged (object _sender, DownloadProgressChangedEventArgs _args) {
			Logger.Write (LogCategory.Download, "XXXXXXXXX DownloadProgressChanged: " + _args.BytesReceived + "/" + _args.TotalBytesToReceive);
			// Shows the byte counts after the name, e.g. "report.pdf1024/4096B".
			Notify (null, _args.BytesReceived + "/" + _args.TotalBytesToReceive + "B");
		}


		/// <summary>
		/// Handlers run synchronously on whatever thread completed the download.
		/// </summary>
		void NotifyComplete () {
			if (DownloadComplete != null) {
                DownloadComplete (this, EventArgs.Empty);
			}
		}

		internal event EventHandler DownloadCompleted {
			add {
				// A handler already in the invocation list is not added again, so it fires only
				// once per download.
				if (DownloadComplete == null || !DownloadComplete.GetInvocationList ().Contains (value)) {
					DownloadComplete += value;
                }
			}
			remove {
				DownloadComplete -= value;
			}
		}
	}
}
