/*
 * Connects a data model, a display state machine and a view for a panel-style text display. The
 * constructor subscribes to model events and starts a 500 ms timer that runs UpdateDisplay on the
 * UI thread. It also builds the DisplayMachine and subscribes to its Show events, which write text
 * lines, the logo or an input form into the view. The Button methods forward key presses to the
 * machine. Direct switch commands map enum values to prebuilt Bedienung objects, which go out
 * through the sender either at once or after a confirmation prompt. The view stays null until
 * SetView, and the view handlers do nothing until then.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using IrasBasic;
using IrasBasic.Api;
using NoRA.Model;
using System.Threading;
using System.Threading.Tasks;
using Android.Util;

namespace NoRA.Controller
{
	public class DisplayController
	{
		/// <summary>
		/// Kept in a field because a System.Threading.Timer with no remaining reference can be
		/// garbage collected and stop firing.
		/// </summary>
		private Timer _updateTimer;
		/// <summary>
		/// Assigned only by GetNoraTextMenu; LogMainMenu reads it, so it must not run before that
		/// assignment.
		/// </summary>
		private NoraTextMenu _textMenu;
		private View.IMainViewModel _view;
		private IPelneLiaModel _model;
		private DisplayMachine _displayMachine;
		/// <summary>
		/// Flipped on every UpdateSammelAnzeigen call, so at the 500 ms tick rate a blinking lamp
		/// is bright for one tick and dark for the next.
		/// </summary>
		private bool _blinkToggle;
		private INoraIras _noraIrasInterface;
		private readonly IrasBasic.IrasBasicCommon.ServerBox.BedienungSender _bedienungSender;

		#region Sammelanzeigen

		/// <summary>
		/// Each lamp uses a bright colour for lit and a dark colour for unlit.
		/// </summary>
		private readonly Color BrightRed = Color.FromRgb(255, 0, 0);
		private readonly Color DarkRed = Color.FromRgb(128, 0, 0);

		private readonly Color BrightYellow = Color.FromRgb(255, 255, 128);
		private readonly Color DarkYellow = Color.FromRgb(128, 128, 0);

		private readonly Color BrightGreen = Color.FromRgb(128, 255, 0);
		private readonly Color DarkGreen = Color.FromRgb(0, 128, 0);
		#endregion

		public DisplayController(IPelneLiaModel model, IrasBasic.IrasBasicCommon.ServerBox.BedienungSender cmdSender, INoraIras noraIrasInterface)
		{
			_noraIrasInterface = noraIrasInterface;
			_bedienungSender = cmdSender;
			_model = model;
			_model.NewData += _model_NewData;
			_model.BoxConfigurationChanged += _model_BoxConfigurationChanged;
			_model.TestStatusChanged += _model_TestStatusChanged;

			// The callback runs on a thread-pool thread every 500 ms, starting 500 ms after
			// construction. It hands UpdateDisplay to the UI thread, where the buttons and
			// SetView reach the display machine and the view too.
			_updateTimer = new System.Threading.Timer(state =>
			{
				Device.BeginInvokeOnMainThread(UpdateDisplay);
			}, null, 500, 500);

			// The machine receives this controller and the model; its events below are the only
			// path by which screen content reaches the view.
			_displayMachine = new DisplayMachine(this, _model);
			_displayMachine.ShowEvent += _displayMachine_ShowEvent;
			_displayMachine.ShowMenu += _displayMachine_ShowMenu;
			_displayMachine.ShowLogo += _displayMachine_ShowLogo;
			_displayMachine.ShowInput += _displayMachine_ShowInput;
			_displayMachine.ToggleObjectState += _displayMachine_ToggleObjectState;

			// Fills the table that DirektSchaltBefehl looks commands up in.
			InitDirektSchaltBefehle();
		}

		private bool UpdateMerker
		{
			get;
			set;
		}

		/// <summary>
		/// Builds a new menu on every call and replaces the previous one, then logs the new menu's
		/// tree.
		/// </summary>
		public NoraTextMenu GetNoraTextMenu()
		{
			_textMenu = new NoraTextMenu(this, _displayMachine, _model);

			//Menustruktur ins Logfile schreiben
			LogMainMenu();
			return _textMenu;
		}

		/// <summary>
		/// Renders once right away so the new view shows the current state without waiting up to
		/// 500 ms for the next timer tick.
		/// </summary>
		public void SetView(View.IMainViewModel view)
		{
			_view = view;
			UpdateDisplay();
		}

		/// <summary>
		/// Runs from the timer on the UI thread and from SetView. Each call advances the machine
		/// and toggles the blink phase once.
		/// </summary>
		public void UpdateDisplay()
		{
			_displayMachine.Update();
			UpdateSammelAnzeigen();
		}

		/// <summary>
		/// Character width passed to every line printer.
		/// </summary>
		private static int DisplayColumns = 41;
		/// <summary>
		/// Fire and fault lamps blink while active and stay dark while inactive, and disconnect and
		/// test lamps are steady. The operation lamp is steady bright while connected and blinks
		/// while disconnected. For example, with IrasConnected false, the lamp is bright when the
		/// toggle is true and dark on the next tick.
		/// </summary>
		private void UpdateSammelAnzeigen()
		{
			_blinkToggle = !_blinkToggle;

			if (_view != null)
			{
				_view.SammelFeuerColor = _blinkToggle && _model.Sammelfeuer ? BrightRed : DarkRed;
				_view.SammelStoerungColor = _blinkToggle && _model.Sammelstoerung ? BrightYellow : DarkYellow;
				_view.SammelAbschaltungColor = _model.SammelAbschaltung ? BrightYellow : DarkYellow;
				_view.SammelTestColor = _model.SammelTest ? BrightYellow : DarkYellow;
				_view.BetriebColor = (_blinkToggle || _model.IrasConnected) ? BrightGreen : DarkGreen;
				_view.ConnectionText = _model.GetConnectionStatus();
			}
		}

		private void _model_NewData(object sender, EventArgs e)
		{
			// The flag is true while the model holds at least one event and false when the list is
			// empty.
			_displayMachine.EventsChanged = (_model.Ereignisse.Count>0);
		}

		private void _model_BoxConfigurationChanged(object sender, EventArgs e)
		{
			if (_view != null)
			{
				// A configuration change can alter which commands are allowed, so the view
				// re-evaluates their enabled state.
				_view.UpdateCommandsCanExecute();
			}
		}

		private void _model_TestStatusChanged(object sender, EventArgs e)
		{
			_displayMachine.UpdateMenuItems();
		}

		private void _displayMachine_ShowLogo()
		{
			if (_view != null)
			{
				_view.DisplayShowLogo = true;
				_view.DisplayShowTextlines = false;
				_view.DisplayShowInput = false;
				// With no event list and no display levels, the printer yields only the base
				// status line for the bottom row.
				StatusLinePrinter bottomLine = new StatusLinePrinter(null, null, DisplayColumns, false, 0);
				_view.DisplayZeile6 = bottomLine.PrintLine();
			}
		}
		
		private void _displayMachine_ShowMenu(object sender, ShowMenuEventArgs e)
		{
			if (_view != null)
			{

				_view.DisplayShowTextlines = true;
				_view.DisplayShowLogo = false;
				_view.DisplayShowInput = false;
				// The printer lays out the menu item and selection index into five rows, which
				// fill Zeile1–5, and the status printer fills Zeile6.
				MenuDisplayPrinter printer = new MenuDisplayPrinter(e.Item, e.Index);
				StatusLinePrinter status = new StatusLinePrinter(e.EreignisListe, e.AnzeigeEbenen, DisplayColumns, false, 0);
				var display = printer.PrintDisplay();
				
				_view.DisplayZeile1 = display.GetLine(0);
				_view.DisplayZeile2 = display.GetLine(1);
				_view.DisplayZeile3 = display.GetLine(2);
				_view.DisplayZeile4 = display.GetLine(3);
				_view.DisplayZeile5 = display.GetLine(4);
				_view.DisplayZeile6 = status.PrintLine();
			}
		}
		
		private void _displayMachine_ShowEvent(object sender, ShowEventEventArgs e)
		{
			if (_view != null)
			{
				_view.DisplayShowTextlines = true;
				_view.DisplayShowLogo = false;
				_view.DisplayShowInput = false;

				// Uses the same six-row layout as the menu, with the event text, its position
				// among all events and the group count in place of the menu.
				EventDisplayPrinter printer = new EventDisplayPrinter(e.Ereignis, e.EreignisIndex, e.AnzahlEreignisse, e.AnzahlGruppen, DisplayColumns);
				StatusLinePrinter status = new StatusLinePrinter(e.EreignisListe, e.AnzeigeEbenen, DisplayColumns, false, 0);

				var display = printer.PrintDisplay();
				_view.DisplayZeile1 = display.GetLine(0);
				_view.DisplayZeile2 = display.GetLine(1);
				_view.DisplayZeile3 = display.GetLine(2);
				_view.DisplayZeile4 = display.GetLine(3);
				_view.DisplayZeile5 = display.GetLine(4);
				_view.DisplayZeile6 = status.PrintLine();
			}
		}

		private void _displayMachine_ShowInput(object sender, ShowInputEventArgs e)
		{
			if (_view != null)
			{
				_view.DisplayShowInput = true;
				_view.DisplayShowTextlines = false;
				_view.DisplayShowLogo = false;

				_view.InputTitle = e.Title;
				_view.InputLabel1 = e.Label1;
				_view.InputLabel2 = e.Label2;
				_view.InputEntryText1 = e.EntryText1;
				_view.InputEntryText2 = e.EntryText2;
				// An entry field is shown only when its label is non-empty, so an input with one
				// label shows one field.
				_view.EntryIsVisible1 = !string.IsNullOrEmpty(e.Label1);
				_view.EntryIsVisible2 = !string.IsNullOrEmpty(e.Label2);

				// FocusedEntry 1 inverts the second field's colours. 0 and any other value invert
				// the first field.
				switch (e.FocusedEntry)
				{
					case 1:
						_view.EntryBgColor2 = Color.Black;
						_view.EntryTxtColor2 = Color.White;
						_view.EntryBgColor1 = Color.Transparent;
						_view.EntryTxtColor1 = Color.Black;
						break;
					case 0:
					default:
						_view.EntryBgColor1 = Color.Black;
						_view.EntryTxtColor1 = Color.White;
						_view.EntryBgColor2 = Color.Transparent;
						_view.EntryTxtColor2 = Color.Black;
						break;
				}
			}
		}

		/// <summary>
		/// Reacts only to status messages from MGSI devices; other codes and types are ignored. It
		/// builds an "activate" command covering just that one object (From and To are the same)
		/// and opens an input prompt whose callback sends it.
		/// </summary>
		private void _displayMachine_ToggleObjectState(object sender, ToggleObjectStateEventArgs args)
		{
			if (args.Ereignis.Code == Codes.StatusMsg)
			{
				switch (args.Ereignis.Typ)
				{
					case DeviceType.MGSI:
						string text = string.Format("Meldergruppe {0} aktivieren", args.Ereignis.Gruppe);
						var objekt = new EreignisObject()
						{
							bmz = args.Ereignis.Zentrale,
							gruppe = args.Ereignis.Gruppe, 
							melder = args.Ereignis.Melder,
							typ = args.Ereignis.Typ
						};
						var bedienung = new Bedienung()
						{
							Befehl = Bedienung.Command.Aktivieren,
							Bereich = new ZustandsBereich()
							{
								From = objekt,
								To = objekt
							}
						};
						_displayMachine.EnterInput(text, "", "", async (item, index) =>
						{
							Log.Debug("Displaymachine", text);
							await SendBedienung(bedienung);
						});
						break;
				}	
			}
		}


		#region DirektSchalttasten

		/// <summary>
		/// None is the fallback when DirektSchaltBefehl receives something that is not one of these
		/// values.
		/// </summary>
		public enum DirektSchaltKommando
		{
			SummerAus,
			AkustikAb,
			BmzRuecksetzen,
			UeAb,
			BfstAb,
			Wartung,
			None
		}

		/// <summary>
		/// When Rueckfrage is true, BefehlSendenAsync shows a confirmation prompt before sending
		/// instead of sending at once.
		/// </summary>
		private sealed class DirektSchaltInfo
		{
			public DirektSchaltInfo() { }
			public Bedienung Bedienung { get; set; }
			public bool Rueckfrage { get;  set; }
		}
		
		private Dictionary<DirektSchaltKommando, DirektSchaltInfo> _direktSchaltBefehle;

		/// <summary>
		/// Wartung and None get no entry, so a lookup for them finds nothing and nothing is sent.
		/// </summary>
		private void InitDirektSchaltBefehle()
		{
			_direktSchaltBefehle = new Dictionary<DirektSchaltKommando, DirektSchaltInfo>();
			_direktSchaltBefehle.Add(DirektSchaltKommando.SummerAus, new DirektSchaltInfo()
			{
				Bedienung = new Bedienung()
				{
					Befehl = Bedienung.Command.Austasten,
				},
				Rueckfrage = true
			});
			// The on/off command pair takes an event built from the code and device type MA, plus
			// a predicate. The predicate reports whether the model's current event list contains
			// that event wrapped as a NoraEreignis.
			_direktSchaltBefehle.Add(DirektSchaltKommando.AkustikAb, new DirektSchaltInfo()
			{
				Bedienung = new EinAusBedienung
				(
					Bedienung.Command.Abschalten,
					Bedienung.Command.Einschalten,
					new Ereignis
					(
						Codes.AkustikAb,
						new EreignisObject(0, 0, 0, DeviceType.MA)
					),
					(ev) =>
					{
						return _model.Ereignisse.Contains(new NoraEreignis(ev));
					}
				),
				Rueckfrage = true
			});
			_direktSchaltBefehle.Add(DirektSchaltKommando.BmzRuecksetzen, new DirektSchaltInfo()
			{
				Bedienung = new Bedienung()
				{
					Befehl = Bedienung.Command.Reset,
				},
				Rueckfrage = true
			});
			// UeAb and BfstAb skip the confirmation prompt and are sent directly.
			_direktSchaltBefehle.Add(DirektSchaltKommando.UeAb, new DirektSchaltInfo()
			{
				Bedienung = new EinAusBedienung
				(
					Bedienung.Command.Abschalten,
					Bedienung.Command.Einschalten,
					new Ereignis
					(
						Codes.UeAb,
						new EreignisObject(0, 0, 0, DeviceType.MA)
					),
					(ev) =>
					{
						return _model.Ereignisse.Contains(new NoraEreignis(ev));
					}
				),
				Rueckfrage = false
			});
			_direktSchaltBefehle.Add(DirektSchaltKommando.BfstAb, new DirektSchaltInfo()
				{
					Bedienung = new EinAusBedienung
					(
						Bedienung.Command.Abschalten,
						Bedienung.Command.Einschalten,
						new Ereignis
						(
							Codes.BfstAb,
							new EreignisObject(0, 0, 0, DeviceType.MA)
						),
						(ev) =>
						{
							return _model.Ereignisse.Contains(new NoraEreignis(ev));
						}
					),
					Rueckfrage = false
				});
		}



		#endregion


		public void ButtonDown()
		{
			Log.Debug("DisplayController", "Button Down");	
			_displayMachine.ButtonDown();
		}

		public void ButtonUp()
		{
			Log.Debug("DisplayController", "Button Up");	
			_displayMachine.ButtonUp();
		}

		public void ButtonLeft()
		{
			Log.Debug("DisplayController", "Button Left");	
			_displayMachine.ButtonLeft();
		}

		public void ButtonRight()
		{
			Log.Debug("DisplayController", "Button Right");	
			_displayMachine.ButtonRight();
		}

		public void ButtonSelect()
		{
			Log.Debug("DisplayController", "Button Select");	
			_displayMachine.ButtonSelect();
		}

		public void ButtonNextLevel()
		{
			Log.Debug("DisplayController", "Button Next Level");
			_displayMachine.ButtonNext();
		}
		public void ButtonOk()
		{
			Log.Debug("DisplayController", "Button OK");
			_displayMachine.ButtonOk();
		}

		public void ButtonCancel()
		{
			Log.Debug("DisplayController", "Button Cancel");
			_displayMachine.ButtonCancel();
		}

		public void ButtonDigit(object digit)
		{
			_displayMachine.ButtonDigit(digit);
		}

		/// <summary>
		/// A param that is not a DirektSchaltKommando becomes None and does nothing.
		/// </summary>
		internal void DirektSchaltBefehl(object param)
		{
			var kommando = DirektSchaltKommando.None;
			if (param is DirektSchaltKommando)
			{
				kommando = (DirektSchaltKommando)param;
			}

			// SummerAus is handled here by closing the application interface, before any table
			// lookup, so its table entry is not used by this method.
			if(kommando == DirektSchaltKommando.SummerAus)
			{
				_noraIrasInterface.CloseNora();
			}
			else if (kommando != DirektSchaltKommando.None)
			{
				DirektSchaltInfo info;
				if(_direktSchaltBefehle.TryGetValue(kommando, out info))
				{
					// Not awaited: the async void method returns to this caller at its first
					// await.
					BefehlSendenAsync(info);
				}
			}
		}

		/// <summary>
		/// The prompt text is the device type name plus a qualifier: "sofort" for on/off commands,
		/// "unverzögert" for activate/deactivate, and empty otherwise. Reset with an empty
		/// qualifier, for example, gives "&lt;type&gt;  schalten" with two spaces.
		/// </summary>
		private async void BefehlSendenAsync(DirektSchaltInfo info)
		{
			if (info.Rueckfrage)
			{
				string melderStr = DeviceTypeToString.Get(info.Bedienung.Bereich.From.typ);
				Bedienung.Command status = info.Bedienung.Befehl;
				string zusatz = "";
				if ((status == Bedienung.Command.Einschalten) || (status == Bedienung.Command.Abschalten))
				{
					zusatz = "sofort";
				}
				else if ((status == Bedienung.Command.Aktivieren) || (status == Bedienung.Command.Deaktivieren))
				{
					zusatz = "unverzögert";
				}

				string text = String.Format("{0} {1} schalten", melderStr, zusatz);
				
				_displayMachine.EnterInput(text, "", "", async (item, index) =>
				{
					Log.Debug("Displaymachine", text);
					// On confirmation this sends a new Bedienung built from the command and the
					// From object, not the stored Bedienung.
					await SendBedienung(status, info.Bedienung.Bereich.From);
				});
			}
			else
			{
				await SendBedienung(info.Bedienung);
			}
		}

		/// <summary>
		/// Wraps a command and a single object into a range whose From and To are the same object.
		/// </summary>
		public virtual async Task<bool> SendBedienung(Bedienung.Command befehl, EreignisObject objekt)
		{
			var bedienung = new Bedienung()
			{
				Befehl = befehl,
				Bereich = new ZustandsBereich()
				{
					From = objekt,
					To = objekt
				}
			};
			return await SendBedienung(bedienung);

		}

		/// <summary>
		/// Both overloads end here; the returned bool is whatever the sender reports.
		/// </summary>
		public virtual async Task<bool> SendBedienung(Bedienung bedienung)
		{
			return await _bedienungSender.Send(bedienung);
		}
		public void ProjektSettingsBefehl()
		{
		}
		
		private void LogMainMenu()
		{
			Log.Info("DisplayController-Menu", "Menü: ");
			LogMenuItem(_textMenu.MainMenu, 0);
		}

		/// <summary>
		/// Walks the menu depth-first and indents each level by four tabs, so a level-2 item gets
		/// eight tabs before its quoted name.
		/// </summary>
		private void LogMenuItem(TextMenuItem menu, int ebene)
		{
			string tabs = new string('\t', ebene*4);
			Log.Info("DisplayController-Menu", string.Format("{0}'{1}'", tabs, menu.Name));
			for (int i = 0; i < menu.Subitems.Count;i++)
			{
				LogMenuItem(menu.Subitems[i], ebene + 1);	
			}
		}
	}
}
