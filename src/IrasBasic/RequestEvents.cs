/*
 * Polls a server box for new and still-present events and keeps them in presenteventIds. It then
 * regroups them per level into currentEvents and compares that with the copy in lastEvents to
 * raise NewEvents with counts of added and removed events. RequestLevelInfos has to run first,
 * because constructEventLists only fills levels that are already keys of currentEvents. The
 * per-level dictionaries are shared with callers and guarded by the SyncCurrentEvents lock.
 * Repeated failures raise ConnectionError, a first box identity raises ConfigurationChanged, and
 * workstate plus pauseTime throttle polling after an answer with nothing new.
 */
using IrasBasic.Analyze;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using IrasBasic.Api;

namespace IrasBasic
{
    public class RequestEvents
    {
		#region const / enum
		/// <summary>
		/// Pause makes RequestNewEvents2 return at once. ReceivedEnd makes it wait until pauseTime
		/// ms have passed since lastConnectionOkey, then reset and go back to ReceivingEvents.
		/// </summary>
		public enum workstate_e { ReceivingEvents, ReceivedEnd,Pause, has_finished, has_idle}

		/// <summary>
		/// Pause time in milliseconds of the request that polls only the prioritized events
		/// (ServerBoxApi._alarms).
		/// </summary>
		public const int PRIO_EVENTS_ONLY = 5000;
		#endregion

		#region privates 
 		/// <summary>
 		/// Highest event id seen since the last initValues, sent as the lid query parameter.
 		/// </summary>
 		private int lastKnownEventID = 0;
		/// <summary>
		/// Counts failed requests in a row; at 3 or more requestExceptionHandling is called, and a
		/// successful parsed answer sets it back to 0.
		/// </summary>
		private int errorCount;
        /// <summary>
        /// Level whose changes count as updateAlarms and removedCurrentAlarms; RequestLevelInfos
        /// lowers it to the smallest new level key below 0.
        /// </summary>
        private int currentEventLevelview;
		/// <summary>
		/// Events reported by the box, keyed by id as uint; entries are added from isNewEvent
		/// answers and removed when their id is missing from presentEvents.
		/// </summary>
		private Dictionary<UInt32, ServerBoxIsNewEvent> presenteventIds;
		private object _SyncCurrentEvents;
        private Dictionary<int, List<EventInfo>> currentEvents;
        /// <summary>
        /// Copy of the per-level lists as they were after the previous constructEventLists, used to
        /// detect added and removed ids.
        /// </summary>
        private Dictionary<int, List<EventInfo>> lastEvents;
		private ServerBoxApiSettings serverBoxSettings;
        private ServerBoxApi serverBoxApi;
        private List<EventLayer> levelHeader;
        private List<IrasBasic.Api.ServerBoxCountedLevelEvent> levelInfos;
		/// <summary>
		/// Milliseconds to wait in ReceivedEnd; with 0 an answer with nothing new does not enter
		/// ReceivedEnd.
		/// </summary>
		private int pauseTime;
		private workstate_e Workstate_;
		private DateTime lastConnectionOkey;
		/// <summary>
		/// Config version parsed from the box answer; 0 until the first answer that carries a
		/// BoxIdentifier.
		/// </summary>
		private int RevisionBoxId;
        private EventUpdateHandler _EventUpdateHandler;
		private EventHandler _ConfigurationChanged;
		private EventHandler _ConnectionError;
        private IrasProject _irasProject; 
        #endregion 

        #region properties 

		public event EventUpdateHandler NewEvents 
		{
            add
            {
                // A handler already in the invocation list is not added again, so subscribing it
                // twice does not call it twice; removal is a plain -=.
                if (this._EventUpdateHandler == null || !this._EventUpdateHandler.GetInvocationList().Contains(value))
                {
                    this._EventUpdateHandler += value;
                }
            }
            remove
            {

                this._EventUpdateHandler -= value;
            }

		}

        public event EventHandler ConfigurationChanged
        {
            add
            {
                if (this._ConfigurationChanged == null || !this._ConfigurationChanged.GetInvocationList().Contains(value))
                {
                    this._ConfigurationChanged += value;
                }
            }
            remove
            {

                this._ConfigurationChanged -= value;
            }

        }

        public event EventHandler ConnectionError
        {
            add
            {
                if (this._ConnectionError == null || !this._ConnectionError.GetInvocationList().Contains(value))
                {
                    this._ConnectionError += value;
                }
            }
            remove
            {

                this._ConnectionError -= value;
            }

        }

		/// <summary>
		/// Returns the live dictionary, so PresentEventAnalyzer and other readers see later changes
		/// made by RequestNewEvents2.
		/// </summary>
		public Dictionary<UInt32, ServerBoxIsNewEvent> PresentEvents { get { return presenteventIds; } }

        public int LastKnownEventID
		{
			get { return lastKnownEventID; }
			set { lastKnownEventID = value; }
		}

        public workstate_e Workstate
        {
            get { return Workstate_; }
            set { Workstate_ = value; }
        }

        public Dictionary<int, List<EventInfo>> CurrentEvents
        {
            get { return currentEvents; }
        }
        public Dictionary<int, List<EventInfo>> LastEvents
        {
            get { return lastEvents; }
        }
        public List<EventLayer> EventLayerDefinitions
        {
            get { return levelHeader; }
        }
        /// <summary>
        /// Lock object that constructEventLists and RequestLevelInfos take while changing
        /// currentEvents, lastEvents and levelHeader.
        /// </summary>
        public object SyncCurrentEvents
        {
            get { return _SyncCurrentEvents; }
        }

        public List<IrasBasic.Api.ServerBoxCountedLevelEvent> LevelInfos
        {
            get { return levelInfos; }
        }

        public IrasProject Project
        {
            get { return _irasProject; }
            private set { _irasProject = value; }
        }
        #endregion

        #region constructors
        /// <summary>
        /// The chained constructor runs _init, which sets pauseTime to 0, so this assignment has to
        /// come after it.
        /// </summary>
        public RequestEvents(IrasProject project, int pausetime)
            : this(project)
        {

            pauseTime = pausetime;
        }


        /// <summary>
        /// The settings and Api are cached from the project before _init because every request
        /// builds its URL from them.
        /// </summary>
        public RequestEvents(IrasProject project)
        {
            Project = project;
            serverBoxSettings = project.ServerBoxSettings;

            serverBoxApi = project.Api;
            _init();
        }

        /// <summary>
        /// Sent as the v parameter from API 14 on: a post taking 500 ms or more sets it to 2000,
        /// one under 100 ms sets it to 0, and 100 to 499 ms keeps the previous value.
        /// </summary>
        private int lastwebaccesstime = 0;
        #endregion

        #region public functions

		/// <summary>
		/// Full reset: unlike initValues alone, it also clears the error count, the pause time and
		/// the work state.
		/// </summary>
		private void _init()
		{
			initValues();
			_SyncCurrentEvents = new Object();
			errorCount = 0;
			pauseTime = 0;
			Workstate_ = workstate_e.ReceivingEvents;
		}

        /// <summary>
        /// Resets only the event state. The box identity, the revision id, the error count and the
        /// levels of the level request are kept, so a restart after a pause does not fire a new
        /// configuration request and still fills its levels.
        /// </summary>
        private void initValues()
		{
			LastKnownEventID = 0;
            currentEventLevelview = 0;
			presenteventIds = new Dictionary<uint, ServerBoxIsNewEvent>();
			if (currentEvents == null)
				currentEvents = new Dictionary<int, List<EventInfo>>();
            // An empty lastEvents makes the next constructEventLists count every present event as
            // new.
            lastEvents = new Dictionary<int, List<EventInfo>>();
            if (levelInfos == null)
                levelInfos = new List<IrasBasic.Api.ServerBoxCountedLevelEvent>();
			
		}

        /// <summary>
        /// Together with RevisionBoxId, compared against each answer to detect a different box or
        /// configuration.
        /// </summary>
        private string BoxIdentifier = string.Empty;
        /// <summary>
        /// Sends the request for new events. Not for configuration request. 
        /// </summary>
        public void RequestNewEvents2()
        {
			if (Workstate_ == workstate_e.Pause)
                return;
			
            // Example: with pauseTime 5000, a call 3000 ms after lastConnectionOkey returns at
            // once, while one 6000 ms after it clears the present ids and lid, then polls.
            if ( Workstate_ == workstate_e.ReceivedEnd)
            {
                
				var now = DateTime.Now;
				var sp = now.Subtract(lastConnectionOkey); 
				if (sp.TotalMilliseconds > pauseTime)
				{
                    initValues();
					Workstate_ = workstate_e.ReceivingEvents;

				}
                else
                    return;
            }

			var stopwatch = new Stopwatch();
			stopwatch.Start(); 	
			LiveIrasService.getInstance.Live( "    RequestNewEvent");


			var url = string.Empty;


			try
            {

				var result = string.Empty;
                // Below API 14 the present ids travel in the query string as lidlist; from 14 on
                // they are posted as a form field instead.
                if (serverBoxApi.ApiVersion < 14)
                {
                    url = serverBoxSettings.BuildApiUrl(serverBoxApi.SessionString) + ".a?lid=" + LastKnownEventID + "&lidlist=" + prepareRequestedEventIds(presentIdsToList());
                    result = Project.WebAccess.Get(url, 0xFF, serverBoxApi);
                }
                else if (serverBoxApi.ApiVersion >= 14) 
                { 
                    url = serverBoxSettings.BuildApiUrl(serverBoxApi.SessionString) + ".a?lid=" + LastKnownEventID + "&v=" + lastwebaccesstime;

                    var postData = new List<KeyValuePair<string, string>>();
                    postData.Add(new KeyValuePair<string, string>("lidlist", prepareRequestedEventIds(presentIdsToList())));


                    var checkConnectionStopwatch = new Stopwatch();
                    checkConnectionStopwatch.Start();
					result = Project.WebAccess.Post(url , postData, 0xFF, serverBoxApi);
					 checkConnectionStopwatch.Stop();
					if ( checkConnectionStopwatch.ElapsedMilliseconds >= 500) // um schnelle klein Requests zu ermöglichen
						lastwebaccesstime = 2000;
					else if (checkConnectionStopwatch.ElapsedMilliseconds < 100)
						lastwebaccesstime = 0;

                }


                if (result != String.Empty)
                {
                    var deserializeWorks = true;

                    var api = result.JDeserialize<JsonAPIRequestData>(out deserializeWorks );
                    // Types up to 20 are normalised: three are mapped to a paired type, a MELDER
                    // event takes its melder value as typ while melder becomes
                    // FDAP_RM_ZUSTANDSANZEIGE, and every other type becomes EINGABE; types above
                    // 20 stay unchanged.
                    foreach (ServerBoxIsNewEvent serverbox_event in api.isNewEventAndPresentCheck.isNewEvent)
                    {
						FDAP_EV_TYPEN mytyp;
						if (serverbox_event.typ <= 20)
						{  
							mytyp = (FDAP_EV_TYPEN)serverbox_event.typ;
							switch (mytyp)
							{
                                case FDAP_EV_TYPEN.FDAP_EV_TYP_BOOL:
                                    serverbox_event.typ = (ushort)FDAP_EV_TYPEN.FDAP_EV_TYP_ON_OFF;
                                    break;
								case FDAP_EV_TYPEN.FDAP_EV_TYP_NO_SCHALTFLAECHE: 
									serverbox_event.typ = (ushort)FDAP_EV_TYPEN.FDAP_EV_TYP_SCHALTFLAECHE;
									break;
								case FDAP_EV_TYPEN.FDAP_EV_TYP_SIGNALAUGE_SW : serverbox_event.typ = (ushort)FDAP_EV_TYPEN.FDAP_EV_TYP_SIGNALAUGE;
									break;
								case FDAP_EV_TYPEN.FDAP_EV_TYP_MELDER:
									serverbox_event.typ = (ushort)serverbox_event.melder;
									serverbox_event.melder = (ushort)FDAP_EV_TYP_MELDEKATEGORIE.FDAP_RM_ZUSTANDSANZEIGE;
									break;
								default:
									 serverbox_event.typ = (ushort)FDAP_EV_TYPEN.FDAP_EV_TYP_EINGABE;
                                    break;
							}
						}
                    }

                    serverBoxApi.IsRevsionInBoxActiv = api.isNewEventAndPresentCheck.revisionState.revisionState > 0;


                    // An answer counts as good only if it deserialised and reports
                    // ServerConnection above 0; anything else goes to the error branch.
                    if (api != null && api.ServerConnection > 0 && deserializeWorks)
                    {
						List<UInt32> newEventIds = new List<uint>();
						// A single entry with id 0 means nothing new: with a pause time set,
						// polling moves to ReceivedEnd, but the box check, the present check and
						// the rebuild below still run.
						if (api.isNewEventAndPresentCheck.isNewEvent.Count == 1 && api.isNewEventAndPresentCheck.isNewEvent[0].id == 0)
						{
							if (pauseTime != 0)
							{
								Workstate_ = workstate_e.ReceivedEnd;
								lastConnectionOkey = DateTime.Now;
							}
						}
						else 
						foreach (ServerBoxIsNewEvent serverbox_event in api.isNewEventAndPresentCheck.isNewEvent)
                        {
                            if (serverbox_event.id != 0)
                            {
                            LastKnownEventID = serverbox_event.id > LastKnownEventID ? serverbox_event.id : LastKnownEventID;
                            if (!presenteventIds.ContainsKey(Convert.ToUInt32(serverbox_event.id)))
                            { 

                                presenteventIds.Add(Convert.ToUInt32(serverbox_event.id), serverbox_event);
                                    newEventIds.Add(Convert.ToUInt32(serverbox_event.id));
                            }
                            }
                                    
                        }

						// The first answer with a BoxIdentifier and a numeric version stores both
						// and fires ConfigurationChanged. A later mismatch forces a reconnect and
						// returns before the present check, and a version that does not parse
						// counts as an error.
						if (RevisionBoxId.ToString() != api.irasBasicBox.ConfigVersion || BoxIdentifier != api.irasBasicBox.BoxIdentifier )
						{ 
							if (api.irasBasicBox.BoxIdentifier != String.Empty)
							{
								var iversion = 0xff;
								if (int.TryParse(api.irasBasicBox.ConfigVersion, out iversion))
								{
									if (RevisionBoxId == 0)
									{
										RevisionBoxId = iversion;
										BoxIdentifier = api.irasBasicBox.BoxIdentifier;
										IrasBasicSettings.Default.SerailChecker.SetBoxId( BoxIdentifier, RevisionBoxId);
										invokeRequestConfiguration();
									}
									else
									{
										serverBoxApi.ForceReconnect();
										return;
									}
								}
								else
								{
									errorCount = errorCount + 1;
									if (errorCount >= 3)
										requestExceptionHandling();
									return;
								}
							}
						}

						// Ids missing from presentEvents are collected first and removed
						// afterwards because the dictionary cannot change while it is enumerated.
						// Ids that arrived in this same answer are kept, and a null presentEvents
						// removes nothing.
						var _notPresentIDs = new List<UInt32>();
						if (api.isNewEventAndPresentCheck.presentEvents != null)
						{
							foreach (KeyValuePair<uint, IrasBasic.Api.ServerBoxIsNewEvent> old_event in presenteventIds)
							{
								if (!api.isNewEventAndPresentCheck.presentEvents.Contains(old_event.Value.id))
								{
									if (!newEventIds.Contains((uint)old_event.Value.id))
										_notPresentIDs.Add(old_event.Key);
								}
							}

							foreach (var id in _notPresentIDs)
							{
								presenteventIds.Remove(id);
							}
						}
						errorCount = 0;
						constructEventLists();

                    }
                    else
                    {
						LiveIrasService.getInstance.Live("Result : " + "false, Errorcounter" + (errorCount + 1) + ", ResponseTimeInMS: " + stopwatch.ElapsedMilliseconds);
                        errorCount = errorCount + 1;
                        // On the third failure, after notifying, the counter restarts and the
                        // lists are rebuilt from the unchanged present set. ReceivedEnd then makes
                        // the next polls wait pauseTime.
                        if (errorCount >= 3)
                        {
                            requestExceptionHandling();
                            errorCount = 0;
                            constructEventLists();
                            Workstate_ = workstate_e.ReceivedEnd;
							lastConnectionOkey = DateTime.Now;  

                        }
                    }
                }
                else
                {
					LiveIrasService.getInstance.Live("Result : " + "false, Errorcounter" + (errorCount + 1) + ", empty string");
                    // Unlike the error branch above, this branch and the catch below never reset
                    // errorCount, so from the third failure on every further failure calls
                    // requestExceptionHandling again.
                    errorCount = errorCount + 1;
                    if (errorCount >= 3)
                        requestExceptionHandling();
                }
            }
            catch (Exception ex)
            {
				LiveIrasService.getInstance.Live("Result : " + "false, Errorcounter" + (errorCount + 1) + ", Exeption: " + ex.Message + " StackTrace : " + ex.StackTrace);
				
                errorCount = errorCount + 1;
                if (errorCount >= 3)
                        requestExceptionHandling();
            }
            stopwatch.Stop();
            if (pauseTime == 0)
            {
                  LiveIrasService.getInstance.Live("    EventHandling dauert: " + stopwatch.ElapsedMilliseconds);
                
            }
			else
			{
                LiveIrasService.getInstance.Live("    Notification-EventHandling dauert ms" + stopwatch.ElapsedMilliseconds); 
			}

        } 

        /// <summary>
        /// Id order follows the enumeration order of presenteventIds.
        /// </summary>
        private List<int> presentIdsToList()
        {
            var listOfints = new List<int>();
            foreach (var item in presenteventIds)
            {
                listOfints.Add(item.Value.id);
            }
            return listOfints;
        }

        /// <summary>
        /// Joins the ids with "|", e.g. 4, 9, 12 give "4|9|12"; an empty list gives an empty
        /// string.
        /// </summary>
        private string prepareRequestedEventIds(List<int> ids)
        {
            string differenzids = string.Empty;
            foreach (var id_item in ids)
            {
                if (differenzids == string.Empty)
                    differenzids = differenzids + id_item;
                else
                    differenzids = differenzids + "|" + id_item;

            }
            return differenzids;
        }

        /// <summary>
        /// Rebuilds the per-level lists from presenteventIds, counts differences against
        /// lastEvents, then stores a copy and raises NewEvents if anything changed. Exceptions are
        /// logged here and not passed on to the caller.
        /// </summary>
        private void constructEventLists()
        {
			try
			{
				var loadedCurrentEvents = new List<EventInfo>();
				var loadedCurrentProjects = new List<EventInfo>();
				var raiseEvent = false;

				var updateAlarms = 0;
				var removedCurrentAlarms = 0;
                var newCurrentAlarms = 0;
                var removedAlarms = 0;
				var needUpdateConfigurationLater = false;

				lock (SyncCurrentEvents)
				{
					if (currentEvents == null)
					{
						currentEvents = new Dictionary<int, List<EventInfo>>();
					}
					if (lastEvents == null)
						lastEvents = new Dictionary<int, List<EventInfo>>();

					// Only levels that already exist as keys are filled, so an event whose ebene
					// is not an integer or not a known level is left out.
					foreach (var Levelid in currentEvents.Keys)
					{
						currentEvents[Levelid].Clear();
						
					    foreach (ServerBoxIsNewEvent item in presenteventIds.Values)
						{
							int i;

						    if (Int32.TryParse(item.ebene, out i))
								if (i == Levelid)
								{
									var foundPosition = false;
									var count = 0; 
									// Inserting before the first entry with a smaller id keeps
									// each list in descending id order, e.g. [9,5] plus 7 gives
									// [9,7,5].
									while (count < currentEvents[Levelid].Count)
									{
										if (currentEvents[Levelid][count].EventId < item.id)
										{
											currentEvents[Levelid].Insert(count, new EventInfo(item));
											foundPosition = true;
											break; 
										}
										count = count + 1; 
									}
									if (!foundPosition)
										currentEvents[Levelid].Add(new EventInfo(item));

								}
						}
					}
                    foreach (var levelkey in currentEvents.Keys)
					{
						for (int i = 0; i < currentEvents[levelkey].Count; i++)
						{
							// A new id on the viewed level is counted and handed to handlers only
							// if it is Allways, or RevisionFilterd while Iras is active. On other
							// levels it adds to newCurrentAlarms, and a MELDER alarm is collected
							// whatever its notification state. A filtered-out event still sets
							// needUpdateConfigurationLater.
							if (!lastEvents.ContainsKey(levelkey) || !eventList_contains(lastEvents[levelkey], currentEvents[levelkey][i]))
							{
								try
								{
									if (levelkey == currentEventLevelview)
									{
										if (currentEvents[levelkey][i].Notificationstate == EventInfo.Notificationstate_e.Allways ||  ( currentEvents[levelkey][i].Notificationstate == EventInfo.Notificationstate_e.RevisionFilterd && LiveIrasService.getInstance.IrasActiv ))
										{
											updateAlarms = updateAlarms + 1;
											loadedCurrentEvents.Add(currentEvents[levelkey][i]);
										}
										else
											needUpdateConfigurationLater = true;
									}
									else
									{
										if ((ushort)currentEvents[levelkey][i].eventcode == (ushort)FDAP_EV_TYPEN.FDAP_EV_TYP_MELDER)
										{
											if ((ushort)currentEvents[levelkey][i].Typ == (ushort)FDAP_EV_TYP_MELDEKATEGORIE.FDAP_RM_ALARM)
												loadedCurrentProjects.Add(currentEvents[levelkey][i]);
										}
										if (currentEvents[levelkey][i].Notificationstate == EventInfo.Notificationstate_e.Allways || (currentEvents[levelkey][i].Notificationstate == EventInfo.Notificationstate_e.RevisionFilterd && LiveIrasService.getInstance.IrasActiv ))
										{
											newCurrentAlarms = newCurrentAlarms + 1;
										}
										else
											needUpdateConfigurationLater = true;
									}
								}
								catch (Exception)
								{
									throw;
								}
							} 
						}
					}

                    // Mirrors the loop above for ids that have disappeared, with the same
                    // notification filter.
                    foreach (var levelkey in lastEvents.Keys)
					{
						for (int i = 0; i < lastEvents[levelkey].Count; i++)
						{
							if (!currentEvents.ContainsKey(levelkey) || !eventList_contains(currentEvents[levelkey], lastEvents[levelkey][i]))
							{
								try
								{
									if (levelkey == currentEventLevelview)
									{
										if (lastEvents[levelkey][i].Notificationstate == EventInfo.Notificationstate_e.Allways || (lastEvents[levelkey][i].Notificationstate == EventInfo.Notificationstate_e.RevisionFilterd && LiveIrasService.getInstance.IrasActiv))
											removedCurrentAlarms = removedCurrentAlarms + 1;
										else
											needUpdateConfigurationLater = true;
									}
									else if (lastEvents[levelkey][i].Notificationstate == EventInfo.Notificationstate_e.Allways || (lastEvents[levelkey][i].Notificationstate == EventInfo.Notificationstate_e.RevisionFilterd && LiveIrasService.getInstance.IrasActiv))
										removedAlarms = removedAlarms + 1;
									else
										needUpdateConfigurationLater = true;
								}
								catch (Exception)
								{
									LiveIrasService.getInstance.IrasError("Error while checking removed events");
									throw;
								}
							}
						}
					}

					if (updateAlarms != 0 || removedCurrentAlarms != 0 || removedAlarms != 0 || newCurrentAlarms != 0 || needUpdateConfigurationLater)
						raiseEvent = true;

					// New list copies are needed because the currentEvents lists are cleared and
					// refilled on the next run, and shared lists would make every later comparison
					// empty.
					lastEvents = new Dictionary<int, List<EventInfo>>();
					foreach (var Levelid in currentEvents.Keys)
					{
						lastEvents.Add(Levelid, new List<EventInfo>(currentEvents[Levelid]));
					}
				}

                // Below API 15, while revision activity is on, level 0 group 0 events without
                // cached detail fetch it in the background; the lock covers only the scheduling
                // loop.
                if (serverBoxApi.ApiVersion < 15)
                {
                    lock (SyncCurrentEvents)
                    {
                        if (serverBoxApi._isRevisionActivity )
                        {
                            if (currentEvents.ContainsKey(0)) // et level 
                            {
                                foreach (var eventsOflevelZero in currentEvents[0])
                                {
                                    if (eventsOflevelZero.Gruppe == 0)
                                    {
                                        if (!serverBoxApi.IsEventInfoDetailCached(eventsOflevelZero) )
                                        {
                                            LoggedAsync.Do(() =>
                                            {
                                                try
                                                {
                                                    this.serverBoxApi.GetEventInfoDetail(eventsOflevelZero);
                                                }
                                                catch  (Exception ex)  {
                                                    LiveIrasService.getInstance.IrasError("Exception :" + ex.Message + " StackTrace : " + ex.StackTrace.ToString());
                                                    throw;
                                                }
                                            }); 
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Handlers are called after the locks are released.
                if (raiseEvent)
                {
                    eventsReceived(new EventUpdateEventArgs(updateAlarms, removedCurrentAlarms, newCurrentAlarms, removedAlarms, loadedCurrentEvents, loadedCurrentProjects));
                }
            }
            catch (Exception ex)
            {
				LiveIrasService.getInstance.IrasError(ex);
            }
        }

        /// <summary>
        /// Two events match on EventId alone.
        /// </summary>
        private bool eventList_contains(List<EventInfo> list, EventInfo item)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].EventId == item.EventId)
                    return true;
            }
            return false;
        }

        private void eventsReceived(EventUpdateEventArgs args)
        {
            if (_EventUpdateHandler != null)
            {
                // Each handler call gets a fresh EventUpdateEventArgs copied from args.
                this._EventUpdateHandler(this, new EventUpdateEventArgs(args));
            }
        }

        /// <summary>
        /// Fetches the level list, rebuilds levelHeader and adds any missing level keys to
        /// currentEvents, while existing keys keep their lists. Example: with levels -1, 0 and 2
        /// all new, currentEventLevelview becomes -1. ConfigurationChanged fires whenever
        /// deserialisation worked, even when no levels came back.
        /// </summary>
        public void RequestLevelInfos()
        {
                    var url = serverBoxSettings.BuildApiUrl(serverBoxApi.SessionString) + ".ebenen";

                    var resultEvents = Project.WebAccess.Get(url, 0xFF, serverBoxApi);
                var deserializeWorks = true;
                var api = resultEvents.JDeserialize<JsonAPIRequestData>(out deserializeWorks );

                if (deserializeWorks)
                {


                    List<IrasBasic.Api.ServerBoxCountedLevelEvent> loadedLevelEvents = null; 
                    if (api != null)
                        loadedLevelEvents = api.levelHeader;

                    lock (SyncCurrentEvents)
                    {
                        if (loadedLevelEvents != null)
                        {
                            if (levelHeader == null)
                                levelHeader = new List<EventLayer>();

                            if (currentEvents == null)
                                currentEvents = new Dictionary<int, List<EventInfo>>();

                            levelHeader.Clear();
                            currentEventLevelview = 0;
                            foreach (var lh in loadedLevelEvents)
                            {
                                if (string.IsNullOrEmpty(lh.levelName))
                                    lh.levelName = string.Empty;

                                levelHeader.Add(new EventLayer(lh.ebene, lh.levelName));


                                if (!currentEvents.ContainsKey(lh.ebene))
                                {
                                    if (lh.ebene < currentEventLevelview)
                                        currentEventLevelview = lh.ebene;

                                    currentEvents.Add(lh.ebene, new List<EventInfo>());
                                }
                            }
                            levelInfos = new List<IrasBasic.Api.ServerBoxCountedLevelEvent>(loadedLevelEvents);
                        }
                    }
                    invokeRequestConfiguration();
                }
                else
                {
                    errorCount = errorCount + 1;
                    if (errorCount >= 3)
                        requestExceptionHandling();
                }
        }

        private void requestExceptionHandling()
        {
            // A pause time above 200 ms picks the message for background polling; both cases then
            // raise ConnectionError.
            if (pauseTime > 200 )
                LiveIrasService.getInstance.IrasError("Connectionerror during background - event request");
            else
                LiveIrasService.getInstance.IrasError("Connectionerror - during request successful updatet configuration");
            
            if (this._ConnectionError != null)
                this._ConnectionError(this, EventArgs.Empty);
        }
        #endregion  

        #region events
        
		private void invokeRequestConfiguration()
		{
				if (this._ConfigurationChanged != null)
				{
					this._ConfigurationChanged(this, EventArgs.Empty);
				}
		}

        #endregion

        #region overrides 

        /// <summary>
        /// Lists the present ids joined by "|", e.g. 3 and 8 give "3|8"; the trailing bar is cut
        /// off.
        /// </summary>
        public override string ToString()
        {
            var result = string.Empty;
            foreach (var key in presenteventIds)
            {
                result = result + key.Key.ToString() + "|";
            }
            if (result.Length > 1)
                result = result.Substring(0, result.Length - 1);

            return result;
        }
        #endregion

    }
}
