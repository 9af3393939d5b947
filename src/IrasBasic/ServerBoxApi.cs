/*
 * Keeps the link to one server box for one IrasProject. The cyclic DoWork call handles
 * reconnecting: while disconnected, or after new settings were assigned, it resets the caches and
 * calls Login synchronously. After that it sends the push token, polls live events and alarms
 * through two RequestEvents objects, polls revision data and, on request, the FBF LED state. Login
 * stores the session string that every later URL is built from, along with the licences, API
 * version and export options found in its answer. Overview, revision overview and history are
 * fetched in pages into sorted caches, each guarded by its own lock object. Results reach the
 * registered consumers through the Send… helpers and NotifyNewEventsReceived.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using Android.OS;
using Android.Provider;
using System.Runtime.CompilerServices;
using System.Text;
using Android.Media;
using System.Linq;
using Newtonsoft.Json;
using ModernHttpClient;
using IrasBasic.Api;
using ZenteRen;

namespace IrasBasic
{
	/// <summary>
	/// Per-box connection state and caches live in instance fields. Reset runs from the constructor
	/// and from every DoWork reconnect, and it rebuilds the caches, the request objects and most
	/// flags. Fields that Reset does not touch, such as _boIsWartungsBox, _boIsDownloadManager, the
	/// push token and m_isForcedLogout, keep their values across reconnects.
	/// </summary>
	public class ServerBoxApi
	{
		/// <summary>
		/// Guards m_revisionoverviewCache. GetRevisionOverviewAsync, RevOverviewHelper, Reset and
		/// Login take it before reading or replacing that cache.
		/// </summary>
		private object m_RevisionOverviewSyncObject;

		/// <summary>
		/// Event id 0 counts as having no server details. IsEventInfoDetailCached reports true for
		/// it, and GetEventInfoDetail builds the detail from the event itself without sending a
		/// request.
		/// </summary>
		public static int UNKNOWN_EVENT_ID = 0;
		public static string NO_URL_DEFINED = "<NO_URL>";
		/// <summary>
		/// Value of m_PushToken after construction and after Logout, until a caller assigns a real
		/// token through PushToken.
		/// </summary>
		public static string PUSHTOKEN_UNDEF = "PushToken undefined";
		/// <summary>First API version whose event details carry the numbers in their own fields.</summary>
		public const int API_VERSION_5 = 5;
		/// <summary>Licence value ("value" of the FAT/FBF licence objects) that grants.</summary>
		public static string DigitalTrueValue = "1";

		/// <summary>
		/// Guards m_eventDetailsCache in IsEventInfoDetailCached, GetEventInfoDetail and
		/// GetEventDetailsObject. GetEventInfoDetail also holds it during its HTTP request.
		/// </summary>
		private object m_EventDetailsSyncObject;
		/// <summary>
		/// Each consumer list has its own lock. The notifiers copy the list under that lock and
		/// call the consumers on the copy, so a callback may add or clear consumers without
		/// affecting the loop that is running.
		/// </summary>
		private List<IIrasApiNewEventsReceivedConsumer> m_newEventConsumerList;
		private List<IIrasApiAllEventsConsumer> m_allEventsConsumerList;

		/// <summary>
		/// Single receiver of FBF state. FbfDataReceived calls it only when it is not null, and
		/// assigning a new one replaces the old one.
		/// </summary>
		private IIrasApiFbfUpdateConsumer m_FbfUpdateConsumer;

		/// <summary>
		/// Token that SendTokenAsync last reported as sent. DoWork compares it with m_PushToken to
		/// decide whether the token has to be registered again.
		/// </summary>
		private string m_oldPushToken;
		private string m_PushToken;
		private static int BOX_IDLE_TIMEOUT_SECS = 5;
		/// <summary>
		/// Empty after Reset and at the start of Login, and set from the "session" entry of a login
		/// answer. The SessionString getter hands out "INVALID_SESSION" while it is empty.
		/// </summary>
		private string m_sessionString;
		private bool m_isConnected;
		private bool m_isTrustFailure;
		private bool m_isTimeoutFailure;
		/// <summary>
		/// Last known LED and key state. RequestFbfState changes this same object in place and
		/// passes it to the FBF consumer, so the consumer holds a live reference rather than a
		/// snapshot.
		/// </summary>
		private FbfLedStateChangeEventArgs m_LastFbfState;
		/// <summary>
		/// Set by StartElevatedFBFActivity and cleared by StopElevatedFBFActivity or Reset. While
		/// it is true, each DoWork pass calls RequestFbfState once.
		/// </summary>
		private bool m_requestdFbfState;
		/// <summary>
		/// Set by StartRevisionActivity. Together with IsRevsionInBoxActiv it decides whether
		/// DoWork polls revisionDateReceiver.
		/// </summary>
		public bool _isRevisionActivity;

		#region History
		/// <summary>
		/// Keyed by history id with Common.IntComparer. The id of the last value is the offset that
		/// GetAllHistoryEvents asks for next.
		/// </summary>
		private SortedList<int, ServerBoxHistoryEvent> m_HistoryCache;
		#endregion

		#region EventDetails
		/// <summary>
		/// Keyed by OrderID and guarded by m_OverviewSyncObject. Reset seeds it from the events
		/// stored for the project's BoxIdentifier, and the OrderID of the last entry is the offset
		/// of the next overview page.
		/// </summary>
		private SortedList<int, EventInfo> m_overviewCache;
		/// <summary>
		/// Keyed by orderID. The orderID of the last entry is the offset of the next revision
		/// overview page.
		/// </summary>
		private SortedList<int, JSONRevisionOverviewElement> m_revisionoverviewCache;

		/// <summary>
		/// Set only by Login, and only when the answer carries "identifier" plus integer "cfg-rout"
		/// and "cfg-idle" values. It is the key for stored events and for the stored push device.
		/// </summary>
		private string m_serverBoxIdentifier;

		/// <summary>
		/// Reset sets it to 1, so any request made before a successful login uses the version-1
		/// paths. A successful login raises it to 2, or to the "api_version" of the answer, capped
		/// at Constants.XAPI_VERSIONMAX.
		/// </summary>
		private int API_VERSION;
		private IrasProject _project;

		/// <summary>
		/// Set by Logout. While it is true, DoWork does not reconnect and the overview, revision
		/// overview and history paging loops stop; only ResetForcedLogout clears it.
		/// </summary>
		private bool m_isForcedLogout;
		/// <summary>
		/// Reset sets both lists to empty. Each successful login replaces them with a one-element
		/// default list, or with the list from the answer when the matching key is present.
		/// </summary>
		private List<ExportOption> m_ExportoptionsRevision;
		private List<ExportOption> m_ExportoptionsHistory;

		/// <summary>
		/// The first reconnect, and any later reconnect after Help.GetPlattformOs changed, sets
		/// this flag, stores the new mode and sends one configuration-changed notification.
		/// </summary>
		private bool m_overviewpollingchanged;
		/// <summary>
		/// Set under m_ConnectSyncObject when GetOverviewItems starts fetching. A second call made
		/// while it is true returns after handing out the cache, so paging runs do not overlap.
		/// </summary>
		private bool m_overviewpollingstarted;

		/// <summary>
		/// Backing fields of ErrorCounter and TimeoutCounter, whose setters turn thresholds into
		/// connection state.
		/// </summary>
		private int _ErrorCounter;
		private int _TimeoutCounter;
		private string m_overviewpolllingmode;

		/// <summary>
		/// Taken from the "cpr" entry of the login answer. Reset sets both back to false, and they
		/// stay false when that entry is missing.
		/// </summary>
		private bool m_FatIsReadable;
		private bool m_FatIsWritable;
		/// <summary>
		/// Filled from isAllowed of the "rev" entry at login. For API versions below 2,
		/// RevisionIsAllowed and RevisionLicenseIsActive both return it unchanged.
		/// </summary>
		private bool RevisionIsNotAllowed = false;

		/// <summary>
		/// Details by event id, holding at most 100 entries. initRequestEventsForOverview replaces
		/// it with an empty dictionary, which happens on every Reset and whenever DoWork rebuilds
		/// _displayedEvents.
		/// </summary>
		private Dictionary<int, EventInfoDetail> m_eventDetailsCache;

		#endregion EventDetails

		#region LiveEvents
		/// <summary>
		/// _displayedEvents feeds the new-event consumers and the level infos. _alarms is created
		/// with PRIO_EVENTS_ONLY, and DoWork compares its finished result with _displayedEvents to
		/// decide whether the displayed set has to be rebuilt.
		/// </summary>
		public RequestEvents _displayedEvents;
		private RequestEvents _alarms;
		#endregion

		/// <summary>
		/// Replaced by a new object on each Reset, with its three events subscribed again, so
		/// revision state held by the old receiver is dropped on reconnect.
		/// </summary>
		private A.RevisionDateReceiver revisionDateReceiver;

		private ServerBoxApiSettings _settings;
		/// <summary>
		/// Volatile because DoWork reads it while the Settings setter may run elsewhere. A
		/// different settings object sets it, which makes the next DoWork reconnect, and Reset
		/// clears it, as does the end of the reconnect in DoWork.
		/// </summary>
		private volatile bool m_connectionInitializingOrRefreshing;
		private bool _boIsWartungsBox1;
		private bool _boIsDownloadManager1;

		private ObjektLizenzen _Lizenzeinfo1;

		private EndState _EndState1;
		public int _RevisionState = 0;

		private bool m_isRevision;

		/// <summary>
		/// Separate locks: m_ConnectSyncObject only guards the start of an overview run, and
		/// m_OverviewSyncObject guards m_overviewCache.
		/// </summary>
		private object m_ConnectSyncObject;
		private object m_OverviewSyncObject;
		private object m_NewEventConsumerLock;
		private object m_AllEventsConsumerLock;

		public ServerBoxApi(ServerBoxApiSettings settings, IrasProject project)
		{
			// The lock objects are created first because the Settings setter, Reset and the
			// properties it sets all rely on them. _project is assigned before Settings because
			// the setter logs through Project.
			m_RevisionOverviewSyncObject = new object();
			m_EventDetailsSyncObject = new object();
			m_ConnectSyncObject = new object();
			m_OverviewSyncObject = new object();
			m_NewEventConsumerLock = new object();
			m_AllEventsConsumerLock = new object();
			project.AppLogging.Log("PROJECT", "Create ServerBoxApi for " + project.BoxIdentifier);
			m_PushToken = PUSHTOKEN_UNDEF;
			_project = project;
			// A new settings object sets m_connectionInitializingOrRefreshing, but the Reset at
			// the end of the constructor clears it again. The first DoWork still connects, because
			// IsConnected starts out false.
			Settings = settings;
			m_overviewpollingchanged = false;
			m_overviewpolllingmode = Help.GetPlattformOs();
			m_isForcedLogout = false;
			m_newEventConsumerList = new List<IIrasApiNewEventsReceivedConsumer>();
			m_allEventsConsumerList = new List<IIrasApiAllEventsConsumer>();
			_boIsWartungsBox = false;
			_boIsDownloadManager = false;
			_Lizenzeinfo = new ObjektLizenzen();
			m_revisionOverviewDataReceived = false;
			IsRevsionInBoxActiv = false;
			Reset();
		}

		/// <summary>
		/// Fetches one page of the revision overview. Item1 is true only when the JSON parsed and
		/// the result is not null, and Item2 can still be null when the answer has no
		/// overviewForRevision.
		/// </summary>
		private async Task<Tuple<bool,List<JSONRevisionOverviewElement>>> RevisionOverviewHelper(int offset, int count)
		{
			string url_rv = Settings.BuildApiUrl(SessionString) + "revoverview?offset=" + offset + "&count=" + count;
			string rawjson_rv = await Project.WebAccess.GetAsync(url_rv, AppTimeouts.REV_REQUESTTIMEOUT, this);
			bool flagOverview_rv = false;
			JsonAPIRequestData res_rv = rawjson_rv.JDeserialize<JsonAPIRequestData>(out flagOverview_rv);

			if (flagOverview_rv && res_rv != null)
			{
				return new Tuple<bool, List<JSONRevisionOverviewElement>>(flagOverview_rv, res_rv.overviewForRevision);
			}
			return new Tuple<bool, List<JSONRevisionOverviewElement>>(false, null);
		}

		public async void GetRevisionOverviewAsync(Action<List<JSONRevisionOverviewElement>> eventsReceived)
		{
			// The cached snapshot goes to the callback before anything is fetched, so the caller
			// may be called several times, each time with a larger copy of the cache.
			if (m_revisionoverviewCache != null)
			{
				if (m_revisionoverviewCache.Count > 0)
				{
					lock (m_RevisionOverviewSyncObject)
					{
						eventsReceived(new List<JSONRevisionOverviewElement>(m_revisionoverviewCache.Values));
					}
				}
			}

			if (IsConnected == true)
			{
				if (this.ApiVersion < 2)
				{
					// Versions below 2 know no paging. One synchronous request on the calling
					// thread returns the whole list, and the cache is replaced rather than merged.
					string url_rv = Settings.BuildApiUrl(SessionString) + "revoverview";
					string rawjson_rv = Project.WebAccess.Get(url_rv, AppTimeouts.REV_REQUESTTIMEOUT, this);
					List<JSONRevisionOverviewElement> revoverviewitems = null;
					JsonAPIRequestData res_rv = rawjson_rv.JDeserialize<JsonAPIRequestData>();
					if (res_rv != null)
					{
						revoverviewitems = res_rv.overviewForRevision;
					}
					else
					{
						revoverviewitems = new List<JSONRevisionOverviewElement>();
					}

					m_revisionoverviewCache = new SortedList<int, JSONRevisionOverviewElement>();

					if (revoverviewitems != null)
					{
						// Entries are numbered by their position, so three entries get orderID 1,
						// 2 and 3. RevOverviewHelper then adds them to the new cache.
						for (int i = 0; i < revoverviewitems.Count; i++)
						{
							revoverviewitems[i].orderID = i + 1;
						}

						this.RevOverviewHelper(revoverviewitems);
					}

					lock (m_RevisionOverviewSyncObject)
					{
						eventsReceived(new List<JSONRevisionOverviewElement>(m_revisionoverviewCache.Values));
					}
					return;
				}
				else if (this.ApiVersion >= 2)
				{
					try
					{
						if (m_revisionoverviewCache == null)
						{
							m_revisionoverviewCache = new SortedList<int, JSONRevisionOverviewElement>();
						}

						List<JSONRevisionOverviewElement> overview = new List<JSONRevisionOverviewElement>();

						int runs = 0;
						while (this.m_isForcedLogout == false && !string.IsNullOrEmpty(SessionString))
						{
							int lastckecked;
							// The paging offset is the orderID of the highest cached entry. With
							// entries 1 to 20 cached, the next request asks for
							// offset=20&count=20, and with an empty cache it asks for offset 0.
							lock (m_RevisionOverviewSyncObject)
							{
								if (m_revisionoverviewCache.Count == 0)
								{
									lastckecked = 0;
								}
								else
								{
									lastckecked = m_revisionoverviewCache.Values[m_revisionoverviewCache.Values.Count - 1].orderID;
								}
							}
							int endposition = 20;
							Tuple<bool, List<JSONRevisionOverviewElement>> ot =
							await RevisionOverviewHelper(lastckecked, endposition);
							overview = ot.Item2;
							// Set after every answer, even one that did not parse, so
							// GetRevisionOverviewReceived reports that a request has finished, not
							// that it succeeded.
							m_revisionOverviewDataReceived = true;

							if (ot.Item1 == false)
							{
								return;
							}

							if (overview != null && overview.Count >= 0)
							{
								// A single entry with orderID 0 marks the end of the data. The
								// cache is handed out unchanged and the loop ends.
								if (overview.Count == 1 && overview[0].orderID == 0)
								{
									lock (m_RevisionOverviewSyncObject)
									{
										eventsReceived(new List<JSONRevisionOverviewElement>(m_revisionoverviewCache.Values));
									}
									return;
								}
								// The loop goes on only when every entry of the page was new and
								// the page was full (20 or more). A short page, or a page with an
								// already known orderID, ends the run.
								if (RevOverviewHelper(overview))
								{
									lock (m_RevisionOverviewSyncObject)
									{
										eventsReceived(new List<JSONRevisionOverviewElement>(m_revisionoverviewCache.Values));
									}

									if (overview.Count >= endposition)
									{
										continue;
									}
								}
								return;
							}

							// Only pages that came back null reach this count. After the third
							// null page ConnectionError_Handler marks the box as disconnected, and
							// the next DoWork reconnects.
							runs += 1;
							if (runs > 2)
							{
								ConnectionError_Handler(this, EventArgs.Empty);
								return;
							}
						}
					}
					catch (Exception ex)
					{
						// GetRevisionOverviewAsync is async void: a rethrow here would reach no caller
						// and end the app, so the failure is only logged.
						Project.AppLogging.LogException($"EXOV: revov failed {ex.Message}\n{ex.StackTrace}");
					}
				}
			}
		}

		private bool RevOverviewHelper(List<JSONRevisionOverviewElement> _items)
		{
			// Entries are added in order, with a second key check inside the lock. At the first
			// orderID already present it returns false, leaving earlier entries of the same list
			// in the cache; an empty list returns true.
			foreach (JSONRevisionOverviewElement var in _items)
			{
				if (!m_revisionoverviewCache.ContainsKey(var.orderID))
				{
					lock (m_RevisionOverviewSyncObject)
					{
						if (!m_revisionoverviewCache.ContainsKey(var.orderID))
						{
							m_revisionoverviewCache.Add(var.orderID, var);
						}
					}
				}
				else
				{
					return false;
				}
			}
			return true;
		}

		public List<JSONRevisionOverviewElement> GetRevisionOverviewList()
		{
			// Both getters read from the current revisionDateReceiver, which Reset replaces with a
			// new, empty receiver.
			return revisionDateReceiver.GetOverviewList();
		}

		public List<RevisionHistory> GetRevisionHistoryList()
		{
			return revisionDateReceiver.GetHistoryList();
		}

		public bool GetRevisionOverviewReceived()
		{
			return this.m_revisionOverviewDataReceived;
		}

		/// <summary>
		/// Project name and connection state as one text, e.g. "Box A - connected"; the colour of
		/// the state comes back through BackgroundColor. With showRevision a revision running in
		/// the box gives the revision colour.
		/// </summary>
		public string GetProjectNameAndConnectionStatusAndConnectionColor(out UniColor BackgroundColor, bool showRevision = false)
		{
			string status;
			// The first matching state wins: no server URL, then connected, then certificate
			// failure, timeout, wrong login, IP ban, and plain disconnected last.
			if (string.IsNullOrEmpty(Settings.ServerUrl))
			{
				status = Txt.Get(Text.StatusKeinProjekt);
				BackgroundColor = IrasColors.NoProject;
			}
			else if (IsConnected)
			{
				status = Txt.Get(Text.StatusAktiv);
				BackgroundColor = (showRevision && IsRevsionInBoxActiv) ? IrasColors.ConnectedRev : IrasColors.Connected;
			}
			else
			{
				BackgroundColor = IrasColors.NotConnnected;
				if (IsTrustFailure)
				{
					status = Txt.Get(Text.ZertifikatsFehler);
				}
				else if (IsTimeoutFailure)
				{
					status = Txt.Get(Text.ConTimeout);
				}
				else if (Project.LoginIncorrect)
				{
					status = Txt.Get(Text.LoginIncorrect);
				}
				else if (Project.Banned)
				{
					status = Txt.Get(Text.IPBan);
				}
				else
				{
					status = Txt.Get(Text.StatusGetrennt);
				}
			}
			return Project.ProjectName + " - " + status;
		}

		#region mtc object note

		public async void SetNoteAsync(int _bmz, uint _zone, int _det, string _note, int[] _flags, int _id)
		{
			// The flags are joined with commas and the trailing comma is removed, so {1, 4, 9}
			// becomes "1,4,9" and an empty array sends an empty flags value.
			string flags = "";
			if (_flags.Length > 0)
			{
				for (int i = 0; i < _flags.Length; i++)
				{
					flags = flags + _flags[i] + ",";
				}
				flags = flags.Remove(flags.Length - 1);
			}
			string url = "";
			// An id of 0 leaves out the id parameter. Otherwise both URLs carry the same fields,
			// with the note text sent as Base64 of its UTF-8 bytes and a null note sent like an
			// empty one.
			if (_id != 0)
			{
				url = Settings.BuildApiUrl(SessionString) + "object-note-send/170?id=" + _id +
			"&bmz=" +
			_bmz +
			"&gruppe=" +
			_zone +
			"&melder=" +
			_det +
			"&user=" +
			System.Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Empty)) +
			"&note=" +
			System.Convert.ToBase64String(Encoding.UTF8.GetBytes(_note ?? "")) +
			"&flags=" +
			flags;
			}
			else
			{
				url = Settings.BuildApiUrl(SessionString) + "object-note-send/170?bmz=" + _bmz +
			"&gruppe=" +
			_zone +
			"&melder=" +
			_det +
			"&user=" +
			System.Convert.ToBase64String(Encoding.UTF8.GetBytes(string.Empty)) +
			"&note=" +
			System.Convert.ToBase64String(Encoding.UTF8.GetBytes(_note ?? "")) +
			"&flags=" +
			flags;
			}
			// The answer is not inspected. The local revision data is updated afterwards in any
			// case, with "has note" meaning that _note differs from the empty string.
			await Project.WebAccess.GetAsync(url, AppTimeouts.REQUEST_TIMEOUT, this);
			revisionDateReceiver.UpdateObjectFlags(_bmz, _zone, _det, (_note != String.Empty), _flags);
		}

		public async Task<Note> GetNoteAsync(int _bmz, long _zone, int _det)
		{
			// Asks for the notes of one object. When the answer holds notes, the last one in the
			// list is returned; otherwise a new Note that carries only bmz, gruppe and melder is
			// returned.
			string Url = this.Settings.BuildApiUrl(this.SessionString) + "object-note/170?bmz=" + _bmz
				   + "&gruppe=" + _zone + "&melder=" + _det;
			string Response = await this.Project.WebAccess.GetAsync(Url, AppTimeouts.REV_REQUESTTIMEOUT, this);

			JsonAPIRequestData res = Response.JDeserialize<JsonAPIRequestData>();

			if (res != null)
			{
				if (res.ObjectNote.GetNotes.Count > 0)
				{
					return res.ObjectNote.GetNotes[res.ObjectNote.GetNotes.Count-1];
				}
			}

			Note _n = new Note();
			{
				_n.bmz = _bmz;
				_n.gruppe = _zone;
				_n.melder = _det;
			};
			return _n;
		}
		#endregion mtc

		public bool m_revisionOverviewDataReceived { get; set; }

		#region PUSH
		public bool TextupdateRequest { get; set; }

		public string PushToken
		{
			// Any assignment, even one with the same token, clears _isPushTokenSent, so the next
			// DoWork registers the token again.
			set { 
				m_PushToken = value;
				_isPushTokenSent = false;
			}
			get {
				return m_PushToken;
			}
		}

		public List<ExportOption> ExportoptionsRevision
		{
			get
			{
				return m_ExportoptionsRevision;
			}
		}

		public List<ExportOption> ExportoptionsHistory
		{
			get
			{
				return m_ExportoptionsHistory;
			}
		}

		#endregion

		public bool _boIsWartungsBox
		{
			get
			{
				return _boIsWartungsBox1;
			}

			set
			{
				_boIsWartungsBox1 = value;
			}
		}

		public bool _boIsDownloadManager
		{
			get
			{
				return _boIsDownloadManager1;
			}

			set
			{
				_boIsDownloadManager1 = value;
			}
		}

		public ObjektLizenzen _Lizenzeinfo
		{
			get
			{
				return _Lizenzeinfo1;
			}

			set
			{
				_Lizenzeinfo1 = value;
			}
		}

		public EndState _EndState
		{
			get
			{
				return _EndState1;
			}

			set
			{
				_EndState1 = value;
			}
		}

		public int ApiVersion { get { return API_VERSION; } }

		public IrasProject Project
		{
			get { return _project; }
		}

		public bool FatIsReadable
		{
			get
			{
				return m_FatIsReadable;
			}
		}

		public bool FatIsWritable
		{
			get
			{
				return m_FatIsWritable;
			}
		}

		public bool RevisionIsAllowed
		{
			get
			{
				// From version 2 on, the licence entry under LIZENZOBJEKT/XREVISION must equal
				// XALLOWED. Older versions return the "rev" flag from login as it stands.
				if (ApiVersion >= 2)
				{
					if (_Lizenzeinfo[Constants.LIZENZOBJEKT][Constants.XREVISION] == Constants.XALLOWED)
					{
						return true;
					}
					else
					{
						return false;
					}
				}
				else
				{
					return RevisionIsNotAllowed;
				}
			}
		}

		internal bool RevisionLicenseIsActive
		{
			get
			{
				// Same split as RevisionIsAllowed, but for versions 2 and up it checks the STATUS
				// entry of the licence object.
				if (ApiVersion < 2)
				{
					return RevisionIsNotAllowed;
				}
				if (_Lizenzeinfo[Constants.LIZENZOBJEKT][Constants.STATUS] == Constants.XALLOWED)
				{
					return true;
				}
				return false;
			}
		}

		#region forcedLogout
		/// <summary>
		/// Resets the forced (user) logout. If not reset, forces this serverbox to
		/// reject all further connection creations.
		/// </summary>
		public void ResetForcedLogout()
		{
			m_isForcedLogout = false;
		}
		#endregion forcedLogout
		/// <summary>
		/// Gets or sets the settings. Value must not be null.
		/// </summary>
		/// <value>Server box settings.</value>
		public ServerBoxApiSettings Settings
		{
			get
			{
				// Never returns null. Before settings are assigned, callers get
				// ServerBoxApiSettings.Empty.
				return _settings ?? ServerBoxApiSettings.Empty;
			}
			private set
			{
				// Only a value that differs from the current one is logged and flags the
				// connection for a refresh in the next DoWork.
				if (value != _settings)
				{
					Project.AppLogging.Log("SETTINGS", "AssignNEWSettings");
					m_connectionInitializingOrRefreshing = true;
					_settings = value;
				}
			}
		}

		public string SessionString
		{
			get
			{
				// An empty stored session reads as "INVALID_SESSION", so URLs built after Reset or
				// a failed login carry that text. A stored null is returned as null.
				return m_sessionString != string.Empty ? m_sessionString : "INVALID_SESSION";
			}
			set
			{
				m_sessionString = value;
			}
		}

		public string ServerBoxIdentifier
		{
			get
			{
				return m_serverBoxIdentifier;
			}
		}

		public bool IsConnected
		{
			get
			{
				return m_isConnected;
			}
			private set
			{
				// Only real changes notify, with configuration-changed first and connection-state
				// second. Both reach the all-events consumers on the thread that changed the
				// value.
				if (this.m_isConnected != value)
				{
					this.m_isConnected = value;
					this.SendConfigurationChangedNotification();
					SendConnectionStateChangedNotification();
				}
			}
		}

		public bool IsTrustFailure
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_isTrustFailure;
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				// Like IsConnected, this notifies only when the value changes.
				// GetProjectNameAndConnectionStatusAndConnectionColor shows the certificate error
				// before the timeout error.
				if (m_isTrustFailure != value)
				{
					m_isTrustFailure = value;
					this.SendConfigurationChangedNotification();
					SendConnectionStateChangedNotification();
				}
			}
		}

		public bool IsTimeoutFailure
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_isTimeoutFailure;
			}
			[System.Diagnostics.DebuggerStepThrough]
			set
			{
				if (m_isTimeoutFailure != value)
				{
					m_isTimeoutFailure = value;
					this.SendConfigurationChangedNotification();
					SendConnectionStateChangedNotification();
				}
			}
		}

		public bool IsRevision
		{
			get
			{
				return m_isRevision;
			}
			private set
			{
				m_isRevision = value;
			}
		}

		public bool IsElevatedActivity { get; set; }

		public bool IsRevsionActivity { get; set; }

		public bool IsRevsionInBoxActiv { get; set; }

		public int ErrorCounter
		{
			get
			{
				return _ErrorCounter;
			}
			set
			{
				// A change of value is logged. Any set to 3 or more forces IsConnected to false,
				// so DoWork logs in again on its next pass; Reset writes the field directly to 0,
				// without logging.
				int _last = _ErrorCounter;
				_ErrorCounter = value;

				if (_last != _ErrorCounter)
				{
					Project.AppLogging.Log("CONNECTION", "CNT" + _ErrorCounter);
				}
				if (_ErrorCounter >= 3)
				{
					Project.AppLogging.Log("CONNECTION", "FORCE_RECONNECT");
					IsConnected = false;
				}
			}
		}

		public int TimeoutCounter
		{
			get
			{
				return _TimeoutCounter;
			}
			set
			{
				// The threshold is 5. A value of 4 clears IsTimeoutFailure and 5 sets it, and any
				// setter call can clear it again with a lower value.
				_TimeoutCounter = value;

				if (_TimeoutCounter >= 5)
				{
					IsTimeoutFailure = true;
				}
				else
				{
					IsTimeoutFailure = false;
				}
			}
		}

		/// <summary>
		/// Forces this instance to reconnect. 
		/// Implicitely called on timeout or ban and other
		/// unplanned events. Consider calling explicitely.
		/// </summary>
		public void ForceReconnect()
		{
			// Only marks the box as disconnected. The actual reset and login happen in the next
			// DoWork, unless m_isForcedLogout is set.
			Project.AppLogging.Log("CONNECTION", "Force Reconnect...");
			this.IsConnected = false;
		}

		/// <summary>
		/// Resets the caches and the session string.
		/// </summary>
		public void Reset()
		{
			// Rebuilds the session, the caches, the event request objects and the revision
			// receiver, and sets API_VERSION back to 1. The overview cache is seeded with the
			// stored events, where the first event per OrderID wins.
			if (AndroidLizenz.Default.AppName == Constants.XBMZAPP)
			{
				_isPushTokenSent = false;
			}
			else
			{
				_isPushTokenSent = false;
			}
			this.m_sessionString = string.Empty;
			this.m_HistoryCache = new SortedList<int,ServerBoxHistoryEvent>(new Common.IntComparer());
			lock (m_OverviewSyncObject)
			{
				this.m_overviewCache = new SortedList<int, EventInfo>();
			}
			lock (m_RevisionOverviewSyncObject)
			{
				this.m_revisionoverviewCache = new SortedList<int, JSONRevisionOverviewElement>();
			}
			// Stored events make the overview show something before the first overview page
			// arrives. Each seeded OrderID also moves the offset that GetOverviewItems asks for
			// first.
			foreach (EventInfo var in A.LocalStorage.LoadEvents(_project.BoxIdentifier))
			{
				lock (m_OverviewSyncObject)
				{
					if (!this.m_overviewCache.ContainsKey(var.OrderID))
					{
						this.m_overviewCache.Add(var.OrderID, var);
					}
				}
			}
			this.m_overviewpollingstarted = false;
			this.m_ExportoptionsRevision = new List<ExportOption>();
			this.m_ExportoptionsHistory = new List<ExportOption>();
			this.m_connectionInitializingOrRefreshing = false;

			this.m_LastFbfState = new FbfLedStateChangeEventArgs();
			this.SessionString = string.Empty;
			this.m_requestdFbfState = false;
			this._isRevisionActivity = false;
			this.RevisionIsNotAllowed = false;

			this.m_FatIsReadable = false;
			this.m_FatIsWritable = false;

			this.API_VERSION = 1;

			this._ErrorCounter = 0;

			initRequestEventsForOverview();
			// _alarms only shares the connection-error handler. Its new events are not passed to
			// consumers directly, and DoWork only compares its result with _displayedEvents.
			this._alarms = new RequestEvents(Project, RequestEvents.PRIO_EVENTS_ONLY);
			this._alarms.ConnectionError += ConnectionError_Handler;
			this.revisionDateReceiver = new A.RevisionDateReceiver(this);
			this.revisionDateReceiver.RevisionStateChanged += RevisionStateChanged_Handler;
			this.revisionDateReceiver.RevisionDateChanged += RevisionDateChanged_Handler;
			this.revisionDateReceiver.RevisionOverviewReceived += RevisionOverviewReceived_Handler;

			m_revisionOverviewDataReceived = false;
		}

		/// <summary>
		/// Perform a login call on the serverbox and fetch the session string.
		/// Call within timeout.
		/// </summary>
		public Dictionary<string, string> Login()
		{
			// Runs synchronously on the caller's thread. If a connection is up, it first logs out
			// the old session, then posts the user name and password hash. It applies the answer
			// to the project, the licences, the identifiers, the FBF and right settings, the API
			// version and the export options. A session only counts as connected when the answer
			// has a "session" entry. All exceptions end up disconnected, with an error
			// notification and an empty result.
			Dictionary<string, string> raw_json = new Dictionary<string, string>();
			try
			{
				if (IsConnected == true)
				{
					//logout existing connection and sessions...
					#region HEADER
					string url_out = Settings.BuildApiUrl(SessionString) + "logout?session=" + SessionString;
					#endregion
					Project.AppLogging.Log($"Logout previous session @ {DateTime.Now}");
					Project.WebAccess.Get(url_out, AppTimeouts.REQUEST_TIMEOUT, null);
				}
				SessionString = string.Empty;
				// Within this class the flag is cleared only after a login request has been
				// posted. Once it is set, every call returns an empty dictionary here, without a
				// request.
				if (Project.LoginIncorrect == true)
				{
					return raw_json;
				}

				#region STRINGADDITION

				string url = Settings.BuildApiUrl(SessionString)
										  + "login?lang=" + Txt.CurrentLanguage;
				List<KeyValuePair<string, string>> dic = new List<KeyValuePair<string, string>>
				{
					new KeyValuePair<string, string>("login", Settings.UserName),
					new KeyValuePair<string, string>("password", Settings.PasswordHash)
				};
				Random random = new Random();
				#endregion
				int noncePart1 = random.Next(1);
				int noncePart2 = random.Next(1);
				String LoginNonce = noncePart1.ToString() + "-" + noncePart2.ToString();
				Project.AppLogging.Log($"Call LOGIN @ {DateTime.Now}");
				// A null answer reaches the catch block through the ContainsKey calls below, which
				// ends in the same disconnected state and error notification as a missing session.
				raw_json = Project.WebAccess.Post(url, dic, AppTimeouts.REQUEST_TIMEOUT, this).JDeserialize<Dictionary<string, string>>();
				Project.LoginIncorrect = false;
				Project.Banned = false;
				if (raw_json != null)
				{
					if (raw_json.ContainsKey("AUTH-LOGIN-RESULT"))
					{
						// Both failure answers put a number in "AUTH-LOGIN-NTFCNT": the remaining
						// attempts for "loginInvalid" and the ban time for "banned". A value that
						// is not a number throws and goes to the catch block.
						if (raw_json["AUTH-LOGIN-RESULT"] == "loginInvalid")
						{
							Project.LoginIncorrect = true;
							Project.AttemptsLeft = Convert.ToInt32(raw_json["AUTH-LOGIN-NTFCNT"]);
							SendConnectionStateChangedNotification();
						}
						else if (raw_json["AUTH-LOGIN-RESULT"] == "banned")
						{
							Project.Banned = true;
							Project.BanTime = Convert.ToInt32(raw_json["AUTH-LOGIN-NTFCNT"]);
						}
					}
				}

				Project.AppLogging.Log($"Got LOGIN @ {DateTime.Now}");

				if (raw_json.ContainsKey("LICENSES"))
				{
					// With a "LICENSES" entry the whole licence object is replaced. Without one,
					// selected entries of the current object are set to XERROR instead.
					_Lizenzeinfo = JsonConvert.DeserializeObject<ObjektLizenzen>(raw_json["LICENSES"]);
				}
				else
				{
					_Lizenzeinfo[Constants.XREVISION][Constants.STATUS] = Constants.XERROR;
					_Lizenzeinfo[Constants.XREVISION][Constants.XALLOWED] = Constants.XERROR;
					_Lizenzeinfo[Constants.XRIGHTS][Constants.STATUS] = Constants.XERROR;
					_Lizenzeinfo[Constants.XRIGHTS][Constants.XALLOWED] = Constants.XERROR;
					_Lizenzeinfo[Constants.XOBJECTNOTE][Constants.STATUS] = Constants.XERROR;
					_Lizenzeinfo[Constants.XOBJECTNOTE][Constants.XALLOWED] = Constants.XERROR;
				}

				if (raw_json.ContainsKey("TEST-END-WAR"))
				{
					// An answer that cannot be parsed leaves _EndState null, so it is replaced
					// with fixed fallback values. Without the key, _EndState keeps whatever it
					// held before.
					_EndState = raw_json["TEST-END-WAR"].JDeserialize<Api.EndState>();
					if (_EndState == null)
					{
						_EndState = new Api.EndState
						{
							TestModeEndWith = 90,
							RevisionEndWith = 170
						};
					}
				}

				if (raw_json.ContainsKey("identifier"))
				{
					// The identifier "0" is rewritten before it is compared with
					// Project.BoxIdentifier, so such a box is treated as having a different
					// identifier.
					if (raw_json["identifier"] == "0")
					{
						raw_json["identifier"] = "UNAVAILABLE";
					}
				}

				if (raw_json != null)
				{
					if (raw_json.ContainsKey("session"))
					{
						Project.AppLogging.Log("GET", "login_session_ok");

						if (raw_json.ContainsKey("identifier"))
						{
							// The stored cache is cleared for the BoxIdentifier held before this
							// answer, because _project.UpdateByInfo only runs afterwards. The
							// in-memory overview cache is emptied as well.
							if (Project.BoxIdentifier != raw_json["identifier"])
							{
								A.LocalStorage.ClearBoxCache(Project.BoxIdentifier);

								lock (m_OverviewSyncObject)
								{
									this.m_overviewCache = new SortedList<int, EventInfo>();
								}
							}
						}

						_project.UpdateByInfo(raw_json);
						SessionString = raw_json["session"];
						if (raw_json.ContainsKey("identifier"))
						{
							#region ADDING_ROUT
							if (raw_json.ContainsKey("cfg-rout"))
							{
								Project.AppLogging.Log("GET", "From Project for ROUT " + raw_json["identifier"]);
								int tADD = 0;
								// m_serverBoxIdentifier and the box features are only updated when
								// both "cfg-rout" and "cfg-idle" parse as integers. A missing
								// "cfg-idle" key throws and ends the login in the catch block.
								if (Int32.TryParse(raw_json["cfg-rout"], out tADD))
								{
									Project.AppLogging.Log("GET", "From Project for ROUT BETTER than " + raw_json["cfg-rout"]);
									int tIDLE = 0;
									if (Int32.TryParse(raw_json["cfg-idle"], out tIDLE))
									{
										Project.AppLogging.Log("GET", "From Project for ROUT IS SUCESS " + raw_json["cfg-idle"]);
										m_serverBoxIdentifier = raw_json["identifier"];

										if (raw_json.ContainsKey("maintenance-box"))
										{
											// Only a "status" of "enabled" sets the flag. Any
											// other status leaves it as it was, and since Reset
											// does not touch it, a value from an earlier login
											// stays; only a missing key clears it.
											Dictionary<string, string> maintenance = raw_json["maintenance-box"].JDeserialize<Dictionary<string, string>>();
											if (maintenance.ContainsKey("status"))
											{
												if (maintenance["status"] == "enabled")
												{
													_boIsWartungsBox = true;
												}
											}
										}
										else
										{
											_boIsWartungsBox = false;
										}

										if (raw_json.ContainsKey("download-manager"))
										{
											Dictionary<string, string> download = raw_json["download-manager"].JDeserialize<Dictionary<string, string>>();
											if (download.ContainsKey("status"))
											{
												if (download["status"] == "enabled")
												{
													_boIsDownloadManager = true;
												}
											}
										}
										else
										{
											_boIsDownloadManager = false;
										}

										// When UpdateConfiguration reports a change through its
										// out value, both overview caches are emptied, so the next
										// overview runs start again from offset 0.
										A.LocalStorage.UpdateConfiguration(raw_json["identifier"], tADD, tIDLE, out bool ceh);
										if (ceh == true)
										{
											lock (m_OverviewSyncObject)
											{
												this.m_overviewCache = new SortedList<int, EventInfo>();
											}
											lock (m_RevisionOverviewSyncObject)
											{
												m_revisionoverviewCache = new SortedList<int, JSONRevisionOverviewElement>();
											}
										}
									}
								}
							}
							#endregion ADDING_ROUT
						}

						if (_project.FbfModel != null)
						{
							// With an FBF model present, the board configuration comes from the
							// answer, or from Constants.XBMZDEFBOARDCFG when the answer has none.
							if (raw_json.ContainsKey("board-cfg"))
							{
								Project.AppLogging.Log("LIGHTS", "FBF Config: "+ raw_json["board-cfg"]);
								_project.FbfModel.fbfKonfiguration = raw_json["board-cfg"].JDeserialize<FBFConfig>();
							}
							else
							{
								_project.FbfModel.fbfKonfiguration = Constants.XBMZDEFBOARDCFG.JDeserialize<FBFConfig>();
							}
						}

						if (raw_json.ContainsKey("cpr"))
						{
							Project.AppLogging.Log("GET", "FBF Configuration: " + raw_json["cpr"]);
							RightConfig res0 = raw_json["cpr"].JDeserialize<RightConfig>();
							m_FatIsReadable = res0.isAllowed;
							m_FatIsWritable = res0.isWriteable;
						}
						// The API version is 2 by default. A numeric "api_version" replaces it,
						// and an answer above Constants.XAPI_VERSIONMAX is clamped to that
						// maximum; an answer of "1" switches the whole class back to the version-1
						// paths despite the successful login.
						API_VERSION = 2;

						if (raw_json.ContainsKey("api_version"))
						{
							int VALUE;

							if (Int32.TryParse(raw_json["api_version"], out VALUE))
							{
								Project.AppLogging.Log("GET", "apiversio = ok" + raw_json["api_version"]);
								Project.AppLogging.Log($"API_Version: {VALUE}");

								if (VALUE > Convert.ToInt32(Constants.XAPI_VERSIONMAX))
								{
									API_VERSION = Convert.ToInt32(Constants.XAPI_VERSIONMAX);
								}
								else
								{
									API_VERSION = VALUE;
								}
							}
						}

						if (raw_json.ContainsKey("rev"))
						{
							Project.AppLogging.Log("GET", "FBF Configurationr: " + raw_json["rev"]);
							RightConfig res0 = raw_json["rev"].JDeserialize<RightConfig>();
							RevisionIsNotAllowed = res0.isAllowed;
						}

						m_ExportoptionsRevision = new List<ExportOption>();
						// The one-entry default list stays only when the answer has no format
						// list. A list from the answer replaces it completely, including the
						// default entry.
						m_ExportoptionsRevision.Add(new ExportOption { description = Constants.XDEFAULT, extension = Constants.XEMPTY, type = Constants.XEMPTY, mime = Constants.XEMPTY });
						if (raw_json.ContainsKey("fsk-export-formats"))
						{
							m_ExportoptionsRevision = raw_json["fsk-export-formats"].JDeserialize<List<ExportOption>>();
						}

						m_ExportoptionsHistory = new List<ExportOption>();
						m_ExportoptionsHistory.Add(new ExportOption { description = Constants.XDEFAULT, extension = Constants.XEMPTY, type = Constants.XEMPTY, mime = Constants.XEMPTY });
						if (raw_json.ContainsKey("events-export-formats"))
						{
							m_ExportoptionsHistory = raw_json["events-export-formats"].JDeserialize<List<ExportOption>>();
						}
						// The connection flag is set only after all state above is stored, so
						// consumers reacting to the connection-state notification already see the
						// new session and settings.
						IsConnected = true;
						SendErrorReceived(new IrasBasic.Api.ServerBoxErrorArgs(ErrorCodes.NO_ERROR, ErrorTextConstants.NONE));
					}
					else
					{
						Project.AppLogging.Log("GET", "login_session_bad");
						Project.AppLogging.Log("GET", "login_response_NULL");

						IsConnected = false;
						SendErrorReceived(new IrasBasic.Api.ServerBoxErrorArgs(ErrorCodes.ERROR, ErrorTextConstants.UNKNOWN));
					}
				}
				else
				{
					Project.AppLogging.Log("GET", "login_session_bad");
					Project.AppLogging.Log("GET", "login_response_NULL");

					IsConnected = false;
					SendErrorReceived(new IrasBasic.Api.ServerBoxErrorArgs(ErrorCodes.ERROR, ErrorTextConstants.UNKNOWN));
				}
			}
			catch (Exception ex)
			{
				// Any exception, including missing keys and numbers that cannot be converted,
				// leaves the box disconnected and returns an empty dictionary instead of the
				// partly handled answer.
				Project.AppLogging.Log("GET", ex.Message);

				Project.AppLogging.Log("GET", ex.StackTrace);

				IsConnected = false;
				Project.AppLogging.Log("GET", "login_failed");
				SendErrorReceived(new IrasBasic.Api.ServerBoxErrorArgs(ErrorCodes.ERROR, ErrorTextConstants.UNKNOWN));
				raw_json = new Dictionary<string, string>();
			}
			Project.AppLogging.Log($"Run completed LOGIN @ {DateTime.Now}");
			return raw_json;
		}

		/// <summary>
		/// Performs a logout on the serverbox, invalidating the current
		/// session (if connected)
		/// </summary>
		public void Logout()
		{
			// Only acts while connected. It unregisters the current push token at the box, stores
			// the placeholder token, sets the forced-logout flag that stops DoWork from
			// reconnecting, and marks the box as disconnected.
			if (IsConnected == true)
			{
				#region HEADER
				string url = Settings.BuildApiUrl(SessionString) + "register?key=" + PushToken + "&unregister=true";
				#endregion
				Project.WebAccess.Get(url, AppTimeouts.REQUEST_TIMEOUT, null);
				// The field is written directly rather than through PushToken, so _isPushTokenSent
				// keeps its value.
				m_PushToken = PUSHTOKEN_UNDEF;
				m_isForcedLogout = true;
				Project.AppLogging.Log("CONNECTION", "Regular Logout");

				IsConnected = false;
			}
		}

		#region Cyclical-Event-Handling
		public bool _isPushTokenSent { get; set; }

		/// <summary>
		/// Call this cyclically. This function must not block for a long or unlimited timeout.
		/// </summary>
		public async void DoWork()
		{
			// Reconnects first when needed, using a synchronous Login. It then registers the push
			// token, polls both event requests and, on request, the revision receiver and the FBF
			// state, and finally forwards a pending text update. The await on SendTokenAsync
			// delays the event polling of this pass until the token request ends.
			bool tLevelInfo = false;

			if (IsConnected == false || m_connectionInitializingOrRefreshing == true)
			{
				if (m_isForcedLogout == false)
				{
					// Set to false before Reset so the disconnected state is notified even when
					// only the settings changed; the setter only notifies on a real change.
					IsConnected = false;

					Project.AppLogging.Log("CONNECTION", "Connection ResetDO");
					this.Reset();

					if (!m_overviewpollingchanged || m_overviewpolllingmode != Help.GetPlattformOs())
					{
						m_overviewpolllingmode = Help.GetPlattformOs();
						m_overviewpollingchanged = true;
						SendConfigurationChangedNotification();
					}

					Login();
					m_connectionInitializingOrRefreshing = false;

					if (!IsConnected)
					{
						// After a failed login the net error counter in Help goes back to 0, and
						// the rest of this pass is skipped by the IsConnected check below.
						Help.SetNetErrorCounter(0);
					}

					if (IsConnected)
					{
						// Level infos are requested only on the pass that has just logged in, and
						// again later when DoWork rebuilds _displayedEvents.
						tLevelInfo = true;
					}
				}
			}

			if (IsConnected == false)
			{
				return;
			}

			// A token is registered when it differs from the last sent one or has not been
			// confirmed yet. It must not be Constants.XEMPTY, must not be empty and must be longer
			// than 10 characters, and only a true result from SendTokenAsync records it as sent.
			if (m_oldPushToken != m_PushToken || this._isPushTokenSent == false)
			{
				if (PushToken != m_oldPushToken || _isPushTokenSent == false)
				{
					if (PushToken != Constants.XEMPTY)
					{
						if (!string.IsNullOrEmpty(m_PushToken) && m_PushToken.Length > 10)
						{
							Project.AppLogging.Log("SEND", "SENDING PUSHTOKEN");

							bool tokenSent = await SendTokenAsync(m_PushToken);

							if (tokenSent)
							{
								m_oldPushToken = m_PushToken;
								this._isPushTokenSent = true;
							}
						}
					}
				}
			}
			if (PushToken == Constants.XEMPTY)
			{
				this._isPushTokenSent = false;
			}

			#region REQUEST EVENTS
			if (tLevelInfo == true)
			{
				this._displayedEvents.RequestLevelInfos();
			}

			// Both request objects are polled on every connected pass. _alarms is checked below
			// only once its work state reports that it has finished.
			this._displayedEvents.RequestNewEvents2();
			this._alarms.RequestNewEvents2();

			if (_isRevisionActivity || this.IsRevsionInBoxActiv)
			{
				revisionDateReceiver.Poll();
			}

			if (this._alarms.Workstate == RequestEvents.workstate_e.has_finished)
			{
				// When PresentEventAnalyzer finds changed events, _displayedEvents is replaced by
				// a new object with fresh handlers and an empty event details cache, and level
				// infos are requested again.
				if (Analyze.PresentEventAnalyzer.GetChangedEvents(this, _alarms, _displayedEvents, _displayedEvents.LastKnownEventID).Count > 0)
				{
					Project.AppLogging.Log($"Reinitializing _alarms:{_alarms} _displayedEvents:{_displayedEvents}");
					this.initRequestEventsForOverview();
					this._displayedEvents.RequestLevelInfos();
				}

				// Setting _alarms back to idle means the comparison runs once per finished _alarms
				// request, not on every DoWork pass.
				this._alarms.Workstate = RequestEvents.workstate_e.has_idle;
			}
			#endregion REQUEST EVENTS

			if (m_requestdFbfState == true)
			{
				RequestFbfState();
			}

			if (this.TextupdateRequest == true)
			{
				SendTextUpdateReceived();
				this.TextupdateRequest = false;
			}
		}

		/// <summary>
		/// Adds a callback which is called when new events are received.
		/// </summary>
		/// <param name="consumer">Consumer object requesting the events.</param>
		public void AddNewEventsReceivedConsumer(IIrasApiNewEventsReceivedConsumer consumer)
		{
			// A consumer already in the list is not added again, so it gets each notification
			// once. ClearAllNewEventsReceivedConsumers removes every entry.
			lock (m_NewEventConsumerLock)
			{
				if (!m_newEventConsumerList.Contains(consumer))
				{
					m_newEventConsumerList.Add(consumer);
				}
			}
		}

		public void ClearAllNewEventsReceivedConsumers()
		{
			lock (m_NewEventConsumerLock)
			{
				m_newEventConsumerList.Clear();
			}
		}

		public void AddCompleteEventConsumer(IIrasApiAllEventsConsumer consumer)
		{
			// All-events consumers get new events as well as the configuration, connection, error,
			// revision and text notifications. Duplicates are ignored here too.
			lock (m_AllEventsConsumerLock)
			{
				if (!m_allEventsConsumerList.Contains(consumer))
				{
					m_allEventsConsumerList.Add(consumer);
				}
			}
		}

		/// <summary>
		/// Gets or sets the fbf update consumer.
		/// </summary>
		/// <value>The fbf update consumer.</value>
		public IIrasApiFbfUpdateConsumer FbfUpdateConsumer
		{
			get
			{
				return m_FbfUpdateConsumer;
			}

			set
			{
				// Only one FBF consumer exists. Assigning a new one, or null, replaces the
				// previous one.
				if (m_FbfUpdateConsumer != value)
				{
					m_FbfUpdateConsumer = value;
				}
			}
		}

		#endregion

		private List<ServerBoxOverviewElement> ExecuteOverviewRequest(int offset, int count)
		{
			#region HEADER
			// One synchronous overview page. It returns null when the JSON does not parse, when
			// ServerConnection is 0, or when the parse flag is false, and GetOverviewItems counts
			// every null as a failed attempt.
			string url = Settings.BuildApiUrl(SessionString) + "overview?offset=" + offset + "&count=" + count;
			#endregion
			string rawjson = Project.WebAccess.Get(url, AppTimeouts.REQUEST_TIMEOUT, this);

			bool flagOverview = false;
			JsonAPIRequestData res = rawjson.JDeserialize<JsonAPIRequestData>(out flagOverview);
			if (res != null && (uint)res.ServerConnection > 0 && flagOverview)
			{
				return res.overview;
			}
			return null;
		}

		private bool AppendOverviewEvents(List<ServerBoxOverviewElement> overviewEv)
		{
			bool result = false;
			// Every element is converted and stored locally whenever m_serverBoxIdentifier is not
			// empty, even when it is already cached. Unlike RevOverviewHelper, duplicates do not
			// stop the loop; the result is true if at least one new OrderID was added.
			foreach (ServerBoxOverviewElement var in overviewEv)
			{
				EventInfoDetail conv = new EventInfoDetail(var);
				Project.AppLogging.Log(string.Format("Overview from Fbf-BOX: {0}", conv.ToString()));
				if (m_serverBoxIdentifier != String.Empty)
				{
					A.LocalStorage.StoreEvent(m_serverBoxIdentifier, conv);
				}
				if (!m_overviewCache.ContainsKey(var.orderID))
				{
					lock (m_OverviewSyncObject)
					{
						if (!m_overviewCache.ContainsKey(var.orderID))
						{
							m_overviewCache.Add(var.orderID, conv);
							result = true;
						}
					}
				}
			}
			return result;
		}

		public SortedList<int, EventInfo> OverViewCache
		{
			get
			{
				// Returns a copy made under the lock, so callers can enumerate it while paging
				// adds entries.
				lock (m_OverviewSyncObject)
				{
					return new SortedList<int, EventInfo>(m_overviewCache);
				}
			}
		}

		public List<EventInfo> GetOverviewItemCache()
		{
			// Copies the cache without taking m_OverviewSyncObject, unlike OverViewCache.
			if (m_overviewCache != null)
			{
				return new List<EventInfo>(m_overviewCache.Values);
			}
			else
			{
				return new List<EventInfo>();
			}
		}

		public void GetOverviewItems(Action<List<EventInfo>> eventsReceived)
		{
			// The cached entries go to the callback first. A fetch only starts when connected and
			// no other overview run is in progress, and the callback may then be called again with
			// larger snapshots.
			if ((m_overviewCache != null) && m_overviewCache.Count > 0)
			{
				lock (m_OverviewSyncObject)
				{
					eventsReceived(new List<EventInfo>(m_overviewCache.Values));
				}
			}

			if (this.IsConnected)
			{
				lock (m_ConnectSyncObject)
				{
					if (m_overviewpollingstarted)
					{
						return;
					}

					m_overviewpollingstarted = true;
				}

				if (API_VERSION < 2)
				{
					#region HEADER
					// Versions below 2 get a single page of 30. The stored events are deleted, the
					// entries are numbered 1..n by position, and the cache is replaced before the
					// callback receives it.
					string url = Settings.BuildApiUrl(SessionString) + "overview?offset=0&count=30";
					#endregion
					string rawjson = Project.WebAccess.Get(url, AppTimeouts.REQUEST_TIMEOUT, this);

					List<ServerBoxOverviewElement> overview = null;
					JsonAPIRequestData res = rawjson.JDeserialize<JsonAPIRequestData>();
					if (res != null)
					{
						overview = res.overview;
					}

					m_overviewCache = new SortedList<int, EventInfo>();
					if (overview != null)
					{
						A.LocalStorage.DeleteEvents(m_serverBoxIdentifier);
						for (int i = 0; i < overview.Count; i++)
						{
							overview[i].orderID = i + 1;
						}
						AppendOverviewEvents(overview);
					}

					m_overviewpollingstarted = false;

					lock (m_OverviewSyncObject)
					{
						eventsReceived(new List<EventInfo>(m_overviewCache.Values));
					}
					Project.AlarmModel.StartMediaCaching();
					return;
				}

				if (API_VERSION >= 2)
				{
					try
					{
						if (m_overviewCache == null)
						{
							m_overviewCache = new SortedList<int, EventInfo>();
						}
						List<ServerBoxOverviewElement> overview = null;
						bool bDone = false;
						int count = 0;
						while (!bDone && !m_isForcedLogout && !string.IsNullOrEmpty(SessionString))
						{
							// Version 2 and up pages in steps of 30, starting at 0 for an empty
							// cache and otherwise at the OrderID of the last cached entry.
							if (m_overviewCache.Count == 0)
							{
								overview = ExecuteOverviewRequest(0, 30);
							}
							else
							{
								overview = ExecuteOverviewRequest(m_overviewCache.Values[m_overviewCache.Values.Count - 1].OrderID, 30);
							}

							if (overview != null)
							{
								// A single element with orderID 0 marks the end. The callback gets
								// the cache and the loop stops.
								if (overview.Count == 1 && overview[0].orderID == 0)
								{
									bDone = true;
									m_overviewpollingstarted = false;
									lock (m_OverviewSyncObject)
									{
										eventsReceived(new List<EventInfo>(m_overviewCache.Values));
									}

									break;
								}

								// Any page that adds at least one new entry fetches the next page,
								// whatever its size. Only a page with nothing new, the end marker
								// or the failure limit stops the run.
								if (AppendOverviewEvents(overview))
								{
									lock (m_OverviewSyncObject)
									{
										eventsReceived(new List<EventInfo>(m_overviewCache.Values));
									}
									continue;
								}

								bDone = true;
								m_overviewpollingstarted = false;
								break;
							}

							// Only null pages are counted. The sixth one makes the count exceed 5,
							// and the run stops without reporting a connection error.
							count = count + 1;
							if (count > 5)
							{
								bDone = true;
								m_overviewpollingstarted = false;
								break;
							}
						}
						m_overviewpollingstarted = false;
						// Media caching starts after every version-2 run, whether it ended
						// normally or by the failure limit.
						Project.AlarmModel.StartMediaCaching();
					}
					catch (Exception ex)
					{
						Project.AppLogging.Log($"EXOV: overview {ex.Message}\n{ex.StackTrace}");
						// The flag is cleared before rethrowing, so a later call can start a new
						// run even after this one failed.
						m_overviewpollingstarted = false;
						throw;
					}
				}
			}
		}

		private void initRequestEventsForOverview()
		{
			Project.AppLogging.Log("init event requests");
			// Creates a new RequestEvents for the displayed events and attaches the new-events,
			// layer-change and connection-error handlers. It also empties the event details cache
			// and clears a pending text update, so both start fresh with each new object.
			this._displayedEvents = new RequestEvents(Project);
			this._displayedEvents.NewEvents += alarmAlert_StatusChanged;
			this._displayedEvents.ConfigurationChanged += EventlayerChanged_Handler;
			this._displayedEvents.ConnectionError += ConnectionError_Handler;
			this.m_eventDetailsCache = new Dictionary<int, EventInfoDetail>();
			this.TextupdateRequest = false;
		}

		public List<ServerBoxCountedLevelEvent> GetLevelInfos()
		{
			return _displayedEvents.LevelInfos;
		}

		public Dictionary<int, List<EventInfo>> GetCurrentEvents()
		{
			// Runs under the lock of the request object and returns clones of every EventInfo, so
			// callers can change the result without touching the live events.
			lock (_displayedEvents.SyncCurrentEvents)
			{
				if (_displayedEvents.CurrentEvents == null)
				{
					return new Dictionary<int, List<EventInfo>>();
				}

				Dictionary<int, List<EventInfo>> result = new Dictionary<int, List<EventInfo>>();

				foreach (int key in _displayedEvents.CurrentEvents.Keys)
				{
					List<EventInfo> actEvents = new List<EventInfo>(_displayedEvents.CurrentEvents[key].Select(x => (EventInfo)x.Clone()));

					result.Add(key, actEvents);
				}

				return result;
			}
		}

		public List<EventLayer> GetEventLayerDefinitions()
		{
			// The list is copied under the same lock; the EventLayer objects themselves are
			// shared.
			lock (_displayedEvents.SyncCurrentEvents)
			{
				if (_displayedEvents.EventLayerDefinitions == null)
				{
					return new List<EventLayer>();
				}
				return new List<EventLayer>(_displayedEvents.EventLayerDefinitions);
			}
		}

		public JSONEventDetails GetEventDetails(int eventId)
		{
			#region HEADER
			// Synchronous request for the details of one event. Server types below
			// FDAP_EV_TYPEN_LAST are mapped onto ServerBoxEventTypes_e, and higher values are left
			// as received.
			string url = Settings.BuildApiUrl(SessionString) + "object/" + eventId;
			#endregion
			string rawjson = Project.WebAccess.Get(url, AppTimeouts.INLETRESPONSE_TIMEOUT, this);
			JSONEventDetails res = null;

			JsonAPIRequestData response = rawjson.JDeserialize<JsonAPIRequestData>();
			if (response != null)
			{
				if (response.detailsForEvent.typ < (int)FDAP_EV_TYPEN.FDAP_EV_TYPEN_LAST)
				{
					switch ((FDAP_EV_TYPEN)response.detailsForEvent.typ)
					{
						case FDAP_EV_TYPEN.FDA221_MK:
						case FDAP_EV_TYPEN.FDA221_ELA_MK:
							response.detailsForEvent.typ = (ushort)ServerBoxEventTypes_e.EVT_BMZ;
							break;
						case FDAP_EV_TYPEN.FDA221_ELA:
						case FDAP_EV_TYPEN.FDA221_WINTER:
							response.detailsForEvent.typ = (ushort)ServerBoxEventTypes_e.EVT_ELA;
							break;
						case FDAP_EV_TYPEN.FDA221_LINE:
							// For line events the melder field carries the event type. It is
							// parsed into typ, and melder is then cleared.
							ushort ty = (ushort)ServerBoxEventTypes_e.EVT_SG;
							ushort.TryParse($"{response.detailsForEvent.melder}", out ty);
							response.detailsForEvent.typ = ty;
							response.detailsForEvent.melder = Constants.XEMPTY;
							break;
						default:
							response.detailsForEvent.typ = (ushort)ServerBoxEventTypes_e.EVT_SG;
							break;
					}
				}
				res = response.detailsForEvent;
			}

			return res;
		}

		/// <summary>
		/// Query the cache for event details. Returns true if details
		/// of an individual event were retrieved at least once, and therefore
		/// there is an EventInfoDetail object available from GetEventInfoDetail.
		/// </summary>
		/// <returns><c>true</c>, if event info detail was cached, <c>false</c> otherwise.</returns>
		/// <param name="ev">Event for which to check existence in cache.</param>
		public bool IsEventInfoDetailCached(EventInfo ev)
		{
			lock (m_EventDetailsSyncObject)
			{
				// Event id 0 always counts as cached, because GetEventInfoDetail answers it
				// without a server request.
				if (ev.EventId == ServerBoxApi.UNKNOWN_EVENT_ID)
				{
					return true;
				}
				else if (m_eventDetailsCache.ContainsKey(ev.EventId))
				{
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Returns an EventInfoDetail object which contains details on an individual
		/// event. Implicitely starts an EventDetailsRequest if details for the individual
		/// event are not yet cached.
		/// </summary>
		/// <returns>The event info detail.</returns>
		/// <param name="ev">Event for which to get details.</param>
		public EventInfoDetail GetEventInfoDetail(EventInfo ev)
		{
			// The detail request runs inside m_EventDetailsSyncObject, so concurrent lookups wait
			// for it. A failed request caches a plain EventInfoDetail built from the event, and
			// the id is not asked for again until the cache is replaced.
			lock (m_EventDetailsSyncObject)
			{
				if (ev.EventId == ServerBoxApi.UNKNOWN_EVENT_ID)
				{
					return new EventInfoDetail(ev);
				}

				if (m_eventDetailsCache == null)
				{
					m_eventDetailsCache = new Dictionary<int, EventInfoDetail>();
				}

				EventInfoDetail extendedEv = null;
				if (m_eventDetailsCache.ContainsKey(ev.EventId))
				{
					extendedEv = m_eventDetailsCache[ev.EventId];
				}
				else
				{
					JSONEventDetails oneEvent = GetEventDetails(ev.EventId);
					if (oneEvent != null)
					{
						extendedEv = new EventInfoDetail(oneEvent, this, ev);
						//force reload of low detail event info
						if (ApiVersion < 2)
						{
							// For versions below 2 the passed-in event itself gets BMZ, Gruppe,
							// Melder and Typ from the details, so callers see these values change
							// on their object.
							ev.BMZ = extendedEv.BMZ;
							ev.Gruppe = extendedEv.Gruppe;
							ev.Melder = extendedEv.Melder;
							ev.Typ = extendedEv.Typ;
						}
					}
					else
					{
						extendedEv = new EventInfoDetail(ev);
					}
				}

				if (!m_eventDetailsCache.ContainsKey(ev.EventId))
				{
					m_eventDetailsCache.Add(ev.EventId, extendedEv);
					// Adding the 101st entry removes the key that the dictionary lists first,
					// which keeps the cache at 100 entries.
					if (m_eventDetailsCache.Keys.Count > 100)
					{
						m_eventDetailsCache.Remove(m_eventDetailsCache.Keys.ElementAt(0));
					}
				}

				return extendedEv;
			}
		}

		public List<EventInfoDetail> GetEventDetailsObject(int BMZNr, long GruppenNr, int MelderNr)
		{
			lock (m_EventDetailsSyncObject)
			{
				// Searches only details already cached through GetEventInfoDetail and sends no
				// request; an object never looked up yields an empty list.
				return m_eventDetailsCache.Values.Where(
					p => (p.BMZ == BMZNr) && (p.Gruppe == GruppenNr) && (p.Melder == MelderNr)).ToList();
			}
		}

		public void StartRevisionActivity()
		{
			_isRevisionActivity = true;
		}

		public void StopRevisionActivity()
		{
			_isRevisionActivity = false;
		}

		#region revisionHandling
		/// <summary>
		/// Helper function to send commands to the serverbox API.
		/// </summary>
		/// <returns>True on successful update, false on erroneous.</returns>
		/// <param name="_name">Name of key to change.</param>
		/// <param name="_value">Value to send with command.</param>
		public async Task<bool> ExecuteCommand(string _name, string _value, Dictionary<String, String> _params)
		{
			// The command is serialized with Newtonsoft.Json and posted as the form value
			// "message=<json>" to the revision endpoint. The result is whatever PostJson reports.
			string json = JsonConvert.SerializeObject(new Command { name = _name, value = _value, @param = _params });

			if (json != string.Empty)
			{
				string data = $"message={json}";

				string url = Settings.BuildApiUrl(SessionString) + "revision";
				Project.AppLogging.Log($"Exec CMD"+data);

				return await this.Project.WebAccess.PostJson(url, data, AppTimeouts.INLETRESPONSE_TIMEOUT, this);
			}
			else
			{
				return false;
			}
		}

		public RevisionState GetRevisionState()
		{
			return this.revisionDateReceiver.State;
		}

		public uint GetRevisionID()
		{
			return revisionDateReceiver.RevisionId;
		}

		public bool GetRevisionDataReceived()
		{
			return revisionDateReceiver.DataReceived;
		}

		public List<JSONRevisionEvent> GetCurrentRevisionEvents()
		{
			return new List<JSONRevisionEvent>(revisionDateReceiver.CurrentEvents);
		}

		public Task<string> StartRevisionAsync()
		{
			// These three calls return the raw answer text of the request. Any parsing is left to
			// the caller.
			String _url = Settings.BuildApiUrl(SessionString) + "170/start";
			return Project.WebAccess.GetAsync(_url, AppTimeouts.REVISION_TIMEOUT, this);
		}

		public Task<string> StopRevisionAsync()
		{
			String _url = Settings.BuildApiUrl(SessionString) + "170/stop";
			return Project.WebAccess.GetAsync(_url, AppTimeouts.REVISION_TIMEOUT, this);
		}

		public Task<string> ContinueRevisionAsync()
		{
			String _url = Settings.BuildApiUrl(SessionString) + "170/continue";
			return Project.WebAccess.GetAsync(_url, AppTimeouts.REVISION_TIMEOUT, this);
		}

		public bool boGruppeImTestMode()
		{
			bool result = false;
			// True as soon as any entry of the receiver's revision overview list has
			// boTestModeAktiv set, and false for an empty list.
			foreach (JSONRevisionOverviewElement var in GetRevisionOverviewList())
			{
				if (var.boTestModeAktiv == true)
				{
					result = true;
					break;
				}
			}

			return result;
		}

		public bool bo5SekundenAnzeigeSperreAktiv()
		{
			bool result = false;
			// Same scan as boGruppeImTestMode, but on boInTestModeGeschaltetErwarteBestaetigung.
			foreach (JSONRevisionOverviewElement var in GetRevisionOverviewList())
			{
				if (var.boInTestModeGeschaltetErwarteBestaetigung == true)
				{
					result = true;
					break;
				}
			}

			return result;
		}

		public string GetRevisionExportURL(String _format, ExportFilter filter, int _id)
		{
			string querySection = string.Empty;

			// The filter is JSON, escaped with Uri.EscapeUriString. Without a filter, no filter
			// parameter is appended.
			if (filter != null)
			{
				querySection = System.Uri.EscapeUriString(JsonConvert.SerializeObject(filter));
			}

			return Settings.BuildRevExportApiUrl(SessionString, ApiVersion) + "expo/exportWarningPlans?format=" + _format
				 + "&id=" + _id + ( (querySection != string.Empty) ? "&filter=" + querySection : string.Empty);
		}

		public bool RevisionContainsObject(int _bmz, uint _gruppe, int _det)
		{
			return this.revisionDateReceiver.ContainsObject(_bmz, _gruppe, _det);
		}

		public RevisionRequestResult GetRevisionData(int startEventId, int count)
		{
			// This overload maps no event types. When the answer does not parse, it returns empty
			// data with mode 0, while the range overload uses 1.
			string url = this.Settings.BuildApiUrl(this.SessionString) + "revision?count=" + count + "&start=" + startEventId +  "&dir=ASC";
			string rawjson = this.Project.WebAccess.Get(url, AppTimeouts.INLETRESPONSE_TIMEOUT, this);
			var res = rawjson.JDeserialize<JsonAPIRequestData>();

			if (res != null)
			{
				return new RevisionRequestResult(res.revision, res.revisionState.RevisionMode);
			}
			else
			{
				return new RevisionRequestResult(new JSONRevisionRequestData(),0);
			}
		}

		public RevisionRequestResult GetRevisionData(int fromID, int toID, int count, int _revid)
		{
			string url;
			// An id of 0 leaves out the id parameter. Both URLs ask for ascending order between
			// fromID and toID.
			if (_revid != 0)
			{
				url = this.Settings.BuildApiUrl(this.SessionString) + "revision?count=" + count
				+ "&start=" + fromID + "&end=" + toID + "&id=" + _revid + ""
				+ "&dir=ASC";
			}
			else
			{
				url = this.Settings.BuildApiUrl(this.SessionString) + "revision?count=" + count
				+ "&start=" + fromID + "&end=" + toID + ""
				+ "&dir=ASC";
			}

			string rawjson = this.Project.WebAccess.Get(url, AppTimeouts.INLETRESPONSE_TIMEOUT, this);
			var res = rawjson.JDeserialize<JsonAPIRequestData>();
			if (res != null)
			{
				foreach (var events in res.revision.revItems)
				{
					if (events.typ < (int)FDAP_EV_TYPEN.FDAP_EV_TYPEN_LAST)
					{
						switch ((FDAP_EV_TYPEN)events.typ)
						{
							case FDAP_EV_TYPEN.FDA221_MK:
							case FDAP_EV_TYPEN.FDA221_ELA_MK:
								events.typ = (ushort)ServerBoxEventTypes_e.EVT_BMZ;
								break;
							case FDAP_EV_TYPEN.FDA221_ELA:
							case FDAP_EV_TYPEN.FDA221_WINTER:
								events.typ = (ushort)ServerBoxEventTypes_e.EVT_ELA;
								break;
							// For line events the detector number becomes the type and the
							// detector is set to 0; melder 12, for example, gives typ 12 and
							// melder 0. The test mode entries below use the same mapping on TType
							// and TDetector.
							case FDAP_EV_TYPEN.FDA221_LINE:
								events.typ = (ushort)events.melder;
								events.melder = 0;
								break;
							default:
								events.typ = (ushort)ServerBoxEventTypes_e.EVT_SG;
								break;
						}
					}
				}

				foreach (var eventsTest in res.revision.revTestMode)
				{
					if (eventsTest.TType < (int)FDAP_EV_TYPEN.FDAP_EV_TYPEN_LAST)
					{
						switch ((FDAP_EV_TYPEN)eventsTest.TType)
						{
							case FDAP_EV_TYPEN.FDA221_MK:
							case FDAP_EV_TYPEN.FDA221_ELA_MK:
								eventsTest.TType = (ushort)ServerBoxEventTypes_e.EVT_BMZ;
								break;
							case FDAP_EV_TYPEN.FDA221_ELA:
							case FDAP_EV_TYPEN.FDA221_WINTER:
								eventsTest.TType = (ushort)ServerBoxEventTypes_e.EVT_ELA;
								break;
							case FDAP_EV_TYPEN.FDA221_LINE:
								eventsTest.TType = (ushort)eventsTest.TDetector;
								eventsTest.TDetector = 0;
								break;
							default:
								eventsTest.TType = (ushort)ServerBoxEventTypes_e.EVT_SG;
								break;
						}
					}
				}
			}

			if (res != null)
			{
				return new RevisionRequestResult(res.revision, res.revisionState.RevisionMode);
			}
			else
			{
				return new RevisionRequestResult(new JSONRevisionRequestData(), 1);
			}
		}

		public List<RevisionHistory> GetRevisionHistory()
		{
			// Returns the revision history list from the answer, or an empty list when the answer
			// does not parse.
			string url = this.Settings.BuildApiUrl(this.SessionString) + "revhistory";
			var res = this.Project.WebAccess.Get(url, AppTimeouts.REQUEST_TIMEOUT, this).JDeserialize<JsonAPIRequestData>();

			if (res != null)
			{
				return res.revisionHistory;
			}
			else
			{
				return new List<RevisionHistory>();
			}
		}

		public RevisionRequestType_e Requesttype
		{
			get
			{
				return revisionDateReceiver.RequestType;
			}
		}

		public int RevsionPollID
		{
			get
			{
				return this.revisionDateReceiver.PollId;
			}
		}

		public void SetRevisionPollMode(RevisionRequestType_e _mode, int _pollid)
		{
			// Changes how the current revisionDateReceiver polls. Reset replaces the receiver, so
			// the mode has to be set again after a reconnect.
			this.revisionDateReceiver.SetPollMode(_mode, _pollid);
		}

		#endregion revisionHandling
		#region ELEVATEDFBFMODE
		/// <summary>
		/// After this call, DoWork-Calls will do LED update calls.
		/// </summary>
		public void StartElevatedFBFActivity()
		{
			m_requestdFbfState = true;
		}

		/// <summary>
		/// After this call, DoWork-Calls will only call update via GetAlarms.
		/// </summary>
		public void StopElevatedFBFActivity()
		{
			m_requestdFbfState = false;
		}

		/// <summary>
		/// Gets the fat key for a given button.
		/// </summary>
		/// <returns>Corresponding fat key.</returns>
		/// <param name="b">Button in Fbf Panel.</param>
		private int GetKeyValueFor(FBFCellID_e b)
		{
			// Maps panel cells to key codes. Cells without a mapping return 0, and SendFbfKeyPress
			// sends nothing for them.
			switch (b)
			{
				case FBFCellID_e.FBF_LF_UEAUS:
					return 7;
				case FBFCellID_e.FBF_LF_LAUS:
					return 6;
				case FBFCellID_e.FBF_LT_BSTOP:
					return 3;
				case FBFCellID_e.FBF_LT_AKSTOP:
					return 2;
				case FBFCellID_e.FBF_LT_BMRS:
					return 4;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Maps FAT keys to integer values
		/// </summary>
		/// <returns>The value for fat key.</returns>
		/// <param name="b">Fat key object.</param>
		private int GetValueForFatKey(FatKey b)
		{
			// FatKey.UEAB maps to 7 and every other key to 6. Because the result is never 0,
			// SendFatKeyPress always sends a request.
			if (b == FatKey.UEAB)
			{
				return 7;
			}

			return 6;
		}

		/// <summary>
		/// Sends a key press using resource API.
		/// </summary>
		/// <param name="key">Key.</param>
		public void SendFbfKeyPress(FBFCellID_e key)
		{
			Common.Do(() =>
			{
				// A single press of the mapped key is sent as a GET request through Common.Do; the
				// answer is not read.
				int keyValue = GetKeyValueFor(key);
				if (keyValue != 0)
				{
					string url = Settings.BuildApiUrl(SessionString) + "resource/fbf-key";
					string data = "key=" + keyValue + "&press=1";
					Project.WebAccess.Get(url + "?" + data, AppTimeouts.REQUEST_TIMEOUT, this);
				}
			});
		}

		/// <summary>
		/// Sends a fat key press using resource API.
		/// </summary>
		/// <param name="key">Key.</param>
		public void SendFatKeyPress(FatKey key)
		{
			Common.Do(() =>
			{
				int keyValue = GetValueForFatKey(key);
				if (keyValue != 0)
				{
					string url = Settings.BuildApiUrl(SessionString) + "resource/fat-key";
					string data = "key=" + keyValue + "&press=1";
					Project.WebAccess.Get(url + "?" + data, AppTimeouts.REQUEST_TIMEOUT, this);
				}
			});
		}
		#region Request Loop FBF
		/// <summary>
		/// Requests the FBF state once.
		/// </summary>
		private void RequestFbfState()
		{
			#region MAIL21
			// Needs both a BUTTON and a LED list in the answer. The LED cells and the button ids
			// update the matching flags of m_LastFbfState, and the consumer is called on every
			// such answer.
			String url = this.Settings.BuildReactionApiUrl(SessionString) + "app/actors";
			ServerBoxFbfState raw_result = this.Project.WebAccess.Get(url, AppTimeouts.REQUEST_TIMEOUT, this).JDeserialize<ServerBoxFbfState>();
			if (raw_result != null)
			{
				if (raw_result.BUTTON != null && raw_result.LED != null)
				{
					List<FbfLedState> lstLedResult = raw_result.LED;
					bool bAnyChange = false;
					foreach (var data in lstLedResult)
					{
						FBFCellID_e myCellId = (FBFCellID_e)data.id;
						switch (myCellId)
						{
							case FBFCellID_e.FBF_LF_UEAUS:
								if (m_LastFbfState.IsLedUeAusgeloest != Convert.ToBoolean(data.LedOn))
								{
									m_LastFbfState.IsLedUeAusgeloest = Convert.ToBoolean(data.LedOn);
									bAnyChange = true;
								}
								break;
							case FBFCellID_e.FBF_LF_LAUS:
								if (m_LastFbfState.IsLedLoeschanlageAusgelöst != Convert.ToBoolean(data.LedOn))
								{
									m_LastFbfState.IsLedLoeschanlageAusgelöst = Convert.ToBoolean(data.LedOn);
									bAnyChange = true;
								}
								break;
							case FBFCellID_e.FBF_LT_BSTOP:
								if (m_LastFbfState.IsLedBrandfallsteuerungAb != Convert.ToBoolean(data.LedOn))
								{
									m_LastFbfState.IsLedBrandfallsteuerungAb = Convert.ToBoolean(data.LedOn);
									bAnyChange = true;
								}
								break;
							case FBFCellID_e.FBF_LT_AKSTOP:
								if (m_LastFbfState.IsLedAkkustischeSignaleAb != Convert.ToBoolean(data.LedOn))
								{
									m_LastFbfState.IsLedAkkustischeSignaleAb = Convert.ToBoolean(data.LedOn);
									bAnyChange = true;
								}
								break;
							case FBFCellID_e.FBF_LT_BMRS:
								if (m_LastFbfState.IsLedRuecksetzen != Convert.ToBoolean(data.LedOn))
								{
									m_LastFbfState.IsLedRuecksetzen = Convert.ToBoolean(data.LedOn);
									bAnyChange = true;
								}
								break;
							case FBFCellID_e.FBF_LT_UEAB:
								if (m_LastFbfState.IsLedUeAb != Convert.ToBoolean(data.LedOn))
								{
									m_LastFbfState.IsLedUeAb = Convert.ToBoolean(data.LedOn);
									bAnyChange = true;
								}
								break;
							case FBFCellID_e.FBF_TASTER_ESTOP:
								break;
							case FBFCellID_e.FBF_TASTER_ÜPR:
								break;
						}
					}
					List<FbfButtonSate> lstButtonResult = raw_result.BUTTON;
					bool bAnyChangeZb = false;
					foreach (var data in lstButtonResult)
					{
						// Button ids are matched against the same FBFCellID_e values as the LEDs,
						// but each case sets the key flag written under it, for example
						// FBF_LF_UEAUS sets IsKeyBrandfallsteuerungAb.
						FBFCellID_e myCellId = (FBFCellID_e)data.id;
						switch (myCellId)
						{
							case FBFCellID_e.FBF_LF_UEAUS:
								if (m_LastFbfState.IsKeyBrandfallsteuerungAb != Convert.ToBoolean(data.Pressed))
								{
									m_LastFbfState.IsKeyBrandfallsteuerungAb = Convert.ToBoolean(data.Pressed);
									bAnyChangeZb = true;
								}
								break;
							case FBFCellID_e.FBF_LF_LAUS:
								if (m_LastFbfState.IsKeyAkkustischeSignaleAb != Convert.ToBoolean(data.Pressed))
								{
									m_LastFbfState.IsKeyAkkustischeSignaleAb = Convert.ToBoolean(data.Pressed);
									bAnyChangeZb = true;
								}
								break;
							case FBFCellID_e.FBF_LT_BSTOP:
								if (m_LastFbfState.IsKeyBmzRueckstellen != Convert.ToBoolean(data.Pressed))
								{
									m_LastFbfState.IsKeyBmzRueckstellen = Convert.ToBoolean(data.Pressed);
									bAnyChangeZb = true;
								}
								break;
							case FBFCellID_e.FBF_LT_AKSTOP:
								if (m_LastFbfState.IsKeyUeAb != Convert.ToBoolean(data.Pressed))
								{
									m_LastFbfState.IsKeyUeAb = Convert.ToBoolean(data.Pressed);
									bAnyChangeZb = true;
								}
								break;
							case FBFCellID_e.FBF_LT_BMRS:
								if (m_LastFbfState.IsKeyUePruefen != Convert.ToBoolean(data.Pressed))
								{
									m_LastFbfState.IsKeyUePruefen = Convert.ToBoolean(data.Pressed);
									bAnyChangeZb = true;
								}
								break;
						}
					}
					FbfDataReceived(m_LastFbfState);
				}
			}
			#endregion
		}
		#endregion Request Loop FBF
		#endregion ELEVATEDFBFMODE
		#region PicExport

		public String GetPicUrlForEvent(EventInfo ev)
		{
			// Uses the event's own media key when there is one. Otherwise it gets the key from
			// GetEventInfoDetail, which may send a synchronous detail request, and returns
			// Constants.XNOIMG when neither has a key.
			string mapkey = ev.MediaKey;
			string pathname = ev.PathName;
			if (!String.IsNullOrEmpty(mapkey))
			{
				return GetPicUrlForPathAndKey(pathname, mapkey);
			}
			else
			{
				EventInfoDetail detEv = GetEventInfoDetail(ev);
				mapkey = detEv.MediaKey;
				pathname = detEv.PathName;
				if (!String.IsNullOrEmpty(mapkey))
				{
					return GetPicUrlForPathAndKey(pathname, mapkey);
				}
			}
			return Constants.XNOIMG;
		}

		private String GetPicUrlForPathAndKey(string pathname, string mediakey)
		{
			// Picks one of three URL forms: the relayed path, the direct path with UrlPrefix, or
			// the download-manager file URL. In the first two, a non-empty path is sent as
			// "?path=" followed by the key, and an empty path as "?key=" followed by the key.
			if (String.IsNullOrEmpty(mediakey))
			{
				return null;
			}

			if (Settings.IsRelayed == true)
			{
				return Settings.ServerUrl
					+ "/r/api/private/api/resource/"
					+ ( (pathname != string.Empty) ? "?path=" + pathname : "?key=")
					+ mediakey
					+ Constants.XJPG;
			}
			else if (_boIsDownloadManager == false)
			{
				return Settings.UrlPrefix +
					Settings.ServerUrl
					+ "/api/private/resource/"
					+ ((pathname != string.Empty) ? "?path=" + pathname : "?key=")
					+ mediakey
					+ Constants.XJPG;
			}
			else
			{
				return Settings.BuildFileDownloadApiUrl(SessionString) + "?type=image&key=" + mediakey + "&format=by-token";
			}
		}

		public String GetPdfUrlForEvent(JSONRevisionEvent _rev)
		{
			// Passes the revision event's map key and path name to GetPdfUrlForMapKey.
			return GetPdfUrlForMapKey(_rev.mapKey, _rev.pathName);
		}

		public String GetPdfUrlForEvent(EventInfo ev)
		{
			string mapkey = ev.MediaKey;
			string pathname = ev.PathName;
			if (!String.IsNullOrEmpty(mapkey))
			{
				// GetPdfUrlForMapKey takes the key first and the path second, the reverse order of
				// GetPicUrlForPathAndKey.
				return GetPdfUrlForMapKey(mapkey, pathname);
			}
			else
			{
				EventInfoDetail detEv = GetEventInfoDetail(ev);
				mapkey = detEv.MediaKey;
				pathname = detEv.PathName;
				if (!String.IsNullOrEmpty(mapkey))
				{
					return GetPdfUrlForMapKey(mapkey, pathname);
				}
			}

			return Constants.XNOIMG;
		}

		/// <summary>
		/// Gets the pdf URL for a map key (for overview and history)
		/// </summary>
		/// <returns>The pdf URL for map key.</returns>
		/// <param name="_mapKey">Map key.</param>
		/// <param name="_pathName">Path name.</param>
		public String GetPdfUrlForMapKey(string _mapKey, string _pathName)
		{
			// Same three URL forms as the picture URLs, ending in Constants.XPDF. An empty key
			// returns Constants.XNOIMG.
			if (_mapKey != string.Empty)
			{
				if (Settings.IsRelayed == true)
				{
					return Settings.ServerUrl
						+ "/r/api/private/api/resource/"
						+ ((_pathName != string.Empty) ? "?path=" + _pathName : "?key=")
						+ _mapKey
						+ Constants.XPDF;
				}
				else if (_boIsDownloadManager == false)
				{
					return Settings.UrlPrefix +
						Settings.ServerUrl
						+ "/api/private/resource/"
						+ ((_pathName != string.Empty) ? "?path=" + _pathName : "?key=")
						+ _mapKey
						+ Constants.XPDF;
				}
				else
				{
					return Settings.BuildFileDownloadApiUrl(SessionString) + "?type=image&key=" + _mapKey + "&format=by-token&export=false&i=1.pdf";
				}
			}
			return Constants.XNOIMG;
		}

		/// <summary>
		/// Gets the pic URL for media keys (history).
		/// </summary>
		/// <returns>The pic URL for media keys.</returns>
		/// <param name="_mediaKey">Media key.</param>
		/// <param name="_pathName">Path name.</param>
		public String GetPicUrlForMapKey(String _mediaKey, string _pathName)
		{
			// Has no relayed branch, unlike GetPicUrlForPathAndKey. A relayed box still gets the
			// direct UrlPrefix form unless the download manager is active.
			if (_mediaKey != string.Empty)
			{
				if (_boIsDownloadManager == false)
				{
					return Settings.UrlPrefix +
						Settings.ServerUrl
						+ "/api/private/resource/"
						+ ((_pathName != string.Empty) ? "?path=" + _pathName : "?key=")
						+ _mediaKey
						+ Constants.XJPG;
				}
				else
				{
					return Settings.BuildFileDownloadApiUrl(SessionString) + "?type=image&key=" + _mediaKey + "&format=by-token";
				}
			}

			return Constants.XNOIMG;
		}
		#endregion PicExport
		#region HistoryExport

		public string GetHistoryExportURL(String _format, ExportFilter filter)
		{
			string b = string.Empty;
			// The filter is JSON encoded as Base64 of its UTF-8 bytes, and it is only appended
			// when a filter is given.
			if (filter != null)
			{
				String _filter = Newtonsoft.Json.JsonConvert.SerializeObject(filter);
				b = System.Convert.ToBase64String(Encoding.UTF8.GetBytes(_filter));
			}
			// Versions 2 and up use exportEvents unless Os is 13. Any case that falls through uses
			// downloadEvents only for Os 2; so version 2 with Os 13 gives exportEvents, and
			// version 1 with Os 2 gives downloadEvents.
			if (API_VERSION >= 2)
			{
				if ((int)Project.UserSettings.Os != 13)
				{
					return Settings.BuildApiUrl(SessionString) + "1.3.4/expo/" + _format + "/exportEvents?" + ((b != string.Empty) ? "&filter=" + b : string.Empty);
				}
			}
			if ((int)Project.UserSettings.Os == 2)
			{
				return Settings.BuildApiUrl(SessionString) + "1.3.4/expo/" + _format + "/downloadEvents?" + ((b != string.Empty) ? "&filter=" + b : string.Empty);
			}
			else
			{
				return Settings.BuildApiUrl(SessionString) + "1.3.4/expo/" + _format + "/exportEvents?" + ((b != string.Empty) ? "&filter=" + b : string.Empty);
			}
		}

		#endregion HistoryExport
		#region HistoryAllEvents

		private List<ServerBoxHistoryEvent> ExecuteHistoryRequest(int offset, int count)
		{
			// Every history page carries the current export filter from Project.HistorySettings,
			// as Base64 of its JSON. The returned events have their types mapped in place, as in
			// GetRevisionData.
			String _filter = string.Empty;
			String json = JsonConvert.SerializeObject(Project.HistorySettings.GetExportFilter());
			_filter = System.Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
			#region HEAD
			string url = Settings.BuildApiUrl(SessionString) + "history?offset=" + offset + "&count=" + count + "&filter=" + _filter;
			#endregion
			string rawjson = Project.WebAccess.Get(url, AppTimeouts.REQUEST_TIMEOUT, this);
			List<ServerBoxHistoryEvent> res = new List<ServerBoxHistoryEvent>();
			var data = rawjson.JDeserialize<JsonAPIRequestData>();
			if (data != null)
			{
				foreach (var events in data.history)
				{
					if (events.typ < (int)FDAP_EV_TYPEN.FDAP_EV_TYPEN_LAST)
					{
						switch ((FDAP_EV_TYPEN)events.typ)
						{
							case FDAP_EV_TYPEN.FDA221_MK:
							case FDAP_EV_TYPEN.FDA221_ELA_MK:
								events.typ = (ushort)ServerBoxEventTypes_e.EVT_BMZ;
								break;
							case FDAP_EV_TYPEN.FDA221_ELA:
							case FDAP_EV_TYPEN.FDA221_WINTER:
								events.typ = (ushort)ServerBoxEventTypes_e.EVT_ELA;
								break;
							case FDAP_EV_TYPEN.FDA221_LINE:
								events.typ = (ushort)events.melder;
								events.melder = 0;
								break;
							default:
								events.typ = (ushort)ServerBoxEventTypes_e.EVT_SG;
								break;
						}
					}
				}
				res = data.history;
			}
			return res;
		}

		public void GetAllHistoryEvents(Action<List<ServerBoxHistoryEvent>> eventsReceived, CancellationToken _canceltoken)
		{
			// Runs through LoggedAsync.Do. It empties the history cache, fetches a first page of
			// 30 at offset 0, then pages from the last cached id, calling the callback with a
			// fresh copy after every page that was added.
			LoggedAsync.Do(delegate {
				try
				{
					if (m_HistoryCache == null)
					{
						return;
					}
					ResetHistory();

					var events = ExecuteHistoryRequest(0, 30);
					AppendHistoryEvents(events);

					if (_canceltoken.IsCancellationRequested) return;
					eventsReceived(new List<ServerBoxHistoryEvent>(m_HistoryCache.Values));
					// Stops on an empty page, on cancellation, on a forced logout, or on a page
					// that contains an id already cached.
					while (events.Count > 0 && !_canceltoken.IsCancellationRequested && this.m_isForcedLogout == false)
					{
						events = ExecuteHistoryRequest(m_HistoryCache.Values[m_HistoryCache.Values.Count - 1].id, 30);
						if (_canceltoken.IsCancellationRequested) return;
						if (!AppendHistoryEvents(events)) return;
						eventsReceived(new List<ServerBoxHistoryEvent>(m_HistoryCache.Values));
					}
				}
				catch (Exception ex)
				{
					Project.AppLogging.Log($"EXOV: history {ex.Message}\n{ex.StackTrace}");
					throw;
				}
			});
		}

		public void ResetHistory()
		{
			this.m_HistoryCache = new SortedList<int,ServerBoxHistoryEvent>(new Common.IntComparer());
		}

		private bool AppendHistoryEvents(List<ServerBoxHistoryEvent> hisEv)
		{
			// Adds entries until it meets an id already present and then returns false. Null also
			// gives false, while an empty list gives true, and exceptions from single entries are
			// ignored.
			if (hisEv != null)
			{
				foreach (ServerBoxHistoryEvent var in hisEv)
				{
					try
					{
						if (!m_HistoryCache.ContainsKey(var.id))
						{
							m_HistoryCache.Add(var.id, var);
						}
						else
						{
							return false;
						}
					}
					catch (Exception)
					{
					}
				}
				return true;
			}
			return false;
		}

		#endregion HistoryAllEvents
		#region PUSH
		public async Task<bool> SendTokenAsync(String _apn_token)
		{
			// Returns false without a request for a null token or when push notifications are
			// switched off. Otherwise it sends the request and returns true whatever the answer
			// is, which is what makes DoWork record the token as sent.
			if (_apn_token != null)
			{
				if (!Project.UserSettings.PushNotificationOff)
				{
					String eventinfo = "";
					// Exactly one of four constants is appended to the register URL, chosen by the
					// two settings NofifyOnlyFire and NotifyOnlyComming.
					if (!Project.UserSettings.NofifyOnlyFire)
					{
						if (!Project.UserSettings.NotifyOnlyComming)
						{
							eventinfo = Constants.XXANDORDOES;
						}
					}
					if (!Project.UserSettings.NofifyOnlyFire)
					{
						if (Project.UserSettings.NotifyOnlyComming)
						{
							eventinfo = Constants.XANDROID;
						}
					}
					if (Project.UserSettings.NofifyOnlyFire)
					{
						if (!Project.UserSettings.NotifyOnlyComming)
						{
							eventinfo = Constants.XIOS;
						}
					}
					if (Project.UserSettings.NofifyOnlyFire)
					{
						if (Project.UserSettings.NotifyOnlyComming)
						{
							eventinfo = Constants.XANDORDOF;
						}
					}
					String uuid = String.Empty;
					// The full Android.Provider.Settings name is needed here because the class has
					// its own Settings property. A null id is logged but still sent.
					String ANDROID_ID = Android.Provider.Settings.System.GetString(IrasBasic.BackgroundService.IrasBackgroundService.ServiceContext.ContentResolver, "android_id");
					if (m_serverBoxIdentifier != null)
					{
						if (m_serverBoxIdentifier != String.Empty)
						{
							// The uuid comes from the stored device of this box. It stays empty
							// while m_serverBoxIdentifier is null or empty, or while no device is
							// stored.
							MacAndUDIDMap device = A.LocalStorage.GetDevice(m_serverBoxIdentifier);
							if (device != null)
							{
								uuid = device.UDID;
							}
						}
					}

					if (ANDROID_ID == null)
					{
						Project.AppLogging.LogException($"System Configuration; Unable to receive ANDROID_ID");
					}

					String url = Settings.BuildApiUrl(SessionString) + "register?key=" + _apn_token
					+ "&uuid=" + uuid + "&deviceId=" + ANDROID_ID + "&platform=" + (int)Settings.Os + eventinfo;

					Project.AppLogging.Log("SEND_TOKEN====: register device");

					string json = await Project.WebAccess.GetAsync(url, AppTimeouts.INLETRESPONSE_TIMEOUT, this);

					if (ApiVersion >= 2)
					{
						// For API version 2 or higher the device is stored only when the answer
						// contains the box-push-notifications-disabled marker. Any other answer,
						// including null, adds the server URL to ServerUrlsWithoutPushDisabled.
						if (json != null && json.Contains("box-push-notifications-disabled"))
						{
							if (m_serverBoxIdentifier != null)
							{
								if (m_serverBoxIdentifier != String.Empty)
								{
									A.LocalStorage.SetDevice(new MacAndUDIDMap(m_serverBoxIdentifier, _apn_token));
								}
							}
						}
						else
						{
							Help.ServerUrlsWithoutPushDisabled.Add(Project.ServerBoxSettings.ServerUrl);
						}
					}
					else
					{
						if (m_serverBoxIdentifier != null)
						{
							if (m_serverBoxIdentifier != String.Empty)
							{
								A.LocalStorage.SetDevice(new MacAndUDIDMap(m_serverBoxIdentifier, _apn_token));
							}
						}
					}
					Project.AppLogging.Log(json);
					return true;
				}
				return false;
			}
			Project.AppLogging.Log("SEND_TOKEN===INVALID_TOKEN");
			return false;
		}

		#endregion PUSH
		#region EventHandling
		private void ConnectionError_Handler(object sender, EventArgs e)
		{
			// Shared by both RequestEvents objects and by the revision overview paging. Marking
			// the box as disconnected makes the next DoWork reset and log in, unless a forced
			// logout is set.
			Project.AppLogging.Log("CONNECTION", "ConnectionStateChanged");

			this.IsConnected = false;
		}

		/// <summary>
		/// Passes newly received events to all registered consumers.
		/// </summary>
		/// <param name="_NewEvent">Event Object with type and number of new events.</param>
		private void NotifyNewEventsReceived(EventUpdateEventArgs _NewEvent)
		{
			// The project is set on the arguments before delivery. New-event consumers are called
			// first and all-events consumers second, each on a copy of its list, on the thread
			// that raised the event.
			_NewEvent.Project = this._project;
			List<IIrasApiNewEventsReceivedConsumer> consumerListCopy;
			lock (m_NewEventConsumerLock)
			{
				consumerListCopy = new List<IIrasApiNewEventsReceivedConsumer>(m_newEventConsumerList);
			}
			foreach (IIrasApiNewEventsReceivedConsumer consumer in consumerListCopy)
			{
				consumer.NewEventsReceived(_NewEvent);
			}
			//call complete all events consumers
			CallConsumersWithAllEvents((consumer) =>
			{
				consumer.NewEventsReceived(_NewEvent);
			});
		}

		/// <summary>
		/// Helper method to call all Consumers for all all new events receiving.
		/// </summary>
		/// <param name="b">Method to call for each all events consumer.</param>
		private void CallConsumersWithAllEvents(Action<IIrasApiAllEventsConsumer> b)
		{
			List<IIrasApiAllEventsConsumer> consumers;

			lock (m_AllEventsConsumerLock)
			{
				// The copy lets callbacks register consumers while notifications are running. A
				// null action calls nothing.
				consumers = new List<IIrasApiAllEventsConsumer>(m_allEventsConsumerList);
			}

			foreach (IIrasApiAllEventsConsumer consumer in consumers)
			{
				if (b != null)
				{
					b(consumer);
				}
			}
		}

		private void SendConfigurationChangedNotification()
		{
			// These notifiers reach only the all-events consumers, not the new-event consumers.
			CallConsumersWithAllEvents((consumer) => { consumer.ConfigurationChanged(); });
		}

		private void SendErrorReceived(ServerBoxErrorArgs args)
		{
			CallConsumersWithAllEvents((consumer) => { consumer.ErrorOccured(args); });
		}

		private void SendRevisionStateChangedNotification()
		{
			CallConsumersWithAllEvents((consumer) => { consumer.RevisionStateChanged(); });
		}

		private void SendRevisionDateChangedNotification()
		{
			CallConsumersWithAllEvents((consumer) => { consumer.RevisionDateChanged(); });
		}

		private void SendRevisionOverviewReceivedNotification()
		{
			CallConsumersWithAllEvents((consumer) => { consumer.RevisionOverviewChanged(); });
		}

		private void SendConnectionStateChangedNotification()
		{
			CallConsumersWithAllEvents((consumer) => { consumer.ConnectionStateChanged(); });
		}

		private void SendTextUpdateReceived()
		{
			CallConsumersWithAllEvents((consumer) => { consumer.TextUpdateReceived(); });
		}

		/// <summary>
		/// Call handlers attached to the fbf state change (e.g. when Led-configuration on Fat-panel
		/// changes)
		/// </summary>
		private void FbfDataReceived(FbfLedStateChangeEventArgs b)
		{
			// Only the single FbfUpdateConsumer is called, and nothing happens while none is set.
			if (m_FbfUpdateConsumer != null)
			{
				m_FbfUpdateConsumer.FbfUpdate(b);
			}
		}

		private void RevisionStateChanged_Handler(object source, EventArgs e)
		{
			// These three handlers forward revisionDateReceiver events to the all-events
			// consumers. Reset subscribes them again on every new receiver.
			SendRevisionStateChangedNotification();
		}

		private void RevisionDateChanged_Handler(object source, EventArgs e)
		{
			SendRevisionDateChangedNotification();
		}

		private void RevisionOverviewReceived_Handler(object source, EventArgs e)
		{
			SendRevisionOverviewReceivedNotification();
		}

		/// <summary>
		/// Invoked whenever connected serverbox register some new event.
		/// </summary>
		/// <param name="_NewEvent">Event Object with type and number of new events.</param>
		void alarmAlert_StatusChanged(object source, EventUpdateEventArgs _NewEvent)
		{
			// Subscribed only to _displayedEvents.NewEvents. New events in _alarms are not
			// forwarded to consumers.
			NotifyNewEventsReceived(_NewEvent);
		}

		private void EventlayerChanged_Handler(object source, EventArgs _NewEvent)
		{
			// A change of event layers in _displayedEvents reaches the consumers as a
			// configuration change.
			SendConfigurationChangedNotification();
		}
		#endregion EventHandling
	}
}
