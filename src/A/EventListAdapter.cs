/*
 * Shows a flat list of EventInfo records, one CheckedTextView row per event holding the event's
 * ToString text. The adapter keeps its own copy of the items. ReloadData refills that copy and
 * notifies the list view, and GetView either updates a recycled row or inflates and fills a new
 * one.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Views;
using Android.OS;
using Android.Widget;

using IrasBasic;
using IrasBasic.Utility;

namespace A
{
    internal sealed class EventListAdapter : BaseAdapter<EventInfo>
    {
        private List<EventInfo> events;
       
        private Activity activity;

        public EventListAdapter(object context, List<EventInfo> items)
        {
            if (context != null)
            {
                if (context is Activity)
                {
                    this.activity = (context as Activity);
                    
                    // A copy of items, so the caller's later changes show only after ReloadData.
                    this.events = new List<EventInfo>(items);
                }
            }
        }


        public void ReloadData(List<EventInfo> items)
        {
            this.events.Clear();
            
            this.events.AddRange(items);
            
            base.NotifyDataSetChanged();
        }


        public override EventInfo this[int position]
        {
            get
            {
                return this.events[position];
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
                return this.events.Count;
            }
        }


        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            
            if (position >= this.events.Count)
            {
                return null;
            }

            // A recycled row only gets new text and keeps the text size set when it was inflated.
            if (view != null)
            {
                view.FindViewById<CheckedTextView>(II.C(17290)).Text = this.events[position].ToString();
            }
            
            if (view == null)
            {
                {
                    try
                    {
                        view = this.activity.LayoutInflater.Inflate(II.C(17294), parent, ((II.C(17298) != 0)));

                        CheckedTextView checkedTextView = view.FindViewById<CheckedTextView>(II.C(17302));
                        
                        if (position < this.events.Count)
                        {
                            checkedTextView.SetTextSizeDirect(II.E(17306));
                            
                            checkedTextView.Text = this.events[position].ToString();
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure is logged, and whatever view exists so far, possibly null, is
                        // returned.
                        System.Console.WriteLine(ex.Message ?? "");
                    }
                }
            }

            return view;
        }
    }
}
