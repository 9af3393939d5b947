/*
 * Extends a summary line with the detail shown for one event: date, time, category, free text, the
 * event's text lines and three formatted display lines. One of three constructors fills it: from
 * an overview element, from an existing EventInfo, or from JSON event details together with the
 * API and the EventInfo they belong to. Every assignment to Text reruns summaryText. That method
 * rebuilds the multi-line detailed summary from the position numbers, category, date, time, Text
 * and FreeText, so any field it reads must be set before Text. FatZeileOben, FatZeileMitte and
 * FatZeileUnten prefer the separate text lines stored for API version 5 and newer, and otherwise
 * assemble lines from the numbers, category, Text and timestamp.
 */
using IrasBasic.Api;
using System;
using System.Text;
using ZenteRen;

namespace IrasBasic
{
    /// <summary>
    /// Summary and details info
    /// only the data of that's needed to display in the list or details
    /// they can come from different API versions.
    /// </summary>
    public class EventInfoDetail : EventInfo
    {
        /// <summary>
        /// Fertiger detailierter Text.
        /// Aus Json-Object zusammengesetzt
        /// </summary>
        private string _text;

        /// <summary>
        /// datum
        /// </summary>
        private string _date;

        /// <summary>
        /// weitere infos
        /// </summary>
        private string _freetext;

        /// <summary>
        /// Zeit
        /// aus dem Datenobjekt
        /// </summary>
        private string _time;

        /// <summary>
        /// Kategorie
        /// </summary>
        private string _category;
        /// <summary>
        /// Parsed from Date and Time in the details constructor; meaningful only while _DateTimeOK
        /// is true.
        /// </summary>
        private DateTime _fattimestamp;
        private bool _DateTimeOK;
        /// <summary>
        /// Built by summaryText; while it is empty, DetailedSummaryText falls back to SummaryText.
        /// </summary>
        private string _DetailedSummaryText;
        /// <summary>
        /// Trimmed, non-blank text lines by their original index (0, 1, 2), filled only for API
        /// version 5 and newer. When null, the Fat lines build their own text instead.
        /// </summary>
        private string _text1;
        private string _text2;
        private string _text3;

        /// <summary>
        /// Notification is fixed to Never, and the base button constructor leaves EventId and
        /// LayerId at 0.
        /// </summary>
        public EventInfoDetail(ServerBoxOverviewElement ove)
            : base(ove.buttonName, ove.mapKey, ove.pathName, (int)Notificationstate_e.Never, ove.bmz, ove.gruppe, ove.melder)
        {
            OrderID = ove.orderID;
            _DetailedSummaryText = string.Empty;

            Loop = ove.loopnumber;
            DeviceAddress = ove.deviceaddress;
            // Only device types 0 and 1 are taken, and only if DeviceType defines them; anything
            // else leaves Typ at Unknown.
            if (ove.devicetype >= 0 && ove.devicetype <= 1)
            {
                if (Enum.IsDefined(typeof(DeviceType), (ushort)ove.devicetype))
                {
                    Typ = (DeviceType)(ushort)ove.devicetype;
                }
            }
            CamLink = ove.webCamID;
            // A blank Text makes the setter build the detailed summary, and summaryText skips the
            // blank as whitespace. FreeText is assigned after this, so that summary does not
            // include the link.
            Text = " ";
            FreeText = ove.link ?? string.Empty;
        }

        /// <summary>
        /// Keeps ids, summary, notification, camera, map key, order and path. BMZ, Gruppe, Melder
        /// and Typ stay at their defaults, and Text is never assigned, so DetailedSummaryText
        /// returns SummaryText.
        /// </summary>
        public EventInfoDetail(EventInfo ev)
            : base(ev.EventId, ev.LayerId, ev.SummaryText, (int)ev.Notificationstate)
        {
            _DetailedSummaryText = string.Empty;
            CamLink = ev.CamLink;
            MediaKey = ev.MediaKey;
            OrderID = ev.OrderID;
            PathName = ev.PathName;
        }

        /// <summary>
        /// Starts from systemText with notification 0 (Allways), then overwrites the summary and
        /// position fields from the EventInfo these details belong to.
        /// </summary>
        public EventInfoDetail(JSONEventDetails details, ServerBoxApi _api, EventInfo _EventInfo)
            : base(0, 0, details.systemText, 0)
        {
            // Stays true only if no Text assignment happens, that is when at least four lines
            // arrive with a non-null first line but all are blank after filtering. summaryText is
            // then called directly so a detailed summary still exists.
            bool boTextNochNichtmalInit = true;

            EventId = _EventInfo.EventId;
            SummaryText = _EventInfo.SummaryText;
            BMZ = _EventInfo.BMZ;
            Gruppe = _EventInfo.Gruppe;
            Melder = _EventInfo.Melder;
            Typ = _EventInfo.Typ;
            // Category, free text, date and time are set before any Text assignment because
            // summaryText reads them.
            _category = details.eventCodeName ?? string.Empty;
            MediaKey = details.mapKey ?? string.Empty;
            PathName = details.pathName ?? string.Empty;
            this._freetext = details.freeText ?? string.Empty;

            CamLink = details.camLink;




            _time = details.time;
            _date = details.date;

            DateTime parsedTime;
            // Date and time are joined with a space and parsed with the current culture. On
            // failure, FatZeileUnten shows the raw strings instead.
            if (DateTime.TryParse(Date + " " + Time, out parsedTime))
            {
                Fattime = parsedTime;
                _DateTimeOK = true;
            }


            // Older APIs send group, detector and BMZ as strings. A failed parse stores 0, and
            // these values replace the ones copied from the EventInfo.
            if (_api.ApiVersion < ServerBoxApi.API_VERSION_5)
            {
                uint gruppennummer;
                uint.TryParse(details.gruppe, out gruppennummer);
                Gruppe = gruppennummer;

                int meldernummer;
                int.TryParse(details.melder, out meldernummer);
                Melder = meldernummer;

                int bmznummer;
                int.TryParse(details.bmzNr, out bmznummer);
                BMZ = bmznummer;

                Typ = (DeviceType)details.typ;
            }



            // The text lines are used only when at least four are present; fewer, or a null first
            // line, gives an empty Text. A null later line counts as an empty one.
            if (details.text != null && details.text.Length >= 4)
            {
                if (details.text[0] != null)
                {
                    for (int zi = 0; zi < details.text.Length; zi++)
                    {
                        string SingleText = "";
                        // Characters below 32, the control characters, are dropped from each line
                        // before it is checked or used.
                        for (int ipos = 0; details.text[zi] != null && ipos < details.text[zi].Length; ipos++)
                        {
                            if (details.text[zi][ipos] >= 32)
                            {
                                SingleText += details.text[zi][ipos];
                            }
                        }

                        if (SingleText.Trim() != string.Empty)
                        {

                            // Only newer APIs fill the separate lines; a line past index 2 is only
                            // appended to Text.
                            if (_api.ApiVersion >= ServerBoxApi.API_VERSION_5)
                            {
                                switch (zi)
                                {
                                    case 0:
                                        _text1 = SingleText.Trim();
                                        break;
                                    case 1:
                                        _text2 = SingleText.Trim();
                                        break;
                                    case 2:
                                        _text3 = SingleText.Trim();
                                        break;
                                    default:
                                        break;
                                }
                            }

                            // Lines are joined untrimmed and without a separator, and each append
                            // reruns summaryText through the setter. Example: lines "AB", "  ",
                            // "CD", "EF" give Text "ABCDEF", _text1 "AB", _text2 null and _text3
                            // "CD".
                            Text += SingleText;
                            boTextNochNichtmalInit = false;
                        }
                    }
                }
                else
                {
                    Text = string.Empty;
                    boTextNochNichtmalInit = false;
                }
            }
            else
            {
                Text = string.Empty;
                boTextNochNichtmalInit = false;
            }
            if (boTextNochNichtmalInit)
            {
                summaryText();
            }
        }

        public string Date
        {
            get { return this._date; }
            private set { this._date = value; }
        }

        public string Time
        {
            get { return this._time; }
            private set { this._time = value; }
        }

        public string FreeText
        {
            get { return this._freetext; }
            private set { this._freetext = value; }
        }

        public string Category
        {
            get { return this._category; }
            private set { this._category = value; }
        }


        private DateTime Fattime
        {
            get { return this._fattimestamp; }
            set { this._fattimestamp = value; }
        }

        /// <summary>
        /// ToString returns this, so lists that show the object display the multi-line summary.
        /// </summary>
        public string DetailedSummaryText
        {
            get
            {
                if (string.IsNullOrEmpty(this._DetailedSummaryText))
                {
                    return this.SummaryText;
                }
                else
                {
                    return this._DetailedSummaryText;
                }
            }
        }

        /// <summary>
        /// Any assignment, even of the same value, rebuilds the detailed summary; it raises no
        /// PropertyChanged.
        /// </summary>
        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                summaryText();
            }
        }


        public string FatZeileOben
        {
            get
            {
                if (this._text1 != null)
                {
                    // Detection and FireBrigade types skip the stored first line and use the line
                    // built below.
                    if (Typ != DeviceType.Detection && Typ != DeviceType.FireBrigade)
                    {
                        // A first line of up to three characters is prefixed with the object
                        // number. Example: "3/12-5  " and "A1" give "3/12-5   A1", cut to 25
                        // characters; a longer first line is returned uncut.
                        if (_text1.Length <= 3)
                        {
                            string tmp = this.FatObjectNrText;

                            if (!string.IsNullOrEmpty(tmp))
                            {
                                tmp += " ";
                                tmp += _text1;
                                return tmp.Substring(0, Math.Min(tmp.Length, 25));
                            }
                        }
                        return _text1;
                    }
                }

                StringBuilder result = new StringBuilder();
                // Alarm and Order types show the summary text uncut.
                if (Typ == DeviceType.Alarm || Typ == DeviceType.Order)
                {
                    result.Append(SummaryText);
                    return result.ToString();
                }
                string objectText = this.FatObjectNrText;
                if (!string.IsNullOrEmpty(objectText))
                {
                    objectText += " ";
                }
                // Example: object number "7-x" and category "Fire" give "7-x Fire"; a longer
                // result is cut to its first 25 characters.
                objectText += Category;
                if (objectText.Length > 25)
                {
                    result.Append(objectText.Substring(0, 25));
                    return result.ToString();
                }
                else
                {
                    result.Append(objectText);
                    return result.ToString();
                }
            }
        }

        public string FatZeileMitte
        {
            get
            {
                if (this._text2 != null)
                {
                    return this._text2;
                }
                StringBuilder result = new StringBuilder();
                if (Typ == DeviceType.Order)
                {
                    // Order types show the localized isolation text followed by "Gr " and the
                    // group number.
                    result.Append(Txt.Get(IrasBasic.Text.ISOLATION));
                    result.Append(string.Format("Gr {0}", Gruppe));
                }
                else
                {
                    // FireBrigade and RRZeLe show the stored first line cut to 20 characters, or
                    // nothing when it is null.
                    if (Typ == DeviceType.FireBrigade || Typ == DeviceType.RRZeLe)
                    {
                        if (_text1 != null && _text1.Length > 20)
                        {
                            result.Append(_text1.Substring(0, 20));
                            return result.ToString();
                        }
                        else
                        {
                            result.Append(_text1);
                            return result.ToString();
                        }
                    }
                    else
                    {
                        // The API version is read at call time from
                        // ProjectStore.Instance.SelectedProject, not from the api given to the
                        // constructor. Only older versions show the first 12 characters of Text;
                        // newer ones leave this line empty.
                        if (A.ProjectStore.Instance.SelectedProject.Api.ApiVersion < ServerBoxApi.API_VERSION_5)
                        {
                            //alte Info
                            if (Text != null && Text != string.Empty)
                            {
                                if (Text.Length > 12)
                                {
                                    result.Append(Text.Substring(0, 12));
                                }
                                else
                                {
                                    result.Append(Text);

                                }
                            }
                        }
                    }
                }
                return result.ToString();
            }
        }

        public string FatZeileUnten
        {
            get
            {
                if (this._text3 != null)
                {
                    return this._text3;
                }
                StringBuilder result = new StringBuilder();

                // Text longer than 55 characters supplies the bottom line: everything from index
                // 55 on, trimmed and cut to 20 characters. Example: a 70-character Text gives at
                // most its last 15 characters.
                if (!string.IsNullOrEmpty(Text))
                {
                    if (Text.Length > 55)
                    {
                        var temp = Text.Substring(55, Text.Length - 55).Trim();

                        result.Append(temp.Substring(0, Math.Min(temp.Length, 20)));
                        return result.ToString();
                    }
                }

                // Otherwise the line shows the timestamp, formatted as "dd.MM HH:mm:ss", or the
                // raw Date and Time joined by " - " when parsing failed.
                if (_DateTimeOK)
                {
                    result.Append(Fattime.ToString("dd.MM HH:mm:ss"));
                }
                else
                {
                    result.Append(Date + " - " + Time);
                }

                return result.ToString();
            }
        }

        /// <summary>
        /// Summarytext, type melderposition uhrzeit.
        /// </summary>
        private void summaryText()
        {
            StringBuilder SummaryTextBuilder = new StringBuilder();

            // The category prefixes the summary for every type except Detection.
            if (Typ != DeviceType.Detection)
            {
                if (!string.IsNullOrEmpty(Category))
                {
                    SummaryTextBuilder.Append(Category + " ");
                }
            }
            // If only BMZ is set, the position part is SummaryText or the localized fire-brigade
            // position with the BMZ. If only a group is set, it is SummaryText or the group text
            // with Gruppe.
            if (Melder == 0 && Gruppe == 0 && BMZ != 0)
            {
                if (!string.IsNullOrEmpty(SummaryText))
                {
                    SummaryTextBuilder.Append(SummaryText);
                }
                else
                {
                    SummaryTextBuilder.Append(Txt.Get(IrasBasic.Text.FIREBRIGADE_POSITION) + " " + BMZ);
                }
            }
            else if (Melder == 0 && Gruppe != 0)
            {
                if (!string.IsNullOrEmpty(SummaryText))
                {
                    SummaryTextBuilder.Append(SummaryText);
                }
                else
                {
                    SummaryTextBuilder.Append(Txt.Get(IrasBasic.Text.GROUP) + " " + Gruppe);
                }
            }
            else if (Melder != 0 && Gruppe != 0)
            {
                // This combination of backup power, group 14334 and detector 97 shows only
                // SummaryText, and nothing when that is empty.
                if (Typ == DeviceType.BackupPower && Gruppe == 14334 && Melder == 97)
                {
                    if (!string.IsNullOrEmpty(SummaryText))
                    {
                        SummaryTextBuilder.Append(SummaryText);
                    }
                }
                else if (Melder <= 96)
                {
                    // With a BMZ, the position text always replaces SummaryText. Example: BMZ 3,
                    // Gruppe 12, Melder 5 give the detector text followed by " 3/12-5".
                    if (BMZ != 0)
                    {
                        SummaryTextBuilder.Append
                        (
                            Txt.Get(IrasBasic.Text.DETECTOR_POSITION) + " "
                            + BMZ + "/" + Gruppe + "-" + Melder
                        );
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(SummaryText))
                        {
                            SummaryTextBuilder.Append(SummaryText);
                        }
                        else
                        {
                            SummaryTextBuilder.Append
                            (
                                Txt.Get(IrasBasic.Text.DETECTOR_POSITION) + " "
                                + Gruppe + "-" + Melder
                            );
                        }
                    }
                }
                else
                {
                    // Detectors 97 and 98 show the safety-line text with the group; higher numbers
                    // fall back to SummaryText.
                    switch (Melder)
                    {
                        case 97:
                        case 98:
                            SummaryTextBuilder.Append(Txt.Get(IrasBasic.Text.SAFETYLINE) + " " + Gruppe);
                            break;

                        default:
                            SummaryTextBuilder.Append(SummaryText);
                            break;
                    }
                }
            }
            else if (!string.IsNullOrEmpty(SummaryText))
            {
                SummaryTextBuilder.Append(SummaryText);
            }

            // The position part is followed by a space and by date and time on the same line. Text
            // and FreeText follow on their own lines only when they are not blank.
            SummaryTextBuilder.Append(" ");
            SummaryTextBuilder.AppendLine(Date + " " + Time);

            if (!string.IsNullOrWhiteSpace(this.Text))
            {
                SummaryTextBuilder.AppendLine(this.Text);
            }

            if (!string.IsNullOrWhiteSpace(this.FreeText))
            {
                SummaryTextBuilder.AppendLine(this.FreeText);
            }
            this._DetailedSummaryText = SummaryTextBuilder.ToString();
        }

        public override string ToString()
        {
            return 
                DetailedSummaryText;
        }

    }
}
