/*
 * Declares two contracts: ISettingsLauncher, which opens or closes a project's settings, and
 * IServerBoxApi, through which callers work with a server box. IServerBoxApi covers connection and
 * session state, login and logout, revision and elevated FBF activity, queries for events,
 * history, revision data and notes, key presses, and export or media URLs. Several loads hand
 * results to a callback and also keep a cache or a received flag that can be read later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ModernHttpClient;


using IrasBasic.Api;

namespace IrasBasic
{
	public interface ISettingsLauncher
	{
		void OpenProjectInBrowser(IrasProjectUserSettings settings);
	    void CloseProjectSettings();
	}

	public interface IServerBoxApi
	{
		bool RevisionIsAllowed { get; }
		bool FatIsAllowed { get; }
		bool FatIsWritable { get; }
		/// <summary>
		/// Both consumers are settable, so the receiver of all events or of FBF updates can be
		/// replaced while the API is in use.
		/// </summary>
		IIrasApiAllEventsConsumer CompleteEventConsumer { get; set; }
		IIrasApiFbfUpdateConsumer FbfUpdateConsumer { get; set; }
		bool _boIsWartungsBox { get; set; }
        bool _boIsDownloadManager { get; set; }
        ObjektLizenzen _Lizenzeinfo { get; set; }
        EndState _EndState { get; set; }
        bool IsTimeoutFailure { get; set; }
	    bool IsTrustFailure { get; set; }
	    bool IsRevision { get; }
		int TimeoutCounter { get; set; }
		int ErrorCounter { get; set; }
        bool IsRevsionActivity { get; set; }
        bool IsElevatedActivity { get; set; }
        bool IsConnected { get; }
        IrasProject Project { get; }
        ServerBoxApiSettings Settings { get; }
		string SessionString { get; set; }
		string PushToken { get; set; }
        string ServerBoxIdentifier { get; }
		int ApiVersion { get; }
		bool TextupdateRequest { get; set; }
		List<ServerBoxCountedLevelEvent> GetLevelInfos();
		Dictionary<int, List<EventInfo>> GetCurrentEvents();
		Dictionary<string, string> Login();
		void Logout();
		void Reset();
		void ResetForcedLogout();
		void ResetHistory();
		void StartRevision();
		void StartRevisionActivity();
		void StartElevatedFBFActivity();
		void StopElevatedFBFActivity();
		void ContinueRevision();
		void StopRevision();
		void StopRevisionActivity();
		bool RevisionContainsObject(int _bmz, int _gruppe, int _det);
		List<JSONRevisionEvent> GetCurrentRevisionEvents();
		/// <summary>
		/// Results are handed to the callback, and the token lets the caller stop the load.
		/// </summary>
		void GetAllHistoryEvents(Action<List<ServerBoxHistoryEvent>> eventsReceived, CancellationToken _canceltoken);
		List<EventInfoDetail> GetEventDetailsObject(int BMZNr, long GruppenNr, int MelderNr);
		EventInfoDetail GetEventInfoDetail(EventInfo ev);
		JSONEventDetails GetEventDetails(int eventId);
		/// <summary>
		/// Results are handed to the callback; GetOverviewItemCache and OverViewCache read what is
		/// already held, and the cache is keyed by int.
		/// </summary>
		void GetOverviewItems(Action<List<EventInfo>> eventsReceived);
        List<EventInfo> GetOverviewItemCache();
	    SortedList<int, EventInfo> OverViewCache { get; }
        bool IsEventInfoDetailCached(EventInfo ev);
		List<EventLayer> GetEventLayerDefinitions();
		Task<bool> ExecuteCommand(string _name, string _value, Dictionary<string, string> _params);
		void SendFatKeyPress(FatKey key);
		/// <summary>
		/// FBFCellID_e gives the Key_Cell names the same values as the LED cells, so a key is an
		/// alias: Key_Cell_BrandfallsteuerungAb equals FBF_LF_UEAUS, which equals UEEAusgeloest,
		/// which is 1.
		/// </summary>
		void SendFbfKeyPress(FBFCellID_e key);
        string GetPdfUrlForEvent(JSONRevisionEvent _rev);
        string GetPdfUrlForEvent(EventInfo ev);
        string GetPicUrlForEvent(EventInfo ev);
        string GetPdfUrlForMapKey(string _mediaKey, string _pathName);
        string GetPicUrlForMapKey(string _mediaKey, string _pathName);
        string GetRevisionExportURL(string _format, ExportFilter filter);
		string GetHistoryExportURL(string _format, ExportFilter filter);
        /// <summary>
        /// Consumers are added one at a time but can only be removed all together.
        /// </summary>
        void ClearAllNewEventsReceivedConsumers();
        void AddNewEventsReceivedConsumer(IIrasApiNewEventsReceivedConsumer consumer);
        List<ExportOption> ExportoptionsRevision { get; }
        List<ExportOption> ExportoptionsHistory { get; }
        Task<bool> SendTokenAsync(string _apn_token);
		void SetNoteAsync(int _bmz, uint _zone, int _det, string _note, int[] _flags, int _id);
        /// <summary>
        /// The text is returned, and the colour comes back through the out parameter.
        /// </summary>
        string GetProjectNameAndConnectionStatusAndConnectionColor(out UniColor BackgroundColor);
        /// <summary>
        /// One overload reads from a start id and the other from a from id to a to id; count
        /// applies to both.
        /// </summary>
        Api.RevisionRequestResult GetRevisionData(int startEventId, int count);
        Api.RevisionRequestResult GetRevisionData(int fromID, int toID, int count);
        /// <summary>
        /// The overview arrives through the callback; GetRevisionOverviewReceived and
        /// GetRevisionOverviewList let callers poll for it instead.
        /// </summary>
        void GetRevisionOverviewAsync(Action<List<JSONRevisionOverviewElement>> eventsReceived);
        bool GetRevisionDataReceived();
        List<JSONRevisionOverviewElement> GetRevisionOverviewList();
        bool GetRevisionOverviewReceived();
        Task<Api.Note> GetNoteAsync(int _bmz, long _zone, int _det);
        RevisionState GetRevisionState();
	    void ForceReconnect();
	    void DoWork();
    }

}
