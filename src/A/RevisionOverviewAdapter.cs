/*
 * Feeds an Android ExpandableListView with revision overview entries, grouped by the pair of bmz
 * and gruppe. BuildGroups picks one header row per pair, either an existing melder-0 entry or a
 * synthesized one, and sorts these headers into groups. Children are not stored per group; every
 * count, lookup and child view filters elements again for the group's pair with melder not 0.
 * GetGroupView and GetChildView inflate rows, attach a click handler once per new view and hand
 * off to GetRowView, which sets icons, progress and flags and stores the entry in the icon tags
 * that the click handlers read back. ReloadData swaps in new entries and rebuilds the groups
 * before notifying the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Widget;
using IrasBasic;
using IrasBasic.Api;
using IrasBasic.Utility;
using Java.Lang;
using Android.App;

namespace A
{
    /// <summary>
    /// Group positions index into groups, and child positions index into the filtered entries of
    /// that group's pair. Every lookup method uses the same filter, so positions from one method
    /// are valid in the others.
    /// </summary>
    internal sealed class RevisionOverviewAdapter : BaseExpandableListAdapter
    {
        /// <summary>
        /// Source entries as received. Children are derived from this list on demand, and it never
        /// holds synthesized headers.
        /// </summary>
        private List<JSONRevisionOverviewElement> elements;
        /// <summary>
        /// Copy of elements with synthesized headers inserted. BuildGroups replaces it with a new
        /// list on every build.
        /// </summary>
        private List<JSONRevisionOverviewElement> allElements;
        private Activity activity;
        private IrasBasic.IrasProject project;
        /// <summary>
        /// Header rows sorted by bmz, then gruppe. GroupCount, GetGroupView and the child filters
        /// all read from it by position.
        /// </summary>
        private List<JSONRevisionOverviewElement> groups;
        /// <summary>
        /// Read only by GetFlatPosition, to ask which groups are expanded.
        /// </summary>
        private ExpandableListView listView;

        public RevisionOverviewAdapter(object context, IrasBasic.IrasProject project, List<JSONRevisionOverviewElement> items, ExpandableListView listView)
        {
            if (context != null)
            {
                if (context is Activity)
                {
                    this.project = project;
                    activity = context as Activity;
                    // The incoming list is copied, so the later Clear in ReloadData never empties the
                    // caller's list. If context is null or not an Activity, every field stays null
                    // and the adapter cannot be used.
                    this.elements = new List<JSONRevisionOverviewElement>(items);
                    this.BuildGroups();
                    this.listView = listView;
                }
            }
        }

        /// <summary>
        /// Returns the live list, not a copy. After ReloadData the field points to a new list, so a
        /// reference taken earlier keeps the old content.
        /// </summary>
        public List<JSONRevisionOverviewElement> GetAllElements()
        {
            return allElements;
        }
        
        /// <summary>
        /// Rebuilds allElements and groups from elements. Each distinct (bmz, gruppe) pair gets
        /// exactly one header: the first entry itself if it has melder 0, otherwise a melder-0
        /// entry found elsewhere for the pair, otherwise a new header element.
        /// </summary>
        private void BuildGroups()
        {
allElements = new List<JSONRevisionOverviewElement>(this.elements);
// GroupBy keeps groups in the order their keys first appear, so each x2.First() is the earliest
// entry of that pair in elements.
var firstOfEachGroup = this.elements.GroupBy(x1 => new RevisionGroupKey<int, uint>(x1.bmz, x1.gruppe)).Select(x2 => x2.First()).ToList();
List<JSONRevisionOverviewElement> groupRows = new List<JSONRevisionOverviewElement>();

foreach (
                JSONRevisionOverviewElement first in
                    firstOfEachGroup)
            {
// When the earliest entry of the pair is already a melder-0 row, it serves as the header as is. It
// is not counted as a child, because children require melder not 0.
if(first.melder == 0){
groupRows.Add(first);
}else{
// The lookup for an existing header matches on bmz and gruppe, so a melder-0 entry under another
// control panel with the same zone number does not serve as the header here.
var existingHeader = this.elements.FirstOrDefault(x => x.bmz == first.bmz && x.gruppe == first.gruppe && x.melder == 0);
if (existingHeader == null)
{
JSONRevisionOverviewElement header;
// Headers for bmz 0 carry melder 0 and only a zone label. Other headers carry melder -1 and the
// bmz. Example: a first entry with bmz 3, gruppe 7, melder 2 and no melder-0 row yields a header
// with melder -1, bmz 3, gruppe 7.
if(first.bmz == 0){
header = new JSONRevisionOverviewElement()
	{
		melder = 0,
		gruppe = first.gruppe,
		buttonName = ZenteRen.Txt.Get(IrasBasic.Text.Gruppe) + ": " + first.gruppe
	};
}else{
header = new JSONRevisionOverviewElement()
	{
						melder = -1,
						gruppe = first.gruppe,
						bmz = first.bmz,
						buttonName = ZenteRen.Txt.Get(IrasBasic.Text.BMZ) + ": " + first.bmz + " (Gruppe " +
				                first.gruppe
	};

}

// The synthesized header goes into allElements directly before the group's first entry, so GetButtonList
// returns a flat list with headers in place. elements itself is left without synthesized rows.
allElements.Insert(allElements.IndexOf(first), header);
// The synthesized header exists only in allElements and groups. Child filters and FindPosition,
// which search elements, never see it.
groupRows.Add(header);

}else{
// The existing melder-0 row may sit later in elements than the first entry; it is still used as
// the header.
groupRows.Add(existingHeader);
}
}

}

// Sorting makes group order independent of input order. Example: pairs seen as (2,1), (1,5), (1,3)
// end up as (1,3), (1,5), (2,1).
groupRows = groupRows.OrderBy(x => x.bmz).ThenBy(x => x.gruppe).ToList();

groups = groupRows;

        }

        /// <summary>
        /// Clears and refills the same elements list instance rather than replacing it. BuildGroups
        /// must run before NotifyDataSetChanged, so that the list view's follow-up calls to
        /// GroupCount and GetChildrenCount see the new groups.
        /// </summary>
        public void ReloadData(List<JSONRevisionOverviewElement> newElements, IrasBasic.IrasProject newProject)
        {
            this.elements.Clear();
            this.elements.AddRange(newElements);
            project = newProject;
            this.BuildGroups();
            NotifyDataSetChanged();
        }

        public override int GroupCount
        {
            get { return groups.Count; }
        }

        /// <summary>
        /// The ids reported by GetGroupId and GetChildId are plain positions.
        /// </summary>
        public override bool HasStableIds
        {
            get { return true; }
        }

        /// <summary>
        /// Fills one row for either a group (isChild false) or a child. It resets icons, then
        /// applies revision state, progress and flag icons, and tags the clickable icon with the
        /// entry for the click handlers. Exceptions are logged to the console and the view is
        /// returned as far as it was filled.
        /// </summary>
        public Android.Views.View GetRowView(Android.Views.View view, JSONRevisionOverviewElement item, Android.Views.ViewGroup parent, bool isChild)
        {
            // GetGroupView and GetChildView inflate before calling, so this branch runs only when
            // a caller passes null.
            if (view == null)
            {
                try
                {
                    if (isChild)
                    {
                        view = activity.LayoutInflater.Inflate(Resource.Layout.EinstellungenKindElement, parent, false);
                    }
                    else
                    {
                        view = activity.LayoutInflater.Inflate(Resource.Layout.Item, parent, false);
                    }

                    ImageView clickableIcon = view.FindViewById<ImageView>(Resource.Id.clickableIcon);
                    // The handler is attached only when the view is inflated here, so recycled
                    // views do not collect extra handlers.
                    clickableIcon.Click += this.OnIconClick;
                }
                catch (System.Exception ex)
                {
                    System.Console.WriteLine((ex.Message ?? ""));
                }
            }

            if (view != null)
            {
                try
                {
                    global::Android.Widget.CheckedTextView textElement = view.FindViewById<CheckedTextView>(Resource.Id.activity_einstellungen_adapterText);
                    ImageView melderIcon = view.FindViewById<ImageView>(Resource.Id.activity_einstellungen_adapterImageMelder);
                    ImageView bmzIcon = view.FindViewById<ImageView>(Resource.Id.activity_einstellungen_adapterImageBMZ);
                    ImageView clickableIcon = view.FindViewById<ImageView>(Resource.Id.clickableIcon);

                    // Recycled views still show the icons of their previous row, so each icon is
                    // first reset to its default before the state checks below.
                    if (melderIcon != null)
                    {
                        melderIcon.SetImageResource(Resource.Drawable.melder);
                    }
                    if (bmzIcon != null)
                    {
                        bmzIcon.SetImageResource(Resource.Drawable.bmz);
                    }
                    if (clickableIcon != null)
                    {
                        clickableIcon.SetImageResource(Resource.Drawable.clickable);
                    }


                    if (item != null)
                    {
                        textElement.SetTextSizeDirect(AppConfig.FontSizeSmall);
                        textElement.Text = item.buttonName;

                        if (!isChild)
                        {
                            // A group row gets the check icon when the revision already contains
                            // the header's own bmz/gruppe/melder triple.
                            if (project.Api.RevisionContainsObject(item.bmz, item.gruppe, item.melder))
                            {
                                melderIcon.SetImageResource(Resource.Drawable.revHook);
                            }
                        }

                        if (isChild)
                        {
                            // In maintenance box mode, the bmz icon shows whether this entry's
                            // test mode is active.
                            if (project.Api._boIsWartungsBox)
                            {
                                if (item.boTestModeAktiv)
                                {
                                    bmzIcon.SetImageResource(Resource.Drawable.revTest);
                                }
                                else
                                {
                                    bmzIcon.SetImageResource(Resource.Drawable.simulationsModus);


                                }
                            }

                            int inspected = 0;

                            // Progress is taken over every non-header entry in the same zone of
                            // the same control panel, the children shown for the group.
                            var children = this.elements.Where(x => x.bmz == item.bmz && x.gruppe == item.gruppe && x.melder != 0).ToList();
                            {
                                // The count check avoids a division by zero. With no children, the
                                // clickable icon keeps its default image.
                                if (children.Count >= 1)
                                {
                                    foreach (
                                        JSONRevisionOverviewElement child in
                                            children)
                                    {
                                        if (project.Api.RevisionContainsObject(child.bmz,
                                            child.gruppe,
                                            child.melder))
                                        {
                                            // Each inspected entry adds 1 to inspected. With no
                                            // inspected entry, percent is 0 and the empty-progress
                                            // icon is shown.
                                            inspected = inspected + 1;

                                        }
                                    }

                                    // Integer division is used. Example: inspected 2 over 4
                                    // entries gives 200 / 4 = 50.
                                    int percent = (inspected * 100) / children.Count;

                                    // Example: 3 of 4 inspected gives 75 and blubb1, 1 of 4 gives
                                    // 25 and blubb3, and all 4 gives 100 and revFire.
                                    if (percent == 0)
                                    {
                                        clickableIcon.SetImageResource(Resource.Drawable.blubb4);
                                    }
                                    else if (percent > 0 && percent <= 25)
                                    {
                                        clickableIcon.SetImageResource(Resource.Drawable.blubb3);
                                    }
                                    else if (percent > 26 && percent <= 50)
                                    {
                                        clickableIcon.SetImageResource(Resource.Drawable.blubb2);
                                    }
                                    else if (percent > 51 && percent <= 75)
                                    {
                                        clickableIcon.SetImageResource(Resource.Drawable.blubb1);
                                    }
                                    else if (percent > 76 && percent <= 99)
                                    {
                                        clickableIcon.SetImageResource(Resource.Drawable.blubb);
                                    }
                                    else if (percent == 100)
                                    {
                                        clickableIcon.SetImageResource(Resource.Drawable.revFire);
                                    }
                                }

                            }
                        }
                        else
                        {
                            
                            // Group rows show the fire icon from the entry's own boRevFeuer flag.
                            // Child rows show progress instead.
                            if (item.boRevFeuer)
                            {
                                melderIcon.SetImageResource(Resource.Drawable.revFire);
                            }
                        }

                        ImageView flagIcon = view.FindViewById<ImageView>(Resource.Id.item_flag);
                        // Holder wraps the C# entry so that it can be stored as a Java tag on the
                        // view.
                        flagIcon.Tag = new Holder<JSONRevisionOverviewElement>(item);
                        // The click handlers (OnIconClick, OnChildIconClick, OnGroupIconClick) sit on the
                        // clickable icon and read its tag.
                        clickableIcon.Tag = flagIcon.Tag;


                        // Flags take precedence over Notes. The note icon is set explicitly so
                        // that recycled views lose an earlier flag.
                        if (item.Flags.Length > 0)
                        {
                            flagIcon.SetImageResource(Resource.Drawable.flag_blue);
                        }
                        else if (item.Notes)
                        {
                            flagIcon.SetImageResource(Resource.Drawable.note_flagged);
                        }
                        else
                        {
                            flagIcon.SetImageResource(Resource.Drawable.note);
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    System.Console.WriteLine((ex.Message ?? ""));
                }
            }

            return view;
        }

        /// <summary>
        /// Returns no Java object. Typed access goes through GetChildElement.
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
        /// Uses the same filter as GetChildrenCount and GetChildView, so a child position maps to
        /// the same entry here. A position outside the filtered array throws
        /// IndexOutOfRangeException.
        /// </summary>
        public JSONRevisionOverviewElement GetChildElement(int groupPosition, int childPosition)
        {

            return this.elements.Where(x => x.gruppe == groups[groupPosition].gruppe && x.bmz == groups[groupPosition].bmz && x.melder != 0).ToArray()[childPosition];
        }

        public JSONRevisionOverviewElement GetGroupElement(int groupPosition)
        {
			return groups[groupPosition];
        }

        /// <summary>
        /// Recounted over all elements on each call, so the cost grows with the entry count times
        /// the number of calls.
        /// </summary>
        public override int GetChildrenCount(int groupPosition)
        {
            return this.elements.Count(x => x.gruppe == groups[groupPosition].gruppe && x.bmz == groups[groupPosition].bmz && x.melder != 0);
        }

        /// <summary>
        /// Gives the flat row index of a child, counting every group row and the children of
        /// expanded groups before it. It assumes the target group is expanded. Example: group 0
        /// expanded with 3 children and group 1 collapsed; for group 2, child 1, the result is 3 +
        /// 1 + 2 + 1 = 7.
        /// </summary>
        public int GetFlatPosition(int groupPosition, int childPosition)
        {
            int num = 0;
            for (int index = 0; index < groupPosition; ++index)
            {
                if (listView.IsGroupExpanded(index))
                    num = num + this.GetChildrenCount(index);
            }
            return num + childPosition + groupPosition + 1;
        }

        /// <summary>
        /// Inflates the child layout only for a new view and attaches OnChildIconClick, then lets
        /// GetRowView fill the row.
        /// </summary>
        public override Android.Views.View GetChildView(int groupPosition, int childPosition, bool isLastChild, Android.Views.View convertView, Android.Views.ViewGroup parent)
        {
            Android.Views.View view = convertView;
            if (view == null)
            {
                Android.Views.LayoutInflater inflater = activity.GetSystemService(global::Android.Content.Context.LayoutInflaterService) as Android.Views.LayoutInflater;
                // Inflated with a null parent, so the layout's root layout parameters are not
                // applied against the list.
                view = inflater.Inflate(Resource.Layout.EinstellungenKindElement, null);
                try
                {
                    ImageView clickableIcon = view.FindViewById<ImageView>(Resource.Id.clickableIcon);
                    clickableIcon.Click += OnChildIconClick;
                }
                catch (System.Exception ex)
                {
                    System.Console.WriteLine((ex.Message ?? ""));
                }
            }
            // Child rows are resolved with the same pair filter as GetChildElement, so click
            // handlers and row contents refer to the same entry.
            return this.GetRowView(view, this.elements.Where(x => x.gruppe == groups[groupPosition].gruppe && x.bmz == groups[groupPosition].bmz && x.melder != 0).ToArray()[childPosition], parent, true);
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            return null;
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        /// <summary>
        /// Returns the group position of the element's pair and its index among that group's
        /// children. Defaults are group 0 and child -1, and group 0 stays when no group matches. An
        /// element with melder 0 matches in elements but is not among the children, so
        /// childPosition becomes -1.
        /// </summary>
        public void FindPosition(JSONRevisionOverviewElement element, out int groupPosition, out int childPosition)
        {
            groupPosition = 0;
            childPosition = -1;
            var group = groups.FirstOrDefault(x1 => x1.bmz == element.bmz && x1.gruppe == element.gruppe);
            if (group != null)
            {
                groupPosition = groups.IndexOf(group);
            }

            var match = this.elements.FirstOrDefault(x1 => x1.gruppe == element.gruppe && x1.bmz == element.bmz && x1.melder == element.melder);
            if (match != null && group != null)
            {
                var children = this.elements.Where(x2 => x2.gruppe == group.gruppe && x2.bmz == group.bmz && x2.melder != 0).ToList();

                childPosition = children.IndexOf(match);
            }


        }

        /// <summary>
        /// Inflates the group layout only for a new view and attaches OnGroupIconClick, then
        /// renders the header from groups.
        /// </summary>
        public override Android.Views.View GetGroupView(int groupPosition, bool isExpanded, Android.Views.View convertView, Android.Views.ViewGroup parent)
        {
            Android.Views.View view = convertView;
            if (view == null)
            {
                Android.Views.LayoutInflater inflater = activity.GetSystemService(global::Android.Content.Context.LayoutInflaterService) as Android.Views.LayoutInflater;
                view = inflater.Inflate(Resource.Layout.EinstellungenElternElement, null);
                try
                {
                    ImageView clickableIcon = view.FindViewById<ImageView>(Resource.Id.clickableIcon);
                    clickableIcon.Click += OnGroupIconClick;
                }
                catch (System.Exception ex)
                {
                    System.Console.WriteLine((ex.Message ?? ""));
                }
            }
            return this.GetRowView(view, groups[groupPosition], parent, false);
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }

        /// <summary>
        /// Attached only to views that GetRowView inflates itself. It opens the revision dialog for
        /// the tagged entry when the host is MainActivity.
        /// </summary>
        private void OnIconClick(object sender, System.EventArgs e)
        {
            // The tag is expected to be the Holder wrapper set in GetRowView. Any other tag type
            // makes info null.
            Java.Lang.Object tag = (sender as Android.Views.View).Tag;
            if (tag != null)
            {
                Holder<JSONRevisionOverviewElement> info = (sender as Android.Views.View).Tag as Holder<JSONRevisionOverviewElement>;
                JSONRevisionOverviewElement revision = info.Value;

                if (activity is IrasBasic.Activitys.MainActivity)
                {
                    ((activity as IrasBasic.Activitys.MainActivity)).openrevisionDialog(revision.buttonName, revision.bmz,
                        revision.gruppe, revision.melder, project.BoxIdentifier);
                }
            }
        }

        /// <summary>
        /// Runs for icons on child rows, reading the entry that GetRowView stored in the tag.
        /// </summary>
        private void OnChildIconClick(object sender, EventArgs e)
        {
            Java.Lang.Object tag = (sender as Android.Views.View).Tag;
            if (tag != null)
            {
                Holder<JSONRevisionOverviewElement> info = (sender as Android.Views.View).Tag as Holder<JSONRevisionOverviewElement>;
                JSONRevisionOverviewElement revision = info.Value;

                if (activity is IrasBasic.Activitys.MainActivity)
                {
                    // Stores the tapped entry in Common.revisionElement before opening the dialog. OnIconClick
                    // opens the same dialog without setting it.
                    Common.revisionElement = revision;
                    ((activity as IrasBasic.Activitys.MainActivity)).openrevisionDialog(revision.buttonName, revision.bmz,
                        revision.gruppe, revision.melder, project.BoxIdentifier);
                }
            }
        }

        /// <summary>
        /// Handles the header's clickable icon the same way as a child's. For a synthesized header,
        /// the dialog receives melder -1 and the generated label.
        /// </summary>
        private void OnGroupIconClick(object sender, EventArgs e)
        {
            Java.Lang.Object tag = (sender as Android.Views.View).Tag;
            if (tag != null)
            {
                Holder<JSONRevisionOverviewElement> info = (sender as Android.Views.View).Tag as Holder<JSONRevisionOverviewElement>;
                JSONRevisionOverviewElement revision = info.Value;

                if (activity is IrasBasic.Activitys.MainActivity)
                {
                    Common.revisionElement = revision;
                    ((activity as IrasBasic.Activitys.MainActivity)).openrevisionDialog(revision.buttonName, revision.bmz,
                        revision.gruppe, revision.melder, project.BoxIdentifier);
                }
            }
        }
    }
}
