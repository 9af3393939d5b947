/*
 * Three Android list adapters bind in-memory lists to inflated row layouts: one for projects, one
 * for revision history entries and one for revision events. Each adapter serves Count and its
 * indexer from its own list. SetNewListAndRefresh rebuilds that list and then calls
 * NotifyDataSetChanged, so the list view asks for its rows again. GetView reuses convertView when
 * one is passed in. On every call it stores the row's item in a Holder tag, so click and check
 * handlers read the item the view now shows rather than the one it was first inflated for. Icons
 * and backgrounds are chosen from flags on each item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Android.App;
using IrasBasic.Api;
using Android.Util;
using Android.Media;
using IrasBasic.Utility;
using Android.Support.V4.Content;
using IrasBasic.Activitys;
using A;
using ZenteRen;

namespace IrasBasic
{
    #region IPROJECT ADAPTER

    /// <summary>
    /// Binds projects to rows that show the name, three green/red status bubbles and a notification
    /// checkbox whose state is written back to the project's settings and saved.
    /// </summary>
    class IrasListAdapter : BaseAdapter<IrasProject>
    {
        #region VARIABLES

        /// <summary>
        /// A private copy of the caller's list, so later changes to that list do not appear until
        /// SetNewListAndRefresh is called.
        /// </summary>
        List<IrasProject> m_Items;
        Android.App.Activity m_Context;

        #endregion

        #region CTOR

        /// <summary>
        /// Only an Activity is accepted as context; with null or any other object, both fields stay
        /// null, so callers must pass an Activity before Count or GetView is used.
        /// </summary>
        internal IrasListAdapter(object context, List<IrasProject> items)
        {
            if (context != null)
            {
                if (context is Android.App.Activity)
                {
                    m_Context = (context as Android.App.Activity);
                    m_Items = new List<IrasProject>(items);
                }
            }
        }

        #endregion

        #region SEND NEW LIST

        /// <summary>
        /// Clears and refills the same list instance, then notifies so visible rows are rebound; if
        /// items is null, AddRange throws after Clear has already emptied the adapter.
        /// </summary>
        internal void SetNewListAndRefresh(List<IrasProject> items)
        {
            m_Items.Clear();
            m_Items.AddRange(items);
            NotifyDataSetChanged();
        }

        #endregion


        public override IrasProject this[int position]
        {
            get
            {
                return this.m_Items[position];
            }
        }

        /// <summary>
        /// The row index is used as the id, so ids change whenever the list is replaced or
        /// reordered.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override int Count
        {
            get
            {
                return this.m_Items.Count;
            }
        }

        /// <summary>
        /// Holds the checkbox reference; a fresh instance is created on every GetView call and is
        /// not stored on the view.
        /// </summary>
        public class Subscriptions
        {
            public CheckBox subscrCheckBox;
        }

        /// <summary>
        /// Works in two phases: when no view is passed in, it inflates a row and wires the handlers
        /// once; then, on every call, it rebinds the topic, bubbles, checkbox state and tags for
        /// position.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            Subscriptions subscriptions = new Subscriptions();
            View view = convertView;

            // Returns no view for a position past the end, for example a request that arrives
            // after the list has shrunk.
            if (position >= m_Items.Count)
                return null;

            if (view == null)
            {
                try
                {
                    // The layout depends on MainActivity.isTablet for the shared instance; a
                    // recycled view is reused as it is, so both layouts need the same child ids.
                    if (MainActivity.isTablet(MainActivity.Instance))
                        view = m_Context.LayoutInflater.Inflate(Resource.Layout.list_item_project_tablet, parent, false);
                    else
                        view = m_Context.LayoutInflater.Inflate(Resource.Layout.list_item_project, parent, false);

                    // This text view is filled only here, at inflation, while the topic view below
                    // is rebound on every call.
                    var text = view.FindViewById<TextView>(Resource.Id.txt);

                    if (position < m_Items.Count)
                    {
                        text.SetTextSizeDirect(AppConfig.FontSizeMedium);
                        text.Text = m_Items[position].ToString();
                    }

                    ImageView imgBtnShowInformation = view.FindViewById<ImageView>(Resource.Id.btnListItemProjectShowInformation);
                    // Wired once per inflated view; the project is read from the view's Tag at
                    // click time, so a recycled row opens the project that is currently bound to
                    // it.
                    imgBtnShowInformation.Click += delegate (object sender, EventArgs e)
                    {
                        if ((sender as View).Tag != null)
                        {
                            IrasProject current = ((Holder<IrasProject>)(sender as View).Tag).Value;
                            if (m_Context is MainActivity)
                                (m_Context as MainActivity).OpenProjectDialog(current.BoxIdentifier);
                        }
                    };
               
                    // Because the rebind step sets Tag before Checked, a programmatic change
                    // writes the project's own value back to it and still runs SaveSettings, while
                    // a user tap stores the new state for the tagged project.
                    subscriptions.subscrCheckBox = view.FindViewById<CheckBox>(Resource.Id.cbListItemProjectEnableNotification);
                    subscriptions.subscrCheckBox.CheckedChange += delegate (object sender, CheckBox.CheckedChangeEventArgs e)
                    {
                        if ((sender as View).Tag != null)
                        {
                            IrasProject current = ((Holder<IrasProject>)(sender as View).Tag).Value;
                            current.UserSettings.NotificationJump = subscriptions.subscrCheckBox.Checked;
                            // Settings are persisted through the ProjectStore singleton after
                            // every change of the checkbox.
                            ProjectStore.Instance.SaveSettings();
                        }
                    };
 
                    TextView txtNotification = view.FindViewById<TextView>(Resource.Id.txtListItemProjectNotification);
                    // The label's text and size do not depend on the position, so they are set
                    // only at inflation.
                    txtNotification.Text = Txt.Get(Text.Notification);
                    txtNotification.SetTextSizeDirect(AppConfig.FontSizeSmall);

                }
                catch (Exception E)
                {
                    // Failures during inflation or wiring are only logged; if view is still null,
                    // the rebind step below is skipped and null is returned.
                    System.Console.WriteLine(E.Message ?? "");
                }
            }

            if (position >= m_Items.Count)
                return null;

            if (view != null)
            {
                TextView txtProjectTopic = view.FindViewById<TextView>(Resource.Id.txtListItemProjectTopic);
                if (position < m_Items.Count)
                {
                    IrasProject iproject = m_Items[position];
                    txtProjectTopic.Text = m_Items[position].ToString();

                    View imgApiAvailable = view.FindViewById<View>(Resource.Id.imgListItemProjectServerAvailable);
                    // Green means the project is connected, red means it is not; the two alarm
                    // bubbles below use the same pattern, where green means an unacknowledged
                    // alarm exists.
                    if (iproject.Connected)
                    {
                        imgApiAvailable.SetBackgroundResource(Resource.Drawable.drawable_bubble_green);
                    }
                    else
                    {
                        imgApiAvailable.SetBackgroundResource(Resource.Drawable.drawable_bubble_red);
                    }

                    View imgAlertAvailable = view.FindViewById<View>(Resource.Id.imgListItemProjectAlertAvailable);
                    if (iproject.HasUnacknowledgedPersistentAlarm)
                    {
                        imgAlertAvailable.SetBackgroundResource(Resource.Drawable.drawable_bubble_green);
                    }
                    else
                    {
                        imgAlertAvailable.SetBackgroundResource(Resource.Drawable.drawable_bubble_red);
                    }

                    View imgDispoAvailable = view.FindViewById<View>(Resource.Id.imgListItemProjectDispoAvailable);
                    if (iproject.HasUnacknowledgedPermanentAlarm)
                    {
                        imgDispoAvailable.SetBackgroundResource(Resource.Drawable.drawable_bubble_green);
                    }
                    else
                    {
                        imgDispoAvailable.SetBackgroundResource(Resource.Drawable.drawable_bubble_red);
                    }


                    subscriptions.subscrCheckBox = view.FindViewById<CheckBox>(Resource.Id.cbListItemProjectEnableNotification);
                    // Tags are refreshed on every call so that handlers wired at inflation act on
                    // the current item; this must come before the Checked assignment, for the
                    // reason given at the handler above.
                    subscriptions.subscrCheckBox.Tag = new Holder<IrasProject>(iproject);
                    subscriptions.subscrCheckBox.Checked = iproject.UserSettings.NotificationJump;
                    
                    ImageView imgBtnShowInformation = view.FindViewById<ImageView>(Resource.Id.btnListItemProjectShowInformation);
                    // Refreshed for the same reason, so the info button of a recycled row opens
                    // the project it now shows.
                    imgBtnShowInformation.Tag = new Holder<IrasProject>(iproject);
                }
            }

            return view;
        }
    }

    #endregion
    

    #region REVISIONS ADAPTER

    /// <summary>
    /// Shows revision history entries in the reverse of the order supplied, and highlights the
    /// revision picked for export and any active revision.
    /// </summary>
    class RevisionsListAdapter : BaseAdapter<RevisionHistory>
    {
        #region VARIABLES

        List<RevisionHistory> m_Items;
        Android.App.Activity m_Context;

        #endregion

        #region CTOR

        public RevisionsListAdapter(object context, List<RevisionHistory> items)
        {
            if (context != null)
            {
                if (context is Android.App.Activity)
                {
                    m_Context = (context as Android.App.Activity);
                    // Also creates m_Items on first use, since no list exists yet when the
                    // constructor runs.
                    SortedItemsForID(items);
                }
            }
        }

        #endregion

        #region SEND NEW LIST

        public void SetNewListAndRefresh(List<RevisionHistory> items)
        {
            SortedItemsForID(items);
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Despite its name, this only reverses the list and does not sort by id.
        /// </summary>
        void SortedItemsForID(List<RevisionHistory> items)
        {
            // Created lazily because the constructor reaches here before any list exists; later
            // calls reuse the same instance.
            if (m_Items == null)
                m_Items = new List<RevisionHistory>();

            m_Items.Clear();
            // Reverses the caller's list in place before copying, so the caller's order changes
            // too: for example, [A, B, C] becomes [C, B, A] in both lists, and passing the same
            // list again flips it back.
            items.Reverse();
            m_Items.AddRange(items);       
        }
        #endregion


        public override RevisionHistory this[int position]
        {
            get
            {
                return this.m_Items[position];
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
                return this.m_Items.Count;
            }
        }

        public class Texts
        {
            public TextView txtName;
            public TextView txtStart;
            public TextView txtEnd;
            public TextView txtUser;
            public TextView txtState;
            public ImageView imgBtnShowMap;
        }

        /// <summary>
        /// Unlike the project adapter, this one looks up every child view and sets every text on
        /// each call, whether the view is new or recycled.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            Texts texts = new Texts();
            View view = convertView;

            // These flags decide the background after the try block; when both stay false, the
            // plain revision background is used.
            bool stateActiveRevision = false;
            bool stateIsSelectedRevision = false;

            if (position >= m_Items.Count)
                return null;

            try
            {
                if (view == null)
                {
                    view = m_Context.LayoutInflater.Inflate(Resource.Layout.list_item_revisions, parent, false);
                }

                if (view != null)
                {
                    texts.txtName = view.FindViewById<TextView>(Resource.Id.txtListRevisionsName);
                    texts.txtStart = view.FindViewById<TextView>(Resource.Id.txtListRevisionsStart);
                    texts.txtEnd = view.FindViewById<TextView>(Resource.Id.txtListRevisionsEnd);
                    texts.txtUser = view.FindViewById<TextView>(Resource.Id.txtListRevisionsUser);
                    texts.txtState = view.FindViewById<TextView>(Resource.Id.txtListRevisionsState);
                    texts.imgBtnShowMap = view.FindViewById<ImageView>(Resource.Id.btnListRevisionsShowMap);
                    // Set to Gone on every call, so no row shows a map button.
                    texts.imgBtnShowMap.Visibility = ViewStates.Gone;


                    if (position < m_Items.Count)
                    {
                        texts.txtName.SetTextSizeDirect(AppConfig.FontSizeMedium);
                        texts.txtName.Text = m_Items[position].name;
                        texts.txtStart.SetTextSizeDirect(AppConfig.FontSizeMedium);
                        texts.txtStart.Text = m_Items[position].start.dateTime;
                        texts.txtEnd.SetTextSizeDirect(AppConfig.FontSizeMedium);
                        texts.txtEnd.Text = m_Items[position].stop.dateTime;
                        texts.txtUser.SetTextSizeDirect(AppConfig.FontSizeMedium);
                        texts.txtUser.Text = m_Items[position].start.userID;
                        texts.txtState.SetTextSizeDirect(AppConfig.FontSizeMedium);
                        texts.txtState.Text = m_Items[position].state;

                        // The state is compared to the literal "ACTIVE" with case-sensitive string
                        // equality.
                        if (m_Items[position].state == "ACTIVE")
                            stateActiveRevision = true;
                        // The revision last picked for the export (RevisionDialogs.PollId).
                        if (m_Items[position].revisionID == RevisionDialogs.PollId.ToString())
                            stateIsSelectedRevision = true;

                        // Holds the revision for the click handler, which reads it back from the
                        // Tag at click time.
                        texts.imgBtnShowMap.Tag = new Holder<RevisionHistory>(m_Items[position]);
                    }

                    // Attached on every call, including for recycled views; each click reads the
                    // revision currently stored in the Tag.
                    texts.imgBtnShowMap.Click += delegate (object sender, EventArgs e)
                    {
                        if ((sender as View).Tag != null)
                        {
                            RevisionHistory current = ((Holder<RevisionHistory>)(sender as View).Tag).Value;

                            if (m_Context is MainActivity)
                            {

                                // Convert.ToInt32 throws for a non-numeric revisionID; the
                                // RemoveDialog call that follows makes the managed dialog be
                                // created again, so it picks up the new PollId.
                                RevisionDialogs.PollId = Convert.ToInt32(current.revisionID);

                                (m_Context as MainActivity).RemoveDialog(MainActivity.DIALOG_EXPORTREVISION);
                                (m_Context as MainActivity).ShowDialog(MainActivity.DIALOG_EXPORTREVISION);
                            }
                        }
                    };
                }
            }
            catch (Exception E)
            {
                // Exceptions are only logged, and the code below still runs with whatever view
                // exists at this point.
                System.Console.WriteLine(E.Message ?? "");
            }

            // Priority is selected over active over plain: a revision that is both ACTIVE and
            // equal to PollId gets the dark yellow background.
            LinearLayout lnLayout = view.FindViewById<LinearLayout>(Resource.Id.relListRevisions);

            if (stateIsSelectedRevision)
                lnLayout.SetBackgroundForApi(Android.Support.V4.Content.ContextCompat.GetDrawable(m_Context, Resource.Drawable.revision_layout_darkyellow));
            else if (stateActiveRevision)
                lnLayout.SetBackgroundForApi(Android.Support.V4.Content.ContextCompat.GetDrawable(m_Context, Resource.Drawable.revision_layout_orange));
            else
                lnLayout.SetBackgroundForApi(Android.Support.V4.Content.ContextCompat.GetDrawable(m_Context, Resource.Drawable.revision_layout));

            return view;
        }
    }

    #endregion

    #region REVISION EVENT ADAPTER

    /// <summary>
    /// Shows only the events whose isOutGoing is "0", highlights rows that match the marked
    /// overview element, and opens the event's map document through a button.
    /// </summary>
    class RevisionEventListAdapter : BaseAdapter<JSONRevisionEvent>
    {
        #region VARIABLES

        /// <summary>
        /// Keeps the caller's list reference rather than a copy, so SetNewListAndRefresh also
        /// changes the caller's list.
        /// </summary>
        List<JSONRevisionEvent> m_MainItems;
        /// <summary>
        /// The list that is actually displayed; Count, the indexer and GetView all index into it,
        /// so position refers to the filtered list and not to m_MainItems.
        /// </summary>
        List<JSONRevisionEvent> m_FilteredItems;
        Android.App.Activity m_Context;
        JSONRevisionOverviewElement m_markedItem;
        IrasProject m_Iproject;

        #endregion

        #region CTOR

        public RevisionEventListAdapter(object context, IrasProject Iproject, List<JSONRevisionEvent> items, JSONRevisionOverviewElement markedItem)
        {
            if (context != null)
            {
                if (context is Android.App.Activity)
                {
                    m_Context = (context as Android.App.Activity);
                    m_Iproject = Iproject;
                    m_MainItems = items;
                    // Any isOutGoing value other than "0", including "1" or null, is left out.
                    m_FilteredItems = m_MainItems.Where(s => s.isOutGoing == "0").ToList();
                    m_markedItem = markedItem;
                }
            }
        }
        #endregion
      
        #region SEND NEW LIST

        /// <summary>
        /// items must be a different list from the one already held, because Clear runs first;
        /// passing the held list leaves both lists empty.
        /// </summary>
        public void SetNewListAndRefresh(List<JSONRevisionEvent> items, JSONRevisionOverviewElement markedItem)
        {
            m_markedItem = markedItem;

            m_MainItems.Clear();
            m_MainItems.AddRange(items);
            m_FilteredItems = m_MainItems.Where(s => s.isOutGoing == "0").ToList();
            NotifyDataSetChanged();
        }
        #endregion

        public override JSONRevisionEvent this[int position]
        {
            get
            {
                return this.m_FilteredItems[position];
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
                return this.m_FilteredItems.Count;
            }
        }
               
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;

            if (position >= m_FilteredItems.Count)
                return null;

            if (view == null)
            {
                try
                {
                    view = m_Context.LayoutInflater.Inflate(Resource.Layout.list_item_monitoring, parent, false);

                    var btnShowMap = view.FindViewById<ImageView>(Resource.Id.btnListMonitoringShowMap);
                    // Wired once per inflated view; events with a null or empty mapKey are ignored
                    // on click.
                    btnShowMap.Click += delegate (object sender, EventArgs e)
                    {
                        if ((sender as View).Tag != null)
                        {
                            var tag = ((Holder<JSONRevisionEvent>)(sender as View).Tag).Value;
                            if (!string.IsNullOrEmpty(tag.mapKey))
                            {
                                OpenIrasMap(tag);
                            }
                        }
                    };
                }
                catch (Exception E)
                {
                    System.Console.WriteLine(E.Message ?? "");
                }
            }

            if (view != null)
            {
                if (position < m_FilteredItems.Count)
                {
                    JSONRevisionEvent monitoring = this[position];
                    bool isMarkedItem = false;

                    if (m_markedItem != null)
                    {
                        // A row is marked only when both gruppe and melder are equal, so several
                        // events with the same pair are all highlighted.
                        if (monitoring.gruppe == m_markedItem.gruppe &&
                        monitoring.melder == m_markedItem.melder)
                            isMarkedItem = true;
                    }

                    ImageView imgInboundOutboundIndicator = view.FindViewById<ImageView>(Resource.Id.imgListMonitoringInboundOutboundIndicator);
                    // A value of "1" selects the outbound icon; any other value selects the
                    // inbound icon.
                    if (monitoring.isOutGoing == "1")
                        imgInboundOutboundIndicator.SetImageResource(Resource.Drawable.ic_outbound);
                    else
                        imgInboundOutboundIndicator.SetImageResource(Resource.Drawable.ic_inbound);

                    TextView txtEventCode = view.FindViewById<TextView>(Resource.Id.txtListMonitoringEventCode);
                    txtEventCode.SetTextSizeDirect(AppConfig.FontSizeMedium);
                    txtEventCode.Text = monitoring.eventCodeName ?? string.Empty;

                    TextView txtEventTime = view.FindViewById<TextView>(Resource.Id.txtListMonitoringTime);
                    txtEventTime.SetTextSizeDirect(AppConfig.FontSizeMedium);
                    txtEventTime.Text = monitoring.dateTime;


                    TextView txtSystemText = view.FindViewById<TextView>(Resource.Id.txtListMonitoringSystemText);
                    txtSystemText.SetTextSizeDirect(AppConfig.FontSizeMedium);
                    // Falls back to the pattern "bmzNr - gruppe - melder" when systemText is null
                    // or empty: for bmzNr 12, gruppe 3 and melder 4 the text is "12 - 3 - 4".
                    if (!string.IsNullOrEmpty(monitoring.systemText))
                        txtSystemText.Text = monitoring.systemText ?? "";
                    else
                        txtSystemText.Text = monitoring.bmzNr + " - " + monitoring.gruppe + " - " + monitoring.melder;

                    TextView txtInformationText = view.FindViewById<TextView>(Resource.Id.txtListMonitoringInformation);
                    txtInformationText.SetTextSizeDirect(AppConfig.FontSizeMedium);
                    // Leading and trailing whitespace is trimmed; a null text shows as empty.
                    txtInformationText.Text = monitoring.text != null ? monitoring.text.Trim() : string.Empty;

                    ImageView imgEventFlag = view.FindViewById<ImageView>(Resource.Id.imgListMonitoringFlag);
                    // Red if any flags are set, otherwise yellow for a non-zero isNote, otherwise
                    // green; setedFlags must not be null because its Length is read.
                    if (monitoring.setedFlags.Length > 0)
                        imgEventFlag.SetImageResource(Resource.Drawable.flag_red);
                    else if (monitoring.isNote != 0)
                        imgEventFlag.SetImageResource(Resource.Drawable.flag_yellow);
                    else
                        imgEventFlag.SetImageResource(Resource.Drawable.flag_green);

                    ImageView imgBtnShowMap = view.FindViewById<ImageView>(Resource.Id.btnListMonitoringShowMap);
                    imgBtnShowMap.Tag = new Holder<JSONRevisionEvent>(monitoring);

                    // The red icon marks events that have a map key, matching the click handler,
                    // which acts only on those events.
                    if (!string.IsNullOrEmpty(monitoring.mapKey))
                        imgBtnShowMap.SetImageResource(Resource.Drawable.ic_map_red);
                    else
                        imgBtnShowMap.SetImageResource(Resource.Drawable.ic_map_gray);

                    LinearLayout lnLayout = view.FindViewById<LinearLayout>(Resource.Id.lnLayoutListMonitoringMainLayout);

                    if (isMarkedItem)
                        lnLayout.SetBackgroundForApi(Android.Support.V4.Content.ContextCompat.GetDrawable(m_Context, Resource.Drawable.monitoring_layout_fresh_event));
                    else
                        lnLayout.SetBackgroundForApi(Android.Support.V4.Content.ContextCompat.GetDrawable(m_Context, Resource.Drawable.monitoring_layout));
                }
            }

            return view;
        }

        /// <summary>
        /// Builds the PDF URL through the project's Api and passes it, together with mapKey and the
        /// activity, to the app singleton; m_Iproject must be set.
        /// </summary>
        void OpenIrasMap(JSONRevisionEvent tag)
        {
            string url = m_Iproject.Api.GetPdfUrlForEvent(tag);
            IrasBasicApp.GetInstance().OpenDocument(url, tag.mapKey, m_Context, m_Iproject);
        }
    }

    #endregion
}
