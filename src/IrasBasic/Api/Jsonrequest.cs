/*
 * Defines plain data classes exchanged as JSON with the server: events, overviews, history, notes,
 * revision mode, FBF buttons and export filters. JsonAPIRequestData bundles these sections, and
 * its constructor creates an empty instance of each, so every one of its reference fields starts
 * non-null. Most classes carry Preserve(AllMembers) so their fields survive linking. A few wrapper
 * properties map stored ints to enums and fall back to a default when the number is not a defined
 * member.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace IrasBasic.Api
{
  [Preserve(AllMembers = true)]
	public class EndState
	{
		/// <summary>
		/// Both stay 0 because nothing assigns them.
		/// </summary>
		public int TestModeEndWith;
		public int RevisionEndWith;
	}

	[Preserve(AllMembers = true)]
  public class JsonAPIRequestData
  {
    public IrasBasicBoxData irasBasicBox;
    public string oneRequest;
    public EventAndPresentResponse isNewEventAndPresentCheck;
    public List<ServerBoxIsNewEvent> isNewEvent3;
    public List<int> syncPresentEvents;
    public List<ServerBoxCountedLevelEvent> levelHeader;
    public int pollingTimeout;
    public List<ServerBoxOverviewElement> overview;
    public List<ServerBoxHistoryEvent> history;
    public JSONEventDetails detailsForEvent;
    public JSONRevisionRequestData revision;
    public RevisionModeContainer revisionState;
		public NoteContainer ObjectNote;
    public List<JSONRevisionOverviewElement> overviewForRevision;
    public RequestErrorState Error;
    public int ServerConnection;
    public List<RevisionHistory> revisionHistory;

    /// <summary>
    /// Each of the 15 reference fields gets an empty string, list or object and the two ints start
    /// at 0, so readers can reach any section without a null check.
    /// </summary>
    public JsonAPIRequestData ()
    {
      isNewEventAndPresentCheck = new EventAndPresentResponse ();
      oneRequest = string.Empty;
      isNewEvent3 = new List<ServerBoxIsNewEvent> ();
      syncPresentEvents = new List<int> ();
      levelHeader = new List<ServerBoxCountedLevelEvent> ();
      pollingTimeout = 0;
      overview = new List<ServerBoxOverviewElement> ();
      history = new List<ServerBoxHistoryEvent> ();
      revisionHistory = new List<RevisionHistory>();
      detailsForEvent = new JSONEventDetails ();
      revision = new JSONRevisionRequestData ();
      revisionState = new RevisionModeContainer ();
      ObjectNote = new NoteContainer ();
      Error = new RequestErrorState();
      overviewForRevision = new List<JSONRevisionOverviewElement>();
      irasBasicBox = new IrasBasicBoxData();
      ServerConnection = 0;
    }
  }

	[Preserve (AllMembers = true)]
	public class RequestErrorState
	{
    /// <summary>
    /// code stays 0 unless set; message starts empty.
    /// </summary>
    public int code;
    public string message;

    public RequestErrorState()
    {
      message = string.Empty;
    }
	}

	[Preserve (AllMembers = true)]
  public class IrasBasicBoxData
  {
    public string ConfigVersion;
    public string BoxIdentifier;

    public IrasBasicBoxData()
    {
      BoxIdentifier = string.Empty;
      ConfigVersion = string.Empty;
    }
  }

  [Preserve (AllMembers = true)]
  public class NoteContainer
  {
    /// <summary>
    /// A list field, not a method, created empty by the constructor.
    /// </summary>
    public List<Note> GetNotes;

    public NoteContainer()
    {
      GetNotes = new List<Note>();
    }
  }

  [Preserve (AllMembers = true)]
  public class Note
  {
    public int id;
    public int bmz;
    public long gruppe;
    public int melder;
    public string text;
    public int[] Flags;

    public Note()
    {
      // Starts as four zeros.
      Flags = new int[4];
      text = "";
    }
  }

	[Preserve (AllMembers = true)]
	public class ServerBoxHistoryEvent
	{
		public int id;
		public string isOutGoing;
		public string dateTime;
		public int eventCode;
		public int bmzNr;
		public uint gruppe;
		public string eventCodeName;
		public string text;
		public int melder;
		public int typ;
	  public string systemText;

		public ServerBoxHistoryEvent ()
		{
			dateTime = string.Empty;
			text = string.Empty;
		}

	  public string ObjectName
	  {
	    // Computed on every read from the object numbers and systemText; nothing is cached.
	    get { return Eventutils.GetObjectName (bmzNr, gruppe, melder, systemText); }
	  }
	}

	[Preserve (AllMembers = true)]
	public class ServerBoxOverviewElement
	{
		public int orderID;
		public int bmz;
		public uint gruppe;
		public int melder;
		public int loopnumber;
		public int deviceaddress;
		public int devicetype;
		/// <summary>
		/// The string fields start empty through these initializers, which is why the constructor
		/// body is empty.
		/// </summary>
		public string mapKey = string.Empty;
		public string link = string.Empty;
		public string webCamID = string.Empty;
		public string buttonName = string.Empty;
	  public string pathName = string.Empty;

		public ServerBoxOverviewElement()
		{
		}
	}

	[Preserve (AllMembers = true)]
	public class ServerBoxCountedLevelEvent
	{
	  public int ebene;
		public string levelName;

		public ServerBoxCountedLevelEvent ()
		{
			levelName = string.Empty;
		}

		public override string ToString ()
		{
			// No separator comes before LevelName: ebene 2 with levelName "Alarm" gives
			// "ServerBoxCountedLevelEvent: Ebene: 2LevelName: Alarm".
			return "ServerBoxCountedLevelEvent: Ebene: " + ebene + "LevelName: " + levelName;
		}
	}

	[Preserve (AllMembers = true)]
  public class ServerBoxIsNewEvent
	{
		public int id;
		public string name;
		public string ebene;
		public string text;
		public int bmz;
		public uint gruppe;
		public int melder;
    public ushort typ;
		public byte eventcode;
		public int notificate;

		public ServerBoxIsNewEvent()
		{
			name = string.Empty;
		}

		/// <summary>
		/// Only the id appears, for example "id: 7".
		/// </summary>
		public override string ToString ()
		{
			return "id: " + id.ToString();
		}
	}

	[Preserve (AllMembers = true)]
	public class EventAndPresentResponse
	{
		/// <summary>
		/// Wraps a single revision state number.
		/// </summary>
		public class RevisionState
		{
			public int revisionState;
		}

		private List<ServerBoxIsNewEvent> _isNewEvent;
		private List<int> _presentEvents;
		public RevisionState revisionState;

		public EventAndPresentResponse ()
		{
		  _isNewEvent = new List<ServerBoxIsNewEvent> ();
		  _presentEvents = new List<int> ();
      // Starts in the empty revision state from LocalRevisionState.
      revisionState = new RevisionState(){revisionState = LocalRevisionState.RevzustModeEmpty};
    }

		public List<ServerBoxIsNewEvent> isNewEvent
		{
			get { return _isNewEvent; }
			set { _isNewEvent = value; }
		}

		public List<int> presentEvents
		{
			get { return _presentEvents; }
			set { _presentEvents = value; }
		}
	}

	[Android.Runtime.Preserve (AllMembers = true)]
  public class FBFButton
	{	
		public int buttonID;
    public FBFCellID_e id;
		public string name;
		public int typ;
		public int led;
		public int ledColor;
		public int buttonLedColor;
		public int active;

		public FBFButton()
		{
    	name = string.Empty;
		}

		/// <summary>
		/// Enum.IsDefined guards the cast: a typ that names no ButtonTyp_e member reads as
		/// FBF_TYP_UNDEF. The setter stores the enum's number back into typ.
		/// </summary>
		internal ButtonTyp_e Typ 
		{
			get { return Enum.IsDefined(typeof(ButtonTyp_e), typ) ? (ButtonTyp_e)typ : ButtonTyp_e.FBF_TYP_UNDEF;}
			set { typ = (int)value; } 
		}

		/// <summary>
		/// Same guard for ledColor: an undefined number reads as FBF_LEDCOLOR_NONE.
		/// </summary>
		internal LedColor_e LedColor 
		{
			get { return Enum.IsDefined(typeof(LedColor_e), ledColor) ? (LedColor_e)ledColor : LedColor_e.FBF_LEDCOLOR_NONE;}
			set { ledColor = (int)value; } 
		}
		/// <summary>
		/// Same guard, applied to buttonLedColor.
		/// </summary>
		internal LedColor_e ButtonLedColor 
		{
			get { return Enum.IsDefined(typeof(LedColor_e), buttonLedColor) ? (LedColor_e)buttonLedColor : LedColor_e.FBF_LEDCOLOR_NONE;}
			set { buttonLedColor = (int)value; } 
		}
	}

	[Preserve (AllMembers = true)]
	public class FBFConfig
  {
    public int active;
    public string name;
		public int FBFFunctionComServer;
		public List<FBFButton> buttons;
		

		public FBFConfig()
		{
    	name = string.Empty;
			buttons = new List<FBFButton>();
			// Set to 0 here, and active starts at 0 by default.
			FBFFunctionComServer = 0;
		}
	}

  [Android.Runtime.Preserve (AllMembers = true)]
  public class RightConfig
  {
    public bool isAllowed;
    public bool isWriteable;

    /// <summary>
    /// Both rights start true until set otherwise.
    /// </summary>
    public RightConfig ()
    {
      isAllowed = true;
      isWriteable = true;
    }
  }

  /// <summary>
  /// Holds only a pubKey string, null until set.
  /// </summary>
  public class ChallangeResponseData
  {
    public string pubKey;
  }

  [Preserve(AllMembers = true)]
	public class RevisionRequestResult
	{
		public JSONRevisionRequestData Data;
		public int Mode;

		/// <summary>
		/// Stores the data and mode as given, with no copy and no null check.
		/// </summary>
		public RevisionRequestResult (JSONRevisionRequestData _data, int _mode)
		{
			this.Data = _data;
			this.Mode = _mode;
		}
	}

	[Preserve(AllMembers = true)]
  public class RevisionModeContainer
	{
    public int RevisionMode;

    public RevisionModeContainer()
    {
      // Starts in the empty revision state, the same one EventAndPresentResponse uses.
      RevisionMode = LocalRevisionState.RevzustModeEmpty;
    }
	}

  [Preserve(AllMembers = true)]
  public class JSONRevisionRequestData
  {
    public String revModeVersion;
    public List<JSONRevisionEvent> revItems;
    public List<JSONRevisionElementInTest> revTestMode;

    /// <summary>
    /// The version string and both item lists start empty.
    /// </summary>
    public JSONRevisionRequestData()
    {
      revModeVersion = string.Empty;
      revItems = new List<JSONRevisionEvent>();
      revTestMode = new List<JSONRevisionElementInTest>();
    }
  }

  [Preserve(AllMembers = true)]
  public class JSONRevisionOverviewElement
  {
    public int orderID;
    public string buttonName;
    public int bmz;
    public uint gruppe;
    public int melder;
    public Boolean Notes;
    public int[] Flags;
    public Boolean boIsCollapsed;
    public Boolean boTestModeAktiv;
    public Boolean boRevFeuer;
    public Boolean boInTestModeGeschaltetErwarteBestaetigung;

    /// <summary>
    /// Flags starts as four zeros; the booleans, including the explicitly set boIsCollapsed, start
    /// false.
    /// </summary>
    public JSONRevisionOverviewElement()
    {
    	buttonName = string.Empty;
      boIsCollapsed = false;
      Flags = new int[4];
    }
  }

	[Preserve(AllMembers = true)]
  public class ExportFilter
  {
    public TimeFilter TimeArea;
    public List<LevelFilter> Levels;
    public List<ObjectFilter> Objects;
    public List<EventFilter> EventCodes;

    /// <summary>
    /// Starts with an empty time range and no level, object or event filters.
    /// </summary>
    public ExportFilter()
    {
      TimeArea = new TimeFilter();
      Levels = new List<LevelFilter>();
      Objects = new List<ObjectFilter>();
      EventCodes = new List<EventFilter>();
    }
  }

  [Preserve(AllMembers = true)]
  public class TimeFilter
  {
    public string From;
    public string To;

    public TimeFilter()
    {
      From = string.Empty;
      To = string.Empty;
    }
  }

  /// <summary>
  /// Unlike ObjectFilter and EventFilter, InComing and OutGoing here are ints rather than booleans.
  /// </summary>
  [Preserve(AllMembers = true)]
  public class LevelFilter
  {
    public int Id;
    public int InComing;
    public int OutGoing;
  }

  [Preserve(AllMembers = true)]
  public class ObjectFilter
  {
    public int Bmz;
    public int Gruppe;
    public int Melder;
    public bool InComing;
    public bool OutGoing;
  }

  [Preserve(AllMembers = true)]
  public class EventFilter
  {
    public int Id;
    public bool InComing;
    public bool OutGoing;
  }

	/// <summary>
	/// Identifies one object by BMZ, group, detector and type, together with a boolean State.
	/// </summary>
	[Preserve(AllMembers = true)]
	public class BedienungsObject
	{
		public int BMZ;
		public long Group;
		public int Detector;
		public int Type;
		public bool State;
	}

	[Android.Runtime.Preserve(AllMembers = true)]
	public class BedienungTestMode
	{
		public List<BedienungsObject> TestModeObjects;

		/// <summary>
		/// Starts with an empty object list.
		/// </summary>
		public BedienungTestMode()
		{
			TestModeObjects = new List<BedienungsObject>();
		}
	}
}
