/*
 * A range of events with one code and lower and upper bounds over a four-part object address (typ,
 * bmz, gruppe, melder), together with a count of how many matching events have been seen. Includes
 * tests whether one event falls inside the bounds. ResetState zeroes the count and works out how
 * many events fill the range. RegisterEvent then counts matches and moves State from Inactive
 * through PartiallyActive to FullyActive. Clone copies a range with its own copies of both bounds,
 * so the two ranges can be changed separately.
 */
using System;
using Xamarin.Forms;

namespace IrasBasic.Api {
    public class ZustandsBereich {
        #region Konstructor
        public ZustandsBereich () {
            // The constructor sets no event limit; ResetState must run before RegisterEvent,
            // otherwise the limit stays 0 and the first matching event already counts as
            // FullyActive.
            Code = (Codes)100;
            From = new EreignisObject();
            To = new EreignisObject ();
            State = ActivityState.Inactive;
            Text = string.Empty;
        }
        #endregion
        #region member
        /// <summary>
        /// Event count at which RegisterEvent reports FullyActive; it is set only by ResetState.
        /// </summary>
        private long _MaxEvents;
        /// <summary>
        /// Raised once for each in-range event passed to RegisterEvent; the same event registered
        /// twice counts twice, and the count is cleared only by ResetState.
        /// </summary>
        private long _EventCount;
        private Codes _Code;
        private bool _IgnoreMelder;
        private EreignisObject _From;
        private EreignisObject _To;
        private ActivityState _ActivityState;
        private string _Text;
        #endregion
        #region enum helper
        public enum ActivityState {
            Inactive,
            PartiallyActive,
            FullyActive,
        }
        #endregion
        #region membervariablen
        public Codes Code {
            get { return _Code; }
            set { _Code = value; }
        }
        /// <summary>
        /// Wenn true wird die Melderangabe ignoriert.
        /// </summary>
        /// <value><c>true</c> if ignore melder; otherwise, <c>false</c>.</value>
        public bool IgnoreMelder {
            get { return _IgnoreMelder; }
            set { _IgnoreMelder = value; }
        }
        /// <summary>
        /// Liefert die Untere Grenze dieses Bereichs.
        /// </summary>
        public EreignisObject From {
            get { return _From; }
            set { _From = value; }
        }
        /// <summary>
        /// Liefert die obere Grenze dieses Bereichs.
        /// </summary>
        public EreignisObject To {
            get { return _To; }
            set { _To = value; }
        }
        public ActivityState State {
            get { return _ActivityState; }
            set { _ActivityState = value; }
        }
        /// <summary>
        /// Hier kann ein Text definiert werden, welcher bei der ToString Methode als Return-Parameter genommen wird.
        /// </summary>
        /// <value>The text.</value>
        public string Text {
            get { return _Text; }
            set { _Text = value; }
        }
        #endregion 
        #region publicmethoden
        /// <summary>
        /// Prüft ob das Ereignis im definierten bereich liegt.
        /// </summary>
        /// <returns><c>true</c>, Ereigns ist innerhalb der grenzen, <c>false</c>, kleiner | größ.</returns>
        /// <param name="ereignis">Ereignis.</param>
        public bool Includes (Ereignis ereignis) {
            // All bound checks are inclusive and the code must match exactly. For example, bounds
            // 1:2:3:0 to 1:2:5:9 include event 1:2:4:7, but exclude 1:2:6:7 because gruppe 6 is
            // above 5.
            if (Code == ereignis.Code) {
                if (From.typ <= ereignis.Objekt.typ) {
                    if (To.typ >= ereignis.Objekt.typ) {
                        if (From.bmz <= ereignis.Objekt.bmz) {
                            if (To.bmz >= ereignis.Objekt.bmz) {
                                if (From.gruppe <= ereignis.Objekt.gruppe) {
                                    if (To.gruppe >= ereignis.Objekt.gruppe) {
                                        // With IgnoreMelder set, the melder bounds are skipped and
                                        // any melder value matches.
                                        if (IgnoreMelder == false) {
                                            if (From.melder <= ereignis.Objekt.melder) {
                                                if (To.melder >= ereignis.Objekt.melder) {
                                                    return true;
                                                } else {
                                                    return false;
                                                }
                                            } else {
                                                return false;
                                            }
                                        } else {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }
        public override string ToString () {
            // A non-blank Text takes precedence; otherwise the form is "Code, From
            // typ:bmz:gruppe:melder, To typ:bmz:gruppe:melder".
            if (string.IsNullOrWhiteSpace (Text)) {
                return String.Format ("{0}, From {1}:{2}:{3}:{4}, To {5}:{6}:{7}:{8}",
                                      Code, From.typ, From.bmz, From.gruppe, From.melder, To.typ, To.bmz, To.gruppe, To.melder);
            } else {
                return Text;
            }
        }
        /// <summary>
        /// Each span is To minus From plus one, or 1 when To is not above From; typ takes no part,
        /// and melder counts even when IgnoreMelder is set. Example: bmz 2..2 gives 1, gruppe 3..5
        /// gives 3, melder 0..9 gives 10, so _MaxEvents is 30.
        /// </summary>
        public void ResetState () {
            State = ActivityState.Inactive;
            _EventCount = 0;
            // MaxMellungen ausrechnen
            long diffbMZ = To.bmz > From.bmz ? To.bmz - From.bmz : 0;
            diffbMZ += 1;
            long diffgrp = To.gruppe > From.gruppe ? To.gruppe - From.gruppe : 0;
            diffgrp += 1;
            long diffmelder = To.melder > From.melder ? To.melder - From.melder : 0;
            diffmelder += 1;
            _MaxEvents = diffbMZ * diffgrp * diffmelder;
        }
        public bool RegisterEvent (Ereignis ereignis) {
            // The return value only reports whether this event was in range; State reflects the
            // running count.
            bool inRange = Includes (ereignis);
            if (inRange == true) {
                _EventCount++;
            }
            if (_EventCount == 0) {
                State = ActivityState.Inactive;
                return inRange;
            } else if (_EventCount >= _MaxEvents) {
                State = ActivityState.FullyActive;
                return inRange;
            } else {
                State = ActivityState.PartiallyActive;
                return inRange;
            }
        }
        public Object Clone () {
            // MemberwiseClone also carries over the count, limit, State and Text; From and To are
            // cloned so that the bounds are not shared.
            ZustandsBereich clone = (ZustandsBereich)MemberwiseClone ();
            clone.From = (EreignisObject)From.Clone ();
            clone.To = (EreignisObject)To.Clone ();
            return clone;
        }
        #endregion
    }
}
