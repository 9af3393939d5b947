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
    /// <summary>
    /// Adapter for incoming and outgoing history events, choosing a direction icon from isOutGoing.
    /// </summary>
    internal sealed class XF : BaseAdapter<ServerBoxHistoryEvent>
    {
        public List<ServerBoxHistoryEvent> aje;
        
        private Activity activity;

        internal XF(object b, List<ServerBoxHistoryEvent> e)
        {
            if (b != null)
            {
                if (b is Activity)
                {
                    this.activity = (Activity)(b as Activity);
                    
                    // Keeps the caller's list rather than a copy, so C clears and refills that
                    // same list.
                    this.aje = e;
                }
            }
        }
        

        internal void C(List<ServerBoxHistoryEvent> b)
        {
            aje.Clear();
            
            aje.AddRange(b);
            
            base.NotifyDataSetChanged();
        }
        
        
        public override ServerBoxHistoryEvent this[int position]
        {
            get
            {
                return aje[position];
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
                return this.aje.Count;
            }
        }


        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            
            // The position is checked before anything is read, so a count that changed between the
            // list view's calls does not make it index out of range.
            if (position >= this.aje.Count)
            {
                return null;
            }
            
            if (view == null)
            {
                try
                {
                    view = activity.LayoutInflater.Inflate(II.C(17214), parent, ((II.C(17218) != 0)));
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message ?? "");
                }
            }
            
            if (view != null)
            {
                if (position < this.aje.Count)
                {
                    ServerBoxHistoryEvent serverBoxHistoryEvent = this[position];
                    ImageView imageView = view.FindViewById<ImageView>(II.C(17222));

                    if (serverBoxHistoryEvent.isOutGoing == HI.C(2049))
                    {
                        imageView.SetImageResource(II.C(17226));
                    }
                    else
                    {
                        imageView.SetImageResource(II.C(17230));
                    }
                    
                    TextView textView = view.FindViewById<TextView>(II.C(17234));
                    
                    textView.SetTextSizeDirect(II.E(17238));
                    
                    textView.Text = (serverBoxHistoryEvent.eventCodeName ?? string.Empty);
                    
                    TextView textView2 = view.FindViewById<TextView>(II.C(17242));
                    
                    textView2.SetTextSizeDirect(II.E(17246));
                    
                    textView2.Text = serverBoxHistoryEvent.dateTime;
                    
                    TextView textView3 = view.FindViewById<TextView>(II.C(17250));
                    
                    textView3.SetTextSizeDirect(II.E(17254));
                    
                    // A non-empty systemText takes priority; otherwise the location is built from
                    // group and melder, with bmzNr in front only when it is non-zero.
                    if (serverBoxHistoryEvent.systemText != null && serverBoxHistoryEvent.systemText != string.Empty)
                    {
                        textView3.Text = serverBoxHistoryEvent.systemText ?? "";
                    }
                    else if (serverBoxHistoryEvent.bmzNr == 0)
                    {
                        textView3.Text = string.Concat(new object[]
                                {
                                    serverBoxHistoryEvent.gruppe,
                                    HI.C(6587),
                                    serverBoxHistoryEvent.melder
                                });
                    }
                    else
                    {
                        textView3.Text = string.Concat(new object[]
                        {
                            serverBoxHistoryEvent.bmzNr,
                            HI.C(6227),
                            serverBoxHistoryEvent.gruppe,
                            HI.C(6587),
                            serverBoxHistoryEvent.melder
                        });
                    }

                    TextView textView4 = view.FindViewById<TextView>(II.C(17282));

                    textView4.SetTextSizeDirect(II.E(17286));

                    // text is trimmed for display; null shows as an empty string.
                    textView4.Text = ((serverBoxHistoryEvent.text != null) ? serverBoxHistoryEvent.text.Trim() : string.Empty);
                }
            }
            
            return view;
        }

    }
}
