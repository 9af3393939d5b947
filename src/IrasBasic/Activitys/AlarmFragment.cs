/*
 * Android fragment that shows a project's alarm event lists, the box history and the revision
 * views next to a map preview or camera stream, and switches between them by the selected layer of
 * the project's AlarmModel. The public entry points UiChanged, ConfigurationChanged and TextUpdate
 * post UpdateGui, RebuildLayerButtons or a reselection to the UI thread. ProjectChanged attaches
 * the fragment to a new project's model. UpdateGui refreshes the tab captions, then
 * UpdateLayerView picks FillAlarmView, FillHistoryView or FillRevisionView. Each of these calls
 * MoveContainers to resize the panels and to start or stop revision and history activity on the
 * project API. Revision lists are filled by workers handed to LoggedAsync.Do, which post their
 * adapter updates back to the list views. Setup, posted from OnCreateView, runs the one-time
 * InitializeAlarmFragment that builds the layer buttons the other steps index by layer id.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Activity = Android.App.Activity;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using IrasBasic.Api;
using IrasBasic.Db;
using IrasBasic.Utility;
using A;
using ZenteRen;

namespace IrasBasic.Activitys
{
	using Text = IrasBasic.Text;

	/// <summary>
	/// ProjectChanged puts this instance into the model's ConfigurationConsumer and
	/// CachedMediaItemsConsumer slots, which is why it implements both interfaces.
	/// </summary>
	public class AlarmFragment : Fragment, IConfigurationConsumer, ICachedMediaItemsConsumer
	{

		#region Variablen
		private static int PEGELGAUGE_ACTIVE, PEGELGAUGE_SLEEP;
		/// <summary>
		/// Last layout applied by MoveContainers. It starts as Alarms, the enum's zero value. Setup
		/// therefore moves to None first; otherwise the first move to Alarms would count as no
		/// change and the panel weights would stay as inflated.
		/// </summary>
		private ContainerState lastState;
		private TextView objectNameTV;
		private TextView layerNameTV;
		private ProgressBar alarmListLoadingBar;
		private ListView boxhistoryTV;
		private ProgressBar historyLoadingBar;
		private ListView revisionTV;
		private ListView revisionhistoryTV;
		private ProgressBar revisionloadingBar;
		private ExpandableListView RevisionOverviewExplVw;
		private ExpandableListView expandWorkaroundList;
		/// <summary>
		/// Created by the first overview load and reused through ReloadData afterwards; null until
		/// then, which the overview search and child click check before use.
		/// </summary>
		private RevisionOverviewAdapter RevisionOverview_expl;
		/// <summary>
		/// Created by the first FillAlarmList and reloaded in place later; the search and list
		/// click handlers skip their work while it is null.
		/// </summary>
		private AlarmEventAdapter expandableListAdapter;
		private ProgressBar revisionOverviewLoadingBar, detailsLoadingBar, mapLoadingBar;
		private ImageView mapPreviewImage;
		private ImageView cameraButton;
		private ImageView revisionImage;
		private ImageView alarmSearchButton;
		private ImageView revisionSearchButton;
		private EditText textEdit;
		private EditText textRevisionEdit;
		private com.sylelia.ScaleImageView picOfEvent;

		//filter buttons
		private CheckedTextView bmz_anzeigen;
		private CheckedTextView bmz_neueseite;
		private CheckedTextView bmz_sortieren;
		private CheckedTextView bmz_exportieren;
		private CheckedTextView bmz_exportieren2;
		private CheckedTextView bmz_fortsetzen;
		private CheckedTextView bmz_stop;
		private CheckedTextView bmz_reset;
		private CheckedTextView Filter_anzeigen;

		private TextView infoTV, projectName;
		/// <summary>
		/// Set by InitializeAlarmFragment and exposed as MainContext; null until the first Setup
		/// has run.
		/// </summary>
		private static AlarmFragment instance;
		private JSONRevisionOverviewElement selectedOverviewElement;
		/// <summary>
		/// Layer drawn by the last UpdateLayerView. Layer clicks reset it to ILLEGAL_vLAYER so that
		/// FillHistoryView sees a change and starts a fresh history request even when the same
		/// layer is picked again.
		/// </summary>
		private int lastShownLayer;
		private AlarmListModel alarmListModel;
		/// <summary>
		/// Maps a layer id to its tab button. Fixed layers come from InitializeLayerButtons and
		/// dynamic layers from RebuildLayerButtons. The Fill*View methods index it with
		/// SelectedLayer, so a selected layer without a button makes them throw.
		/// </summary>
		private Dictionary<int, CheckedTextView> cbdict;
		private object eventImageLock = new object();
		private IrasProject project;
		private LinearLayout histFilterContainer;
		private LinearLayout filterTabBar;
		private LinearLayout multiPagerContainer;
		private LinearLayout revisionActionBar;
		private LinearLayout fatFBFNoraActionBar;
		private LinearLayout revGroupFilterContainer;
		private LinearLayout revHistoryFilterContainer;
		/// <summary>
		/// Orders the posting in TextUpdate and UiChanged and the whole body of RebuildLayerButtons
		/// against each other.
		/// </summary>
		private object lockGUI = new object();
		/// <summary>
		/// Request type in force when the revision layout was last applied. MoveContainers uses it
		/// to redo that layout when only the request type has changed.
		/// </summary>
		private RevisionRequestType_e lastRequestType;
		private bool initialized;
		/// <summary>
		/// While true, UiChanged and ConfigurationChanged return without doing anything;
		/// ProjectChanged sets it for the duration of a project swap.
		/// </summary>
		private bool guiUpdatesSuspended;
		private ConnectionState connectionState;
		private ViewGroup containerView;
		private View v;
		private LayoutInflater inflater;
		private bool projectIsChanging;
		/// <summary>
		/// Token source of the running history request, replaced for each new request and cancelled
		/// by CancelHistoryLoading; null before the first request.
		/// </summary>
		private CancellationTokenSource historyCancelTokenSrc;
		private bool _showRevisionStart;
		private bool _showRevisionFilter;
		private bool _showRevisionContinue;
		private bool _showRevisionStop;
		private bool _showRevisionExport;
		private bool _showRevisionResetBMZ;
		private bool _showRevisionProgress;
		private bool _showHistoryFilter;
		/// <summary>
		/// Last lowercased alarm search text and the index of the match that revButtonClick selects
		/// next; a different text restarts at the first match.
		/// </summary>
		private string revSearchString = "";
		private int currentSearchPosition;
		/// <summary>
		/// Same pair of values for the revision overview search in AsycnrevButtonClick.
		/// </summary>
		private string revAsyncSearchString = "";
		private int currentScrollTopp;
		private int currentAsyncSearchPosition;
		/// <summary>
		/// The StartStream loop reads this on every pass; clearing it through IsVideoDisplaying
		/// ends the loop after the current frame.
		/// </summary>
		private volatile bool isVideoDisplaying;
		/// <summary>
		/// URL of the stream loop that should keep running. A StartStream call with another URL
		/// makes an earlier loop see a mismatch and exit.
		/// </summary>
		private string currentStreamUrl;
		/// <summary>
		/// Colour last painted on the connection bar; UpdateConnectionBar compares against it to
		/// skip repainting when the colour has not changed.
		/// </summary>
		private UniColor connectionColor;
		#endregion

		#region Constructor
		public static AlarmFragment MainContext
		{
			get
			{
				return instance;
			}
		}

		/// <summary>
		/// True once InitializeAlarmFragment has run; ProjectChanged does nothing before that.
		/// </summary>
		public bool IsInitialized
		{
			get
			{
				return initialized;
			}
		}
		#endregion

		#region Events

		public override View OnCreateView(
			LayoutInflater inflater,
			ViewGroup container,
			Bundle savedInstanceState
		)
		{
			this.inflater = inflater;
			// Inflated without attaching to container; the framework attaches the returned view
			// itself.
			this.v = inflater.Inflate(Resource.Layout.AlarmFragment, container, false);
			this.project = ProjectStore.Instance.SelectedProject;
			filterTabBar = v.FindViewById<LinearLayout>(Resource.Id.filter_container);
			multiPagerContainer = v.FindViewById<LinearLayout>(Resource.Id.multi_pager_container);
			revisionActionBar = v.FindViewById<LinearLayout>(Resource.Id.revision_action_bar);
			fatFBFNoraActionBar = v.FindViewById<LinearLayout>(Resource.Id.fat_fbf_nora_action_bar);
			revGroupFilterContainer = v.FindViewById<LinearLayout>(Resource.Id.rev_group_filter_container);
			revHistoryFilterContainer = v.FindViewById<LinearLayout>(Resource.Id.rev_history_filter_container);
			// InitializeGuiElements must run first. It assigns containerView, which the Post below
			// uses, and the bmz_* buttons that UpdateLanguage writes to.
			InitializeGuiElements();
			InitializeEventCallbacks();
			SetInfoText(string.Empty);
			// Setup is posted rather than called, so it runs on a later UI pass after this method
			// has returned; alarmListModel, assigned just below, is set by then for
			// InitializeLayerButtons.
			containerView.Post(new System.Action(Setup));
			alarmListModel = project.AlarmModel;
			UpdateLanguage();
			return v;
		}
		/// <summary>
		/// Re-reads the tab, version and revision button captions through Txt.Get and refreshes the
		/// connection bar. It writes to the bmz_* fields assigned by InitializeGuiElements.
		/// </summary>
		public void UpdateLanguage()
		{
			RefreshConnectionBar();
			if (v != null)
			{
				CheckedTextView alarmView = v.FindViewById<CheckedTextView>(Resource.Id.filter_btn_anzeigen);
				CheckedTextView historyView = v.FindViewById<CheckedTextView>(Resource.Id.filter_btn_history);
				CheckedTextView revisionView = v.FindViewById<CheckedTextView>(Resource.Id.filter_btn_revision);
				alarmView.Text = Txt.Get(Text.FILTER_ANZEIGEN);
				historyView.Text = Txt.Get(Text.FILTER_BUCH);
				revisionView.Text = Txt.Get(Text.FILTER_REV);
				v.FindViewById<TextView>(Resource.Id.txt_version).Text = Txt.Get(Text.VERSION) + " [" + Database.VersionString() + "]";
				bmz_anzeigen.Text = Txt.Get(Text.WARTUNGSBOX_ANZEIGEN);
				bmz_exportieren.Text = Txt.Get(Text.BMZ_EXPORTIEREN);
				bmz_fortsetzen.Text = Txt.Get(Text.BMZ_FORTSETZEN);
				bmz_stop.Text = Txt.Get(Text.BMZ_STOP);
				v.FindViewById<TextView>(Resource.Id.label_revision_activity_title).Text = Txt.Get(Text.REVISION_ACTIVITY_TITLE);
				bmz_reset.Text = Txt.Get(Text.BMZ_RESET);
			}

		}
		/// <summary>
		/// SelectEventInList reads this to reposition the alarm list while a project swap is in
		/// progress, even without a tab change.
		/// </summary>
		private bool ProjectIsChanging
		{
			get
			{
				return projectIsChanging;
			}
			set
			{
				projectIsChanging = value;
			}
		}
		internal void ProjectChanged(IrasProject myProject)
		{
			if (initialized)
			{
				ProjectIsChanging = true;
				guiUpdatesSuspended = true;
				// The old project's model hooks are cleared when the new project differs, or when
				// the fragment's project is still the store's selected project. The new project's
				// hooks are set in either case.
				if (project != myProject || project == ProjectStore.Instance.SelectedProject)
				{
					project.AlarmModel.CachedMediaItemsConsumer = null;
					project.AlarmModel.ConfigurationConsumer = null;
					project.FbfModel.fbfGuiUpdaterRef = null;
					project.FatModel.Observer = null;
				}
				project = myProject;
				alarmListModel = project.AlarmModel;
				project.AlarmModel.RegisterUserActivity();
				project.AlarmModel.ConfigurationConsumer = this;
				project.AlarmModel.CachedMediaItemsConsumer = this;
				// cleanup
				if (boxhistoryTV.Adapter != null)
				{
					boxhistoryTV.Adapter = null;
				}
				// Updates are re-enabled before the two calls below, because both return early
				// while suspended. ConfigurationChanged rebuilds the layer buttons for the new
				// project, and UiChanged redraws the selected layer.
				guiUpdatesSuspended = false;
				ConfigurationChanged();
				UiChanged();
				ProjectIsChanging = false;
			}
		}

		/// <summary>
		/// Its body runs once per instance. It publishes the instance as MainContext, registers the
		/// main activity with the app, builds the fixed layer buttons (which also selects the
		/// external response layer) and starts PegelgaugeController's surface work.
		/// </summary>
		private void InitializeAlarmFragment()
		{
			if (!initialized)
			{
				instance = this;
				IrasBasicApp.GetInstance().AddActivity(MainActivity.Instance);
				InitializeLayerButtons();
				initialized = true;
				PegelgaugeController.MainContext.StartSurfaceWork();
			}
		}

		/// <summary>
		/// Posts RefreshSelection to the UI thread. The lock covers only the posting, not the UI
		/// work that runs later.
		/// </summary>
		public void TextUpdate()
		{
			lock (lockGUI)
			{
				Activity.RunOnUiThread(new Action(RefreshSelection));
			}
		}

		public void UiChanged()
		{
			if (!guiUpdatesSuspended)
			{
				lock (lockGUI)
				{
					MainActivity.Instance.RunOnUiThread(new Action(UpdateGui));
				}
			}
		}

		/// <summary>
		/// Acts only while the fragment is added and has an activity. Exceptions raised while
		/// posting RebuildLayerButtons are logged with their stack trace and not passed on.
		/// </summary>
		public void ConfigurationChanged()
		{
			Activity a = Activity;
			if (IsAdded)
			{
				if (a != null && !guiUpdatesSuspended)
				{
					try
					{
						MainActivity.Instance.RunOnUiThread(new Action(RebuildLayerButtons));
					}
					catch (Exception ex)
					{
						Logger.Write(LogCategory.Error, "UI Change triggered exception: " + ex.Message + "\n" + ex.StackTrace);
					}
				}
			}
		}
		/// <summary>
		/// Refreshes each tab caption with its event count through SetLayerButtonText. A button
		/// whose layer has no entry in EventLists keeps its old text.
		/// </summary>
		private void CheckBoxReload()
		{
			foreach (int i in cbdict.Keys)
			{
				if (cbdict.ContainsKey(i))
					if (alarmListModel.EventLists.ContainsKey(i))
						SetLayerButtonText(cbdict[i], alarmListModel.EventLists[i].Name, alarmListModel.EventLists[i].eventList);
			}
		}
		/// <summary>
		/// Callback handed to GetAllHistoryEvents. It moves to the UI thread, builds a
		/// BoxHistoryAdapter on the first result or reloads the existing one, and then replaces the
		/// loading bar with the list.
		/// </summary>
		internal void HistoryContentChanged(List<ServerBoxHistoryEvent> history)
		{
			try
			{
				MainActivity.Instance.RunOnUiThread(() =>
				{
					if (boxhistoryTV.Adapter == null)
					{
						boxhistoryTV.Adapter = new BoxHistoryAdapter(MainActivity.Instance, history);
					}
					else
					{
						(boxhistoryTV.Adapter as BoxHistoryAdapter).ReloadData(history);
					}

					boxhistoryTV.Visibility = ViewStates.Visible;
					historyLoadingBar.Visibility = ViewStates.Gone;
					boxhistoryTV.DeferNotifyDataSetChanged();
				});
			}
			catch (Exception)
			{
				throw;
			}
		}

		private void FillHistoryView()
		{
			cbdict[alarmListModel.SelectedLayer].Checked = true;
			// A request starts only when switching onto the history layer. Repeated UpdateGui
			// calls while history is already shown leave the running request alone.
			if (lastShownLayer != LayerCodes.BOXHISTORY_LAYER)
			{
				layerNameTV.Text = alarmListModel.EventLists[alarmListModel.SelectedLayer].Name;
				MoveContainers(ContainerState.History);
				boxhistoryTV.Visibility = ViewStates.Gone;
				historyLoadingBar.Visibility = ViewStates.Visible;
				// Each request gets a new token source. MoveContainers cancels it on a move to
				// alarms or revision, and OnActivityResult cancels it before reloading.
				historyCancelTokenSrc = new CancellationTokenSource();
				project.Api.GetAllHistoryEvents(new Action<List<ServerBoxHistoryEvent>>(HistoryContentChanged), historyCancelTokenSrc.Token);
			}
		}

		/// <summary>
		/// Only shows the revision panel; LoadCurrentRevisionEventsWorker fills the event list. The
		/// loading bar appears only before the first adapter exists, so later refreshes keep the
		/// old list visible.
		/// </summary>
		private void FillRevisionView()
		{
			cbdict[alarmListModel.SelectedLayer].Checked = true;
			MoveContainers(ContainerState.Revision);
			if (revisionTV.Adapter == null)
			{
				revisionTV.Visibility = ViewStates.Gone;
				revisionloadingBar.Visibility = ViewStates.Visible;
			}
		}

		/// <summary>
		/// Moves the alarm list to the event at position in the selected layer's event list; a
		/// position past the end is ignored.
		/// </summary>
		private void SelectEventInList(int position)
		{
			if (alarmListModel.EventLists[alarmListModel.SelectedLayer].eventList.Count > position)
			{
				try
				{
					expandWorkaroundList.Selected = false;
					expandWorkaroundList.SoundEffectsEnabled = false;
					// The click handlers are detached while the list is moved from code, so that
					// the selection calls below do not feed back into SelectEvent; they are
					// attached again afterwards.
					expandWorkaroundList.ItemClick -= MapViewListClickEvenHandler;
					this.expandWorkaroundList.GroupClick -= revision_group_clicked_eventHandler;
					this.expandWorkaroundList.ChildClick -= revision_child_clicked_eventHandler;
					// The list is repositioned only on a tab change or during a project swap;
					// otherwise the user's own scroll position is kept.
					if (alarmListModel.CurrentTabChanged || ProjectIsChanging)
					{
						int ptopos = 0;
						int gpos;
						int cpos;
						EventInfo selectedEvent = alarmListModel.EventLists[alarmListModel.SelectedLayer].eventList[position];
						this.expandableListAdapter.FindPosition(selectedEvent, out gpos, out cpos);
						// Events with Melder or Gruppe at zero, and every event outside the
						// revision layer, are shown as group rows. Other events are child rows,
						// and their group is expanded first so the child has a row in the flat
						// list.
						if (selectedEvent.Melder == 0 || selectedEvent.Gruppe == 0L || alarmListModel.SelectedLayer != LayerCodes.REVISION_vLAYER)
						{
							expandWorkaroundList.SetSelectedGroup(gpos);
							ptopos = expandWorkaroundList.GetFlatListPosition(ExpandableListView.GetPackedPositionForGroup(gpos));
						}
						else
						{
							expandWorkaroundList.ExpandGroup(gpos);
							expandWorkaroundList.SetSelectedChild(gpos, cpos, true);
							ptopos = expandWorkaroundList.GetFlatListPosition(ExpandableListView.GetPackedPositionForChild(gpos, cpos));
						}
						// GetFlatListPosition turns the packed group/child position into the row
						// index that SetItemChecked and SmoothScrollToPosition expect.
						expandWorkaroundList.SetItemChecked(ptopos, true);
						expandWorkaroundList.SmoothScrollToPosition(ptopos);
					}
					expandWorkaroundList.GroupClick += revision_group_clicked_eventHandler;
					expandWorkaroundList.ChildClick += revision_child_clicked_eventHandler;
					expandWorkaroundList.ItemClick += MapViewListClickEvenHandler;
					expandWorkaroundList.SoundEffectsEnabled = true;
				}
				catch (Exception e3)
				{
					Console.WriteLine(e3.Message);
				}
			}
		}

		private void FillAlarmView()
		{
			try
			{
				cbdict[alarmListModel.SelectedLayer].Checked = true;
			}
			catch (Exception ex)
			{
				// Rethrows naming the missing layer and every known key. For example,
				// SelectedLayer 7 with buttons for 1 and 2 gives the message "7 not found in [1,
				// 2, ]".
				string keys = string.Empty;
				foreach (int key in cbdict.Keys)
				{
					keys = keys + key.ToString() + ", ";
				}
				throw new Exception(alarmListModel.SelectedLayer.ToString() + " not found in [" + keys + "]", ex);
			}
			MoveContainers(ContainerState.Alarms);
			MainActivity.Instance.RunOnUiThread(new Action(FillAlarmList));
		}
		#endregion

		#region Bitmap helpers
		/// <summary>
		/// Second step of a two-step decode. The options must come from GetScaledDimensions, so
		/// that OutWidth and OutHeight hold the source size. The method sets InSampleSize from
		/// them, clears InJustDecodeBounds on that same options object and decodes the pixels.
		/// </summary>
		public Bitmap LoadScaledDownBitmapForDisplay(byte[] _bmp, BitmapFactory.Options options, int reqWidth, int reqHeight)
		{
			// Calculate inSampleSize
			options.InSampleSize = CalculateInSampleSize(options, reqWidth, reqHeight);

			// Decode bitmap with inSampleSize set
			options.InJustDecodeBounds = false;
			return BitmapFactory.DecodeByteArray(_bmp, 0, _bmp.Length, options);
		}

		/// <summary>
		/// First step: with InJustDecodeBounds set, DecodeByteArray only reads the image header
		/// into OutWidth and OutHeight and allocates no pixels.
		/// </summary>
		private BitmapFactory.Options GetScaledDimensions(byte[] _bmp)
		{
			BitmapFactory.Options options = new BitmapFactory.Options() { InJustDecodeBounds = true };
			BitmapFactory.DecodeByteArray(_bmp, 0, _bmp.Length, options);
			return options;
		}

		/// <summary>
		/// Multiplies the factor by 1.5 until either half side divided by it no longer exceeds its
		/// bound. Example: a 4000x3000 image into 800x600 gives halves 2000 and 1500. Factors 1,
		/// 1.5 and 2.25 pass, and 3.375 is reached; 1500/3.375 ≈ 444 is not above 600, so the loop
		/// stops and the cast truncates 3.375 to 3.
		/// </summary>
		public static int CalculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
		{
			// Raw height and width of image
			float height = options.OutHeight;
			float width = options.OutWidth;
			double inSampleSize = 1D;

			// An image already inside the requested bounds, or a view not measured yet (0 by 0),
			// keeps a sample size of 1.
			if ((reqWidth > 0 || reqHeight > 0) && (height > reqHeight || width > reqWidth))
			{
				int halfHeight = (int)(height / 2);
				int halfWidth = (int)(width / 2);

				// If one bound is 0 and the other positive, the 0 side never stops the loop, and
				// the factor is driven by the other side alone.
				while ((halfHeight / inSampleSize) > reqHeight
						&& (halfWidth / inSampleSize) > reqWidth)
				{
					inSampleSize *= 1.5;
				}
			}

			return (int)inSampleSize;
		}
		#endregion

		/// <summary>
		/// Clears the detail area (object text, map and stream) and unchecks every tab; the Fill
		/// method for the selected layer then checks its own tab. lastShownLayer is updated only at
		/// the end, so FillHistoryView still compares against the previously drawn layer.
		/// </summary>
		private void UpdateLayerView()
		{
			objectNameTV.Text = string.Empty;
			mapPreviewImage.Visibility = ViewStates.Gone;
			picOfEvent.Visibility = ViewStates.Gone;
			if (IsVideoDisplaying)
			{
				IsVideoDisplaying = false;
			}
			foreach (int i in cbdict.Keys)
			{
				cbdict[i].Checked = false;
			}

			if (alarmListModel.SelectedLayer == LayerCodes.BOXHISTORY_LAYER)
			{
				FillHistoryView();
			}
			else if (alarmListModel.SelectedLayer == LayerCodes.REVISION_vLAYER)
			{
				FillRevisionView();
			}
			else
			{
				FillAlarmView();
			}
			lastShownLayer = alarmListModel.SelectedLayer;
		}

		/// <summary>
		/// Posts the change to the button's own queue. A name of "Fire" with 3 events gives "Fire
		/// [3]"; a null or empty list shows the bare name.
		/// </summary>
		private void SetLayerButtonText(CheckedTextView button, string name, List<EventInfo> events)
		{
			button.Post(() =>
			{
				if (events != null && events.Count > 0)
				{
					button.Text = name + " [" + events.Count + "]";
					return;
				}
				button.Text = name;
			});
		}

		#region activity Recover
		public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			// Request code 100 is the code that both OnHistoryFilterClick and togglebmzSortieren
			// pass when they start FilterSettingsActivity.
			if (requestCode == 100) //filtersettings
			{
				if (resultCode == Result.Ok && boxhistoryTV != null)
				{
					// Reloads only if the history list has been shown before and so has an
					// adapter. The pending request is cancelled, the API history reset and
					// requested again, and an empty adapter is shown; HistoryContentChanged then
					// reloads that adapter with the new result.
					if (boxhistoryTV.Adapter != null)
					{
						CancelHistoryLoading();
						project.Api.ResetHistory();
						historyCancelTokenSrc = new CancellationTokenSource();
						project.Api.GetAllHistoryEvents(new Action<List<ServerBoxHistoryEvent>>(HistoryContentChanged), historyCancelTokenSrc.Token);
						boxhistoryTV.Adapter = new BoxHistoryAdapter(MainActivity.Instance, new List<ServerBoxHistoryEvent>());
					}
				}
			}
			base.OnActivityResult(requestCode, resultCode, data);
		}

		/// <summary>
		/// Each Show* property stores its flag and posts its container method to the UI thread,
		/// which applies the flag as a layout weight of 100 or 0. UpdateRevisionButtons sets them
		/// in groups.
		/// </summary>
		public bool ShowRevisionStart
		{
			get
			{
				return this._showRevisionStart;
			}
			set
			{
				this._showRevisionStart = value;
				MainActivity.Instance.RunOnUiThread(new System.Action(this.RevisionStart));
			}
		}

		public bool ShowRevisionFilter
		{
			get
			{
				return this._showRevisionFilter;
			}
			set
			{
				this._showRevisionFilter = value;
				MainActivity.Instance.RunOnUiThread(new System.Action(this.RevisionFilter));
			}
		}

		public bool ShowRevisionContinue
		{
			get
			{
				return this._showRevisionContinue;
			}
			set
			{
				this._showRevisionContinue = value;
				MainActivity.Instance.RunOnUiThread(new System.Action(this.RevisionContinue));
			}
		}

		public bool ShowRevisionStop
		{
			get
			{
				return this._showRevisionStop;
			}
			set
			{
				this._showRevisionStop = value;
				MainActivity.Instance.RunOnUiThread(new System.Action(this.RevisionStop));
			}
		}

		public bool ShowRevisionExport
		{
			get
			{
				return this._showRevisionExport;
			}
			set
			{
				this._showRevisionExport = value;
				MainActivity.Instance.RunOnUiThread(new System.Action(this.RevisionExport));
			}
		}

		public bool ShowRevisionResetBMZ
		{
			get
			{
				return this._showRevisionResetBMZ;
			}
			set
			{
				this._showRevisionResetBMZ = value;
				MainActivity.Instance.RunOnUiThread(new System.Action(this.RevisionResetBMZ));
			}
		}

		public bool ShowRevisionProgress
		{
			get
			{
				return this._showRevisionProgress;
			}
			set
			{
				this._showRevisionProgress = value;
				MainActivity.Instance.RunOnUiThread(new System.Action(this.RevisionProgress));
			}
		}

		public bool ShowHistoryFilter
		{
			get
			{
				return this._showHistoryFilter;
			}
			set
			{
				this._showHistoryFilter = value;
				MainActivity.Instance.RunOnUiThread(new System.Action(this.HistoryFilter));
			}
		}
		#endregion

		#region Init
		/// <summary>
		/// Looks up every view once, sets fixed text sizes and wires the click, scroll and text
		/// handlers. Lists, loading bars and previews start hidden until a layer is drawn. Every
		/// list's Scroll goes to OnListScroll, so scrolling counts as user activity.
		/// </summary>
		private void InitializeGuiElements()
		{
			containerView = v.FindViewById<LinearLayout>(Resource.Id.map_view_container);
			cameraButton = v.FindViewById<ImageView>(Resource.Id.camera_button);
			cameraButton.Click += OnCameraButtonClick;
			cameraButton.Visibility = ViewStates.Gone;
			alarmSearchButton = v.FindViewById<ImageView>(Resource.Id.search_button);
			alarmSearchButton.Click += revButtonClick;
			revisionSearchButton = v.FindViewById<ImageView>(Resource.Id.revision_search_button);
			revisionSearchButton.Click += AsycnrevButtonClick;
			infoTV = v.FindViewById<TextView>(Resource.Id.action_information);
			AndroidExtensions.SetTextSizeDirect(infoTV, 14f);
			infoTV.Gravity = GravityFlags.CenterVertical;
			projectName = v.FindViewById<TextView>(Resource.Id.text_project_name);
			AndroidExtensions.SetTextSizeDirect(projectName, 14f);
			projectName.Gravity = GravityFlags.CenterVertical;
			TextView versionTV = v.FindViewById<TextView>(Resource.Id.txt_version);
			AndroidExtensions.SetTextSizeDirect(versionTV, 12f);
			versionTV.Gravity = GravityFlags.CenterVertical;
			versionTV.LongClick += onLongTextClickEvent;
			versionTV.Text = Txt.Get(Text.VERSION) + " [" + Database.VersionString() + "]";
			alarmListLoadingBar = v.FindViewById<ProgressBar>(Resource.Id.alarmListLoadingBar);
			alarmListLoadingBar.Visibility = ViewStates.Gone;
			historyLoadingBar = v.FindViewById<ProgressBar>(Resource.Id.eventHistorieLoadingBar);
			historyLoadingBar.Visibility = ViewStates.Gone;
			revisionloadingBar = v.FindViewById<ProgressBar>(Resource.Id.revisionloadingBar);
			revisionloadingBar.Visibility = ViewStates.Gone;
			revisionOverviewLoadingBar = v.FindViewById<ProgressBar>(Resource.Id.revisionOverviewLoadingBar);
			revisionOverviewLoadingBar.Visibility = ViewStates.Gone;
			detailsLoadingBar = v.FindViewById<ProgressBar>(Resource.Id.image_progress);
			detailsLoadingBar.Visibility = ViewStates.Gone;
			mapLoadingBar = v.FindViewById<ProgressBar>(Resource.Id.loading_map_progress);
			mapLoadingBar.Visibility = ViewStates.Gone;
			mapPreviewImage = v.FindViewById<ImageView>(Resource.Id.preview_img);
			mapPreviewImage.Visibility = ViewStates.Gone;
			mapPreviewImage.Click += OnMapPreviewClick;
			picOfEvent = v.FindViewById<com.sylelia.ScaleImageView>(Resource.Id.iras_footage);
			picOfEvent.Visibility = ViewStates.Gone;
			expandWorkaroundList = v.FindViewById<ExpandableListView>(Resource.Id.expListViewWorkaroundRevisionData);
			expandWorkaroundList.ItemClick += MapViewListClickEvenHandler;
			expandWorkaroundList.GroupClick += revision_group_clicked_eventHandler;
			expandWorkaroundList.ChildClick += revision_child_clicked_eventHandler;
			expandWorkaroundList.Scroll += OnListScroll;
			expandWorkaroundList.Visibility = ViewStates.Gone;
			boxhistoryTV = v.FindViewById<ListView>(Resource.Id.list_eventsList);
			boxhistoryTV.Scroll += OnListScroll;
			boxhistoryTV.Visibility = ViewStates.Gone;
			revisionTV = v.FindViewById<ListView>(Resource.Id.list_events);
			revisionTV.ItemClick += revisionTVItemClick;
			revisionTV.Scroll += OnListScroll;
			revisionTV.Visibility = ViewStates.Gone;
			revisionhistoryTV = v.FindViewById<ListView>(Resource.Id.list_eventsRevisionList);
			revisionhistoryTV.ItemClick += revision_history_click_evne_Handler;
			revisionhistoryTV.Scroll += OnListScroll;
			revisionhistoryTV.Visibility = ViewStates.Gone;
			RevisionOverviewExplVw = v.FindViewById<ExpandableListView>(Resource.Id.revisionExpExplorer);
			RevisionOverviewExplVw.GroupClick += expListAsyncRevClick;
			RevisionOverviewExplVw.ChildClick += expListAsyncRevChildClick;
			RevisionOverviewExplVw.Scroll += OnListScroll;
			RevisionOverviewExplVw.Visibility = ViewStates.Gone;
			objectNameTV = v.FindViewById<TextView>(Resource.Id.object_name);
			AndroidExtensions.SetTextSizeDirect(objectNameTV, 16f);
			objectNameTV.Visibility = ViewStates.Gone;
			objectNameTV.MovementMethod = new Android.Text.Method.ScrollingMovementMethod();
			layerNameTV = v.FindViewById<TextView>(Resource.Id.layername);
			AndroidExtensions.SetTextSizeDirect(layerNameTV, 14f);
			objectNameTV.Text = string.Empty;
			textEdit = v.FindViewById<EditText>(Resource.Id.text_edit_text);
			AndroidExtensions.SetTextSizeDirect(textEdit, 16f);
			textEdit.TextChanged += revtextchangedEvent;
			textRevisionEdit = v.FindViewById<EditText>(Resource.Id.revision_edit_text);
			AndroidExtensions.SetTextSizeDirect(textRevisionEdit, 16f);
			textRevisionEdit.TextChanged += AsyncRevTextChangedEvent;
			AndroidExtensions.SetTextSizeDirect(v.FindViewById<TextView>(Resource.Id.filter_box_types_label), 14f);

			bmz_anzeigen = v.FindViewById<CheckedTextView>(Resource.Id.filter_history_request);
			bmz_anzeigen.Click += queryBMZrevClick;
			AndroidExtensions.SetTextSizeDirect(bmz_anzeigen, 14f);
			bmz_neueseite = v.FindViewById<CheckedTextView>(Resource.Id.filter_history_new);
			bmz_neueseite.Click += OnbmzneuClick;
			AndroidExtensions.SetTextSizeDirect(bmz_neueseite, 14f);
			// Setting the Show* flags here already posts their layout updates;
			// UpdateRevisionButtons replaces them with state-based values once the revision panel
			// is shown.
			ShowRevisionStart = true;
			bmz_sortieren = v.FindViewById<CheckedTextView>(Resource.Id.filter_history_sorting);
			bmz_sortieren.Click += togglebmzSortieren;
			AndroidExtensions.SetTextSizeDirect(bmz_sortieren, 14f);
			ShowRevisionFilter = true;
			bmz_exportieren = v.FindViewById<CheckedTextView>(Resource.Id.filter_history_query);
			bmz_exportieren.Click += OnExportClick;
			AndroidExtensions.SetTextSizeDirect(bmz_exportieren, 14f);
			ShowRevisionExport = true;
			bmz_exportieren2 = v.FindViewById<CheckedTextView>(Resource.Id.filter_history_export);
			// Both export buttons open the same history export dialog through OnExportClick.
			bmz_exportieren2.Click += OnExportClick;
			AndroidExtensions.SetTextSizeDirect(bmz_exportieren2, 14f);
			bmz_fortsetzen = v.FindViewById<CheckedTextView>(Resource.Id.filter_history_continue);
			bmz_fortsetzen.Click += OnContinueClick;
			AndroidExtensions.SetTextSizeDirect(bmz_fortsetzen, 14f);
			ShowRevisionContinue = true;
			bmz_stop = v.FindViewById<CheckedTextView>(Resource.Id.filter_history_stop);
			bmz_stop.Click += OnStopClick;
			AndroidExtensions.SetTextSizeDirect(bmz_stop, 14f);
			ShowRevisionStop = true;
			bmz_reset = v.FindViewById<CheckedTextView>(Resource.Id.filter_history_reset);
			bmz_reset.Click += OnboxresetClick;
			AndroidExtensions.SetTextSizeDirect(bmz_reset, 14f);
			Filter_anzeigen = v.FindViewById<CheckedTextView>(Resource.Id.filter_anzeigen);
			Filter_anzeigen.Click += OnHistoryFilterClick;
			AndroidExtensions.SetTextSizeDirect(Filter_anzeigen, 14f);
			ShowHistoryFilter = true;
			revisionImage = v.FindViewById<ImageView>(Resource.Id.preview_revision_img);
		}
		#endregion

		#region BLOCK FILTER CLICK EVENTS
		/// <summary>
		/// Steps through the selected layer's events whose text contains the search box text, one
		/// match per click, wrapping around. With matches A, B and C, the clicks select A, B, C, A.
		/// Changing the text restarts at A, and an empty box matches every event.
		/// </summary>
		private void revButtonClick(object sender1, EventArgs e1)
		{
			InputMethodManager imm = (InputMethodManager)MainActivity.Instance.GetSystemService(Context.InputMethodService);
			View focus = MainActivity.Instance.CurrentFocus;
			if (focus != null)
			{
				imm.HideSoftInputFromWindow(focus.WindowToken, HideSoftInputFlags.None);
			}
			alarmListModel.RegisterUserActivity();
			if (expandableListAdapter != null)
			{
				if (revSearchString != textEdit.Text.ToLower())
				{
					currentSearchPosition = 0;
				}
				revSearchString = textEdit.Text.ToLower();
				List<EventInfo> events = alarmListModel.EventLists[alarmListModel.SelectedLayer].eventList.Where(MatchesRevisionSearch).ToList();
				if (events.Count > 0)
				{
					// The stored index can be past the end when the list shrank between clicks; it
					// then restarts at the first match.
					if (currentSearchPosition >= events.Count)
					{
						currentSearchPosition = 0;
					}
					int ptopos;
					int gpos;
					int cpos;
					this.expandableListAdapter.FindPosition(events[this.currentSearchPosition], out gpos, out cpos);
					// Unlike SelectEventInList, this test ignores the layer: any match with both
					// Melder and Gruppe non-zero is shown as a child in an expanded group.
					if (events[this.currentSearchPosition].Melder == 0 || events[this.currentSearchPosition].Gruppe == 0L)
					{
						expandWorkaroundList.SetSelectedGroup(gpos);
						ptopos = expandWorkaroundList.GetFlatListPosition(ExpandableListView.GetPackedPositionForGroup(gpos));
					}
					else
					{
						expandWorkaroundList.ExpandGroup(gpos);
						expandWorkaroundList.SetSelectedChild(gpos, cpos, true);
						ptopos = expandWorkaroundList.GetFlatListPosition(ExpandableListView.GetPackedPositionForChild(gpos, cpos));
					}
					expandWorkaroundList.SetItemChecked(ptopos, true);
					expandWorkaroundList.SmoothScrollToPosition(ptopos);
					this.currentSearchPosition = (currentSearchPosition + 1) % events.Count;
				}
			}
		}
		private void revtextchangedEvent(object sender, Android.Text.TextChangedEventArgs e)
		{
			alarmListModel.RegisterUserActivity();
		}
		/// <summary>
		/// Same cycling search over every element of the revision overview adapter, matched on
		/// buttonName; group rows are used where melder is 0.
		/// </summary>
		private void AsycnrevButtonClick(object sender1, EventArgs e1)
		{
			InputMethodManager imm = (InputMethodManager)MainActivity.Instance.GetSystemService(Context.InputMethodService);
			View focus = MainActivity.Instance.CurrentFocus;
			if (focus != null)
			{
				imm.HideSoftInputFromWindow(focus.WindowToken, HideSoftInputFlags.None);
			}
			if (RevisionOverview_expl != null)
			{
				if (revAsyncSearchString != textRevisionEdit.Text.ToLower())
				{
					currentAsyncSearchPosition = 0;
				}
				revAsyncSearchString = textRevisionEdit.Text.ToLower();
				List<JSONRevisionOverviewElement> exRevObjects = RevisionOverview_expl.GetAllElements().Where(MatchesRevisionOverviewSearch).ToList();
				if (exRevObjects.Count > 0)
				{
					if (currentAsyncSearchPosition >= exRevObjects.Count)
					{
						currentAsyncSearchPosition = 0;
					}
					int ptopos;
					int gpos;
					int cpos;
					RevisionOverview_expl.FindPosition(exRevObjects[this.currentAsyncSearchPosition], out gpos, out cpos);
					if (exRevObjects[this.currentAsyncSearchPosition].melder == 0)
					{
						RevisionOverviewExplVw.SetSelectedGroup(gpos);
						ptopos = RevisionOverviewExplVw.GetFlatListPosition(ExpandableListView.GetPackedPositionForGroup(gpos));
					}
					else
					{
						RevisionOverviewExplVw.ExpandGroup(gpos);
						RevisionOverviewExplVw.SetSelectedChild(gpos, cpos, true);
						ptopos = RevisionOverviewExplVw.GetFlatListPosition(ExpandableListView.GetPackedPositionForChild(gpos, cpos));
						// With exactly one matching child, its revision events are also loaded, as
						// a child click would do.
						if (exRevObjects.Count == 1)
						{
							triggerGUIInFragment(RevisionOverview_expl.GetChildElement(gpos, cpos));
						}
					}
					RevisionOverviewExplVw.SetItemChecked(ptopos, true);
					currentScrollTopp = ptopos;

					RevisionOverviewExplVw.SmoothScrollToPosition(currentScrollTopp);
					this.currentAsyncSearchPosition = (currentAsyncSearchPosition + 1) % exRevObjects.Count;
				}
			}
		}
		private void AsyncRevTextChangedEvent(object sender, Android.Text.TextChangedEventArgs e)
		{
		}

		private void onLongTextClickEvent(object sender, View.LongClickEventArgs e)
		{
			// RemoveDialog drops the cached dialog, so ShowDialog creates it anew instead of
			// reusing an earlier instance; the other dialog handlers below use the same pair.
			MainActivity.Instance.RemoveDialog(MainActivity.DIALOG_BUILDNR);
			MainActivity.Instance.ShowDialog(MainActivity.DIALOG_BUILDNR);
		}
		private void OnHistoryFilterClick(object sender, System.EventArgs e)
		{
			Intent intent = new Intent(MainActivity.Instance, typeof(FilterSettingsActivity));
			intent.PutExtra("fileofProject", "Im FILTER Fragment aufgerufen");
			// Request code 100 ties the result to the history reload in OnActivityResult.
			StartActivityForResult(intent, 100);
		}
		private void OnboxresetClick(object sender, System.EventArgs e)
		{
			MainActivity.Instance.RemoveDialog(MainActivity.DIALOG_RESETBMZ);
			MainActivity.Instance.ShowDialog(MainActivity.DIALOG_RESETBMZ);
		}
		private void queryBMZrevClick(object sender, System.EventArgs e)
		{
			// The current revision poll id is handed to RevisionDialogs before the export dialog
			// is created, so the new dialog uses it.
			RevisionDialogs.PollId = project.Api.RevsionPollID;
			MainActivity.Instance.RemoveDialog(MainActivity.DIALOG_EXPORTREVISION);
			MainActivity.Instance.ShowDialog(MainActivity.DIALOG_EXPORTREVISION);
		}
		private void OnbmzneuClick(object sender, System.EventArgs e)
		{
			MainActivity.Instance.RemoveDialog(MainActivity.DIALOG_START_REVSION);
			MainActivity.Instance.ShowDialog(MainActivity.DIALOG_START_REVSION);
		}
		/// <summary>
		/// Opens the same filter settings screen with the same request code as
		/// OnHistoryFilterClick.
		/// </summary>
		private void togglebmzSortieren(object sender, System.EventArgs e)
		{
			Intent intent = new Intent(MainActivity.Instance, typeof(FilterSettingsActivity));
			intent.PutExtra("fileofProject", "Im FILTER Fragment aufgerufen");
			StartActivityForResult(intent, 100);
		}
		private void OnListScroll(object sender, AbsListView.ScrollEventArgs e)
		{
			alarmListModel.RegisterUserActivity();
		}
		#endregion

		#region Layer buttons
		private void InitializeLayerButtons()
		{
			// A new dictionary replaces any earlier one. For that reason RebuildLayerButtons
			// removes the dynamic buttons from the tab bar before calling this.
			lastShownLayer = LayerCodes.ILLEGAL_vLAYER;
			cbdict = new Dictionary<int, CheckedTextView>();
			cbdict.Add(LayerCodes.EXTERNALRESPONSE_LAYER, v.FindViewById<CheckedTextView>(Resource.Id.cb_external_response));
			cbdict.Add(LayerCodes.BOXHISTORY_LAYER, v.FindViewById<CheckedTextView>(Resource.Id.cb_boxhistory));
			// Without revision permission, the revision tab stays out of cbdict and is wired to
			// onRevisionAccess, which checks the permission again on each click.
			if (project.Api.RevisionIsAllowed)
			{
				cbdict.Add(LayerCodes.REVISION_vLAYER, v.FindViewById<CheckedTextView>(Resource.Id.revisionAccess));
			}
			else
			{
				CheckedTextView revisionAccess = v.FindViewById<CheckedTextView>(Resource.Id.revisionAccess);
				revisionAccess.Click += onRevisionAccess;
				revisionAccess.Checked = false;
				AndroidExtensions.SetTextSizeDirect(revisionAccess, 14f);
				revisionAccess.Gravity = GravityFlags.Center;
			}

			foreach (int i in cbdict.Keys)
			{
				CheckedTextView button = cbdict[i];
				// checkBoxClick reads the layer id from Tag to know which layer to select.
				button.Tag = i;
				button.Text = alarmListModel.EventLists[i].Name;
				try
				{
					// Detaching first stops repeated calls from adding a second checkBoxClick to
					// the same button; removing a handler that is not attached has no effect.
					button.Click -= checkBoxClick;
				}
				catch
				{
				}
				button.Click += checkBoxClick;
				button.Checked = false;
				AndroidExtensions.SetTextSizeDirect(button, 14f);
				button.Gravity = GravityFlags.Center;
			}
			// Each run ends by selecting the external response layer.
			alarmListModel.SelectLayer(LayerCodes.EXTERNALRESPONSE_LAYER, true);
		}
		/// <summary>
		/// The revision layer is selected only while the API allows revision. Resetting
		/// lastShownLayer makes a second click on the history tab start a new history load.
		/// </summary>
		private void checkBoxClick(object sender, EventArgs e)
		{
			int LayerID = (int)(sender as View).Tag;
			if (LayerID != LayerCodes.REVISION_vLAYER || (project != null && project.Api != null && project.Api.RevisionIsAllowed))
			{
				lastShownLayer = LayerCodes.ILLEGAL_vLAYER;
				alarmListModel.SelectLayer(LayerID, true);
			}
		}
		private void InitializeEventCallbacks()
		{
			// The action tabs are wired here; RebuildLayerButtons decides which of them are
			// visible.
			v.FindViewById<View>(Resource.Id.fat_button).Click += onFat;
			v.FindViewById<View>(Resource.Id.fbf_button).Click += onFbf;
			v.FindViewById<View>(Resource.Id.einstellungen_button).Click += onSettings;
			v.FindViewById<View>(Resource.Id.nora_button).Click += onNora;
			v.FindViewById<View>(Resource.Id.multipager_left).Click += onclose_Map_layer;
		}
		/// <summary>
		/// Does nothing before the first history request; otherwise it cancels the token of the
		/// last one.
		/// </summary>
		private void CancelHistoryLoading()
		{
			if (historyCancelTokenSrc != null)
			{
				historyCancelTokenSrc.Cancel();
			}
		}
		#endregion

		#region Containers
		private void MoveContainers(ContainerState st)
		{
			// Acts only on a change of state, or when staying in Revision under a different
			// request type. Repeated UpdateGui calls therefore neither restart revision activity
			// nor cancel the history load.
			if (lastState != st || lastState == ContainerState.Revision && lastRequestType != alarmListModel.RevisionRequestType)
			{
				lastState = st;
				// None matches no case, so it only records the state.
				switch (st)
				{
					case ContainerState.History:
						LinearLayout.LayoutParams param = (LinearLayout.LayoutParams)multiPagerContainer.LayoutParameters;
						param.Weight = 100;
						multiPagerContainer.Visibility = ViewStates.Visible;
						multiPagerContainer.LayoutParameters = param;

						LinearLayout.LayoutParams param1 = (LinearLayout.LayoutParams)revisionActionBar.LayoutParameters;
						param1.Weight = 0;
						revisionActionBar.Visibility = ViewStates.Gone;
						revisionActionBar.LayoutParameters = param1;

						LinearLayout.LayoutParams param2 = (LinearLayout.LayoutParams)fatFBFNoraActionBar.LayoutParameters;
						param2.Weight = 0;
						fatFBFNoraActionBar.Visibility = ViewStates.Gone;
						fatFBFNoraActionBar.LayoutParameters = param2;

						// History stops revision activity but does not cancel history loading,
						// because FillHistoryView starts its request right after this move.
						project.Api.StopRevisionActivity();
						break;
					case ContainerState.Alarms:
						LinearLayout.LayoutParams param13 = (LinearLayout.LayoutParams)multiPagerContainer.LayoutParameters;
						param13.Weight = 0;
						multiPagerContainer.Visibility = ViewStates.Gone;
						multiPagerContainer.LayoutParameters = param13;

						LinearLayout.LayoutParams param12 = (LinearLayout.LayoutParams)revisionActionBar.LayoutParameters;
						param12.Weight = 0;
						revisionActionBar.Visibility = ViewStates.Gone;
						revisionActionBar.LayoutParameters = param12;

						LinearLayout.LayoutParams param11 = (LinearLayout.LayoutParams)fatFBFNoraActionBar.LayoutParameters;
						param11.Weight = 100;
						fatFBFNoraActionBar.Visibility = ViewStates.Visible;
						fatFBFNoraActionBar.LayoutParameters = param11;

						project.Api.StopRevisionActivity();
						CancelHistoryLoading();
						break;
					case ContainerState.Revision:
						LinearLayout.LayoutParams param3 = (LinearLayout.LayoutParams)multiPagerContainer.LayoutParameters;
						param3.Weight = 0;
						multiPagerContainer.Visibility = ViewStates.Gone;
						multiPagerContainer.LayoutParameters = param3;

						LinearLayout.LayoutParams param4 = (LinearLayout.LayoutParams)revisionActionBar.LayoutParameters;
						param4.Weight = 100;
						revisionActionBar.Visibility = ViewStates.Visible;
						revisionActionBar.LayoutParameters = param4;

						LinearLayout.LayoutParams param5 = (LinearLayout.LayoutParams)fatFBFNoraActionBar.LayoutParameters;
						param5.Weight = 0;
						fatFBFNoraActionBar.Visibility = ViewStates.Gone;
						fatFBFNoraActionBar.LayoutParameters = param5;

						// Stored so that the next call can detect a change of request type.
						lastRequestType = alarmListModel.RevisionRequestType;
						RevisionRequestType_e requestType = alarmListModel.RevisionRequestType;
						// Only these two request types switch the filter rows; any other type
						// leaves both rows as they were.
						if (requestType == RevisionRequestType_e.REQUESTTYPE_BMZ_HISTORIE)
						{
							LinearLayout.LayoutParams param6 = (LinearLayout.LayoutParams)revGroupFilterContainer.LayoutParameters;
							param6.Weight = 0;
							revGroupFilterContainer.Visibility = ViewStates.Gone;
							revGroupFilterContainer.LayoutParameters = param6;
							LinearLayout.LayoutParams param7 = (LinearLayout.LayoutParams)revHistoryFilterContainer.LayoutParameters;
							param7.Weight = 100;
							revHistoryFilterContainer.Visibility = ViewStates.Visible;
							revHistoryFilterContainer.LayoutParameters = param7;
						}
						else if (requestType == RevisionRequestType_e.REQUESTTYPE_ANWESENDCODE)
						{
							LinearLayout.LayoutParams param6 = (LinearLayout.LayoutParams)revGroupFilterContainer.LayoutParameters;
							param6.Weight = 100;
							revGroupFilterContainer.Visibility = ViewStates.Visible;
							revGroupFilterContainer.LayoutParameters = param6;
							LinearLayout.LayoutParams param7 = (LinearLayout.LayoutParams)revHistoryFilterContainer.LayoutParameters;
							param7.Weight = 0;
							revHistoryFilterContainer.Visibility = ViewStates.Gone;
							revHistoryFilterContainer.LayoutParameters = param7;
						}
						// Starts revision activity on the API, then sets the action buttons from
						// the current revision state.
						project.Api.StartRevisionActivity();
						UpdateRevisionButtons();
						CancelHistoryLoading();
						break;
				}
			}
		}

		/// <summary>
		/// Maps the API revision state to the action containers. Idle offers only start. Paused
		/// offers continue, export, filter and stop. Running shows progress and filter, and offers
		/// reset only when _boIsWartungsBox is set. Finished offers start, filter and export.
		/// </summary>
		private void UpdateRevisionButtons()
		{
			RevisionState state = project.Api.GetRevisionState();
			switch (state)
			{
				case RevisionState.Paused:
					ShowRevisionStart = false;
					ShowRevisionContinue = true;
					ShowRevisionExport = true;
					ShowRevisionFilter = true;
					ShowRevisionResetBMZ = false;
					ShowRevisionStop = true;
					ShowRevisionProgress = false;
					break;
				case RevisionState.Running:
					ShowRevisionStart = false;
					ShowRevisionContinue = false;
					ShowRevisionProgress = true;
					ShowRevisionResetBMZ = alarmListModel.Api._boIsWartungsBox;
					// Stop stays available unless both bo5SekundenAnzeigeSperreAktiv and
					// boGruppeImTestMode return false.
					bool stopAllowed = true;
					if (!alarmListModel.Api.bo5SekundenAnzeigeSperreAktiv())
					{
						if (!alarmListModel.Api.boGruppeImTestMode())
						{
							stopAllowed = false;
						}
					}
					ShowRevisionStop = stopAllowed;
					ShowRevisionExport = false;
					ShowRevisionFilter = true;
					break;
				case RevisionState.Finished:
					ShowRevisionStart = true;
					ShowRevisionContinue = false;
					ShowRevisionStop = false;
					ShowRevisionFilter = true;
					ShowRevisionResetBMZ = false;
					ShowRevisionExport = true;
					ShowRevisionProgress = false;
					break;
				case RevisionState.Idle:
					ShowRevisionStart = true;
					ShowRevisionContinue = false;
					ShowRevisionExport = false;
					ShowRevisionStop = false;
					ShowRevisionFilter = false;
					ShowRevisionResetBMZ = false;
					ShowRevisionProgress = false;
					break;
			}
		}
		#endregion

		private bool IsStreamLink(EventInfo theEvent)
		{
			// True only for a non-null CamLink that starts with the lowercase text "rtsp".
			if (theEvent != null && theEvent.CamLink != null && theEvent.CamLink.StartsWith("rtsp"))
			{
				return true;
			}
			return false;
		}

		private void SetInfoText(string text)
		{
			MainActivity.Instance.RunOnUiThread(() =>
			{
				infoTV.Text = text;
			});
		}

		private void OnExportClick(object sender, System.EventArgs e)
		{
			MainActivity.Instance.ShowDialog(MainActivity.DIALOG_EXPORTHISTORY);
		}
		private void OnStopClick(object sender, System.EventArgs e)
		{
			alarmListModel.StopRevision();
		}
		private void OnContinueClick(object sender, System.EventArgs e)
		{
			alarmListModel.ContinueRevision();
		}

		/// <summary>
		/// Each mode shows exactly one of the loading bar, the map preview and the stream image,
		/// and hides the other two.
		/// </summary>
		private void SetMapDisplayMode(MapDisplayMode mode)
		{
			switch (mode)
			{
				case MapDisplayMode.Loading:
					mapLoadingBar.Visibility = ViewStates.Visible;
					mapPreviewImage.Visibility = ViewStates.Gone;
					picOfEvent.Visibility = ViewStates.Gone;
					break;
				case MapDisplayMode.Map:
					mapLoadingBar.Visibility = ViewStates.Gone;
					mapPreviewImage.Visibility = ViewStates.Visible;
					picOfEvent.Visibility = ViewStates.Gone;
					break;
				case MapDisplayMode.Stream:
					mapLoadingBar.Visibility = ViewStates.Gone;
					mapPreviewImage.Visibility = ViewStates.Gone;
					picOfEvent.Visibility = ViewStates.Visible;
					break;
			}
		}

		/// <summary>
		/// With StreamInApp set, the button toggles the in-app stream; a second press returns to
		/// the map and clears the frame. Without it, CamLink is passed to whatever app handles
		/// ACTION_VIEW for that URI. Errors, including having no such app, are logged.
		/// </summary>
		private void OnCameraButtonClick(object sender, EventArgs e)
		{
			if (alarmListModel.SelectedEvent != null)
			{
				try
				{
					if (alarmListModel.StreamInApp)
					{
						if (IsVideoDisplaying)
						{
							SetMapDisplayMode(MapDisplayMode.Map);
							IsVideoDisplaying = false;
						}
						else
						{
							StartStream(alarmListModel.SelectedEvent.CamLink);
						}
					}
					else
					{
						Android.Net.Uri uri = Android.Net.Uri.Parse(alarmListModel.SelectedEvent.CamLink);
						Intent video = new Intent(Intent.ActionView, uri);
						StartActivity(video);
					}
				}
				catch (Exception ex)
				{
					Logger.Write(LogCategory.Error, "video error: " + ex);
				}
			}
		}

		private void revisionTVItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			MainActivity.Instance.RunOnUiThread(() => OpenRevisionEventDialog(e.Position));
		}

		/// <summary>
		/// Picking an entry in the revision history switches the API to the table request for that
		/// revision's id, then loads its events and shows the revision panel.
		/// </summary>
		private void revision_history_click_evne_Handler(object sender, AdapterView.ItemClickEventArgs e)
		{
			try
			{
				RevisionHistory revHistObject = null;
				revHistObject = ((sender as ListView).Adapter as RevisionsListAdapter)[e.Position];
				project.Api.SetRevisionPollMode(RevisionRequestType_e.REQUESTTYPE_BMZ_TABELLE, Convert.ToInt32(revHistObject.revisionID));
				LoadCurrentRevisionEvents();
				FillRevisionView();
			}
			catch
			{
			}
		}

		/// <summary>
		/// From API version 58 on, and only while the history request type is active, this switches
		/// back to the table request with id 0, empties the history list and redraws the revision
		/// panel. It returns false in every case.
		/// </summary>
		internal bool BoHistoryModeChanged()
		{
			if (project.Api.ApiVersion >= 58)
			{
				if (project.Api.Requesttype == RevisionRequestType_e.REQUESTTYPE_BMZ_HISTORIE)
				{
					project.Api.SetRevisionPollMode(RevisionRequestType_e.REQUESTTYPE_BMZ_TABELLE, 0);
					(revisionhistoryTV.Adapter as RevisionsListAdapter)?.SetNewListAndRefresh(new List<RevisionHistory>());
					FillRevisionView();
				}
			}
			return false;
		}

		/// <summary>
		/// Loads the revision events for the clicked child and checks its row.
		/// </summary>
		private void expListAsyncRevChildClick(object sender, ExpandableListView.ChildClickEventArgs e)
		{
			if (RevisionOverview_expl != null)
			{
				triggerGUIInFragment(RevisionOverview_expl.GetChildElement(e.GroupPosition, e.ChildPosition));
				int flat = RevisionOverview_expl.GetFlatPosition(e.GroupPosition, e.ChildPosition);
				Console.WriteLine("revision overview position: " + flat.ToString());
				RevisionOverviewExplVw.SetItemChecked(flat, true);
			}
		}

		/// <summary>
		/// Every group click loads that group's events. A first click only checks the row; clicking
		/// the group that is already checked opens or closes it.
		/// </summary>
		private void expListAsyncRevClick(object sender, ExpandableListView.GroupClickEventArgs e)
		{
			triggerGUIInFragment(RevisionOverview_expl.GetGroupElement(e.GroupPosition));
			int ptopos = RevisionOverview_expl.GetFlatPosition(e.GroupPosition, -1);
			Console.WriteLine("revision overview position: " + ptopos.ToString());
			if (RevisionOverviewExplVw.CheckedItemPosition == ptopos)
			{
				if (RevisionOverviewExplVw.IsGroupExpanded(e.GroupPosition))
				{
					RevisionOverviewExplVw.CollapseGroup(e.GroupPosition);
					return;
				}
				RevisionOverviewExplVw.ExpandGroup(e.GroupPosition);
				return;
			}
			RevisionOverviewExplVw.SetItemChecked(ptopos, true);
		}

		/// <summary>
		/// Stores the chosen overview element, which LoadCurrentRevisionEventsWorker hands to the
		/// event adapter, and only then starts that load, so the worker sees the new element.
		/// </summary>
		private void triggerGUIInFragment(JSONRevisionOverviewElement jSONRevisionOverviewElement)
		{
			MainActivity.Instance.RunOnUiThread(() =>
			{
				try
				{
					selectedOverviewElement = jSONRevisionOverviewElement;
					LoadCurrentRevisionEvents();
				}
				catch
				{
				}
			});
		}

		private void revision_child_clicked_eventHandler(object sender, ExpandableListView.ChildClickEventArgs e)
		{
			// Picking a child row selects its event in the model and checks the row at its flat
			// position.
			alarmListModel.RegisterUserActivity();
			if (expandableListAdapter != null)
			{
				alarmListModel.SelectEvent(expandableListAdapter.GetChildEvent(e.GroupPosition, e.ChildPosition));
				int flat = expandWorkaroundList.GetFlatListPosition(ExpandableListView.GetPackedPositionForChild(e.GroupPosition, e.ChildPosition));
				expandWorkaroundList.SetItemChecked(flat, true);
			}
		}

		/// <summary>
		/// Every group click selects the group's event. A click on a group that is not checked only
		/// checks it. A click on the checked group collapses it if it is open, and expands it if it
		/// is closed, but only on the revision layer.
		/// </summary>
		private void revision_group_clicked_eventHandler(object sender, ExpandableListView.GroupClickEventArgs e)
		{
			int ptopos = expandWorkaroundList.GetFlatListPosition(ExpandableListView.GetPackedPositionForGroup(e.GroupPosition));
			alarmListModel.SelectEvent(expandableListAdapter.GetGroupEvent(e.GroupPosition));
			if (expandWorkaroundList.CheckedItemPosition == ptopos)
			{
				if (expandWorkaroundList.IsGroupExpanded(e.GroupPosition))
				{
					expandWorkaroundList.CollapseGroup(e.GroupPosition);
					return;
				}
				if (alarmListModel.SelectedLayer == LayerCodes.REVISION_vLAYER)
				{
					expandWorkaroundList.ExpandGroup(e.GroupPosition);
					return;
				}
			}
			else
			{
				expandWorkaroundList.SetItemChecked(ptopos, true);
			}
		}

		/// <summary>
		/// Plain row clicks select the event at that row through the adapter's indexer, cast to
		/// EventListAdapter.
		/// </summary>
		private void MapViewListClickEvenHandler(object sender, AdapterView.ItemClickEventArgs e)
		{
			alarmListModel.RegisterUserActivity();
			if (expandableListAdapter != null)
			{
				alarmListModel.SelectEvent((expandWorkaroundList.Adapter as EventListAdapter)[e.Position]);
			}
		}

		/// <summary>
		/// A tap on the visible map preview opens the PDF for the selected event through the app,
		/// passing the event's MediaKey and the project.
		/// </summary>
		private void OnMapPreviewClick(object sender, EventArgs e)
		{
			ImageView image = sender as ImageView;
			if (image != null)
			{
				if (image.Visibility != ViewStates.Gone)
				{
					if (alarmListModel.SelectedEvent != null)
					{
						string pdfUrl = project.Api.GetPdfUrlForEvent(alarmListModel.SelectedEvent);
						IrasBasicApp.GetInstance().OpenDocument(pdfUrl, alarmListModel.SelectedEvent.MediaKey, MainActivity.Instance, project);
					}
				}
			}
		}

		#region Revision content loaders
		/// <summary>
		/// The three loaders hand their worker to LoggedAsync.Do; the workers change views only
		/// through View.Post.
		/// </summary>
		private void LoadRevisionHistory()
		{
			LoggedAsync.Do(new Action(LoadRevisionHistoryWorker));
		}

		private void LoadRevisionOverview()
		{
			LoggedAsync.Do(new Action(LoadRevisionOverviewWorker));
		}

		private void LoadCurrentRevisionEvents()
		{
			LoggedAsync.Do(new Action(LoadCurrentRevisionEventsWorker));
		}
		#endregion

		/// <summary>
		/// Setting false clears the stream image every time, even when it was already false.
		/// Setting true only raises the flag that StartStream's loop checks.
		/// </summary>
		private bool IsVideoDisplaying
		{
			get
			{
				return isVideoDisplaying;
			}
			set
			{
				if (isVideoDisplaying != value)
				{
					isVideoDisplaying = value;
				}
				if (!isVideoDisplaying)
				{
					picOfEvent.SetImageBitmap(null);
				}
			}
		}

		private async void StartStream(string url)
		{
			IsVideoDisplaying = true;
			Stopwatch runstopwatch = new Stopwatch();
			SetMapDisplayMode(MapDisplayMode.Loading);
			currentStreamUrl = url;
			Bitmap lastFrame = null;
			// The loop ends when the stream is switched off or another StartStream call replaces
			// currentStreamUrl.
			while (IsVideoDisplaying && currentStreamUrl == url)
			{
				runstopwatch.Start();
				byte[] frame = null;
				try
				{
					// Each frame is a single image fetch with 5000 as its timeout. A failed fetch
					// switches back to the map, but the loop keeps trying.
					frame = await project.WebAccess.GetImage(url, 5000);
				}
				catch
				{
					SetMapDisplayMode(MapDisplayMode.Map);
				}
				runstopwatch.Stop();
				long elapsed = runstopwatch.ElapsedMilliseconds;
				runstopwatch.Reset();
				// Every pass counts as user activity while the stream is running.
				alarmListModel.RegisterUserActivity();
				if (frame != null && currentStreamUrl == url && IsVideoDisplaying)
				{
					SetMapDisplayMode(MapDisplayMode.Stream);
					try
					{
						// Frames are skipped while picOfEvent reports GesturePending.
						if (!picOfEvent.GesturePending)
						{
							using (Bitmap bitmap = BitmapFactory.DecodeByteArray(frame, 0, frame.Length))
							{
								if (bitmap != null)
								{
									picOfEvent.SetImageBitmap(bitmap);
									// The previous frame is disposed only after the new one has
									// been set on the view; a full collection follows, and its
									// duration is printed.
									if (lastFrame != null)
									{
										lastFrame.Dispose();
									}
									Stopwatch gcWatch = new Stopwatch();
									gcWatch.Start();
									GC.Collect(GC.MaxGeneration);
									gcWatch.Stop();
									Console.WriteLine("GC duration ms: " + gcWatch.ElapsedMilliseconds);
									lastFrame = bitmap;
								}
							}
						}
					}
					catch
					{
					}
				}
				// Sets a minimum pace. A 200 ms fetch is followed by a 500 ms wait, about 700 ms
				// per frame; a 600 ms fetch is followed at once by the next one.
				if (elapsed < 500)
				{
					await Task.Delay(500);
				}
			}
		}

		private void RefreshConnectionBar()
		{
			MainActivity.Instance.RunOnUiThread(new Action(UpdateConnectionBar));
		}

		/// <summary>
		/// Any change in media cache progress simply refreshes the connection bar.
		/// </summary>
		public void CachedMediaItemsProgessChanged()
		{
			RefreshConnectionBar();
		}

		/// <summary>
		/// MoveContainers(None) moves lastState away from its zero value, Alarms, so the first
		/// FillAlarmView really lays out the alarm panels; the one-time initialisation then builds
		/// the layer buttons.
		/// </summary>
		private void Setup()
		{
			MoveContainers(ContainerState.None);
			InitializeAlarmFragment();
		}

		private void RefreshSelection()
		{
			if (expandWorkaroundList != null)
			{
				expandWorkaroundList.Post(new Action(ReselectCurrentItem));
			}
		}

		/// <summary>
		/// Re-selects and focuses the current row, then replays a click on it with
		/// MapViewListClickEvenHandler detached, so the replay does not select the event in the
		/// model again. Any exception, for example from a row position of -1, is dropped.
		/// </summary>
		private void ReselectCurrentItem()
		{
			try
			{
				expandWorkaroundList.SetSelection(expandWorkaroundList.SelectedItemPosition);
				expandWorkaroundList.Selected = true;
				expandWorkaroundList.RequestFocus();
				expandWorkaroundList.SoundEffectsEnabled = false;
				expandWorkaroundList.ItemClick -= MapViewListClickEvenHandler;
				expandWorkaroundList.PerformItemClick(expandWorkaroundList.Adapter.GetView(expandWorkaroundList.SelectedItemPosition, null, expandWorkaroundList), 0, 0L);
				expandWorkaroundList.ItemClick += MapViewListClickEvenHandler;
				expandWorkaroundList.SoundEffectsEnabled = true;
			}
			catch
			{
			}
		}

		/// <summary>
		/// Main redraw, posted by UiChanged. It refreshes the tab captions and redraws the selected
		/// layer. On the revision layer it then starts the loaders for the active request type: the
		/// history list for BMZ_HISTORIE, or the overview, events and buttons for ANWESENDCODE.
		/// Errors are logged with their message only.
		/// </summary>
		private void UpdateGui()
		{
			try
			{
				CheckBoxReload();
				UpdateLayerView();
				if (alarmListModel.SelectedLayer == LayerCodes.REVISION_vLAYER)
				{
					RevisionRequestType_e requestType = alarmListModel.RevisionRequestType;
					if (requestType == RevisionRequestType_e.REQUESTTYPE_BMZ_HISTORIE)
					{
						LoadRevisionHistory();
					}
					else if (requestType == RevisionRequestType_e.REQUESTTYPE_ANWESENDCODE)
					{
						LoadRevisionOverview();
						LoadCurrentRevisionEvents();
						UpdateRevisionButtons();
					}
				}
				RefreshConnectionBar();
			}
			catch (Exception e)
			{
				Logger.Write(LogCategory.Error, "UI update failed: " + e.Message);
			}
		}

		private void RebuildLayerButtons()
		{
			lock (lockGUI)
			{
				// Dynamic buttons are removed from the tab bar while the old cbdict still holds
				// them, because InitializeLayerButtons replaces the dictionary.
				for (int layerId = LayerCodes.FIRST_DYNAMIC_LAYER; layerId < LayerCodes.DYNAMIC_LAYER_END; layerId++)
				{
					if (cbdict.ContainsKey(layerId))
					{
						filterTabBar.RemoveView(cbdict[layerId]);
					}
					cbdict.Remove(layerId);
				}
				InitializeLayerButtons();

				// Counts the visible action tabs, starting at 1 for the settings tab. Example: FBF
				// shown, FAT hidden and Nora shown gives 3, and the container becomes three
				// template tab widths wide.
				int visibleTabs = 1;
				View fbfTab = v.FindViewById<View>(Resource.Id.fbf_button);
				// FBF is hidden only when a configuration exists with active 0; having no
				// configuration counts as visible, which matches the check in onFbf.
				if (project.FbfModel.fbfKonfiguration != null && project.FbfModel.fbfKonfiguration.active == 0)
				{
					fbfTab.Visibility = ViewStates.Gone;
				}
				else
				{
					fbfTab.Visibility = ViewStates.Visible;
					visibleTabs += 1;
				}
				View fatTab = v.FindViewById<View>(Resource.Id.fat_button);
				if (project.Api.FatIsReadable)
				{
					fatTab.Visibility = ViewStates.Visible;
					visibleTabs += 1;
				}
				else
				{
					fatTab.Visibility = ViewStates.Gone;
				}
				View noraTab = v.FindViewById<View>(Resource.Id.nora_button);
				if (project.Api._Lizenzeinfo["license"]["nora"] == "1")
				{
					noraTab.Visibility = ViewStates.Visible;
					visibleTabs += 1;
				}
				else
				{
					noraTab.Visibility = ViewStates.Gone;
				}
				View revisionTab = v.FindViewById<View>(Resource.Id.revisionAccess);
				if (project.Api.RevisionIsAllowed)
				{
					revisionTab.Visibility = ViewStates.Visible;
				}
				else
				{
					revisionTab.Visibility = ViewStates.Gone;
				}
				View tabContainer = v.FindViewById<View>(Resource.Id.action_bar_container);
				View tabTemplate = v.FindViewById<View>(Resource.Id.einstellungen_button);
				tabContainer.LayoutParameters.Width = tabTemplate.LayoutParameters.Width * visibleTabs;

				// Dynamic layer buttons are inserted from index 3 of the tab bar onward, in
				// definition order.
				int insertIndex = 3;
				foreach (EventLayer layer in alarmListModel.EventLayerDefinitions)
				{
					CheckedTextView layerButton = (CheckedTextView)inflater.Inflate(Resource.Layout.layer_button, v.FindViewById<ViewGroup>(Resource.Id.filter_container), false);
					layerButton.Text = layer.Name;
					AndroidExtensions.SetTextSizeDirect(layerButton, 14f);
					// The lambda captures the loop variable layer, so each button selects its own
					// LayerId.
					layerButton.Click += (o, e) =>
					{
						alarmListModel.SelectLayer(layer.LayerId, true);
					};
					layerButton.Checked = false;
					layerButton.Gravity = GravityFlags.Center;
					cbdict.Add(layer.LayerId, layerButton);
					filterTabBar.AddView(layerButton, insertIndex++);
				}
				// Loading the revision image is handed to LoggedAsync.Do; the method does its view
				// work through RunOnUiThread.
				LoggedAsync.Do(new Action(LoadRevisionImage));
			}
		}

		/// <summary>
		/// Fetches the box logo through LocalStorage when BoxLogoUrl is not empty and shows it in
		/// revisionImage. With no URL or no data, the built-in iras drawable is used, but only
		/// while the fragment is added, since that needs its Context.
		/// </summary>
		private void LoadRevisionImage()
		{
			try
			{
				FileDBEntry revisionImageFile = null;
				if (project.BoxLogoUrl != "")
				{
					revisionImageFile = LocalStorage.GetFileIfNeeded(project, IrasPaths.ReviewImageEvent.path, true, project.BoxLogoUrl);
				}
				MainActivity.Instance.RunOnUiThread(() =>
				{
					try
					{
						if (revisionImageFile != null && revisionImageFile.Data != null)
						{
							BitmapFactory.Options options = GetScaledDimensions(revisionImageFile.Data);
							// The revision image is scaled to the map preview's current size.
							// Before layout that size is 0, and the image is decoded unscaled.
							using (Bitmap b = LoadScaledDownBitmapForDisplay(revisionImageFile.Data, options, mapPreviewImage.Width, mapPreviewImage.Height))
							{
								if (b != null)
								{
									revisionImage.SetImageBitmap(b);
									revisionImage.Invalidate();
								}
							}
							return;
						}
						if (IsAdded)
						{
							revisionImage.SetImageDrawable(Android.Support.V4.Content.ContextCompat.GetDrawable(Context, Resource.Drawable.iras));
						}
					}
					catch (Exception ex)
					{
						Console.WriteLine("Error Loading List page image: message:" + ex.Message + "  " + ex.StackTrace.ToString());
						Logger.Write(LogCategory.Error, "Error Loading List page image: message:" + ex.Message + "\n" + ex.StackTrace);
					}
				});
			}
			catch (Exception e)
			{
				Console.WriteLine("Load map revision: message:" + e.Message + "  " + e.StackTrace.ToString());
				throw;
			}
		}

		private void FillAlarmList()
		{
			try
			{
				MonitorGroup layer = alarmListModel.EventLists[alarmListModel.SelectedLayer];
				// The first call builds the adapter and hides the group indicator; later calls
				// reload the same adapter in place.
				if (expandWorkaroundList.Adapter == null)
				{
					expandableListAdapter = new AlarmEventAdapter(MainActivity.Instance, layer.eventList);
					expandWorkaroundList.SetAdapter(expandableListAdapter);
					expandWorkaroundList.SetGroupIndicator(null);
					// The stored selection is restored only when the list has events;
					// SelectEventInList also ignores an index past the end.
					if (layer.eventList.Count > 0)
					{
						SelectEventInList(layer.SelectedEventIndex);
					}
				}
				else
				{
					try
					{
						expandableListAdapter.ReloadData(layer.eventList);
						SelectEventInList(layer.SelectedEventIndex);
					}
					catch (Exception ex)
					{
						Console.WriteLine(ex.ToString());
					}
				}
				expandWorkaroundList.DeferNotifyDataSetChanged();
				expandWorkaroundList.Invalidate();
				alarmListLoadingBar.Visibility = ViewStates.Gone;
				layerNameTV.Text = layer.Name;
				// While details are loading, the spinner replaces the object text. Afterwards the
				// text is scrolled back to the top and shows the selected event, or stays empty.
				if (alarmListModel.IsEventDetailsLoading)
				{
					detailsLoadingBar.Visibility = ViewStates.Visible;
					objectNameTV.Visibility = ViewStates.Gone;
				}
				else
				{
					detailsLoadingBar.Visibility = ViewStates.Gone;
					objectNameTV.Visibility = ViewStates.Visible;
					objectNameTV.ScrollTo(0, 0);
					if (alarmListModel.SelectedEvent != null)
					{
						objectNameTV.Text = alarmListModel.SelectedEvent.ToString();
					}
					else
					{
						objectNameTV.Text = string.Empty;
					}
				}
				// Both branches end any running stream, so redrawing the alarm list always returns
				// the detail area to the map or its loading bar.
				if (alarmListModel.IsEventMapLoading)
				{
					SetMapDisplayMode(MapDisplayMode.Loading);
					if (IsVideoDisplaying)
					{
						IsVideoDisplaying = false;
					}
				}
				else
				{
					SetMapDisplayMode(MapDisplayMode.Map);
					if (IsVideoDisplaying)
					{
						IsVideoDisplaying = false;
					}
					byte[] mapImage = alarmListModel.CurrentMapPreviewImage;
					try
					{
						if (mapImage != null)
						{
							BitmapFactory.Options options = GetScaledDimensions(mapImage);
							// Decoded scaled to the preview's current size; before its first
							// layout that size is 0 by 0, and the image is decoded at full size.
							using (Bitmap b = LoadScaledDownBitmapForDisplay(mapImage, options, mapPreviewImage.Width, mapPreviewImage.Height))
							{
								if (b != null)
								{
									mapPreviewImage.SetImageBitmap(b);
								}
							}
						}
						else
						{
							mapPreviewImage.SetImageBitmap(null);
							GC.Collect(0);
							Console.WriteLine("no map preview image");
						}
					}
					catch (Exception ex)
					{
						// Out of memory is detected from the stack trace text. It is logged and
						// memory is collected, and the previous image stays. Any other error is
						// rethrown to the outer handler, which logs it.
						if (ex.StackTrace.Contains("OutOfMemory"))
						{
							Logger.Write(LogCategory.Error, "Out of memory while loading the map preview");
							GC.Collect(GC.MaxGeneration);
							Console.WriteLine("memory collected after map preview failure");
						}
						else
						{
							throw;
						}
					}
				}
				// Camera button visibility follows the model's IsCameraButtonVisible on each fill.
				cameraButton.Visibility = alarmListModel.IsCameraButtonVisible ? ViewStates.Visible : ViewStates.Gone;
			}
			catch (Exception ex)
			{
				Logger.Write(LogCategory.Error, "ERROR while Fill Map view: Message: " + ex.Message);
			}
		}

		#region Filter Containers

		/// <summary>
		/// A container is shown or hidden through its layout weight alone: 100 gives it room in its
		/// row and 0 gives it none, and Visibility is never touched. The seven methods below follow
		/// the same pattern for their own containers.
		/// </summary>
		private void RevisionStart()
		{
			LinearLayout rev = v.FindViewById<LinearLayout>(Resource.Id.rev_start_container);
			LinearLayout.LayoutParams parm = (LinearLayout.LayoutParams)rev.LayoutParameters;
			if (this._showRevisionStart)
			{
				parm.Weight = 100;
				rev.LayoutParameters = parm;
			}
			else
			{
				parm.Weight = 0;
				rev.LayoutParameters = parm;
			}
		}

		private void RevisionFilter()
		{
			LinearLayout revF = v.FindViewById<LinearLayout>(Resource.Id.rev_filter_container);
			LinearLayout.LayoutParams parm = (LinearLayout.LayoutParams)revF.LayoutParameters;
			if (this._showRevisionFilter)
			{
				parm.Weight = 100;
				revF.LayoutParameters = parm;
			}
			else
			{
				parm.Weight = 0;
				revF.LayoutParameters = parm;
			}
		}

		private void RevisionContinue()
		{
			LinearLayout revC = v.FindViewById<LinearLayout>(Resource.Id.rev_continue_container);
			LinearLayout.LayoutParams parm = (LinearLayout.LayoutParams)revC.LayoutParameters;
			if (this._showRevisionContinue)
			{
				parm.Weight = 100;
				revC.LayoutParameters = parm;
			}
			else
			{
				parm.Weight = 0;
				revC.LayoutParameters = parm;
			}
		}

		private void RevisionStop()
		{
			LinearLayout revS = v.FindViewById<LinearLayout>(Resource.Id.rev_stop_container);
			LinearLayout.LayoutParams parm = (LinearLayout.LayoutParams)revS.LayoutParameters;
			if (this._showRevisionStop)
			{
				parm.Weight = 100;
				revS.LayoutParameters = parm;
			}
			else
			{
				parm.Weight = 0;
				revS.LayoutParameters = parm;
			}
		}

		private void RevisionExport()
		{
			LinearLayout revE = v.FindViewById<LinearLayout>(Resource.Id.rev_export_container);
			LinearLayout.LayoutParams parm = (LinearLayout.LayoutParams)revE.LayoutParameters;
			if (this._showRevisionExport)
			{
				parm.Weight = 100;
				revE.LayoutParameters = parm;
			}
			else
			{
				parm.Weight = 0;
				revE.LayoutParameters = parm;
			}
		}

		private void RevisionResetBMZ()
		{
			LinearLayout revBMZreset = v.FindViewById<LinearLayout>(Resource.Id.rev_bmzreset_container);
			LinearLayout.LayoutParams parm = (LinearLayout.LayoutParams)revBMZreset.LayoutParameters;
			if (this._showRevisionResetBMZ)
			{
				parm.Weight = 100;
				revBMZreset.LayoutParameters = parm;
			}
			else
			{
				parm.Weight = 0;
				revBMZreset.LayoutParameters = parm;
			}
		}

		private void RevisionProgress()
		{
			LinearLayout revProgress = v.FindViewById<LinearLayout>(Resource.Id.rev_load_container);
			LinearLayout.LayoutParams parm = (LinearLayout.LayoutParams)revProgress.LayoutParameters;
			if (this._showRevisionProgress)
			{
				parm.Weight = 100;
				revProgress.LayoutParameters = parm;
			}
			else
			{
				parm.Weight = 0;
				revProgress.LayoutParameters = parm;
			}
		}

		/// <summary>
		/// Works on rev_history_filter_container, which MoveContainers also sizes and shows or
		/// hides by request type; whichever of the two runs last decides its weight.
		/// </summary>
		private void HistoryFilter()
		{
			LinearLayout revH = v.FindViewById<LinearLayout>(Resource.Id.rev_history_filter_container);
			LinearLayout.LayoutParams parm = (LinearLayout.LayoutParams)revH.LayoutParameters;
			if (_showHistoryFilter)
			{
				parm.Weight = 100;
				revH.LayoutParameters = parm;
			}
			else
			{
				parm.Weight = 0;
				revH.LayoutParameters = parm;
			}
		}

		#endregion

		/// <summary>
		/// Case-insensitive substring test on the event's ToString text against the live search
		/// box; an empty box matches every event.
		/// </summary>
		private bool MatchesRevisionSearch(EventInfo theEvent)
		{
			return theEvent.ToString().ToLower().Contains(textEdit.Text.ToLower());
		}
		/// <summary>
		/// Same test on the overview element's buttonName; an empty box matches every element.
		/// </summary>
		private bool MatchesRevisionOverviewSearch(JSONRevisionOverviewElement theEvent)
		{
			return theEvent.buttonName.ToLower().Contains(textRevisionEdit.Text.ToLower());
		}
		/// <summary>
		/// Handler for the revision tab when it was created without permission; it selects the
		/// revision layer only if permission has been granted since.
		/// </summary>
		private void onRevisionAccess(object sender, System.EventArgs e)
		{
			if (project != null)
			{
				if (project.Api != null)
				{
					if (project.Api.RevisionIsAllowed)
					{
						lastShownLayer = LayerCodes.ILLEGAL_vLAYER;
						alarmListModel.SelectLayer(LayerCodes.REVISION_vLAYER, true);
					}
				}
			}
		}
		private void onFat(object sender, System.EventArgs e)
		{
			// The same FatIsReadable check that decides whether the FAT tab is visible.
			if (project.Api.FatIsReadable)
			{
				Intent intent = new Intent(MainActivity.Instance, typeof(FatActivity));
				intent.PutExtra("ProjectId", project.BoxIdentifier);
				StartActivity(intent);
			}
		}
		private void onFbf(object sender, System.EventArgs e)
		{
			// Opens FBF unless a configuration exists with active 0, the same rule that hides the
			// FBF tab.
			if (project.FbfModel.fbfKonfiguration == null || project.FbfModel.fbfKonfiguration.active != 0)
			{
				Intent intent = new Intent(MainActivity.Instance, typeof(FbfActivity));
				intent.PutExtra("a", project.BoxIdentifier);
				StartActivity(intent);
			}
		}
		private void onSettings(object sender, System.EventArgs e)
		{
			// Opens Preferences with the MAIN action and the PREFERENCE category set explicitly on
			// the intent.
			Intent nextScreen = new Intent(MainActivity.Instance, typeof(Preferences));
			nextScreen.SetAction("android.intent.action.MAIN");
			nextScreen.AddCategory("android.intent.category.PREFERENCE");
			StartActivity(nextScreen);
		}
		private void onNora(object sender, System.EventArgs e)
		{
			Intent intent = new Intent(MainActivity.Instance, typeof(NoraActivity));
			// The project id is passed under the key read from the general_key_irasproject string
			// resource.
			intent.PutExtra(Application.Context.Resources.GetString(Resource.String.general_key_irasproject), project.BoxIdentifier);
			StartActivity(intent);
		}
		private void onclose_Map_layer(object sender, System.EventArgs e)
		{
			// Shows the project bar from any layer except box history.
			if (alarmListModel.SelectedLayer != LayerCodes.BOXHISTORY_LAYER)
				MainActivity.Instance.ShowProjectBar();
		}

		/// <summary>
		/// Passes the clicked revision event's ObjectName, bmzNr, gruppe and melder, plus the
		/// project's BoxIdentifier, to the activity's revision dialog. A position outside the
		/// adapter, or an adapter of another type, is dropped.
		/// </summary>
		private void OpenRevisionEventDialog(int position)
		{
			JSONRevisionEvent revEvent = null;
			try
			{
				revEvent = (revisionTV.Adapter as RevisionEventListAdapter)[position];
				MainActivity.Instance.openrevisionDialog(revEvent.ObjectName, revEvent.bmzNr, revEvent.gruppe, revEvent.melder, project.BoxIdentifier);
			}
			catch
			{
			}
		}

		/// <summary>
		/// Checks again that the revision layer is still selected when the worker runs. A null or
		/// empty list leaves the shown list unchanged; otherwise the adapter is created or refilled
		/// on the list's own queue.
		/// </summary>
		private void LoadRevisionHistoryWorker()
		{
			try
			{
				if (alarmListModel.SelectedLayer == LayerCodes.REVISION_vLAYER)
				{
					List<RevisionHistory> revHisLI = project.Api.GetRevisionHistoryList();
					if (revHisLI != null && revHisLI.Count > 0)
					{
						revisionhistoryTV.Post(() =>
						{
							if (revisionhistoryTV.Adapter == null)
							{
								revisionhistoryTV.Adapter = new RevisionsListAdapter(MainActivity.Instance, revHisLI);
							}
							else
							{
								(revisionhistoryTV.Adapter as RevisionsListAdapter).SetNewListAndRefresh(revHisLI);
							}
							revisionhistoryTV.DeferNotifyDataSetChanged();
							System.Threading.Thread.Sleep(100);
							revisionhistoryTV.Invalidate();
						});
					}
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("FillRevisionData: message:" + e.Message + "  " + e.StackTrace.ToString());
				Logger.Write(LogCategory.Error, e.ToString());
			}
		}

		/// <summary>
		/// Shows the overview once the API reports it as received, and the overview loading bar
		/// otherwise. It then refreshes the revision history list the same way
		/// LoadRevisionHistoryWorker does.
		/// </summary>
		private void LoadRevisionOverviewWorker()
		{
			try
			{
				if (alarmListModel.SelectedLayer == LayerCodes.REVISION_vLAYER)
				{
					if (project.Api.GetRevisionOverviewReceived())
					{
						List<JSONRevisionOverviewElement> overview = project.Api.GetRevisionOverviewList();
						RevisionOverviewExplVw.Post(() =>
						{
							if (RevisionOverviewExplVw.Adapter == null)
							{
								RevisionOverview_expl = new RevisionOverviewAdapter(MainActivity.Instance, project, overview, RevisionOverviewExplVw);
								RevisionOverviewExplVw.SetAdapter(RevisionOverview_expl);
							}
							else
							{
								RevisionOverview_expl.ReloadData(overview, project);
							}
							RevisionOverviewExplVw.DeferNotifyDataSetChanged();
							System.Threading.Thread.Sleep(100);
							RevisionOverviewExplVw.Invalidate();
							RevisionOverviewExplVw.Visibility = ViewStates.Visible;
							revisionOverviewLoadingBar.Visibility = ViewStates.Gone;
						});
					}
					else
					{
						// Posted through revisionTV, but ShowRevisionOverviewLoading changes only
						// the overview list and its loading bar.
						revisionTV.Post(new Action(ShowRevisionOverviewLoading));
					}
					List<RevisionHistory> PollLogs = project.Api.GetRevisionHistoryList();
					if (PollLogs != null && PollLogs.Count > 0)
					{
						revisionhistoryTV.Post(() =>
						{
							if (revisionhistoryTV.Adapter == null)
							{
								revisionhistoryTV.Adapter = new RevisionsListAdapter(MainActivity.Instance, PollLogs);
							}
							else
							{
								(revisionhistoryTV.Adapter as RevisionsListAdapter).SetNewListAndRefresh(PollLogs);
							}
							revisionhistoryTV.DeferNotifyDataSetChanged();
							revisionhistoryTV.Invalidate();
						});
					}
				}
			}
			catch (Exception g)
			{
				Console.WriteLine("FillRevisionData: message:" + g.Message + "  " + g.StackTrace.ToString());
				Logger.Write(LogCategory.Error, g.ToString());
			}
		}

		private void ShowRevisionOverviewLoading()
		{
			RevisionOverviewExplVw.Visibility = ViewStates.Gone;
			revisionOverviewLoadingBar.Visibility = ViewStates.Visible;
		}

		/// <summary>
		/// Fills revisionTV with the API's current revision events, passing selectedOverviewElement
		/// to the adapter. Until the data is received, the events loading bar is shown instead.
		/// </summary>
		private void LoadCurrentRevisionEventsWorker()
		{
			try
			{
				if (alarmListModel.SelectedLayer == LayerCodes.REVISION_vLAYER)
				{
					if (project.Api.GetRevisionDataReceived())
					{
						List<JSONRevisionEvent> revEvents = project.Api.GetCurrentRevisionEvents();
						revisionTV.Post(() =>
						{
							if (revisionTV.Adapter == null)
							{
								revisionTV.Adapter = new RevisionEventListAdapter(MainActivity.Instance, project, revEvents, selectedOverviewElement);
							}
							else
							{
								(revisionTV.Adapter as RevisionEventListAdapter).SetNewListAndRefresh(revEvents, selectedOverviewElement);
							}
							revisionTV.DeferNotifyDataSetChanged();
							System.Threading.Thread.Sleep(100);
							revisionTV.Invalidate();
							revisionTV.Visibility = ViewStates.Visible;
							revisionloadingBar.Visibility = ViewStates.Gone;
						});
					}
					else
					{
						revisionTV.Post(new Action(ShowRevisionEventsLoading));
					}
				}
			}
			catch (Exception ex)
			{
				Console.WriteLine("FillCurrentRevisionData: message:" + ex.Message + "  " + ex.StackTrace.ToString());
				throw;
			}
		}

		private void ShowRevisionEventsLoading()
		{
			revisionTV.Visibility = ViewStates.Gone;
			revisionloadingBar.Visibility = ViewStates.Visible;
		}

		private void UpdateConnectionBar()
		{
			try
			{
				UniColor color = IrasColors.NotConnnected;
				if (projectName != null)
				{
					// The API returns the bar text and fills in color; if projectName is missing,
					// color stays at NotConnnected.
					projectName.Text = project.Api.GetProjectNameAndConnectionStatusAndConnectionColor(out color, true);
				}
				// Compares R, G and B only, and repaints the background only when one of them has
				// changed.
				if (connectionColor.B != color.B || connectionColor.G != color.G || connectionColor.R != color.R)
				{
					LinearLayout connectionStatusBar = v.FindViewById<LinearLayout>(Resource.Id.connection_bar);
					connectionColor = color;
					connectionStatusBar.SetBackgroundColor(color);
				}
				// Tag is written only on a transition between connected and disconnected.
				// ConnectionState starts as Unknown, so the first call writes it in either case.
				if (project.Api.IsConnected)
				{
					if (connectionState != ConnectionState.Connected)
					{
						v.FindViewById<LinearLayout>(Resource.Id.connection_bar).Tag = "still connected";
						connectionState = ConnectionState.Connected;
					}
				}
				else if (connectionState != ConnectionState.Disconnected)
				{
					v.FindViewById<LinearLayout>(Resource.Id.connection_bar).Tag = "disconnect";
					connectionState = ConnectionState.Disconnected;
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Layout states used by MoveContainers. Alarms is the zero value and therefore the initial
		/// lastState; only Setup uses None.
		/// </summary>
		private enum ContainerState : int
		{
			Alarms = 0,
			History = 1,
			Revision = 2,
			None = 3,
		}

		/// <summary>
		/// Detail area modes for SetMapDisplayMode.
		/// </summary>
		private enum MapDisplayMode : int
		{
			Loading = 0,
			Map = 1,
			Stream = 2,
		}

		/// <summary>
		/// Unknown is only the starting value; UpdateConnectionBar switches between Connected and
		/// Disconnected.
		/// </summary>
		private enum ConnectionState : int
		{
			Unknown = 0,
			Connected = 1,
			Disconnected = 2,
		}
	}
}
