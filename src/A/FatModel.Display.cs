/*
 * Drives a panel model from the server's current events, which are grouped by integer layer.
 * RefreshDisplay picks a current layer and an index within it, sets the LED states and fills two
 * three-line text blocks, one for the current event and one for a second event. The text comes
 * first from quick text and then from fetched detail. NewEventsReceived, the timer and the
 * navigation methods all lead into RefreshDisplay; navigation changes currentLayer and
 * currentIndex under syncRoot before it. Changes reach the single Observer through DisplayChanged
 * and LedChanged, unless suppressNotifications holds them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IrasBasic;
using IrasBasic.IrasBasicCommon.Utility;

namespace A
{
	internal sealed partial class FatModel : IIrasApiNewEventsReceivedConsumer, IDisposable
	{
		/// <summary>
		/// InitLeds runs first so ledStates holds every FatLed before anything can call SetLed.
		/// Registration with serverBox comes only after every field is set, because from then on a
		/// NewEventsReceived callback runs RefreshDisplay. The timer is configured here but not
		/// started; StartTimer does that.
		/// </summary>
		internal FatModel(ServerBoxApi serverBox)
		{
			this.serverBox = serverBox;
			this.InitLeds();
			this.currentTop = string.Empty;
			this.currentMiddle = string.Empty;
			this.currentBottom = string.Empty;
			this.secondTop = string.Empty;
			this.secondMiddle = string.Empty;
			this.secondBottom = string.Empty;
			this.idleTicks = II.C(5669);
			this.hasEvents = II.C(5673) != 0;
			this.hasSecondEvent = II.C(5677) != 0;
			this.syncRoot = new object();
			this.currentLayer = II.C(5681);
			this.currentIndex = II.C(5685);
			this.serverBox.AddNewEventsReceivedConsumer(this);
			this.timer = new MyTimer();
			this.timer.Interval = II.F(5689);
			this.timer.Elapsed += this.OnTimerElapsed;
			this.timer.AutoReset = II.C(5697) != 0;
		}

		/// <summary>
		/// Assigning a different observer triggers a full refresh, unless skipRefreshOnNewObserver is
		/// set.
		/// </summary>
		internal IDisplayConsumer Observer
		{
			get
			{
				return this.observer;
			}
			set
			{
				try
				{
					// Only a different instance triggers the refresh. An exception from the
					// refresh is logged and swallowed, so the new observer stays assigned.
					if (this.observer != value)
					{
						this.observer = value;
						if (!this.skipRefreshOnNewObserver)
						{
							this.RefreshDisplay();
						}
					}
				}
				catch (Exception ex)
				{
					Database.LogExeption(ex);
				}
			}
		}

		public int IdleTicks
		{
			get
			{
				return this.idleTicks;
			}
		}

		public void Dispose()
		{
			// The flag is written before Stop, so a tick handler that is already running sees it
			// when it decides whether to restart the timer.
			this.timerStopped = II.C(5213) != 0;
			this.timer.Stop();
			this.timer.Dispose();
		}

		/// <summary>
		/// Writes the same flag as Dispose but keeps the timer, so StartTimer can resume it later.
		/// </summary>
		internal void StopTimer()
		{
			this.timerStopped = II.C(5217) != 0;
			this.timer.Stop();
		}

		internal void StartTimer()
		{
			this.timerStopped = II.C(5221) != 0;
			this.timer.Start();
		}

		/// <summary>
		/// Runs on whatever thread serverBox calls back on, without taking syncRoot, and rebuilds
		/// everything from the server's current event set.
		/// </summary>
		public void NewEventsReceived(EventUpdateEventArgs e)
		{
			Logger.Write((LogChannel)II.C(5225), HI.C(7578));
			this.RefreshDisplay();
		}

		/// <summary>
		/// Exceptions are logged and not rethrown, so a failed refresh never stops the caller,
		/// whether that is navigation, the timer or the server callback.
		/// </summary>
		private void RefreshDisplay()
		{
			try
			{
				// This flag decides whether the LED and text updates below reach the observer. It
				// is written again at the empty-state return and before the detail load starts.
				this.suppressNotifications = II.C(5229) != 0;
				Dictionary<int, List<EventInfo>> currentEvents = this.serverBox.GetCurrentEvents();
				// Begins from a sentinel and keeps the smallest layer key whose list passes the
				// count test. If the sentinel survives, no layer qualified and the empty state is
				// shown.
				int lowestLayer = II.C(5233);
				foreach (int layer in currentEvents.Keys)
				{
					if (currentEvents[layer].Count > II.C(5237))
					{
						lowestLayer = Math.Min(layer, lowestLayer);
					}
				}
				if (lowestLayer == II.C(5241))
				{
					this.HasEvents = II.C(5245) != 0;
					this.HasSecondEvent = II.C(5249) != 0;
					this.SetLayerLed(II.C(5253), (LedState_e)II.C(5257));
					this.SetLayerLed(II.C(5261), (LedState_e)II.C(5265));
					this.SetLayerLed(II.C(5269), (LedState_e)II.C(5273));
					this.SetLed((FatLed)II.C(5277), (LedState_e)II.C(5281));
					this.SetLed((FatLed)II.C(5285), (LedState_e)II.C(5289));
					this.SetLed((FatLed)II.C(5293), (LedState_e)II.C(5297));
					this.suppressNotifications = II.C(5301) != 0;
					return;
				}
				EventInfo currentEvent;
				EventInfo secondEvent;
				// A layer that has vanished from the server set or become empty is replaced by the
				// fallback layer value.
				if (!currentEvents.ContainsKey(this.currentLayer) || currentEvents[this.currentLayer].Count == 0)
				{
					this.currentLayer = II.C(5305);
				}
				// Once enough timer ticks pass without navigation, the view falls back to the same
				// layer value used above.
				if (this.idleTicks >= II.C(5309) && this.currentLayer != II.C(5313))
				{
					this.currentLayer = II.C(5317);
				}
				// For the fallback layer, the first list met in dictionary enumeration whose
				// leading event carries the tested LayerId is adopted. Its index is derived from
				// the list's count.
				if (this.currentLayer == II.C(5321))
				{
					foreach (List<EventInfo> events in currentEvents.Values)
					{
						if (events.Count > II.C(5325) && events[II.C(5329)].LayerId == II.C(5333))
						{
							this.currentLayer = events[II.C(5337)].LayerId;
							this.currentIndex = currentEvents[this.currentLayer].Count - II.C(5341);
							break;
						}
					}
				}
				this.SetLayerLed(this.currentLayer, (LedState_e)II.C(5345));
				LedState_e otherLayersState = (LedState_e)II.C(5349);
				foreach (int layer in currentEvents.Keys)
				{
					if (currentEvents[layer].Count > II.C(5353))
					{
						if (layer != this.currentLayer)
						{
							otherLayersState = (LedState_e)II.C(5357);
							this.SetLayerLed(layer, (LedState_e)II.C(5361));
						}
					}
					else
					{
						this.SetLayerLed(layer, (LedState_e)II.C(5365));
					}
				}
				this.SetLed((FatLed)II.C(5369), otherLayersState);
				currentEvent = null;
				secondEvent = null;
				if (currentEvents.ContainsKey(this.currentLayer))
				{
					this.HasEvents = II.C(5373) != 0;
					// A list of the exact count tested here uses a fixed element and sets both
					// scroll LEDs directly, with no index handling.
					if (currentEvents[this.currentLayer].Count == II.C(5377))
					{
						currentEvent = currentEvents[this.currentLayer][II.C(5381)];
						this.SetLed((FatLed)II.C(5385), (LedState_e)II.C(5389));
						this.SetLed((FatLed)II.C(5393), (LedState_e)II.C(5397));
					}
					else
					{
						// The index is clamped when the list has shrunk. For example, a list that
						// drops to 3 entries while the index is 4 has its index recomputed from
						// the new count of 3. Otherwise the idle threshold also moves the index to
						// the position derived from the count.
						if (this.currentIndex >= currentEvents[this.currentLayer].Count)
						{
							this.currentIndex = currentEvents[this.currentLayer].Count - II.C(5401);
						}
						else if (this.idleTicks >= II.C(5405))
						{
							this.currentIndex = currentEvents[this.currentLayer].Count - II.C(5409);
						}
						// These two LEDs show whether entries exist beyond the index in each
						// direction, so they follow the bounds that NextEvent and PreviousEvent
						// use.
						if (this.currentIndex < currentEvents[this.currentLayer].Count - II.C(5413))
						{
							this.SetLed((FatLed)II.C(5417), (LedState_e)II.C(5421));
						}
						else
						{
							this.SetLed((FatLed)II.C(5425), (LedState_e)II.C(5429));
						}
						if (this.currentIndex > II.C(5433))
						{
							this.SetLed((FatLed)II.C(5437), (LedState_e)II.C(5441));
						}
						else
						{
							this.SetLed((FatLed)II.C(5445), (LedState_e)II.C(5449));
						}
						currentEvent = currentEvents[this.currentLayer][this.currentIndex];
						// The second block always shows a fixed position in the list, whatever the
						// index.
						secondEvent = currentEvents[this.currentLayer][II.C(5453)];
					}
				}
				else
				{
					this.HasEvents = II.C(5457) != 0;
					this.SetLed((FatLed)II.C(5461), (LedState_e)II.C(5465));
					this.SetLed((FatLed)II.C(5469), (LedState_e)II.C(5473));
				}
				if (currentEvent != null)
				{
					// Without cached detail, the quick FatText goes on the top line and the other
					// lines are blanked, so something shows at once. With cached detail, the old
					// text stays until LoadEventDetails overwrites it.
					if (!this.serverBox.IsEventInfoDetailCached(currentEvent))
					{
						this.CurrentTop = currentEvent.FatText(this.serverBox.Project);
						this.CurrentMiddle = string.Empty;
						this.CurrentBottom = string.Empty;
					}
				}
				else
				{
					this.CurrentTop = string.Empty;
					this.CurrentMiddle = string.Empty;
					this.CurrentBottom = string.Empty;
				}
				if (secondEvent != null)
				{
					if (!this.serverBox.IsEventInfoDetailCached(secondEvent))
					{
						this.SecondTop = secondEvent.FatText(this.serverBox.Project);
						this.SecondMiddle = string.Empty;
						this.SecondBottom = string.Empty;
					}
				}
				else
				{
					this.SecondTop = string.Empty;
					this.SecondMiddle = string.Empty;
					this.SecondBottom = string.Empty;
				}
				this.suppressNotifications = II.C(5477) != 0;
				// The lambda captures the locals, so the detail load works on the events chosen by
				// this refresh, even if a later refresh chooses others.
				LoggedAsync.Do(() => this.LoadEventDetails(currentEvent, secondEvent));
			}
			catch (Exception ex)
			{
				Logger.Write((LogChannel)II.C(5481), HI.C(7643) + ex.Message + HI.C(7684) + ex.StackTrace);
			}
		}

		/// <summary>
		/// Overwrites both blocks with the detail lines and raises a single DisplayChanged at the
		/// end. After logging, it rethrows, so the failure reaches LoggedAsync.Do.
		/// </summary>
		private void LoadEventDetails(EventInfo currentEvent, EventInfo secondEvent)
		{
			try
			{
				if (currentEvent != null)
				{
					EventInfoDetail eventInfoDetail = this.serverBox.GetEventInfoDetail(currentEvent);
					this.CurrentTop = eventInfoDetail.FatZeileOben;
					this.CurrentMiddle = eventInfoDetail.FatZeileMitte;
					this.CurrentBottom = eventInfoDetail.FatZeileUnten;
				}
				else
				{
					this.CurrentTop = string.Empty;
					this.CurrentMiddle = string.Empty;
					this.CurrentBottom = string.Empty;
				}
				if (secondEvent != null)
				{
					EventInfoDetail eventInfoDetail2 = this.serverBox.GetEventInfoDetail(secondEvent);
					this.SecondTop = eventInfoDetail2.FatZeileOben;
					this.SecondMiddle = eventInfoDetail2.FatZeileMitte;
					this.SecondBottom = eventInfoDetail2.FatZeileUnten;
				}
				else
				{
					this.SecondTop = string.Empty;
					this.SecondMiddle = string.Empty;
					this.SecondBottom = string.Empty;
				}
				// The second event counts as present only when both events were resolved.
				if (currentEvent != null && secondEvent != null)
				{
					this.HasSecondEvent = II.C(24712) != 0;
				}
				else
				{
					this.HasSecondEvent = II.C(24716) != 0;
				}
				this.OnDisplayChanged();
			}
			catch (Exception ex)
			{
				Logger.Write((LogChannel)II.C(24720), HI.C(45976) + ex.Message + HI.C(7052) + ex.StackTrace.ToString());
				throw;
			}
		}

		/// <summary>
		/// Each tick updates one LED from the state of another, sets the date and time text and
		/// advances the idle counter.
		/// </summary>
		private void OnTimerElapsed(object sender, EventArgs e)
		{
			try
			{
				if (this.GetLed((FatLed)II.C(5485)) == 0)
				{
					this.SetLed((FatLed)II.C(5489), (LedState_e)II.C(5493));
				}
				else
				{
					this.SetLed((FatLed)II.C(5497), (LedState_e)II.C(5501));
				}
				// DateText raises nothing and TimeText raises DisplayChanged. Setting the date
				// first lets one notification cover both values.
				this.DateText = DateTime.Now.ToString(HI.C(7691));
				this.TimeText = DateTime.Now.ToString(HI.C(5786));
				this.idleTicks += II.C(5505);
				// The equality test refreshes once, when the counter reaches the threshold, rather
				// than on every later tick. ResetIdle sets the counter back.
				if (this.idleTicks == II.C(5509))
				{
					this.RefreshDisplay();
				}
				// The timer is restarted here unless a stop was requested, which keeps the ticks
				// going when the timer does not reset itself.
				if (!this.timerStopped)
				{
					this.timer.Start();
				}
			}
			catch (Exception ex)
			{
				Database.LogExeption(ex);
			}
		}

		private void SetLayerLed(int layer, LedState_e state)
		{
			// Maps three consecutive layer numbers, starting at a base, to three LEDs. Any other
			// layer, such as a fallback value outside the range, is ignored.
			switch (layer - II.C(5513))
			{
			case 0:
				this.SetLed((FatLed)II.C(5517), state);
				return;
			case 1:
				this.SetLed((FatLed)II.C(5521), state);
				return;
			case 2:
				this.SetLed((FatLed)II.C(5525), state);
				return;
			default:
				return;
			}
		}

		private void InitLeds()
		{
			this.ledStates = new Dictionary<FatLed, LedState_e>();
			// Every FatLed value gets the default state, and then one LED is overridden. Casting a
			// number with no FatLed value to FatLed would make SetLed and GetLed throw
			// KeyNotFoundException.
			foreach (FatLed key in Enum.GetValues(typeof(FatLed)))
			{
				this.ledStates.Add(key, (LedState_e)II.C(5529));
			}
			this.ledStates[(FatLed)II.C(5533)] = (LedState_e)II.C(5537);
		}

		internal void SetLed(FatLed led, LedState_e state)
		{
			// Only a real change notifies the observer, so repeated refreshes that produce the
			// same states stay silent.
			if (this.ledStates[led] != state)
			{
				this.ledStates[led] = state;
				this.OnLedChanged();
			}
		}

		internal LedState_e GetLed(FatLed led)
		{
			return this.ledStates[led];
		}

		internal bool HasEvents
		{
			get
			{
				return this.hasEvents;
			}
			// Raises no notification; observers learn of the change through the DisplayChanged
			// that follows a batch of updates.
			private set
			{
				if (this.hasEvents != value)
				{
					this.hasEvents = value;
				}
			}
		}

		internal bool HasSecondEvent
		{
			get
			{
				return this.hasSecondEvent;
			}
			private set
			{
				this.hasSecondEvent = value;
			}
		}

		/// <summary>
		/// The six text properties are plain stores. The code that writes them raises
		/// OnDisplayChanged once per batch.
		/// </summary>
		internal string CurrentTop
		{
			get
			{
				return this.currentTop;
			}
			private set
			{
				this.currentTop = value;
			}
		}

		internal string CurrentMiddle
		{
			get
			{
				return this.currentMiddle;
			}
			private set
			{
				this.currentMiddle = value;
			}
		}

		internal string CurrentBottom
		{
			get
			{
				return this.currentBottom;
			}
			private set
			{
				this.currentBottom = value;
			}
		}

		internal string SecondTop
		{
			get
			{
				return this.secondTop;
			}
			private set
			{
				this.secondTop = value;
			}
		}

		internal string SecondMiddle
		{
			get
			{
				return this.secondMiddle;
			}
			private set
			{
				this.secondMiddle = value;
			}
		}

		internal string SecondBottom
		{
			get
			{
				return this.secondBottom;
			}
			private set
			{
				this.secondBottom = value;
			}
		}

		internal string DateTimeText
		{
			get
			{
				return string.Format(HI.C(7712), this.DateText, this.TimeText);
			}
		}

		internal string DateText
		{
			get
			{
				// A text that was never set reads as empty rather than null.
				return this.dateText ?? string.Empty;
			}
			set
			{
				this.dateText = value;
			}
		}

		internal string TimeText
		{
			get
			{
				return this.timeText ?? string.Empty;
			}
			set
			{
				this.timeText = value;
				this.OnDisplayChanged();
			}
		}

		internal void NextLayer()
		{
			lock (this.syncRoot)
			{
				Dictionary<int, List<EventInfo>> currentEvents = this.serverBox.GetCurrentEvents();
				// How the walk starts depends on whether the current layer is the fallback value.
				// Once the walk passes the current layer, the next non-empty layer in dictionary
				// enumeration order is taken, with its index derived from its count.
				bool takeNext = this.currentLayer != II.C(5545) ? II.C(5549) != 0 : II.C(5553) != 0;
				bool found = II.C(5557) != 0;
				foreach (int layer in currentEvents.Keys)
				{
					if (currentEvents[layer].Count > II.C(5561))
					{
						if (takeNext)
						{
							this.currentLayer = layer;
							this.currentIndex = currentEvents[layer].Count - II.C(5565);
							found = II.C(5569) != 0;
							this.ResetIdle();
							break;
						}
						if (layer == this.currentLayer)
						{
							takeNext = II.C(5573) != 0;
						}
					}
				}
				// When no later non-empty layer is found, the view returns to the fallback layer
				// value.
				if (!found)
				{
					this.currentLayer = II.C(5577);
					this.ResetIdle();
				}
			}
			this.RefreshDisplay();
		}

		/// <summary>
		/// Steps downward from the current layer and wraps to the highest layer in range. The loop
		/// stops when it arrives back at the start layer, or at its second wrap when the start layer
		/// lies outside the range, so it always terminates. Only layers within the filtered key
		/// range are considered.
		/// </summary>
		internal void PreviousLayer()
		{
			lock (this.syncRoot)
			{
				Dictionary<int, List<EventInfo>> currentEvents = this.serverBox.GetCurrentEvents();
				// Only keys inside a fixed range take part, so layers outside it are never chosen
				// here.
				Dictionary<int, List<EventInfo>> source = (from entry in currentEvents
				where entry.Key >= II.C(24724) && entry.Key <= II.C(24728)
				select entry).ToDictionary((KeyValuePair<int, List<EventInfo>> entry) => entry.Key, (KeyValuePair<int, List<EventInfo>> entry) => entry.Value);
				// With no layers in range, the current layer stays as it is, but idle is still
				// reset and the display refreshed.
				if (source.Count > II.C(5585))
				{
					int highestLayer = source.Keys.Max();
					int startLayer = this.currentLayer;
					// The search starts one step below the current layer.
					int i = startLayer - II.C(5589);
					bool found = II.C(5593) != 0;
					bool wrapped = false;
					while (i != startLayer)
					{
						if (source.ContainsKey(i))
						{
							if (source[i].Count != 0)
							{
								found = II.C(5597) != 0;
								break;
							}
						}
						i -= II.C(5601);
						// Falling below the lower bound wraps once to the highest key in range; a
						// second fall ends the search.
						if (i < II.C(5605))
						{
							if (wrapped)
							{
								break;
							}
							wrapped = true;
							i = highestLayer;
						}
					}
					if (found)
					{
						this.currentLayer = i;
						this.currentIndex = source[i].Count - II.C(5609);
					}
					else
					{
						this.currentLayer = II.C(5613);
					}
				}
				this.ResetIdle();
			}
			this.RefreshDisplay();
		}

		internal void SelectLayer(int layer)
		{
			lock (this.syncRoot)
			{
				// The offset limits the selection to a fixed band of layers. A layer outside it,
				// or one that is missing or empty, changes nothing and leaves idle unreset, but
				// the display still refreshes.
				int offset = layer - II.C(5621);
				if (offset >= 0 && offset <= II.C(5625))
				{
					Dictionary<int, List<EventInfo>> currentEvents = this.serverBox.GetCurrentEvents();
					if (currentEvents.ContainsKey(layer) && currentEvents[layer].Count != 0)
					{
						this.currentLayer = layer;
						this.currentIndex = currentEvents[layer].Count - II.C(5633);
						this.ResetIdle();
					}
				}
			}
			this.RefreshDisplay();
		}

		internal void SilenceBuzzer()
		{
			// Only forwards a key press to the server and changes no local state.
			this.serverBox.SendFatKeyPress((FatKey)II.C(5637));
		}

		internal void NextEvent()
		{
			lock (this.syncRoot)
			{
				Dictionary<int, List<EventInfo>> currentEvents = this.serverBox.GetCurrentEvents();
				// The index advances only while it stays below the bound that the upper scroll LED
				// tests, and only when the current layer exists.
				if (currentEvents.ContainsKey(this.currentLayer) && this.currentIndex < currentEvents[this.currentLayer].Count - II.C(5645))
				{
					this.currentIndex += II.C(5649);
					this.ResetIdle();
				}
			}
			this.RefreshDisplay();
		}

		internal void PreviousEvent()
		{
			lock (this.syncRoot)
			{
				// Only the lower bound is checked here. RefreshDisplay clamps the index against
				// the layer's list afterwards.
				if (this.currentIndex > II.C(5657))
				{
					this.currentIndex -= II.C(5661);
					this.ResetIdle();
				}
			}
			this.RefreshDisplay();
		}

		/// <summary>
		/// The timer counts up from this value, so navigation delays the idle fallback in
		/// RefreshDisplay.
		/// </summary>
		protected void ResetIdle()
		{
			this.idleTicks = II.C(5665);
		}

		protected void OnDisplayChanged()
		{
			// While suppressed, the notification is dropped, not queued. An exception from the
			// observer is logged, so a failing consumer cannot break a refresh or a tick.
			if (this.suppressNotifications)
			{
				return;
			}
			try
			{
				if (this.Observer != null)
				{
					this.Observer.DisplayChanged();
				}
			}
			catch (Exception ex)
			{
				Database.LogExeption(ex);
			}
		}

		protected void OnLedChanged()
		{
			if (this.suppressNotifications)
			{
				return;
			}
			try
			{
				if (this.Observer != null)
				{
					this.Observer.LedChanged();
				}
			}
			catch (Exception ex)
			{
				Database.LogExeption(ex);
			}
		}

		/// <summary>
		/// Guards currentLayer and currentIndex in the navigation methods; RefreshDisplay and the
		/// timer handler read and write them without it.
		/// </summary>
		private object syncRoot;

		private int currentLayer;

		private int currentIndex;

		private int idleTicks;

		private MyTimer timer;

		/// <summary>
		/// Volatile because the tick handler reads it on the timer's thread while Stop and Start
		/// write it elsewhere.
		/// </summary>
		private volatile bool timerStopped;

		private Dictionary<FatLed, LedState_e> ledStates;

		private IDisplayConsumer observer;

		private ServerBoxApi serverBox;

		/// <summary>
		/// When set, assigning a different Observer skips the refresh that would otherwise follow.
		/// </summary>
		public volatile bool skipRefreshOnNewObserver;

		private bool suppressNotifications;

		private bool hasEvents;

		private bool hasSecondEvent;

		private string currentTop;

		private string currentMiddle;

		private string currentBottom;

		private string secondTop;

		private string secondMiddle;

		private string secondBottom;

		private string dateText;

		private string timeText;

		/// <summary>
		/// The first nine members are numbered explicitly and the rest continue from there, so
		/// Internal is 9 and Zone5 is 16, giving 17 keys in ledStates.
		/// </summary>
		internal enum FatLed
		{
			Betrieb = 0,
			ButtonAnzeigeebene = 1,
			ButtonWeitereMeldungenBot = 2,
			ButtonWeitereMeldungenTop = 3,
			ButtonSummerAb = 4,
			Alarm = 5,
			Stoerung = 6,
			Abschaltung = 7,
			Blink = 8,
			Internal,
			Receiver,
			Extern,
			Zone1,
			Zone2,
			Zone3,
			Zone4,
			Zone5
		}
	}
}
