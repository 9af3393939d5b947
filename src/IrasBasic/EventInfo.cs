/*
 * Holds one line of the event summary list, plus the event arguments that report changes to that
 * list. EventInfo is filled by one of several constructors: from a polled event, from an overview
 * button, from raw values, or as a copy. Three of these funnel through the private constructor,
 * which turns null strings into empty ones and maps the notification number. Display text is built
 * on demand. FatObjectNrText formats the BMZ, Gruppe and Melder numbers, and FatText appends the
 * name of the matching event layer from the project's API. EventUpdateEventArgs bundles counts
 * named for coming and going fires and others with two lists of new events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using ZenteRen;

namespace IrasBasic
{
    /// <summary> A line in the summary list.
    /// only the data of what's needed to display in the summary list
    ///  they can come from different API versions.
    /// </summary>
    [DebuggerDisplay("{EventId} {Gruppe} \\ {Melder} {SummaryText} ")]
    public class EventInfo: INotifyPropertyChanged, ICloneable
    {
        /// <summary>
        /// Notification setting of an event; the constructors map any integer other than 0 or 1 to
        /// Never.
        /// </summary>
        public enum Notificationstate_e
        {
            Allways = 0,
            RevisionFilterd = 1,
            Never = 2
        }
        #region Constructor

        /// <summary>
        /// Copies the display fields one by one. Notificationstate stays at its default value 0
        /// (Allways) and Code at Codes.Unknown; eventcode, Loop and DeviceAddress keep their type
        /// defaults.
        /// </summary>
        public EventInfo(EventInfo _baseobj)
        {
            EventId = _baseobj.EventId;
            LayerId = _baseobj.LayerId;
            SummaryText = _baseobj.SummaryText;
            MediaKey = _baseobj.MediaKey;
            CamLink = _baseobj.CamLink;
            Gruppe = _baseobj.Gruppe;
            Melder = _baseobj.Melder;
            BMZ = _baseobj.BMZ;
            Typ = _baseobj.Typ;
            OrderID = _baseobj.OrderID;
            PathName = _baseobj.PathName;
            boIsCollapsed = _baseobj.boIsCollapsed;
        }


        /// <summary>
        /// Builds an event with no map key or path; the private constructor turns those into empty
        /// strings.
        /// </summary>
        public EventInfo(int eventId, int layerId, string summaryText, int notificate)
            : this(eventId, layerId, summaryText, notificate, null, null)
        {
            this.boIsCollapsed = false;
        }

        /// <summary>
        /// Built from an event of the event poll (RequestEvents): the layer is the parsed ebene
        /// (0 if it does not parse), position, type and code come from the event.
        /// </summary>
        public EventInfo(IrasBasic.Api.ServerBoxIsNewEvent ev)
            : this(ev.id, int.TryParse(ev.ebene, out int layerId) ? layerId : 0, ev.text, ev.notificate, null, null)
        {
            this.BMZ = ev.bmz;
            this.Gruppe = ev.gruppe;
            this.Melder = ev.melder;
            // The casts do no range check, so a typ or eventcode value that DeviceType or Codes
            // does not define is kept as a raw number.
            this.Typ = (DeviceType)ev.typ;
            // Both eventcode and Code get the same value here; the other constructors leave
            // eventcode at its default.
            this.eventcode = (Codes)ev.eventcode;
            this.Code = (Codes)ev.eventcode;
        }

        /// <summary>
        /// Unlike the other constructors, this one leaves SummaryText, MediaKey and PathName null,
        /// and Notificationstate at Allways.
        /// </summary>
        public EventInfo()
        {
            this.Typ = DeviceType.Unknown;
            this.Code = Codes.Unknown;
            this.boIsCollapsed = false;
        }


        /// <summary>
        /// Takes a button name as the summary text, with EventId and LayerId 0; the uint zone
        /// widens into the long Gruppe.
        /// </summary>
        public EventInfo(string buttonName, string mapKey, string pathName, int notificate, int _bmz, uint _zone, int _det)
            : this(0, 0, buttonName, notificate, mapKey, pathName)
        {
            this.BMZ = _bmz;
            this.Gruppe = _zone;
            this.Melder = _det;
            this.boIsCollapsed = false;
        }


        private EventInfo(int eventId, int layerId, string summaryText, int notificate, string mapKey, string pathName)
        {
            this.Typ = DeviceType.Unknown;
            this.Code = Codes.Unknown;

            this.EventId = eventId;
            this.LayerId = layerId;
            // Null strings become empty here, so these three start out non-null for later string
            // building.
            this.MediaKey = mapKey ?? string.Empty;
            this.PathName = pathName ?? string.Empty;
            this.SummaryText = summaryText ?? string.Empty;

            // Example: notificate 1 gives RevisionFilterd, while 2, 5 or -1 all give Never.
            switch (notificate)
            {
                case (int)Notificationstate_e.Allways:
                    this.Notificationstate = Notificationstate_e.Allways;
                    break;
                case (int)Notificationstate_e.RevisionFilterd:
                    this.Notificationstate = Notificationstate_e.RevisionFilterd;
                    break;
                default:
                    this.Notificationstate = Notificationstate_e.Never;
                    break;
            }
            this.boIsCollapsed = false;
        }
        #endregion


        #region Properties

        /// <summary>
        /// Raised only by the SummaryText setter.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private int _EventId;
        public int EventId
        {
            get { return this._EventId; }
            set { this._EventId = value; }
        }

        private int _LayerId;
        public int LayerId
        {
            get { return _LayerId; }
            protected set { _LayerId = value; }
        }

        private string _SummaryText;
        public string SummaryText
        {
            get { return _SummaryText; }
            set
            {
                // String inequality compares values, so assigning an equal text raises no
                // PropertyChanged.
                if (_SummaryText != value)
                {
                    _SummaryText = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("SummaryText"));
                    }
                }
            }
        }

        private string _MediaKey;

        public string MediaKey
        {
            get { return this._MediaKey; }
            protected set { this._MediaKey = value; }
        }
        /// <summary>  Gets or sets the linked webcam id.
        /// </summary>
        private string _CamLink;
        public string CamLink
        {
            get { return this._CamLink; }
            set { this._CamLink = value; }
        }
        /// <summary>
        /// A long, so it can hold the uint zone and group numbers passed in by the constructors.
        /// </summary>
        private long _Gruppe;
        public long Gruppe
        {
            get { return this._Gruppe; }
            set { this._Gruppe = value; }
        }

        private int _Melder;
        public int Melder
        {
            get { return this._Melder; }
            set { this._Melder = value; }
        }

        private int _BMZ;
        public int BMZ
        {
            get { return this._BMZ; }
            set { this._BMZ = value; }
        }

        /// <summary>
        /// Set by the poll-event constructor alongside Code.
        /// </summary>
        public Codes eventcode;

        /// <summary>
        /// Every constructor sets this to false, except the copy constructor, which takes the
        /// source's value.
        /// </summary>
        public bool boIsCollapsed;

        public DeviceType Typ = DeviceType.Unknown;
        public Codes Code = Codes.Unknown;

        private int _OrderID;
        public int OrderID
        {
            get { return this._OrderID; }
            protected set { this._OrderID = value; }
        }

        private string _PathName;
        public string PathName
        {
            get { return this._PathName; }
            protected set { this._PathName = value; }
        }
        private Notificationstate_e _Notificationstate;

        public Notificationstate_e Notificationstate
        {
            get { return this._Notificationstate; }
            protected set { this._Notificationstate = value; }
        }

        private int _Loop;

        public int Loop
        {
            get { return this._Loop; }
            set { this._Loop = value; }
        }

        private int _DeviceAddress;

        public int DeviceAddress
        {
            get { return this._DeviceAddress; }
            set { this._DeviceAddress = value; }
        }

        #endregion

        #region Methoden

        /// <summary>
        /// Shallow copy. The PropertyChanged backing delegate is copied too, so handlers subscribed
        /// to the original also hear SummaryText changes on the clone.
        /// </summary>
        public object Clone()
        {
            return base.MemberwiseClone();
        }

        public bool HasCam
        {
            get
            {
                // True only when CamLink starts with "WebCam."; a null link or any other prefix
                // counts as no camera.
                if (CamLink != null)
                {
                    if (CamLink.StartsWith("WebCam."))
                    {
                        return true;
                    }
                }
                return false;
            }
        }


        /// <summary>
        /// bmz-num, group, device
        /// </summary>
        protected string FatObjectNrText
        {
            get
            {
                // Traces: BMZ 3, Gruppe 12, Melder 0 gives "3/12". BMZ 3, Gruppe 12, Melder 5
                // gives "3/12-5  ", with Melder padded to three characters.
                StringBuilder Result = new StringBuilder();
                if (this.BMZ != 0)
                {
                    if (Melder == 0)
                    {
                        if (Gruppe != 0)
                        {
                            Result.Append(BMZ + "/" + Gruppe);
                            return Result.ToString();
                        }
                    }

                    // Reached with a BMZ whenever Melder is nonzero or Gruppe is 0, so BMZ 3,
                    // Gruppe 0, Melder 0 gives "3/0-0  ".
                    string tmp = string.Format("{0}", BMZ) + "/" + string.Format("{0}", Gruppe) + "-" + Melder.ToString().PadRight(3);
                    Result.Append(tmp);
                    return Result.ToString();
                }
                // Without BMZ and Melder, only the group is shown, e.g. Gruppe 7 gives "7-x". Line
                // devices and Gruppe 0 give an empty string.
                if (Melder == 0)
                {
                    if (Gruppe != 0 && Typ != DeviceType.line)
                        Result.Append(string.Format("{0}", Gruppe) + "-x");
                    return Result.ToString();
                }

                if (Melder != 0)
                {
                    if (Gruppe != 0)
                    {
                        // Melder 97 and 98 show the localized safety-line text and the group
                        // instead of a detector number, e.g. that text followed by ":7".
                        if (Melder == 97 || Melder == 98)
                        {
                            Result.Append(Txt.Get(Text.SAFETYLINE) + ":" + string.Format("{0}", Gruppe));
                            return Result.ToString();
                        }

                        // Backup-power devices get no number. A nonzero Melder with Gruppe 0 never
                        // reaches this point and also yields an empty string.
                        if (Typ != DeviceType.BackupPower)
                            Result.Append(string.Format("{0}", Gruppe) + "-" + Melder.ToString().PadRight(3));
                    }
                }
                return Result.ToString();
            }
        }

        public string FatText(IrasProject _proj)
        {
            string fireAlarmInfo = string.Empty;
            // Requests the layer definitions on each call and takes the name of the first layer
            // whose LayerId matches. With no match the name is empty and the result ends in a
            // space.
            foreach (EventLayer layer in _proj.Api.GetEventLayerDefinitions())
            {
                if (layer.LayerId == LayerId)
                {
                    fireAlarmInfo = layer.Name;
                    break;
                }
            }

            return FatObjectNrText + " " + fireAlarmInfo;
        }

        /// <summary>
        /// Lists that display the object through ToString show the summary text.
        /// </summary>
        public override string ToString()
        {
            return this.SummaryText;
        }
        #endregion
    }

    #region EventArgs

    public class EventUpdateEventArgs : EventArgs
    {

        #region Properties

        private int _CommingFire;

        public int CommingFire
        {
            get { return this._CommingFire; }
            set { this._CommingFire = value; }
        }

        private int _GoingFire;

        public int GoingFire
        {
            get { return this._GoingFire; }
            set { this._GoingFire = value; }
        }

        /// <summary>
        /// Neue Revision ihrgendetwas
        /// </summary>
        private int _CommingOthers;

        public int CommingOthers
        {
            get { return this._CommingOthers; }
            set { this._CommingOthers = value; }
        }

        /// <summary>
        /// Revision weg IRGENDWAS
        /// </summary>
        private int _GoingOthers;

        public int GoingOthers
        {
            get { return this._GoingOthers; }
            set { this._GoingOthers = value; }
        }

        private IrasProject _Project;

        public IrasProject Project
        {
            get { return this._Project; }
            set { this._Project = value; }
        }

        private List<EventInfo> _ListeDerNeuenFeuer;

        public List<EventInfo> ListeDerNeuenFeuer
        {
            get { return this._ListeDerNeuenFeuer; }
            set { this._ListeDerNeuenFeuer = value; }
        }

        private List<EventInfo> _ListeDerNeuenRevFeuer;

        public List<EventInfo> ListeDerNeuenRevFeuer
        {
            get { return this._ListeDerNeuenRevFeuer; }
            set { this._ListeDerNeuenRevFeuer = value; }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// The lists are stored by reference, so the sender and every handler work on the same list
        /// objects.
        /// </summary>
        public EventUpdateEventArgs(int _commingFire, int _goingFire, int _commingOthers, int _goingOthers, List<EventInfo> _ListeDerNeuenFeuer,
            List<EventInfo> _ListeDerNeuenRevFeuer)
        {
            this.CommingFire = _commingFire;
            this.GoingFire = _goingFire;
            this.CommingOthers = _commingOthers;
            this.GoingOthers = _goingOthers;
            this.ListeDerNeuenFeuer = _ListeDerNeuenFeuer;
            this.ListeDerNeuenRevFeuer = _ListeDerNeuenRevFeuer;
        }

        /// <summary>
        /// Copies the counts and shares the same list instances with the source; Project is not
        /// copied and stays null.
        /// </summary>
        public EventUpdateEventArgs(EventUpdateEventArgs _args)
        {
            this.CommingFire = _args.CommingFire;
            this.GoingFire = _args.GoingFire;
            this.CommingOthers = _args.CommingOthers;
            this.GoingOthers = _args.GoingOthers;
            this.ListeDerNeuenFeuer = _args.ListeDerNeuenFeuer;
            this.ListeDerNeuenRevFeuer = _args.ListeDerNeuenRevFeuer;
        }
        #endregion
    }
    #endregion
}
