/*
 * Polls a server API for revision data and keeps two local views of it: a cached list of revision
 * events and an overview list of monitored objects, plus a history list in the non-event request
 * mode. A caller constructs the receiver with the API, picks a mode through SetPollMode and then
 * calls Poll repeatedly. Each poll may request the overview asynchronously, fetches events within
 * the id window held in maxEventId and minEventId, merges them into the cache and recomputes
 * per-object flags in the overview. Subscribers learn of changes through three deduplicated
 * events, and newly seen events can be spoken through the database. The event cache is guarded by
 * eventsLock and the overview by the static overviewLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using IrasBasic;
using IrasBasic.Api;

namespace A
{
  internal sealed class RevisionDateReceiver
  {
    /// <summary>
    /// Last parsed revModeVersion from the server; when a response carries a different value, Poll
    /// discards the whole event cache and the id window.
    /// </summary>
    private uint revisionModeVersion;
    /// <summary>
    /// Upper and lower bounds of the event ids already fetched, passed back to GetRevisionData;
    /// Poll treats zero in either as unset and replaces it with the next id seen.
    /// </summary>
    private int maxEventId;
    private int minEventId;

    private RevisionState revisionState;
    private List<JSONRevisionEvent> revisionEvents;
    /// <summary>
    /// Guards revisionEvents for the cache accessors, the insert helpers, UpdateFlags and
    /// ContainsObject.
    /// </summary>
    private object eventsLock = new object();
    /// <summary>
    /// Gates the asynchronous overview request in Poll so it is not sent on every poll.
    /// </summary>
    private bool overviewRequested;

    private bool dataReceived;

    /// <summary>
    /// Filled only by the history branch of Poll and may still be null; GetHistoryList returns an
    /// empty list in that case.
    /// </summary>
    private List<RevisionHistory> revisionHistory;

    /// <summary>
    /// Passed to GetRevisionData on the newest API versions and exposed as PollId; SetPollMode
    /// clears the event cache when it changes.
    /// </summary>
    private int requestValue;

    private RevisionRequestType_e requestType;
    private List<JSONRevisionOverviewElement> currentRevisionOverview;
    /// <summary>
    /// Static, so one lock is shared by every receiver instance; holding it for one overview blocks
    /// overview access in all of them.
    /// </summary>
    private static object overviewLock = new object();

    private ServerBoxApi serverBoxApi;
    /// <summary>
    /// Header rows synthesized by OnRevisionOverviewReceived, kept across overview deliveries so a
    /// later delivery reuses the same header object, including any flags Poll set on it.
    /// </summary>
    private List<JSONRevisionOverviewElement> generatedOverviewElements;
    private EventHandler overviewChanged;
    /// <summary>
    /// Highest event id seen at the end of an event poll; only events with a larger id are counted
    /// for speech.
    /// </summary>
    private int lastAnnouncedEventId;

    /// <summary>
    /// Checked before any new event is counted for speech; Poll reassigns it near the end of each
    /// event poll that gets a response.
    /// </summary>
    private bool suppressAnnouncements = II.C(7565) != 0;
    private EventHandler revisionStateChanged;
    private EventHandler revisionEventsChanged;

    /// <summary>
    /// Reset builds the lists before any other member runs, so the getters never see a null cache
    /// or overview.
    /// </summary>
    public RevisionDateReceiver(ServerBoxApi api)
    {
      serverBoxApi = api;
      Reset();
    }

    public RevisionRequestType_e RequestType
    {
      get
      {
        return requestType;
      }
    }

    public int PollId
    {
      get
      {
        return requestValue;
      }
    }

    /// <summary>
    /// Sets the request type on every call. A value of zero leaves the request value and received
    /// flag as they are. A new nonzero value clears the cached events, because they belong to the
    /// previous value.
    /// </summary>
    public void SetPollMode(RevisionRequestType_e mode, int value)
    {
      requestType = mode;
      if (value == 0)
        return;
      if (requestValue != value)
      {
        dataReceived = II.C(7117) != 0;
        // The clear runs under eventsLock because CurrentEvents and ContainsObject copy the list
        // under the same lock.
        lock (eventsLock)
          revisionEvents.Clear();
      }
      requestValue = value;
    }

    /// <summary>
    /// Neither accessor takes overviewLock; callers that need a stable copy should use
    /// GetOverviewList instead.
    /// </summary>
    public List<JSONRevisionOverviewElement> CurrentRevisionOverview
    {
      get
      {
        return currentRevisionOverview;
      }
      set
      {
        currentRevisionOverview = value;
      }
    }

    /// <summary>
    /// Returns a copy so callers can enumerate while Poll inserts, but the event objects inside are
    /// shared, so flag updates made later by UpdateFlags remain visible through the copy.
    /// </summary>
    public List<JSONRevisionEvent> CurrentEvents
    {
      get
      {
        lock (eventsLock)
          return new List<JSONRevisionEvent>(revisionEvents);
      }
    }

    public uint RevisionId
    {
      get
      {
        return revisionModeVersion;
      }
    }

    public RevisionState State
    {
      get
      {
        return revisionState;
      }
    }

    public bool DataReceived
    {
      get
      {
        return dataReceived;
      }
    }

    /// <summary>
    /// The two locks are taken one after the other and never nested, so this method adds no
    /// lock-ordering constraint.
    /// </summary>
    private void Reset()
    {
      Monitor.Enter(eventsLock);
      try
      {
        maxEventId = II.C(7129);
        minEventId = II.C(7133);
        revisionModeVersion = (uint) II.C(7137);
        revisionState = (RevisionState) II.C(7141);
        revisionEvents = new List<JSONRevisionEvent>();
        overviewRequested = II.C(7145) != 0;
        dataReceived = II.C(7149) != 0;
        requestType = (RevisionRequestType_e) II.C(7153);
      }
      finally
      {
        Monitor.Exit(eventsLock);
      }
      Monitor.Enter(overviewLock);
      try
      {
        CurrentRevisionOverview = new List<JSONRevisionOverviewElement>();
      }
      finally
      {
        Monitor.Exit(overviewLock);
      }
    }

    public List<JSONRevisionOverviewElement> GetOverviewList()
    {
      lock (overviewLock)
        return new List<JSONRevisionOverviewElement>(CurrentRevisionOverview);
    }

    /// <summary>
    /// The copy is made under overviewLock, although the field itself is assigned by the history
    /// branch of Poll.
    /// </summary>
    public List<RevisionHistory> GetHistoryList()
    {
      lock (overviewLock)
      {
        List<RevisionHistory> history = new List<RevisionHistory>();
        if (revisionHistory != null)
          history = new List<RevisionHistory>(revisionHistory);
        return history;
      }
    }

    /// <summary>
    /// Updates every cached event and every overview element that matches bmzNr, gruppe and melder,
    /// then reports whether anything was rewritten. Flag sets are compared as unordered sets of
    /// values: sorted copies are compared, so {3, 1} and {1, 3} count as equal, while a length
    /// mismatch counts as different without sorting. The two locks are held one after the other,
    /// never together.
    /// </summary>
    private bool UpdateFlags(int bmzNr, uint gruppe, int melder, bool isNote, int[] setedFlags)
    {
      bool changed = II.C(7169) != 0;
      lock (eventsLock)
      using (List<JSONRevisionEvent>.Enumerator enumerator = revisionEvents.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          JSONRevisionEvent current = enumerator.Current;
          if (current.bmzNr == bmzNr)
          {
            if (current.gruppe == gruppe && current.melder == melder)
            {
              bool flagsDiffer = II.C(7173) != 0;
              if (setedFlags.Length != current.setedFlags.Length)
              {
                flagsDiffer = II.C(7177) != 0;
              }
              else
              {
                List<int> givenFlags = new List<int>(setedFlags);
                givenFlags.Sort();
                List<int> storedFlags = new List<int>(current.setedFlags);
                storedFlags.Sort();
                if (!givenFlags.SequenceEqual(storedFlags))
                  flagsDiffer = II.C(7181) != 0;
              }
              // The condition combines the note comparison with flagsDiffer; when it holds, the
              // stored flags become a clone so later changes to the caller's array cannot reach
              // the cache.
              if (((uint) current.isNote > (uint) II.C(7185) == isNote ? 1 : 0) == II.C(7189) | flagsDiffer)
              {
                current.setedFlags = (int[]) setedFlags.Clone();
                current.isNote = isNote ? II.C(7197) : II.C(7193);
                changed = II.C(7201) != 0;
              }
            }
          }
        }
      }
      lock (overviewLock)
      {
        using (List<JSONRevisionOverviewElement>.Enumerator enumerator = CurrentRevisionOverview.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            JSONRevisionOverviewElement current = enumerator.Current;
            if (current.bmz == bmzNr && current.gruppe == gruppe && current.melder == melder)
            {
              bool flagsDiffer = II.C(7209) != 0;
              if (setedFlags.Length != current.Flags.Length)
              {
                flagsDiffer = II.C(7213) != 0;
              }
              else
              {
                List<int> givenFlags = new List<int>(setedFlags);
                givenFlags.Sort();
                List<int> storedFlags = new List<int>(current.Flags);
                storedFlags.Sort();
                if (!givenFlags.SequenceEqual(storedFlags))
                  flagsDiffer = II.C(7217) != 0;
              }
              // Overview elements keep the note state as a bool, while events store it as a
              // number, hence the different comparison here.
              if ((current.Notes == isNote ? 1 : 0) == II.C(7221) | flagsDiffer)
              {
                current.Flags = (int[]) setedFlags.Clone();
                current.Notes = isNote;
                changed = II.C(7225) != 0;
              }
            }
          }
          return changed;
        }
      }
    }

    /// <summary>
    /// Both change events are raised only when UpdateFlags rewrote something, so a repeat of the
    /// same flags causes no refresh.
    /// </summary>
    public void UpdateObjectFlags(int bmzNr, uint gruppe, int melder, bool isNote, int[] setedFlags)
    {
      if (!UpdateFlags(bmzNr, gruppe, melder, isNote, setedFlags))
        return;
      RaiseEventsChanged();
      RaiseOverviewChanged();
    }

    /// <summary>
    /// Callback handed to GetRevisionOverviewAsync. It works on a copy of the delivered list and
    /// makes sure each (bmz, gruppe) pair has a header row. Only the first element of each pair is
    /// checked: for (2, 5, melder 3) and (2, 5, melder 4) the key (2, 5) is checked once, melder 3
    /// is nonzero, so a header is added unless the list already has one. If the first element of a
    /// pair has melder 0, no header is added for that pair.
    /// </summary>
    private void OnRevisionOverviewReceived(List<JSONRevisionOverviewElement> overview)
    {
      lock (overviewLock)
      {
        if (generatedOverviewElements == null)
          generatedOverviewElements = new List<JSONRevisionOverviewElement>();
        List<JSONRevisionOverviewElement> elements = new List<JSONRevisionOverviewElement>(overview);
        IEnumerator<JSONRevisionOverviewElement> enumerator = elements.Where(ev1 => ev1.gruppe > (uint) II.C(24756)).GroupBy(ev1 => new
        {
          bmz = ev1.bmz,
          gruppe = ev1.gruppe
        }).Select(ev1 => ev1.First()).ToList().GetEnumerator();
        try
        {
          while (enumerator.MoveNext())
          {
            JSONRevisionOverviewElement current = enumerator.Current;
            if (current.melder != 0)
            {
              JSONRevisionOverviewElement existingHeader = elements.FirstOrDefault(ev1 => ev1.bmz == current.bmz && ev1.gruppe == current.gruppe && ev1.melder == II.C(24744));
              if (existingHeader == null)
              {
                // A header generated for an earlier delivery is reused rather than rebuilt, so the
                // same object appears in successive overview lists.
                JSONRevisionOverviewElement header = generatedOverviewElements.Where(ev1 => ev1.bmz == current.bmz && ev1.gruppe == current.gruppe).FirstOrDefault();
                if (header == null)
                {
                  // A zero bmz yields a group header whose text names only the group; otherwise
                  // the text names both bmz and group.
                  if (current.bmz == 0)
                  {
                    header = new JSONRevisionOverviewElement()
                    {
                      melder = II.C(7233),
                      gruppe = current.gruppe,
                      buttonName = ZenteRen.Txt.Get(Text.Gruppe) + HI.C(4440) + current.gruppe
                    };
                  }
                  else
                  {
                    header = new JSONRevisionOverviewElement()
                    {
                      melder = II.C(7241),
                      gruppe = current.gruppe,
                      bmz = current.bmz,
                      buttonName = ZenteRen.Txt.Get(Text.Melder) + HI.C(4440) + current.bmz + HI.C(6227) + current.gruppe
                    };
                  }
                  generatedOverviewElements.Add(header);
                }
                elements.Add(header);
              }
            }
          }
        }
        finally
        {
          enumerator.Dispose();
        }
        // The sort puts each header next to the elements of its pair, ordered by bmz, then group,
        // then melder.
        CurrentRevisionOverview = elements.OrderBy(ev => ev.bmz).ThenBy(ev => ev.gruppe).ThenBy(ev => ev.melder).ToList();
      }
      // Raised after overviewLock has been released.
      RaiseOverviewChanged();
    }

    private void RaiseOverviewChanged()
    {
      if (overviewChanged == null)
        return;
      overviewChanged(this, EventArgs.Empty);
    }

    /// <summary>
    /// Adding a delegate that is already in the invocation list is ignored, so each handler is
    /// called at most once per raise; removal is a plain Delegate.Remove.
    /// </summary>
    public event EventHandler RevisionOverviewReceived
    {
      add
      {
        if (overviewChanged != null && ((IEnumerable<Delegate>) overviewChanged.GetInvocationList()).Contains<Delegate>(value))
          return;
        overviewChanged = (EventHandler) Delegate.Combine(overviewChanged, value);
      }
      remove
      {
        overviewChanged = (EventHandler) Delegate.Remove(overviewChanged, value);
      }
    }

    /// <summary>
    /// Inserts at the given position unless an event with the same id is already cached; the return
    /// value tells Poll whether the event was stored, which decides whether it may be counted for
    /// speech.
    /// </summary>
    private bool InsertEvent(int index, JSONRevisionEvent ev)
    {
      lock (eventsLock)
      {
        foreach (JSONRevisionEvent stored in revisionEvents)
        {
          if (stored.id == ev.id)
            return II.C(7277) != 0;
        }
        revisionEvents.Insert(index, ev);
        return II.C(7281) != 0;
      }
    }

    /// <summary>
    /// Same duplicate-id check as InsertEvent, but the event is appended at the end.
    /// </summary>
    private bool AddEvent(JSONRevisionEvent ev)
    {
      lock (eventsLock)
      {
        foreach (JSONRevisionEvent stored in revisionEvents)
        {
          if (stored.id == ev.id)
            return II.C(7289) != 0;
        }
        revisionEvents.Add(ev);
        return II.C(7293) != 0;
      }
    }

    /// <summary>
    /// Runs in event mode on older API versions or when the request type is UNGLEICH, and in
    /// history mode otherwise. In event mode the GetRevisionData overload depends on ApiVersion:
    /// the oldest versions send only maxEventId, middle versions send both window bounds, and the
    /// newest also send requestValue.
    /// </summary>
    public void Poll()
    {
      int highestId = II.C(7297);
      int lowestId = II.C(7301);
      if (serverBoxApi.ApiVersion < II.C(7305) || requestType == RevisionRequestType_e.UNGLEICH)
      {
        if (!overviewRequested)
        {
          overviewRequested = II.C(7313) != 0;
          serverBoxApi.GetRevisionOverviewAsync(OnRevisionOverviewReceived);
        }
        RevisionRequestResult revisionRequestResult = null;
        if (serverBoxApi.ApiVersion <= II.C(7317))
        {
          revisionRequestResult = serverBoxApi.GetRevisionData(maxEventId, II.C(7321));
        }
        else
        {
          if (serverBoxApi.ApiVersion < II.C(7325))
          {
            revisionRequestResult = serverBoxApi.GetRevisionData(maxEventId, minEventId, II.C(7329), II.C(7333));
          }
          else
          {
            revisionRequestResult = serverBoxApi.GetRevisionData(maxEventId, minEventId, II.C(7337), requestValue);
            Logger.Write((LogChannel) II.C(7341), string.Concat(new object[]
            {
              HI.C(9472),
              maxEventId,
              HI.C(9515),
              minEventId,
              HI.C(9524),
              revisionRequestResult.Data.revItems.Count,
              HI.C(9541)
            }));
          }
        }
        if (revisionRequestResult == null)
          return;
        uint result;
        // If revModeVersion does not parse, all event processing is skipped and only the
        // announcement bookkeeping at the end runs.
        if (uint.TryParse(revisionRequestResult.Data.revModeVersion, out result))
        {
          // A new revision version makes the cached events and window stale. If the old window had
          // been set, the poll stops here, also skipping the announcement bookkeeping, and the
          // next poll fetches with the reset bounds. If both bounds were zero, this response is
          // processed at once.
          if (result != revisionModeVersion)
          {
            int previousMax = maxEventId;
            int previousMin = minEventId;
            revisionEvents = new List<JSONRevisionEvent>();
            revisionModeVersion = result;
            maxEventId = II.C(7377);
            minEventId = II.C(7381);
            RaiseEventsChanged();
            if (previousMax != 0 || previousMin != 0)
              return;
          }
          // The state event fires only when the server mode differs from the stored state.
          if (revisionRequestResult.Mode != (int) revisionState)
          {
            revisionState = (RevisionState) revisionRequestResult.Mode;
            if (revisionStateChanged != null)
              revisionStateChanged(this, EventArgs.Empty);
          }
          dataReceived = II.C(7385) != 0;
          if (revisionRequestResult.Data.revItems.Count != 0)
          {
            // Id 0 is ignored when computing the response's id range; starting from zero, ids 12,
            // 0, 9 and 15 give highest 15 and lowest 9.
            foreach (JSONRevisionEvent ev in revisionRequestResult.Data.revItems)
            {
              if (ev.id != 0)
              {
                if (ev.id > highestId)
                  highestId = ev.id;
                if (lowestId == 0 || ev.id < lowestId)
                  lowestId = ev.id;
              }
            }
            Logger.Write((LogChannel) II.C(7389), string.Concat(HI.C(9554), highestId, HI.C(9603), lowestId));
            // The window only widens: with max 20 and min 10, a response spanning 8 to 25 sets
            // them to 25 and 8, while one spanning 12 to 18 leaves both unchanged.
            if (maxEventId == 0 || highestId > maxEventId && highestId != 0)
              maxEventId = highestId;
            if (minEventId == 0 || lowestId < minEventId && lowestId != 0)
              minEventId = lowestId;
            Logger.Write((LogChannel) II.C(7413), string.Concat(HI.C(9620), maxEventId, HI.C(9675), minEventId));
            int newEventCount = II.C(7437);
            JSONRevisionEvent lastNewEvent = null;
            using (List<JSONRevisionEvent>.Enumerator enumerator = revisionRequestResult.Data.revItems.GetEnumerator())
            {
              // Each incoming event goes before the first cached event found with a smaller id, or
              // is appended when none is found.
              while (enumerator.MoveNext())
              {
                JSONRevisionEvent current = enumerator.Current;
                if (current.id != 0)
                {
                  bool inserted = II.C(7441) != 0;
                  for (int index = II.C(7445); index < revisionEvents.Count; index += II.C(7461))
                  {
                    if (revisionEvents[index].id < current.id)
                    {
                      // Flags are applied to the matching object before the insert is tried, so a
                      // duplicate id still refreshes the flags of entries already cached.
                      UpdateFlags(current.bmzNr, current.gruppe, current.melder, (uint) current.isNote > (uint) II.C(7449), current.setedFlags);
                      // Only genuinely new events above the last announced id count toward speech,
                      // and only those whose isOutGoing matches the marker string. lastNewEvent keeps
                      // the last such event for the single-event announcement.
                      if (InsertEvent(index, current) && !suppressAnnouncements && lastAnnouncedEventId < current.id)
                      {
                        if (current.isOutGoing == HI.C(1631))
                        {
                          newEventCount += II.C(7453);
                          lastNewEvent = current;
                        }
                      }
                      inserted = II.C(7457) != 0;
                      break;
                    }
                  }
                  if (!inserted)
                  {
                    UpdateFlags(current.bmzNr, current.gruppe, current.melder, (uint) current.isNote > (uint) II.C(7465), current.setedFlags);
                    if (AddEvent(current) && !suppressAnnouncements && lastAnnouncedEventId < current.id)
                    {
                      if (current.isOutGoing == HI.C(1631))
                      {
                        newEventCount += II.C(7469);
                        lastNewEvent = current;
                      }
                    }
                  }
                }
              }
            }
            // Depending on newEventCount, either the last counted event is announced in detail or
            // only the number of new events is spoken.
            if (newEventCount > II.C(7473))
            {
              if (newEventCount == II.C(7477))
              {
                AnnounceEvent(lastNewEvent);
              }
              else
              {
                AnnounceEventCount(newEventCount);
              }
            }
            // overviewLock is held here while eventsLock is taken inside it; any other code that
            // nests these two locks must use the same order or it can deadlock.
            Monitor.Enter(overviewLock);
            try
            {
              foreach (JSONRevisionOverviewElement element in CurrentRevisionOverview)
              {
                bool found = II.C(7485) != 0;
                lock (eventsLock)
                foreach (JSONRevisionEvent rev in revisionEvents)
                {
                  if (rev.bmzNr == element.bmz && rev.gruppe == element.gruppe && rev.melder == element.melder)
                  {
                    found = II.C(7489) != 0;
                    // Only the first cached event for the object is considered: it sets boRevFeuer
                    // according to its eventCode and isOutGoing marker, and objects with no cached
                    // event get boRevFeuer reset.
                    if (rev.eventCode == II.C(7493) && rev.isOutGoing == HI.C(1631))
                    {
                      element.boRevFeuer = II.C(7497) != 0;
                      break;
                    }
                    element.boRevFeuer = II.C(7501) != 0;
                    break;
                  }
                }
                if (!found)
                  element.boRevFeuer = II.C(7505) != 0;
              }
              // notInTest begins with every overview entry, and each entry named in revTestMode is
              // removed from it. Whatever remains was not reported as in test, so any test flag it
              // still has is cleared below.
              List<JSONRevisionOverviewElement> notInTest = new List<JSONRevisionOverviewElement>(CurrentRevisionOverview);
              // For each entry in revTestMode, only the first matching overview element is
              // updated: TState 0 with the expected ProgressState sets both test flags, and any
              // other state sets only boTestModeAktiv.
              using (List<JSONRevisionElementInTest>.Enumerator enumerator = revisionRequestResult.Data.revTestMode.GetEnumerator())
              {
                while (enumerator.MoveNext())
                {
                  JSONRevisionElementInTest current = enumerator.Current;
                  foreach (JSONRevisionOverviewElement element in CurrentRevisionOverview)
                  {
                    if (current.TBMZ == element.bmz && current.TGroup == element.gruppe && current.TDetector == element.melder)
                    {
                      notInTest.Remove(element);
                      if (current.TState == 0 && current.ProgressState == II.C(7509))
                      {
                        element.boTestModeAktiv = II.C(7513) != 0;
                        element.boInTestModeGeschaltetErwarteBestaetigung = II.C(7517) != 0;
                        break;
                      }
                      element.boTestModeAktiv = II.C(7521) != 0;
                      break;
                    }
                  }
                }
              }
              foreach (JSONRevisionOverviewElement element in notInTest)
              {
                if (element.boTestModeAktiv)
                {
                  element.boTestModeAktiv = II.C(7525) != 0;
                  element.boInTestModeGeschaltetErwarteBestaetigung = II.C(7529) != 0;
                }
              }
            }
            finally
            {
              Monitor.Exit(overviewLock);
            }
            Logger.Write((LogChannel) II.C(7533), HI.C(9694) + revisionEvents.Count);
            RaiseEventsChanged();
          }
          else
          {
            if (!dataReceived)
              RaiseEventsChanged();
          }
        }
        // After this event poll, lastAnnouncedEventId can only move up, to the highest id in this
        // response.
        suppressAnnouncements = II.C(7537) != 0;
        if (highestId <= lastAnnouncedEventId)
          return;
        lastAnnouncedEventId = highestId;
      }
      else
      {
        // History mode replaces the history list with a fresh synchronous fetch on each poll and
        // leaves the event cache alone.
        revisionHistory = serverBoxApi.GetRevisionHistory();
        RaiseEventsChanged();
      }
    }

    private void RaiseEventsChanged()
    {
      if (revisionEventsChanged == null)
        return;
      revisionEventsChanged(this, EventArgs.Empty);
    }

    public event EventHandler RevisionStateChanged
    {
      add
      {
        if (revisionStateChanged != null && ((IEnumerable<Delegate>) revisionStateChanged.GetInvocationList()).Contains<Delegate>(value))
          return;
        revisionStateChanged = (EventHandler) Delegate.Combine(revisionStateChanged, value);
      }
      remove
      {
        revisionStateChanged = (EventHandler) Delegate.Remove(revisionStateChanged, value);
      }
    }

    public event EventHandler RevisionDateChanged
    {
      add
      {
        if (revisionEventsChanged != null && ((IEnumerable<Delegate>) revisionEventsChanged.GetInvocationList()).Contains<Delegate>(value))
          return;
        revisionEventsChanged = (EventHandler) Delegate.Combine(revisionEventsChanged, value);
      }
      remove
      {
        revisionEventsChanged = (EventHandler) Delegate.Remove(revisionEventsChanged, value);
      }
    }

    /// <summary>
    /// Searches a snapshot outside the lock. A melder of 0 matches every detector in the group, and
    /// only events whose isOutGoing equals the marker count.
    /// </summary>
    public bool ContainsObject(int bmzNr, uint gruppe, int melder)
    {
      List<JSONRevisionEvent> snapshot;
      lock (eventsLock)
        snapshot = new List<JSONRevisionEvent>(revisionEvents);
      using (List<JSONRevisionEvent>.Enumerator enumerator = snapshot.GetEnumerator())
      {
        while (enumerator.MoveNext())
        {
          JSONRevisionEvent current = enumerator.Current;
          if (current.bmzNr == bmzNr && current.gruppe == gruppe && (melder == 0 || current.melder == melder) && current.isOutGoing == HI.C(1631))
            return II.C(7545) != 0;
        }
      }
      return II.C(7549) != 0;
    }

    /// <summary>
    /// Speech is written only when the user setting allows it and the event carries the marker. Any
    /// exception from the settings or the database write is logged rather than thrown, so Poll
    /// carries on.
    /// </summary>
    private void AnnounceEvent(JSONRevisionEvent ev)
    {
      try
      {
        lock (eventsLock)
        {
          if (!serverBoxApi.Project.UserSettings.SprachAusgabeBeiRevision || ev.isOutGoing != HI.C(1631))
            return;
          Database.WriteSpeakByEvent(ev);
        }
      }
      catch (Exception ex)
      {
        Logger.Write((LogChannel) II.C(7557), HI.C(9761) + ex.ToString());
      }
    }

    /// <summary>
    /// Speaks the count followed by the localised suffix text; unlike AnnounceEvent this has no
    /// try/catch, so an exception here propagates into Poll.
    /// </summary>
    private void AnnounceEventCount(int count)
    {
      if (!serverBoxApi.Project.UserSettings.SprachAusgabeBeiRevision)
        return;
      Database.WriteSpeakByText(count.ToString() + ZenteRen.Txt.Get(Text.NeueMeldungenSprache));
    }
  }
}
