/*
 * Binds a list of ServerBoxHistoryEvent records to a flat Android list, with one row per event
 * showing a direction icon, the event code name, the date and time, a location line and the
 * trimmed event text. The adapter keeps the caller's list object itself. ReloadData empties and
 * refills that list and notifies the list view, and GetView reads it by position, inflating a row
 * layout only when no recycled view is supplied.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Views;
using Android.OS;
using Android.Widget;

using IrasBasic;
using IrasBasic.Api;
using IrasBasic.Utility;

namespace A
{
    internal sealed class BoxHistoryAdapter : BaseAdapter<ServerBoxHistoryEvent>
    {
        /// <summary>
        /// Public and shared with the caller, so changes made outside the adapter are read by Count
        /// and GetView the next time the list asks for rows.
        /// </summary>
        public List<ServerBoxHistoryEvent> historyEvents;
        
        private Activity activity;

        internal BoxHistoryAdapter(object context, List<ServerBoxHistoryEvent> items)
        {
            if (context != null)
            {
                if (context is Activity)
                {
                    this.activity = context as Activity;
                    
                    // Keeps the caller's list rather than a copy, so ReloadData clears and refills
                    // that same list.
                    this.historyEvents = items;
                }
            }
        }
        

        /// <summary>
        /// If items is the same list object as historyEvents, Clear empties it before AddRange
        /// reads it, leaving no rows.
        /// </summary>
        internal void ReloadData(List<ServerBoxHistoryEvent> items)
        {
            historyEvents.Clear();
            
            historyEvents.AddRange(items);
            
            base.NotifyDataSetChanged();
        }
        
        
        public override ServerBoxHistoryEvent this[int position]
        {
            get
            {
                return historyEvents[position];
            }
        }


        public override long GetItemId(int position)
        {
            return position;
        }


        public override int Count
        {
            get
            {
                return this.historyEvents.Count;
            }
        }


        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            
            // Positions at or past the end return null instead of a row view.
            if (position >= this.historyEvents.Count)
            {
                return null;
            }
            
            if (view == null)
            {
                try
                {
                    // If inflation fails, the error is logged, the filling step is skipped, and
                    // null is returned.
                    view = activity.LayoutInflater.Inflate(II.C(17214), parent, ((II.C(17218) != 0)));
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message ?? "");
                }
            }
            
            // Unlike inflation, the filling below is not inside a try block, so an exception there
            // reaches the caller.
            if (view != null)
            {
                if (position < this.historyEvents.Count)
                {
                    ServerBoxHistoryEvent serverBoxHistoryEvent = this[position];
                    ImageView directionIcon = view.FindViewById<ImageView>(II.C(17222));

                    // isOutGoing is compared with HI.C(2049) to choose between two icons; any
                    // other value, null included, gets the second icon.
                    if (serverBoxHistoryEvent.isOutGoing == HI.C(2049))
                    {
                        directionIcon.SetImageResource(II.C(17226));
                    }
                    else
                    {
                        directionIcon.SetImageResource(II.C(17230));
                    }
                    
                    TextView eventCodeView = view.FindViewById<TextView>(II.C(17234));
                    
                    eventCodeView.SetTextSizeDirect(II.E(17238));
                    
                    eventCodeView.Text = (serverBoxHistoryEvent.eventCodeName ?? string.Empty);
                    
                    TextView dateTimeView = view.FindViewById<TextView>(II.C(17242));
                    
                    dateTimeView.SetTextSizeDirect(II.E(17246));
                    
                    dateTimeView.Text = serverBoxHistoryEvent.dateTime;
                    
                    TextView locationView = view.FindViewById<TextView>(II.C(17250));
                    
                    locationView.SetTextSizeDirect(II.E(17254));
                    
                    // Location precedence: a non-empty systemText wins. Otherwise gruppe and
                    // melder are joined by HI.C(6587), with bmzNr and HI.C(6227) in front when
                    // bmzNr is non-zero; for example, bmzNr 2, gruppe 5, melder 1 give 2,
                    // HI.C(6227), 5, HI.C(6587), 1.
                    if (serverBoxHistoryEvent.systemText != null && serverBoxHistoryEvent.systemText != string.Empty)
                    {
                        locationView.Text = serverBoxHistoryEvent.systemText ?? "";
                    }
                    else if (serverBoxHistoryEvent.bmzNr == 0)
                    {
                        locationView.Text = string.Concat(new object[]
                                {
                                    serverBoxHistoryEvent.gruppe,
                                    HI.C(6587),
                                    serverBoxHistoryEvent.melder
                                });
                    }
                    else
                    {
                        locationView.Text = string.Concat(new object[]
                        {
                            serverBoxHistoryEvent.bmzNr,
                            HI.C(6227),
                            serverBoxHistoryEvent.gruppe,
                            HI.C(6587),
                            serverBoxHistoryEvent.melder
                        });
                    }

                    TextView eventTextView = view.FindViewById<TextView>(II.C(17282));

                    eventTextView.SetTextSizeDirect(II.E(17286));

                    // A null text shows as empty; otherwise leading and trailing whitespace is
                    // trimmed.
                    eventTextView.Text = ((serverBoxHistoryEvent.text != null) ? serverBoxHistoryEvent.text.Trim() : string.Empty);
                }
            }
            
            return view;
        }

    }
}
