/*
 * Feeds an Android expandable list with alarm events by turning a flat list of EventInfo records
 * into group rows and child rows. The constructor and ReloadData copy the incoming list into
 * events and call BuildGroups, which fills groups with the group rows and eventsWithHeaders with
 * the events plus any header records it creates; ReloadData then notifies the list view.
 * GetChildrenCount, GetChildEvent and GetChildView work out a group's children on every call by
 * filtering events on the group row's BMZ and Gruppe. GetRowView inflates and fills the view for
 * both row kinds. FindPosition maps an event back to group and child positions from the same
 * lists, so its answers match the data only after BuildGroups has run on it.
 */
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
    internal sealed class AlarmEventAdapter : BaseExpandableListAdapter
    {
        /// <summary>
        /// The adapter's own copy of the input; every child lookup filters this list, and
        /// BuildGroups reads it but never reorders it.
        /// </summary>
        private List<EventInfo> events;
        /// <summary>
        /// Rebuilt by each BuildGroups call as a copy of events, with each newly built header
        /// record inserted before the first event of its BMZ/Gruppe pair; FindPosition reads the
        /// LayerId of its first entry.
        /// </summary>
        private List<EventInfo> eventsWithHeaders;
        private Activity activity;
        /// <summary>
        /// Group rows, indexed by groupPosition. In the layered case this is the same list object
        /// as events; otherwise it is a new sorted list.
        /// </summary>
        private List<EventInfo> groups;
        /// <summary>
        /// Chooses whether GetChildrenCount filters events or returns a fixed count. BuildGroups
        /// overwrites it on every run, with one value for layered data and another otherwise.
        /// </summary>
        private bool grouped;
        
        /// <summary>
        /// Fields stay unset unless context is an Activity; any other object leaves events and groups
        /// null, and the first member that touches them then throws.
        /// </summary>
        public AlarmEventAdapter(object context, List<EventInfo> items)
        {
            if (context != null)
            {
                if (context is Activity)
                {
                    // BuildGroups runs a few lines later and overwrites this, so the value only
                    // holds until then.
                    this.grouped = ((II.C(17210) != 0));
                    
                    this.activity = (context as Activity);
                    
                    // Works on its own copy of items, so later changes to the caller's list are not
                    // seen until ReloadData is called.
                    this.events = new List<EventInfo>(items);
                    
                    // Must come after events is assigned, because BuildGroups reads events to fill
                    // groups and eventsWithHeaders.
                    BuildGroups();
                }
            }
        }

        
        /// <summary>
        /// Refills the existing events list in place rather than replacing it, then rebuilds the
        /// groups before notifying.
        /// </summary>
        public void ReloadData(List<EventInfo> items)
        {
            events.Clear();
            
            events.AddRange(items);
            
            BuildGroups();
            
            // Called last so that the list view queries GroupCount and the rows only after groups
            // has been rebuilt.
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Преобразует список событий в группы событий (записи с одинаковыми BMZ и Gruppe становятся одной группой)
        /// </summary>
        private void BuildGroups()
        {
            // Starts from a fresh copy of events on every call, so header records inserted by an
            // earlier run do not pile up.
            this.eventsWithHeaders = new List<EventInfo>(events);
            
            List<EventInfo> groupRows = new List<EventInfo>();

            // Marks data whose first entry has a non-zero LayerId. Such a list is used as the
            // group rows just as it is, with no header records and no sorting.
            bool layered = false;

            if (eventsWithHeaders != null)
            {
                if (eventsWithHeaders.Count > II.C(17022))
                {
                    if (eventsWithHeaders[II.C(17026)].LayerId != 0)
                    {
                        this.grouped = ((II.C(17030) != 0));
                        
                        // groups and events become the same list object, so group positions equal
                        // positions in events.
                        groupRows = events;

                        layered = true;
                    }
                }
            }

            if (!layered)
            {
                // Events are split by Gruppe. Those whose Gruppe, compared as unsigned, exceeds
                // II.C(26440) are grouped by their (BMZ, Gruppe) pair, and only the first event of
                // each pair is kept, in order of first appearance. Those whose Gruppe equals
                // II.C(26444) stay as individual rows.
                this.grouped = ((II.C(17034) != 0));
                //группируем события одного устройства
                List<EventInfo> firstOfEachGroup = (from e in events where (ulong)e.Gruppe > (ulong)II.C(26440) group e by new { BMZ = e.BMZ, Gruppe = e.Gruppe } into G select G.First()).ToList();
                //записываем в один список все не группирующиеся события и уже сгруппированные
                List<EventInfo> ungrouped = (from e in events where e.Gruppe == II.C(26444) select e).ToList();
                
                // Ungrouped events are added first and the group rows after them; the sort at the
                // end decides the order shown.
                groupRows.AddRange(ungrouped);
                
                // Each (BMZ, Gruppe) pair gets one group row: the pair's first event when its
                // Melder is 0, else an event of that pair whose Melder equals II.C(26432), else a
                // newly built header record.
                using (List<EventInfo>.Enumerator enumerator = firstOfEachGroup.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        EventInfo eventInfo = enumerator.Current;
                        
                        if (eventInfo.Melder == 0)
                        {
                            groupRows.Add(eventInfo);
                        }
                        else
                        {
                            // Searches all of events rather than just the first event, so a
                            // matching record anywhere in the pair is reused instead of a new
                            // header being created.
                            EventInfo existingHeader = (from e in events
                                                    where e.BMZ == eventInfo.BMZ && e.Gruppe == eventInfo.Gruppe && e.Melder == II.C(26432)
                                                    select e).FirstOrDefault<EventInfo>();

                            if (existingHeader != null)
                            {
                                groupRows.Add(existingHeader);
                            }
                            else
                            {
                                EventInfo header;
                                
                                // The caption is Txt.Get(Text.Gruppe), HI.C(4440) and Gruppe, with
                                // the BMZ and HI.C(6227) placed before Gruppe when BMZ is
                                // non-zero. For example, BMZ 2 and Gruppe 5 give the group text,
                                // HI.C(4440), 2, HI.C(6227), 5 joined. In the BMZ case the header
                                // also copies BMZ, which the child filters compare against.
                                if (eventInfo.BMZ == 0)
                                {
                                    header = new EventInfo(II.C(17038), II.C(17042), Txt.Get(Text.Gruppe) + HI.C(4440) + eventInfo.Gruppe, II.C(17050))
                                    {
                                        Melder = (II.C(17054)),
                                        Gruppe = (eventInfo.Gruppe)
                                    };
                                }
                                else
                                {
                                    header = new EventInfo(II.C(17058), II.C(17062), string.Concat(new object[]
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
                                
                                // The header goes just before the pair's first event in
                                // eventsWithHeaders and also becomes the group row. events itself
                                // is left unchanged, so the header never appears among the
                                // children.
                                eventsWithHeaders.Insert(eventsWithHeaders.IndexOf(eventInfo), header);
                                
                                groupRows.Add(header);
                            }
                        }
                    }
                }

                // If more than II.C(17102) rows have an EventId above II.C(26448), rows are
                // ordered by descending EventId; otherwise by BMZ, then Gruppe. Both LINQ sorts
                // are stable, so ties keep their earlier order.
                if (groupRows.Count((EventInfo e) => e.EventId > II.C(26448)) > II.C(17102))
                {
                    groupRows = groupRows.OrderByDescending(e => e.EventId).ToList();
                }
                else
                {
                    groupRows = groupRows.OrderBy(e => e.BMZ).ThenBy(e => e.Gruppe).ToList();
                }
            }
            
            // Assigned only at the end, so members reading groups never see a half-built list.
            this.groups = groupRows;
        }


        public override int GroupCount
        {
            get
            {
                // Counts group rows, including built headers, not events.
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
        public View GetRowView(View view, EventInfo eventInfo, ViewGroup parent, bool isGroup, bool isExpanded, int position)
        {
            //если конвертируемый элемент пуст
            if (view == null)
            {
                // A recycled view is reused as it is; only a missing view is inflated, using a
                // different layout for group rows and child rows.
                try
                {//если элемент - группа
                    if (isGroup)
                    {
                        view = activity.LayoutInflater.Inflate(II.C(17110), parent, ((II.C(17114) != 0)));
                    }
                    else
                    {
                        view = activity.LayoutInflater.Inflate(II.C(17118), parent, ((II.C(17122) != 0)));
                    }
                }
                catch (Exception ex)
                {
                    // If inflation fails, view stays null and the method returns null.
                    System.Console.WriteLine(ex.Message ?? "");
                }
            }
            
            // Filling is skipped when inflation failed. Any exception while finding or filling
            // subviews is logged, and the partly filled view is still returned.
            if (view != null)
            {
                try
                {//находим и заполняем часть элемента - TextView 
                    CheckedTextView checkedTextView = view.FindViewById<CheckedTextView>(II.C(17126));
                    //размер шрифта
                    checkedTextView.SetTextSizeDirect(II.E(17130));
                    // Group rows and child rows both show SummaryText.
                    checkedTextView.Text = eventInfo.SummaryText;

                    if (isGroup)
                    {//если элемент - группа, в зависимости от текущего состояния группы устанавливаем или убираем картинку 
                        // Here position is the group position passed by GetGroupView. The child
                        // count picks one of three drawables: two for expanded and collapsed when
                        // the count is above II.C(17138), and a third otherwise.
                        int childrenCount = this.GetChildrenCount(position);
                        ImageView imageView = view.FindViewById<ImageView>(II.C(17134));
                        
                        if (childrenCount > II.C(17138))
                        {
                            if (isExpanded)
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

            return view;
        }
        
        
        /// <summary>
        /// GetChild and GetGroup return null, so callers must use GetChildEvent and GetGroupEvent to
        /// get the event behind a row.
        /// </summary>
        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            return null;
        }


        /// <summary>
        /// Ids are plain child positions and are not tied to events, so after a reload the same id
        /// can name a different event.
        /// </summary>
        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }
        
        
        /// <summary>
        /// Получение события из группы событий
        /// </summary>
        public EventInfo GetChildEvent(int groupPosition, int childPosition)
        {
            // Rebuilds the child list with the same filter as GetChildrenCount and indexes it by
            // childPosition; an index past the end throws. For example, with group row BMZ 1,
            // Gruppe 3 and events (BMZ, Gruppe, Melder) = (1,3,0), (1,3,4), (2,3,4), (1,3,7), the
            // children are (1,3,4) and (1,3,7), and childPosition 1 gives Melder 7.
            return (from event_info in this.events
                    where event_info.Gruppe == groups[groupPosition].Gruppe && event_info.Gruppe != 0 && event_info.Melder != 0 && event_info.BMZ == groups[groupPosition].BMZ
                    select event_info).ToArray<EventInfo>()[childPosition];
        }


        public EventInfo GetGroupEvent(int groupPosition)
        {
            // Returns the group row itself, which may be a built header that is not in events.
            return this.groups[groupPosition];
        }
        
        
        public override int GetChildrenCount(int groupPosition)
        {
            if (this.grouped)
            {
                // This filter must match the ones in GetChildEvent, GetChildView and FindPosition, or
                // child positions will point at different events.
                return (from event_info in this.events
                        where event_info.Gruppe == groups[groupPosition].Gruppe && event_info.Gruppe != 0 && event_info.Melder != 0 && event_info.BMZ == groups[groupPosition].BMZ
                        select event_info).Count<EventInfo>();
            }
            
            // When grouped is false, every group reports the fixed count from II.C(17154) without
            // looking at events.
            return II.C(17154);
        }


        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            View view = convertView;
            
            EventInfo[] array = (from event_info in this.events
                                 where event_info.Gruppe == groups[groupPosition].Gruppe && event_info.Gruppe != 0 && event_info.Melder != 0 && event_info.BMZ == groups[groupPosition].BMZ
                                 select event_info).ToArray<EventInfo>();
            
            // When childPosition is past the filtered list, convertView is returned unfilled, and
            // it may be null.
            if (array.Length > childPosition)
            {
                // GetRowView reads position and isExpanded only in its group branch; here they are
                // the child position and the II.C(17162) value.
                return GetRowView(view, array[childPosition], parent, ((II.C(17158) != 0)), ((II.C(17162) != 0)), childPosition);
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

            // Writes each group row's position and text to the console every time the row is
            // bound.
            System.Console.WriteLine(HI.C(42303) 
                + groupPosition 
                + HI.C(4440) 
                + groups[groupPosition].ToString());
            
            // isExpanded comes from the list view and picks the indicator drawable inside
            // GetRowView.
            return this.GetRowView(view, groups[groupPosition], parent, ((II.C(17186) != 0)), isExpanded, groupPosition);
        }


        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return II.C(17190) != 0;
        }


        /// <summary>
        /// Finds the group position and the child position of eventInfo; both keep their preset
        /// values when nothing matches.
        /// </summary>
        public void FindPosition(EventInfo eventInfo, out int groupPosition, out int childPosition)
        {
            groupPosition = II.C(17194);
            
            childPosition = II.C(17198);

            // The first group row with the same BMZ and the same non-zero Gruppe. It is the
            // fallback when eventInfo is not itself a group row, for example when it is a child
            // event, and it also defines the child list searched below.
            EventInfo sameGroup = (from event_info in this.groups
                                   where event_info.Gruppe == eventInfo.Gruppe && event_info.Gruppe != 0 && event_info.BMZ == eventInfo.BMZ
                                   select event_info).FirstOrDefault<EventInfo>();
            
            // An exact group-row match is tried first and the BMZ/Gruppe match second.
            if (this.groups.Contains(eventInfo))
            {
                groupPosition = this.groups.IndexOf(eventInfo);
            }
            else if (sameGroup != null)
            {
                groupPosition = this.groups.IndexOf(sameGroup);
            }

            if (this.eventsWithHeaders != null)
            {
                if (this.eventsWithHeaders.Count > II.C(17202))
                {
                    // The child position is only worked out for non-layered data, detected from
                    // the first entry in the same way BuildGroups does.
                    if (this.eventsWithHeaders[II.C(17206)].LayerId == 0)
                    {
                        // The first event with the same BMZ, Gruppe and Melder, so repeated events
                        // of one triple resolve to the earliest. For example, for eventInfo
                        // (1,3,7) and events (1,3,4), (2,3,7), (1,3,7), match is the third event
                        // and the child list is (1,3,4), (1,3,7), giving childPosition 1.
                        EventInfo match = (from event_info in this.events
                                        where event_info.Gruppe != 0 && event_info.Gruppe == eventInfo.Gruppe && event_info.Melder == eventInfo.Melder && event_info.BMZ == eventInfo.BMZ
                                        select event_info).FirstOrDefault<EventInfo>();
                        
                        if (match != null)
                        {
                            // childPosition is match's position within the same filtered child list
                            // GetChildrenCount uses, so it can be passed directly as a child
                            // position.
                            childPosition = (from event_info in this.events
                                 where event_info.Gruppe != 0 && event_info.Gruppe == sameGroup.Gruppe && event_info.Melder != 0 && event_info.BMZ == sameGroup.BMZ
                                 select event_info).ToList<EventInfo>().IndexOf(match);
                        }
                    }
                }
            }
        }

    }
}
