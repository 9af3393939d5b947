using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Widget;
using Android.Views;
using Android.OS;
using Android.Graphics;

using Android.Support.V4.Content;

using IrasBasic;
using IrasBasic.Utility;
using ZenteRen;

namespace A
{
    /// <summary>
    /// Expandable-list adapter that turns a flat list of EventInfo into group rows, with child rows
    /// for the events sharing a group's BMZ and Gruppe.
    /// </summary>
    internal sealed class WF : BaseExpandableListAdapter
    {
        private List<EventInfo> events;
        private List<EventInfo> eventsWithHeaders;
        private Activity activity;
        private List<EventInfo> groups;
        private bool grouped;
        
        /// <summary>
        /// Fields stay unset unless b is an Activity; any other object leaves events and groups
        /// null, and the first member that touches them then throws.
        /// </summary>
        public WF(object b, List<EventInfo> e)
        {
            if (b != null)
            {
                if (b is Activity)
                {
                    this.grouped = ((II.C(17210) != 0));
                    
                    this.activity = (b as Activity);
                    
                    // Works on its own copy of e, so later changes to the caller's list are not
                    // seen until C is called.
                    this.events = new List<EventInfo>(e);
                    
                    BuildGroups();
                }
            }
        }

        
        /// <summary>
        /// Replaces the contents in place and rebuilds the groups before notifying, so the list
        /// view never reads groups built from the old events.
        /// </summary>
        public void C(List<EventInfo> b)
        {
            events.Clear();
            
            events.AddRange(b);
            
            BuildGroups();
            
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Преобразует список событий в группы событий (записи с одинаковыми BMZ и Gruppe становятся одной группой)
        /// </summary>
        private void BuildGroups()
        {
            // eventsWithHeaders starts as a copy of events and only gains the header rows inserted
            // below; events itself is never changed here.
            this.eventsWithHeaders = new List<EventInfo>(events);
            
            List<EventInfo> eventInfoList = new List<EventInfo>();

            bool layered = false;

            if (eventsWithHeaders != null)
            {
                if (eventsWithHeaders.Count > II.C(17022))
                {
                    // If the first event carries a LayerId, the events are used as the group rows
                    // unchanged and neither the header building nor the sorting below runs.
                    if (eventsWithHeaders[II.C(17026)].LayerId != 0)
                    {
                        this.grouped = ((II.C(17030) != 0));
                        
                        eventInfoList = events;

                        layered = true;
                    }
                }
            }

            if (!layered)
            {
                this.grouped = ((II.C(17034) != 0));
                //группируем события одного устройства
                List<EventInfo> eventInfoList2 = (from e in events where (ulong)e.Gruppe > (ulong)II.C(26440) group e by new { BMZ = e.BMZ, Gruppe = e.Gruppe } into G select G.First()).ToList();
                //записываем в один список все не группирующиеся события и уже сгруппированные
                List<EventInfo> eventInfoList3 = (from e in events where e.Gruppe == II.C(26444) select e).ToList();
                
                eventInfoList.AddRange(eventInfoList3);
                
                // Each candidate becomes a group row in one of three ways: the event itself when
                // its Melder is 0, an existing event of the same BMZ and Gruppe found by Melder,
                // or a new synthetic header event.
                using (List<EventInfo>.Enumerator enumerator = eventInfoList2.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        EventInfo eventInfo = enumerator.Current;
                        EventInfo eventInfo_duplicate = eventInfo;
                        
                        if (eventInfo.Melder == 0)
                        {
                            eventInfoList.Add(eventInfo);
                        }
                        else
                        {
                            EventInfo eventInfo2 = (from e in events
                                                    where e.BMZ == eventInfo_duplicate.BMZ && e.Gruppe == eventInfo_duplicate.Gruppe && e.Melder == II.C(26432)
                                                    select e).FirstOrDefault<EventInfo>();

                            if (eventInfo2 != null)
                            {
                                eventInfoList.Add(eventInfo2);
                            }
                            else
                            {
                                EventInfo eventInfo3;
                                
                                // With no BMZ the header text holds only the group number;
                                // otherwise it holds both BMZ and Gruppe, so rows from different
                                // BMZ can be told apart.
                                if (eventInfo.BMZ == 0)
                                {
                                    eventInfo3 = new EventInfo(II.C(17038), II.C(17042), Txt.Get(Text.Gruppe) + HI.C(4440) + eventInfo.Gruppe, II.C(17050))
                                    {
                                        Melder = (II.C(17054)),
                                        Gruppe = (eventInfo.Gruppe)
                                    };
                                }
                                else
                                {
                                    eventInfo3 = new EventInfo(II.C(17058), II.C(17062), string.Concat(new object[]
                                    {
                                        Txt.Get(Text.Gruppe),
                                        HI.C(4440),
                                        eventInfo.BMZ,
                                        HI.C(6227),
                                        eventInfo.Gruppe
                                    }), II.C(17094))
                                    {
                                        Melder = (II.C(17098)),
                                        Gruppe = (eventInfo.Gruppe),
                                        BMZ = (eventInfo.BMZ)
                                    };
                                }
                                
                                // The header is placed just before the event it stands for, which
                                // keeps it next to that event in eventsWithHeaders.
                                eventsWithHeaders.Insert(eventsWithHeaders.IndexOf(eventInfo), eventInfo3);
                                
                                eventInfoList.Add(eventInfo3);
                            }
                        }
                    }
                }

                // If enough events carry an EventId above the limit, the groups are ordered by
                // newest EventId first; otherwise they are ordered by BMZ and then Gruppe.
                if (eventInfoList.Count((EventInfo e) => e.EventId > II.C(26448)) > II.C(17102))
                {
                    eventInfoList = eventInfoList.OrderByDescending(e => e.EventId).ToList();
                }
                else
                {
                    eventInfoList = eventInfoList.OrderBy(e => e.BMZ).ThenBy(e => e.Gruppe).ToList();
                }
            }
            
            // groups is what GroupCount, GetGroupView and the child lookups index into, so it has
            // to be reassigned on every rebuild.
            this.groups = eventInfoList;
        }


        public override int GroupCount
        {
            get
            {
                return groups.Count;
            }
        }


        /// <summary>
        /// Implement this method to return true if the implementation uses stable IDS, 
        /// that is the ID of a given item does not change..
        /// </summary>
        public override bool HasStableIds
        {
            get
            {
                return II.C(17106) != 0;
            }
        }

        
        /// <summary>
        /// Метод для создания отображаемого элемента
        /// </summary>
        public View E(View b, EventInfo e, ViewGroup g, bool l, bool m, int p)
        {
            //если конвертируемый элемент пуст
            if (b == null)
            {
                try
                {//если элемент - группа
                    // Group rows and child rows inflate different layouts, so a recycled view must
                    // come from a row of the same kind.
                    if (l)
                    {
                        b = activity.LayoutInflater.Inflate(II.C(17110), g, ((II.C(17114) != 0)));
                    }
                    else
                    {
                        b = activity.LayoutInflater.Inflate(II.C(17118), g, ((II.C(17122) != 0)));
                    }
                }
                catch (Exception ex)
                {
                    // If inflation fails, b stays null and the method returns null.
                    System.Console.WriteLine(ex.Message ?? "");
                }
            }
            
            if (b != null)
            {
                try
                {//находим и заполняем часть элемента - TextView 
                    CheckedTextView checkedTextView = b.FindViewById<CheckedTextView>(II.C(17126));
                    //размер шрифта
                    checkedTextView.SetTextSizeDirect(II.E(17130));
                    checkedTextView.Text = e.SummaryText;

                    if (l)
                    {//если элемент - группа, в зависимости от текущего состояния группы устанавливаем или убираем картинку 
                        int childrenCount = this.GetChildrenCount(p);
                        ImageView imageView = b.FindViewById<ImageView>(II.C(17134));
                        
                        // Only groups that have children get an expanded or collapsed indicator;
                        // groups without children get a third image.
                        if (childrenCount > II.C(17138))
                        {
                            if (m)
                            {
                                imageView.SetImageDrawable(ContextCompat.GetDrawable(Android.App.Application.Context, II.C(17142)));
                            }
                            else
                            {
                                imageView.SetImageDrawable(ContextCompat.GetDrawable(Android.App.Application.Context, II.C(17146)));
                            }
                        }
                        else
                        {
                            imageView.SetImageDrawable(ContextCompat.GetDrawable(Android.App.Application.Context, II.C(17150)));
                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Console.WriteLine(ex.Message ?? "");
                }
            }

            return b;
        }
        
        
        /// <summary>
        /// GetChild and GetGroup return null, so callers must use F and H to get the event behind a
        /// row.
        /// </summary>
        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }


        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }
        
        
        /// <summary>
        /// Получение события из группы событий
        /// </summary>
        public EventInfo F(int b, int e)
        {
            return (from event_info in this.events
                    where event_info.Gruppe == groups[b].Gruppe && event_info.Gruppe != 0 && event_info.Melder != 0 && event_info.BMZ == groups[b].BMZ
                    select event_info).ToArray<EventInfo>()[e];
        }


        public EventInfo H(int b)
        {
            return this.groups[b];
        }
        
        
        public override int GetChildrenCount(int groupPosition)
        {
            // When grouping is off, every group reports the same fixed child count regardless of
            // the events.
            if (this.grouped)
            {
                // This filter must match the ones in F, GetChildView and I, or child positions
                // will point at different events.
                return (from event_info in this.events
                        where event_info.Gruppe == groups[groupPosition].Gruppe && event_info.Gruppe != 0 && event_info.Melder != 0 && event_info.BMZ == groups[groupPosition].BMZ
                        select event_info).Count<EventInfo>();
            }
            
            return II.C(17154);
        }


        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            View view = convertView;
            
            EventInfo[] array = (from event_info in this.events
                                 where event_info.Gruppe == groups[groupPosition].Gruppe && event_info.Gruppe != 0 && event_info.Melder != 0 && event_info.BMZ == groups[groupPosition].BMZ
                                 select event_info).ToArray<EventInfo>();
            
            // A child position past the filtered array returns convertView unchanged, so a stale
            // row may be shown.
            if (array.Length > childPosition)
            {
                return E(view, array[childPosition], parent, ((II.C(17158) != 0)), ((II.C(17162) != 0)), childPosition);
            }
            
            return view;
        }


        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return null;
        }


        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }


        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            View view = convertView;

            // Writes a log line on every group row bind.
            string value = HI.C(42303) 
                + groupPosition 
                + HI.C(4440) 
                + groups[groupPosition].ToString();
            
            System.Console.WriteLine(value);
            
            return this.E(view, groups[groupPosition], parent, ((II.C(17186) != 0)), isExpanded, groupPosition);
        }


        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return II.C(17190) != 0;
        }


        /// <summary>
        /// Finds the group index e and the child index g for event b; both keep their preset values
        /// when nothing matches.
        /// </summary>
        public void I(EventInfo b, out int e, out int g)
        {
            e = II.C(17194);
            
            g = II.C(17198);

            EventInfo eventInfo = (from event_info in this.groups
                                   where event_info.Gruppe == b.Gruppe && event_info.Gruppe != 0 && event_info.BMZ == b.BMZ
                                   select event_info).FirstOrDefault<EventInfo>();
            
            // An exact match in groups wins; otherwise the group with the same BMZ and a non-zero
            // Gruppe is used.
            if (this.groups.Contains(b))
            {
                e = this.groups.IndexOf(b);
            }
            else if (eventInfo != null)
            {
                e = this.groups.IndexOf(eventInfo);
            }

            EventInfo eventInfo_duplicate = eventInfo;
            
            if (this.eventsWithHeaders != null)
            {
                if (this.eventsWithHeaders.Count > II.C(17202))
                {
                    // Child indices are only worked out for unlayered lists, the same condition
                    // under which BuildGroups creates groups.
                    if (this.eventsWithHeaders[II.C(17206)].LayerId == 0)
                    {
                        EventInfo ei = (from event_info in this.events
                                        where event_info.Gruppe != 0 && event_info.Gruppe == b.Gruppe && event_info.Melder == b.Melder && event_info.BMZ == b.BMZ
                                        select event_info).FirstOrDefault<EventInfo>();
                        
                        if (ei != null)
                        {
                            // g is b's position within the same filtered child list
                            // GetChildrenCount uses, so it can be passed directly as a child
                            // position.
                            g = (from event_info in this.events
                                 where event_info.Gruppe != 0 && event_info.Gruppe == eventInfo_duplicate.Gruppe && event_info.Melder != 0 && event_info.BMZ == eventInfo_duplicate.BMZ
                                 select event_info).ToList<EventInfo>().IndexOf(ei);
                        }
                    }
                }
            }
        }

    }
}
