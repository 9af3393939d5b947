using IrasBasic;

namespace A
{
	/// <summary>
	/// The members FatActivity calls, on top of the display logic in FatModel.Display.cs.
	/// </summary>
	internal sealed partial class FatModel
	{
		internal void Initialize()
		{
			this.StartTimer();
		}

		internal void Finish()
		{
			this.StopTimer();
		}

		/// <summary>
		/// The alarm layer is the one shown when its LED is lit steadily (the other layers with
		/// events blink).
		/// </summary>
		internal bool IsLevel1
		{
			get { return this.GetLed(FatLed.Alarm) == LedState_e.On; }
		}

		internal bool HasFault
		{
			get { return this.GetLed(FatLed.Stoerung) == LedState_e.On || this.GetLed(FatLed.Stoerung) == LedState_e.Blink; }
		}

		// The caption slots of FatActivity take the display's text lines in order: the current
		// event's three lines, the second event's three lines, then date and time.
		internal string CaptionLevel1 { get { return this.CurrentTop; } }
		internal string CaptionLevel2 { get { return this.CurrentMiddle; } }
		internal string CaptionConventionAlarm { get { return this.CurrentBottom; } }
		internal string CaptionSystemFault { get { return this.SecondTop; } }
		internal string CaptionLevel3 { get { return this.SecondMiddle; } }
		internal string CaptionFire { get { return this.SecondBottom; } }
		internal string CaptionFault { get { return this.DateTimeText; } }

		internal LedState_e GetFatLed(FatLed led)
		{
			return this.GetLed(led);
		}

		internal void Silence()
		{
			this.SilenceBuzzer();
		}

		internal void DisplayButtonCommand()
		{
			this.NextLayer();
		}

		internal void TopButtonCommand()
		{
			this.NextEvent();
		}

		internal void BottomButtonCommand()
		{
			this.PreviousEvent();
		}
	}
}
