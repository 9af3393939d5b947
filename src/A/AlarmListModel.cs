/*
 * Keeps one event list per layer for an alarm view, tracks the selected tab and event, and reports
 * every change to a UI consumer. The server API calls back into it through the consumer methods.
 * ApplyCurrentEvents copies the API's current events into each layer's MonitorGroup and then picks
 * a layer through SelectLayer or RequestLayer, which hands the chosen event to SelectEvent;
 * SelectEvent loads its details and a preview image in the background. A countdown on a separate
 * thread holds back automatic layer switches after user activity until it runs out. A second
 * background task caches media files for one list, and each new start cancels the run before it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using IrasBasic;
using IrasBasic.Api;
using IrasBasic.Db;
using System.Threading.Tasks;
namespace A
{
/// <summary>
/// The constructor registers the instance with the API as a complete event consumer, so the
/// callback methods below can run on whatever thread the API uses.
/// </summary>
internal sealed class AlarmListModel : IrasBasic.IIrasApiAllEventsConsumer, IrasBasic.IIrasApiNewEventsReceivedConsumer
{
	/// <summary>
	/// Keyed by layer id; ResetLists fills it with two fixed lists, and UpdateEventLayers adds one
	/// group per layer definition.
	/// </summary>
	Dictionary<int, MonitorGroup> eventLists;

	IConfigurationConsumer uiConsumer;
	ICachedMediaItemsConsumer mediaProgressConsumer;

	/// <summary>
	/// Both fields are volatile because RunTabResetCountdown reads and decrements them on another
	/// thread while RegisterUserActivity and StartTabResetCountdown overwrite the remaining count.
	/// </summary>
	volatile bool countdownRunning;
	volatile int countdownRemaining;
	int currentTab;
	int requestedTab;
	object selectionLock;
	int cachedMediaCount;
	int mediaCount;

	IrasBasic.ServerBoxApi api;

	System.Threading.CancellationTokenSource cacheCancellation;

	static int reservedCount;
	static int reservedIndex;

	IrasBasic.EventInfoDetail selectedEvent;
	bool isEventListLoading;
	bool isEventDetailsLoading;
	bool isEventMapLoading;
	bool isCameraButtonVisible;
	byte[] currentMapPreviewImage;
	bool currentTabChanged;
	IrasBasic.IrasProject project;

	/// <summary>
	/// Keeps placeholders across overview updates, so a group gets the same EventInfo object each
	/// time; SelectEvent finds events by reference, so a recreated placeholder would not match.
	/// </summary>
	List<IrasBasic.EventInfo> groupPlaceholderEvents;
	IrasBasic.Api.JSONRevisionOverviewElement selectedRevisionOverviewElement;

	object mediaCacheLock = new Object ();
	/// <summary>
	/// Where both locks are held, selectionLock is taken first and eventListsLock inside it, as in
	/// UpdateEventLayers; other code should keep that order.
	/// </summary>
	object eventListsLock = new Object ();

	internal AlarmListModel (IrasBasic.IrasProject project)
	{
		selectionLock = new Object ();

		api = project.Api;
		Project = project;

		api.AddCompleteEventConsumer (this);

		// Replaces the lists with the two fixed groups and sets the start tab, so EventLists and
		// the tab logic have keys to work with.
		ResetLists ();
	}

	internal IrasBasic.EventInfoDetail SelectedEvent {
		get { return selectedEvent;}
		private set{selectedEvent=value;}
	}

	internal bool IsEventListLoading {
		get { return isEventListLoading;}
		private set{isEventListLoading=value;}
	}

	internal bool IsEventDetailsLoading {
		get { return isEventDetailsLoading;}
		private set{isEventDetailsLoading=value;}
	}

	internal bool IsEventMapLoading {
		get { return isEventMapLoading;}
		private set{isEventMapLoading=value;}
	}

	internal bool IsCameraButtonVisible {
		get { return isCameraButtonVisible;}
		private set{isCameraButtonVisible=value;}
	}

	internal byte[] CurrentMapPreviewImage {
		get { return currentMapPreviewImage;}
		private set{currentMapPreviewImage=value;}
	}

	/// <summary>
	/// Gives one fixed result when the selected event's CamLink ends with any of the listed
	/// suffixes, a second when it contains the listed fragment, and a default otherwise, including
	/// when no event or no CamLink is set.
	/// </summary>
	public bool StreamInApp {
get{
				if (SelectedEvent != null) {
					if (SelectedEvent.CamLink != null) {
						string[] suffixes = { HI.C ( 7364 ), HI.C ( 7373 ), HI.C ( 7384 ), HI.C ( 7393 ), HI.C ( 7402 ) };
						for (int i = II.C ( 4633 ); i < suffixes.Length; i+=II.C ( 4641 )) {
							string suffix = suffixes [i];
							if (SelectedEvent.CamLink.EndsWith (suffix)) {
								return II.C ( 4637 ) != 0;
							}
						}
						if (SelectedEvent.CamLink.Contains (HI.C ( 7411 ))) {
							return II.C ( 4645 ) != 0;
						}
					}
				}
				return II.C ( 4649 ) != 0;
			}
}

	/// <summary>
	/// Both setters notify the progress consumer; CacheMediaFiles writes the backing fields
	/// directly and calls NotifyCachedMediaProgressChanged itself at chosen points.
	/// </summary>
	internal  int CachedMediaCount {
get { return cachedMediaCount; }
private set {
				cachedMediaCount = value;
				NotifyCachedMediaProgressChanged ();
			}
}

	 internal int MediaCount{
get { return mediaCount; }
 private set {
				mediaCount = value;
				NotifyCachedMediaProgressChanged ();
			}
}

	/// <summary>
	/// Gives a fixed result for four specific tab ids, and for any other tab tells whether the
	/// current tab equals one further id.
	/// </summary>
	internal bool PB{
get{
			if (currentTab == II.C ( 4653 ) || currentTab == II.C ( 4657 ) || currentTab == II.C ( 4661 ) || currentTab == II.C ( 4665 )) {
				return II.C ( 4673 ) != 0;
			}
			return currentTab == II.C ( 4669 );
		}
}

internal bool QB{ get { return currentTab == II.C ( 4677 ); } }

internal bool CurrentTabChanged{
get { return currentTabChanged; }
			private set {
				currentTabChanged = value;
			}
}

	internal int SelectedLayer {
get { return currentTab; }
// Acts only on a real change: it raises CurrentTabChanged and stops revision activity unless the
// new tab is the one tab that ApplyConfiguration starts revision activity for.
set {
			if (value != currentTab) {
				currentTab = value;
				CurrentTabChanged = II.C ( 4681 ) != 0;
			if (currentTab != II.C ( 4685 )) {
					api.StopRevisionActivity ();
				}
			}
		}
}

	internal List<IrasBasic.EventLayer> EventLayerDefinitions { get { return api.GetEventLayerDefinitions (); } }

	/// <summary>
	/// Returns a new dictionary built under eventListsLock, but the MonitorGroup objects are
	/// shared, so writing to a group through the copy changes the model. If building the copy
	/// throws, for example because eventLists is null, the error is logged and null is returned.
	/// </summary>
	internal Dictionary<int, MonitorGroup> EventLists { get { 
try {
				lock (eventListsLock) {
					return new Dictionary<int, MonitorGroup> (eventLists);
				}
			} catch (Exception e) {
				Logger.Write ((LogChannel)II.C ( 4693 ), e.Message + HI.C ( 7426 ) + e.StackTrace);
				return null;
			}
}
	}

	/// <summary>
	/// A newly set consumer is told at once, so it can read the current CachedMediaCount and
	/// MediaCount.
	/// </summary>
	internal ICachedMediaItemsConsumer CachedMediaItemsConsumer { get { return mediaProgressConsumer; } set {
if (mediaProgressConsumer != value) {
				mediaProgressConsumer = value;

				if (mediaProgressConsumer != null) {
					mediaProgressConsumer.CachedMediaItemsProgessChanged ();
				}
			}
}
	}

	internal IConfigurationConsumer ConfigurationConsumer { get { return uiConsumer; } 
// A new UI consumer gets the whole state replayed in order: configuration first, then a UI
// refresh, then the current events, which may switch layers.
set {
			if (uiConsumer != value) {
				uiConsumer = value;
				if (uiConsumer != null) {
					ApplyConfiguration ();
					NotifyUiChanged ();
					ApplyCurrentEvents ();
				}
			}
}
	}

	internal IrasBasic.ServerBoxApi Api { get { return api; } }

	internal IrasBasic.IrasProject Project {
get { return project; }
private set { project= value; }
}

	public void SetRevisionPollMode (IrasBasic.RevisionRequestType_e requestType, int pollId)
	{
api.SetRevisionPollMode (requestType, pollId);
	}

	public IrasBasic.RevisionRequestType_e RevisionRequestType { get { return api.Requesttype; } }

	public int RevisionPollId { get { return api.RevsionPollID; } }

/// <summary>
/// Reloads the display names of the fixed lists from ZenteRen.Txt, skipping any list that is
/// missing.
/// </summary>
internal void RefreshListNames ()
	{
		if (eventLists != null) {
			if (eventLists.ContainsKey (II.C ( 4697 ))) {
				eventLists [II.C ( 4701 )].Name = ZenteRen.Txt.Get (IrasBasic.Text.AllEvents);
			}
			if (eventLists.ContainsKey (II.C ( 4709 ))) {
				eventLists [II.C ( 4713 )].Name = ZenteRen.Txt.Get (IrasBasic.Text.NewEvents);
			}
			if (eventLists.ContainsKey (II.C ( 4721 ))) {
			eventLists [II.C ( 4725 )].Name = ZenteRen.Txt.Get (IrasBasic.Text.MyEvents);
			}
		}
	}

	public void ResetLists ()
	{
		lock (eventListsLock) {
		eventLists = new Dictionary<int, MonitorGroup> ();
		eventLists.Add (II.C ( 4737 ), new MonitorGroup (ZenteRen.Txt.Get (IrasBasic.Text.AllEvents), II.C ( 4745 )));
		eventLists.Add (II.C ( 4749 ), new MonitorGroup (ZenteRen.Txt.Get (IrasBasic.Text.NewEvents), II.C ( 4757 )));
		}
		currentTab = II.C ( 4761 );
	}

	/// <summary>
	/// Goes through RequestLayer rather than SelectLayer, so the switch is held back while a
	/// countdown is running.
	/// </summary>
	internal void CC ()
	{
		if (SelectedLayer == II.C ( 4765 )) {
			RequestLayer (II.C ( 4769 ));
		}
	}

	internal void SetSelectedEventIndex (int index)
	{
		lock (selectionLock) {
			if (eventLists.ContainsKey (currentTab)) {
				eventLists [currentTab].SelectedEventIndex = index;
			}
		}
	}

	/// <summary>
	/// The passed event is found by reference in the current tab's list. Unless a fixed early exit
	/// on position applies, that position is used while it is inside the list, and a fixed fallback
	/// index is used otherwise. Events with EventId 0 are wrapped locally into an EventInfoDetail.
	/// Other events take their detail from the API cache, or fetch it in the background while
	/// IsEventDetailsLoading is set. Any exception reaching the outer catch is logged; if the
	/// current tab has no list, the indexer throws and ends up there.
	/// </summary>
	internal async void SelectEvent (IrasBasic.EventInfo eventInfo)
	{
		try {
			IrasBasic.EventInfo selected = null;

			System.GC.Collect ();
			int selectedIndex = II.C ( 24512 );
			int position = II.C ( 24516 );
			bool found = II.C ( 24520 ) != 0;
			foreach (IrasBasic.EventInfo item in eventLists [currentTab].eventList) {
				if (ReferenceEquals (item, eventInfo)) {
					found = II.C ( 24524 ) != 0;
					break;
				}
				position += II.C ( 24528 );
			}
			if (found) {
				selectedIndex = position;
			}

			if (position < II.C ( 24536 )) {
				return;
			}

		// The list length is checked again under the lock, because the list may have been replaced
		// since the search loop ran.
		lock (selectionLock) {
				if (eventLists.ContainsKey (currentTab)) {
					
					if (eventLists [currentTab].eventList.Count > position) {
					selectedIndex = position;
				} else {
		selectedIndex = II.C ( 24544 );
				}

					if (eventLists [currentTab].eventList.Count > selectedIndex) {
						selected = eventLists [currentTab].eventList [selectedIndex];
					}

					eventLists [currentTab].SelectedEventIndex = selectedIndex;
				}
			}

			// Because this async delegate is stored as an Action, Invoke returns at its first
			// await. Storing the image, clearing IsEventMapLoading and notifying the UI then
			// happen later as a continuation.
			System.Action loadPreview = async delegate {
				string previewUrl = api.GetPicUrlForEvent (selected);
				// When the URL equals the fixed comparison value, the preview is cleared and
				// nothing is downloaded.
				if (previewUrl.Equals (HI.C ( 14613 ))) {
					CurrentMapPreviewImage = null;
				} else {
					// The detail is fetched again inside the task only to read its MediaKey for
					// the storage lookup.
					IrasBasic.Db.FileDBEntry preview = await System.Threading.Tasks.Task.Run<IrasBasic.Db.FileDBEntry> (() => LocalStorage.GetFileIfNeeded (Project, api.GetEventInfoDetail (selected).MediaKey, II.C ( 24492 ) != 0, previewUrl));
					if (preview != null && preview.Data != null && preview.Data.Length != 0) {
						CurrentMapPreviewImage = preview.Data;
					} else {
						CurrentMapPreviewImage = null;
					}
				}
				IsEventMapLoading = II.C ( 27052 ) != 0;
				NotifyUiChanged ();
			};

			// The previous event's image and camera flag are cleared first, so the UI never shows
			// them alongside the new selection.
			CurrentMapPreviewImage = null;
			IsCameraButtonVisible = II.C ( 24552 ) != 0;

				if (selected != null) {
					if (selected.EventId == 0) {
							IsEventMapLoading = II.C ( 24556 ) != 0;
			if (selected is IrasBasic.EventInfoDetail) {
								SelectedEvent = selected as IrasBasic.EventInfoDetail;
							} else if (selected != null) {
								SelectedEvent = new IrasBasic.EventInfoDetail (selected);
							}
							NotifyUiChanged ();

		 // Local storage is checked first; a hit runs loadPreview directly, and a miss runs it
		 // through LoggedAsync.Do so the download runs in the background.
		 string picUrl = api.GetPicUrlForEvent (selected);
		 IrasBasic.Db.FileDBEntry cachedPreview = await System.Threading.Tasks.Task.Run<IrasBasic.Db.FileDBEntry> (delegate {
								if (string.IsNullOrEmpty (selected.MediaKey)) {
									return null;
								}
								return LocalStorage.GetFileIfNeeded (api.Project, selected.MediaKey, II.C ( 24496 ) != 0, picUrl);
							});

						if (cachedPreview == null) {
							IrasBasic.LoggedAsync.Do (() => {
								try {
									loadPreview.Invoke ();
								} catch (Exception ex) {
									Database.SleepForGood (HI.C ( 45829 ) + ex.Message + HI.C ( 7052 ) + ex.StackTrace);
									throw;
								}
							});
						} else {
							loadPreview.Invoke ();
						}
					}else{
						// A cached detail is applied synchronously; otherwise the loading flag is
						// raised and the UI notified before the background fetch starts.
						if (api.IsEventInfoDetailCached (selected)) {
							SelectedEvent = api.GetEventInfoDetail (selected);
							NotifyUiChanged ();
						} else {
		IsEventDetailsLoading = II.C ( 24568 ) != 0;

				NotifyUiChanged ();
						IrasBasic.LoggedAsync.Do (() => {
			try {
								SelectedEvent = api.GetEventInfoDetail (selected);
								IsEventDetailsLoading = II.C ( 24488 ) != 0;
								NotifyUiChanged ();
						} catch (Exception ex) {
		Database.SleepForGood (HI.C ( 45878 ) + ex.Message + HI.C ( 7052 ) + ex.StackTrace);
								throw;
							}
							});
						}

					string picUrl = api.GetPicUrlForEvent (selected);
							IrasBasic.Db.FileDBEntry cachedPreview = await System.Threading.Tasks.Task.Run<IrasBasic.Db.FileDBEntry> (delegate {
								if (string.IsNullOrEmpty (selected.MediaKey)) {
									return null;
								}
								return LocalStorage.GetFileIfNeeded (api.Project, selected.MediaKey, II.C ( 24500 ) != 0, picUrl);
							});

						if (cachedPreview == null) {
							IsEventMapLoading = II.C ( 24580 ) != 0;
							IrasBasic.LoggedAsync.Do (() => {
								try {
									loadPreview.Invoke ();
								} catch (Exception ex) {
									Database.SleepForGood (HI.C ( 45927 ) + ex.Message + HI.C ( 7052 ) + ex.StackTrace);
									throw;
								}
							});
						} else {
							loadPreview.Invoke ();
						}
					}
				}else{
					SelectedEvent = null;
					NotifyUiChanged ();
				}
				
		} catch (Exception e) {
			Database.LogExeption (e);
		}
	}

/// <summary>
/// Only resets the remaining count, to one of two values depending on the tab. It extends a running
/// countdown but never starts one.
/// </summary>
internal void RegisterUserActivity ()
	{
		if (currentTab == II.C ( 4781 )) {
			countdownRemaining = II.C ( 4785 );
			return;
		}
		countdownRemaining = II.C ( 4789 );
	}

	 /// <summary>
	 /// Setting the count before checking countdownRunning means a call during a running countdown
	 /// just restarts its wait instead of starting a second loop.
	 /// </summary>
	 void StartTabResetCountdown (int count)
	{
		countdownRemaining = count;
		if (!countdownRunning) {
			Common.Do (RunTabResetCountdown);
		}
	}

	void RunTabResetCountdown ()
	{
		countdownRunning = II.C ( 4793 ) != 0;

		// Each pass waits one Database.SleepBetweenTries interval and then counts down. Once the count reaches zero, the
		// view moves to the lowest layer that holds events, unless one of the excluded tabs is
		// shown or that layer is already current.
		while (countdownRemaining > II.C ( 4805 )) {
			Database.SleepBetweenTries (II.C ( 4797 ));
		countdownRemaining -= II.C ( 4801 );
		}
		// The flag is cleared before the final switch, so RequestLayer calls from then on go
		// straight to SelectLayer.
		countdownRunning = II.C ( 4809 ) != 0;

        System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<IrasBasic.EventInfo>> currentEvents = api.GetCurrentEvents ();
		int lowestLayer=GetLowestLayerWithEvents (currentEvents);
		if (currentTab != II.C ( 4813 ) && currentTab != II.C ( 4817 ) && currentTab != II.C ( 4821 ) && currentTab != II.C ( 4825 )&&lowestLayer!=currentTab) {
				SelectLayer (lowestLayer, II.C ( 4829 ) != 0);
			}
	}

	internal int GetLowestLayerWithCurrentEvents ()
	{
        System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<IrasBasic.EventInfo>> currentEvents = api.GetCurrentEvents ();
		return GetLowestLayerWithEvents (currentEvents);
	}

	 /// <summary>
	 /// While a countdown runs, the request is only stored; when the countdown ends,
	 /// RunTabResetCountdown switches to the lowest layer with events, not to this request.
	 /// </summary>
	 internal void RequestLayer (int layer)
	{
		requestedTab = layer;

		if (!countdownRunning) {
			SelectLayer (requestedTab, II.C ( 4833 ) != 0);
		}
	}

	/// <summary>
	/// Only layers present both in currentEvents and in eventLists count, and only if the model's
	/// own list for that layer is not empty; the incoming lists are not checked. For example, with
	/// keys 4, 2 and 7, where layer 2's list is empty and the starting value is larger, the result
	/// is 4. If no layer counts, the starting value is returned.
	/// </summary>
	int GetLowestLayerWithEvents(System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<IrasBasic.EventInfo>> currentEvents)
	{
		int lowest = II.C ( 4837 );

		foreach (int layer in currentEvents.Keys) {
				if (eventLists.ContainsKey (layer)) {
					
					if (eventLists [layer].eventList.Count > II.C ( 4841 )) {
					lowest = Math.Min (layer, lowest);
					}
				}
		}
		return lowest;
	}

	/// <summary>
	/// When startCountdown is true, a countdown starts before switching, so later event arrivals
	/// do not move the user away from this tab at once.
	/// </summary>
	internal void SelectLayer(int layer, bool startCountdown)
	{
		// Three fixed tabs are switched to at once, without a list check, countdown or event
		// selection.
		if (layer == II.C ( 4845 ) || layer == II.C ( 4849 ) || layer == II.C ( 4853 )) {
			SelectedLayer = layer;
			return;
		}
			if (!eventLists.ContainsKey (layer)) {
				return;
			}

			// How long the countdown runs depends on the target layer, and one layer starts none.
			if (startCountdown) {
				if (layer == II.C ( 4857 )) {
					StartTabResetCountdown (II.C ( 4861 ));
				} else if (layer != II.C ( 4865 )) {
				StartTabResetCountdown (II.C ( 4869 ));
				}
			}

			IrasBasic.EventInfo selected;

			lock (selectionLock) {
				if (layer == II.C ( 4877 ) || layer == II.C ( 4881 )) {
				SelectedLayer = layer;
				} else {
					// An unknown or empty target layer falls back to a fixed tab, so SelectedLayer never
					// points at an empty layer list.
					if (! eventLists.ContainsKey (layer) || eventLists [layer].eventList.Count == 0) {
						// The fixed tab chosen here must exist in eventLists, since the lines
						// after this block index eventLists with currentTab.
						layer = II.C ( 4885 );
					}

				SelectedLayer = layer;
				}
			}

			// The UI is refreshed for the new tab before the event is selected; SelectEvent then
			// refreshes it again as data arrives.
			NotifyUiChanged ();
			selected = null;
		// Reselects the layer's stored SelectedEventIndex only when it is still inside the list.
		// SelectEvent runs synchronously up to its first await before CurrentTabChanged is set.
		if (eventLists [currentTab].eventList.Count> eventLists [currentTab].SelectedEventIndex) {
				selected = eventLists [currentTab].eventList [eventLists [currentTab].SelectedEventIndex];

			SelectEvent (selected);
			CurrentTabChanged = II.C ( 4889 ) != 0;
			}
	}

	/// <summary>
	/// Works out the largest EventId per layer, skipping three fixed lists, then returns the first
	/// layer whose largest id equals the overall largest. For example, if layer 3 peaks at 120 and
	/// layer 5 at 98, the result is 3. When the overall largest is 0, a fixed default is returned,
	/// and on a tie the first layer found while enumerating newestIdByLayer wins.
	/// </summary>
	int GetLayerWithNewestEvent ()
	{
		 System.Collections.Generic.Dictionary<int, int> newestIdByLayer = new Dictionary<int,int>();

		foreach (int layer in eventLists.Keys) {
			if (layer != II.C ( 4893 ) && layer != II.C ( 4897 ) && layer != II.C ( 4901 )) {
					newestIdByLayer.Add (layer, II.C ( 4905 ));
					
                    foreach (IrasBasic.EventInfo eventInfo in eventLists [layer].eventList) {
							newestIdByLayer [layer] = Math.Max (newestIdByLayer [layer], eventInfo.EventId);
						}
			}
		}

		int newestId = II.C ( 4909 );

		foreach (int layer in newestIdByLayer.Keys) {
			
		newestId = Math.Max (newestIdByLayer [layer], newestId);
			}

		int result = II.C ( 4913 );

		foreach (int layer in newestIdByLayer.Keys) {
			if (newestId != 0 && newestIdByLayer [layer] == newestId) {
				result = layer;
				break;
				}
			}

		return result;
		}

	void ApplyCurrentEvents()
		{
		System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<IrasBasic.EventInfo>> currentEvents = api.GetCurrentEvents ();

		// If a layer arrives that has no list, ApplyConfiguration runs and copying stops, so the
		// remaining layers keep their old lists until the next update.
		foreach (int layer in currentEvents.Keys) {
				if (eventLists.ContainsKey (layer)) {

					eventLists [layer].setEventList (currentEvents [layer]);
				} else {
					ApplyConfiguration ();
					break; // Layer definition has changed, abort
				}
		}

		// If the lowest layer with events is already shown, it is reselected to refresh the event.
		// Otherwise, when the lowest layer differs from a fixed value and none of five excluded
		// tabs is shown, the switch goes through RequestLayer so a running countdown can hold it
		// back. In the last case a fixed layer is chosen.
		int lowestLayer = GetLowestLayerWithEvents (currentEvents);
		if (lowestLayer == currentTab) {
			SelectLayer (currentTab, II.C ( 4917 ) != 0);
		} else if (lowestLayer != II.C ( 4921 )) {
				if (currentTab != II.C ( 4925 ) && currentTab != II.C ( 4929 ) && currentTab != II.C ( 4933 ) && currentTab != II.C ( 4937 ) && currentTab != II.C ( 4941 )) {
					
				RequestLayer (lowestLayer);
				}

		} else {
				if (currentTab != II.C ( 4945 ) && currentTab != II.C ( 4949 ) && currentTab != II.C ( 4953 ) && currentTab != II.C ( 4957 ) && currentTab != II.C ( 4961 )) {

				SelectLayer (II.C ( 4965 ), II.C ( 4969 ) != 0);
				}
		}

		NotifyUiChanged ();
	}

	/// <summary>
	/// These are async void, so callers cannot await them, and an exception from the awaited API
	/// call is raised on the caller's synchronization context.
	/// </summary>
	internal async void StartRevision ()
	{
		await api.StartRevisionAsync ();
	}

internal async void StopRevision ()
	{
		await api.StopRevisionAsync ();
	}

	internal async void ContinueRevision ()
	{
		await api.ContinueRevisionAsync ();
	}

	/// <summary>
	/// Updates the event layer definitions without changing other properties
	/// </summary>
	/// <param name="eventLayerDefinitions">Event layer definitions.</param>
	private void UpdateEventLayers (List<IrasBasic.EventLayer> eventLayerDefinitions)
	{
	lock (selectionLock)
		{
					// Every key in a fixed id range is removed before the definitions are added.
					// Dictionary.Add throws if two definitions share a LayerId, or if a LayerId
					// outside that range is already present.
					for (int i = II.C ( 4989 );i<II.C ( 5001 );i+=II.C ( 4997 )) {
						
						if (eventLists.ContainsKey (i)) {
							lock (eventListsLock) {
								eventLists.Remove (i);
							}
						}
					}
					foreach(IrasBasic.EventLayer layer in eventLayerDefinitions) {
						lock (eventListsLock) {
							eventLists.Add (layer.LayerId, new MonitorGroup (layer.Name, layer.LayerId));
						}
					}
		}
	}

	/// <summary>
	/// Closes any open FbfModel, rebuilds the layer groups, and then adds or removes one fixed list
	/// depending on RevisionIsAllowed. The overview is refreshed in the background, and the UI
	/// consumer is updated last.
	/// </summary>
	public void ConfigurationChanged ()
	{
		Logger.Write ((LogChannel)II.C ( 5009 ), HI.C ( 7431 ));

		if (api.Project.FbfModel != null) {
			api.Project.FbfModel.fbfForceClose ();
		}
		UpdateEventLayers (EventLayerDefinitions);

		if (api.RevisionIsAllowed) {
			if (!eventLists.ContainsKey (II.C ( 5013 )))
			{
				eventLists.Add (II.C ( 5017 ), new MonitorGroup (ZenteRen.Txt.Get (IrasBasic.Text.NewEvents), II.C ( 5025 )));
				// The group is created with the NewEvents text and then renamed at once, so it
				// shows the MyEvents name.
				eventLists [II.C ( 5029 )].Name = ZenteRen.Txt.Get (IrasBasic.Text.MyEvents);
			}
		} else {
			if (eventLists.ContainsKey (II.C ( 5037 ))) {
				eventLists.Remove (II.C ( 5041 ));

				if (currentTab == II.C ( 5045 )) {
					// currentTab is set directly, bypassing SelectedLayer, so CurrentTabChanged is
					// not raised and revision activity is not stopped here.
					currentTab = II.C ( 5049 );
				}
			}
		}

		IrasBasic.LoggedAsync.Do (UpdateEventOverviewList);

		ApplyConfiguration ();
	}

	/// <summary>
	/// For each distinct BMZ and Gruppe pair whose Gruppe is above a fixed bound and whose first
	/// item has a nonzero Melder, the items are tested with a predicate built from that pair and a
	/// fixed Melder value. Only when nothing matches is a placeholder added. Gruppe is compared as
	/// ulong, so a negative Gruppe counts as larger than the bound.
	/// </summary>
	void OnOverviewItemsReceived (List<IrasBasic.EventInfo> items)
	{
		if (groupPlaceholderEvents == null) {
			groupPlaceholderEvents = new List<IrasBasic.EventInfo> ();
		}

		List<IrasBasic.EventInfo> events = new List<IrasBasic.EventInfo> (items);
		foreach (IrasBasic.EventInfo first in events.Where((e) => (ulong)e.Gruppe > (ulong)II.C ( 24652 )).GroupBy((e) => new GroupKey<int,long>(e.BMZ, e.Gruppe)).Select((g) => g.First()).ToList()) {
			if (first.Melder != 0) {
				
				if (events.FirstOrDefault (e => e.BMZ == first.BMZ && e.Gruppe == first.Gruppe ? e.Melder == II.C ( 24640 ) : II.C ( 24644 ) != 0) == null) {
					
					// Reuses a placeholder made for the same pair in an earlier call. The new
					// placeholder's text shows only Gruppe when BMZ is 0, and BMZ and Gruppe
					// otherwise.
					IrasBasic.EventInfo placeholder = groupPlaceholderEvents.Where((e) => e.BMZ == first.BMZ ? e.Gruppe == first.Gruppe : II.C ( 24648 ) != 0).FirstOrDefault();
					if (placeholder == null) {
					if (first.BMZ == 0) {
							placeholder = new IrasBasic.EventInfo (II.C ( 5053 ), II.C ( 5057 ), ZenteRen.Txt.Get (IrasBasic.Text.SyncedLocationId) + HI.C ( 4440 ) + first.Gruppe, II.C ( 5065 )) {
								Melder = II.C ( 5069 ),
								Gruppe = first.Gruppe
							};
						} else {
							placeholder = new IrasBasic.EventInfo (II.C ( 5073 ), II.C ( 5077 ), ZenteRen.Txt.Get (IrasBasic.Text.SyncedLocationId) + HI.C ( 4440 ) + first.BMZ + HI.C ( 6227 ) + first.Gruppe, II.C ( 5109 )) {
								Melder = II.C ( 5113 ),
								Gruppe = first.Gruppe,
								BMZ = first.BMZ
							};
						}
					groupPlaceholderEvents.Add (placeholder);
					}
					events.Add (placeholder);
				}
			}
		}

		// Sorting by BMZ, then Gruppe, then Melder places each placeholder inside its own group.
		// The list is written through the EventLists copy, which still changes the shared
		// MonitorGroup.
		events = events.OrderBy((e) => e.BMZ).ThenBy((e) => e.Gruppe).ThenBy((e) => e.Melder).ToList();
		EventLists [II.C ( 5117 )].eventList = events;
		NotifyUiChanged ();
	}

	private void NotifyCachedMediaProgressChanged ()
	{
		if (mediaProgressConsumer != null) {
			mediaProgressConsumer.CachedMediaItemsProgessChanged ();
		}
	}

	public void StartMediaCaching ()
	{
		if (cacheCancellation == null) {
			cacheCancellation = new System.Threading.CancellationTokenSource ();
		} else {
			cacheCancellation.Cancel ();
			cacheCancellation = new System.Threading.CancellationTokenSource ();
		}
		// The task captures its own source, so it keeps checking its own token after the field is
		// replaced. mediaCacheLock makes a new run wait until the old one notices cancellation and
		// exits.
		System.Threading.CancellationTokenSource cancellation = cacheCancellation;
		System.Threading.Tasks.Task.Run (() => CacheMediaFiles (cancellation), cancellation.Token);
	}

	/// <summary>
	/// The first pass counts events that have both a picture and a PDF URL, looks up both files,
	/// and adds the size of each entry found to CachedMediaFileSize. If CacheAllMedia is set, the
	/// second pass downloads per event until it is cancelled, the space check fails, or the project
	/// disconnects. Any exception ends the run silently.
	/// </summary>
	void CacheMediaFiles(System.Threading.CancellationTokenSource cancellation)
	{
		lock (mediaCacheLock) {
			try {
			mediaCount = II.C ( 24660 );
			cachedMediaCount = II.C ( 24664 );
			int downloadedCount = II.C ( 24668 );
			Project.CachedMediaFileSize = II.C ( 24672 );
		List<IrasBasic.EventInfo> events = new List<IrasBasic.EventInfo> (eventLists [II.C ( 24676 )].eventList);
		foreach (IrasBasic.EventInfo eventInfo in events) {
				if (cancellation.IsCancellationRequested) {
					return;
				} else {
					string picUrl = Api.GetPicUrlForEvent (eventInfo);
					string pdfUrl = Api.GetPdfUrlForEvent (eventInfo);
					if (picUrl != HI.C ( 14613 ) && pdfUrl != HI.C ( 14613 )) {
						mediaCount = mediaCount + II.C ( 24680 );
					}

					FileDBEntry picEntry = LocalStorage.GetFileIfNeeded (Project, eventInfo.MediaKey, II.C ( 24684 ) != 0, picUrl);
					FileDBEntry pdfEntry = LocalStorage.GetFileIfNeeded (Project, eventInfo.MediaKey, II.C ( 24688 ) != 0, pdfUrl);

					if (picEntry != null) {
						Project.CachedMediaFileSize += picEntry.Data.Length;
					}
					if (pdfEntry != null) {
						Project.CachedMediaFileSize += pdfEntry.Data.Length;
					}
					if (picEntry != null || pdfEntry != null) {
						cachedMediaCount = cachedMediaCount + II.C ( 24692 );
					}
				}
			}
			NotifyCachedMediaProgressChanged ();
			if (!Api.Project.UserSettings.CacheAllMedia) {
			return;
			}

			foreach (IrasBasic.EventInfo eventInfo in events) {
				if (cancellation.IsCancellationRequested) {
					return;
				}

				// With the Wi-Fi-only setting on, the loop waits here, polling until Database.NetworkIsConnected is true,
				// and still honours cancellation.
				while (Api.Project.UserSettings.CacheOnlyInWiFi && ! Database.NetworkIsConnected) {
					if (cancellation.IsCancellationRequested) {
						return;
					}
					
				Database.SleepBetweenTries (II.C ( 24696 ));
				}

			string picUrl = Api.GetPicUrlForEvent (eventInfo);
			string pdfUrl = Api.GetPdfUrlForEvent (eventInfo);
			// The break ends the second pass, and with it the whole run, once FreeSpace() is no
			// greater than TotalSpace() or the project is not connected.
			if (Database.FreeSpace () <= Database.TotalSpace () || !Project.Connected) {

				break;
				}
			if (picUrl != HI.C ( 14613 )) {
				LocalStorage.GetFileIfNeeded(Project, eventInfo.MediaKey, II.C ( 24700 ) != 0, picUrl);
					downloadedCount += II.C ( 24704 );
				}
			if (pdfUrl != HI.C ( 14613 )) {
				LocalStorage.GetFileIfNeeded (Project, eventInfo.MediaKey, II.C ( 24708 ) != 0, pdfUrl);
				}
				// Math.Max keeps the count from dropping below what the first pass found; for
				// example, 5 found in the first pass and 3 downloaded so far still shows 5.
				cachedMediaCount = Math.Max (downloadedCount, cachedMediaCount);
			NotifyCachedMediaProgressChanged ();
			}
			} catch (Exception) {
			}
		}
	}

public void ErrorOccured (IrasBasic.Api.ServerBoxErrorArgs error)
	{
}
	
	public void RevisionStateChanged ()
	{
NotifyUiChanged ();
	}
	
	/// <summary>
	/// Refreshes the UI only while the tab that shows revision data is current.
	/// </summary>
	public void RevisionDateChanged ()
	{
		if (currentTab == II.C ( 5121 )) {
NotifyUiChanged ();
		}
	}
	
	public void RevisionOverviewChanged ()
	{
NotifyUiChanged ();
	}
	
	/// <summary>
	/// On a disconnect with NotifyOnDisconnect set, shows a notification stamped with the local
	/// time and the project name. The UI and ProjectStore are told in every case, ProjectStore with
	/// null event arguments.
	/// </summary>
	public void ConnectionStateChanged ()
	{
		if (!Api.IsConnected) {
			if (Api.Project != null) {
				if (Api.Project.UserSettings.NotifyOnDisconnect) {
					global::A.IrasBasicApp app = global::A.IrasBasicApp.GetInstance ();
					Android.Content.Context context = IrasBasic.BackgroundService.IrasBackgroundService.ServiceContext;

                    System.String title = ZenteRen.Txt.Get (IrasBasic.Text.ConnectionLost);

					System.String text = DateTime.Now.ToString () + HI.C ( 7347 ) + ZenteRen.Txt.Get (IrasBasic.Text.ConnectionLostBecauseInternetMissingOrSelectedProjectWentOffline) + HI.C ( 7490 ) + Api.Project.ProjectName + HI.C ( 7495 ) + ZenteRen.Txt.Get (IrasBasic.Text.IfThisNotesOccursRepeatedly_PleaseMakeSureYourInternetConnectionIsProperlyWorkingAndThatNoTimeoutErrorsAreLoggedByTheServer);

					app.ShowNotification (context, title, text, II.C ( 5169 ) != 0, II.C ( 5173 ), global::A.IrasBasicApp.NotificationIcon (), (Android.Graphics.Bitmap)null, Api.Project, II.C ( 5177 ) != 0, II.C ( 5181 ) != 0);
				}
			}
		}
		NotifyUiChanged ();
		global::A.ProjectStore.Instance.NewEventsReceived (null);
	}
	
	public void TextUpdateReceived ()
	{
NotifyTextUpdate ();
	}
	
	public void NewEventsReceived (IrasBasic.EventUpdateEventArgs a)
	{
ApplyCurrentEvents ();
	}

	/// <summary>
	/// Does nothing without a UI consumer. For a nonzero ApiVersion below a fixed threshold, the
	/// revision poll mode is forced to fixed values before the consumer rereads the configuration.
	/// Revision activity is started again if its tab is current.
	/// </summary>
	private void ApplyConfiguration()
	{
		if (uiConsumer != null) {
			if (api.ApiVersion != 0) {
				if (api.ApiVersion < II.C ( 5185 )) {
					api.SetRevisionPollMode ((IrasBasic.RevisionRequestType_e)II.C ( 5189 ), II.C ( 5193 ));
				}
			}
			uiConsumer.ConfigurationChanged ();
			if (currentTab == II.C ( 5197 )) {
				api.StartRevisionActivity ();
			}
		}
	}

	/// <summary>
	/// The camera button flag is recomputed from the selected event's CamLink on every
	/// notification, so it follows each change of SelectedEvent.
	/// </summary>
	private void NotifyUiChanged()
	{
		if (SelectedEvent != null && ! string.IsNullOrEmpty (SelectedEvent.CamLink)) {
				IsCameraButtonVisible = II.C ( 5201 ) != 0;
		} else {
				IsCameraButtonVisible = II.C ( 5205 ) != 0;
		}
		Logger.Write ((LogChannel)II.C ( 5209 ), HI.C ( 7500 ));
		if (uiConsumer != null) {
			uiConsumer.UiChanged ();
		}
	}

	private void NotifyTextUpdate()
	{
		if (uiConsumer != null) {
			uiConsumer.TextUpdate ();
		}
	}

	internal IrasBasic.Api.JSONRevisionOverviewElement SelectedRevisionOverviewElement{ get{ return selectedRevisionOverviewElement;} set{ selectedRevisionOverviewElement = value;} }

	/// <summary>
	/// Runs through LoggedAsync.Do; an error is passed to Database.SleepForGood and then rethrown
	/// to that wrapper.
	/// </summary>
	void UpdateEventOverviewList()
	{
		try{
					api.GetOverviewItems (OnOverviewItemsReceived);
					ApplyCurrentEvents ();
		}catch(Exception e)
		{
			Database.SleepForGood (HI.C ( 7529 ) + e.Message + HI.C ( 7052 ) + e.StackTrace);
			throw;
		}
	}
}
	}
