/*
 * Drives a text display through five states (startup, event list, logo, menu tree and a two-field
 * numeric input) by turning button presses and periodic Update calls into events for a
 * StateMachine whose transition table is built once in the constructor. Event screens are filled
 * from a cloned copy of the model's events, grouped by display level, and menu screens from the
 * DisplayController's menu tree. Nothing is drawn here; every screen change is reported through
 * the ShowEvent, ShowMenu, ShowInput, ShowLogo and ToggleObjectState events. Handlers often raise
 * further state machine events themselves, so one button press can run a chain of handlers. A menu
 * inactivity timer kept in timeoutTimeStamp is checked only when Update is called.
 */
using System;
using System.Collections.Generic;
using NoRA.Helper;
using NoRA.Model;
using SimpleEventBroker;
using System.Linq;
using Range = NoRA.Helper.Range;

namespace NoRA.Controller
{
    /// <summary>
    /// All handlers registered in CreateTransitions take an object argument; in this class only
    /// BtnDigit and EnterInput are sent with one, a digit and an InputData.
    /// </summary>
    public class DisplayMachine
    {
        /// <summary>
        /// Index into eventListDisplayGroup of the event on screen; set to 0 by ShowFirstEvent and
        /// when EnterNextEvents moves to another level.
        /// </summary>
        private int listPosition;
        /// <summary>
        /// Highlighted subitem of selectedMenuItem, stored as returned by Range.Count in
        /// SetMenuEntry.
        /// </summary>
        private int menuSubitemPos;
        /// <summary>
        /// Id of the display level whose events fill eventListDisplayGroup, or int.MaxValue after a
        /// search found no level with events.
        /// </summary>
        private int currentLevelId;
        /// <summary>
        /// Time of the last menu activity; DateTime.MinValue means no timeout is pending, and
        /// Update uses this to choose between sending Timeout and sending Update.
        /// </summary>
        private DateTime timeoutTimeStamp;
        /// <summary>
        /// Menu node whose subitems are listed; null until a menu is first opened, and
        /// ExecuteMenuItem, GoBackMenu and SetMenuEntry do nothing while it is null.
        /// </summary>
        private TextMenuItem selectedMenuItem;
        /// <summary>
        /// Data of the open input dialog, replaced by BeginInput; the input handlers skip their
        /// work while it is null.
        /// </summary>
        private InputData inputData;
        private IPelneLiaModel pelneLiaModel;
        private DisplayController displayController;
        private StateMachine<State, Events> stateMachine;
        /// <summary>
        /// Fresh copy of all model events, replaced on every FindFirstListElement call and passed
        /// along with both event and menu screens.
        /// </summary>
        private List<NoraEreignis> eventListDisplayFull;
        /// <summary>
        /// Events of currentLevelId only; keeps its previous contents when a search finds no level.
        /// </summary>
        private List<NoraEreignis> eventListDisplayGroup;
        /// <summary>
        /// Root of the menu tree last read through MainMenu or UpdateMenuItems; MenuChangeCancel
        /// compares selectedMenuItem with it by reference to decide whether to leave the menu.
        /// </summary>
        private TextMenuItem currentMenu;

        /// <summary>
        /// The machine begins in Start, and leaving or timing out of the menu returns to Start, so
        /// the CheckEventList run with that transition moves on to Events or Logo.
        /// </summary>
        private enum State
        {
            Events,
            Start,
            Menu,
            Logo,
            Input
        }

        /// <summary>
        /// EnterList and LeaveList have no entries in CreateTransitions.
        /// </summary>
        public enum Events
        {
            EventExists,
            EnterMenu,
            LeaveMenu,
            BtnDown,
            BtnUp,
            BtnRight,
            BtnLeft,
            Timeout,
            BtnCancel,
            BtnOk,
            BtnSelect,
            BtnNext,
            NoEvents,
            EnterInput,
            LeaveInput,
            BtnDigit,
            Update,
            EnterList,
            LeaveList
        }

        /// <summary>
        /// The constructor already sends the first EventExists or NoEvents, so that first display
        /// request happens before outside code can subscribe to ShowEvent or ShowLogo.
        /// </summary>
        public DisplayMachine(DisplayController controller, IPelneLiaModel model)
        {
            this.displayController = controller;
            this.pelneLiaModel = model;
            this.stateMachine = new StateMachine<State, Events>(State.Start);
            CreateTransitions();
            this.eventListDisplayFull = new List<NoraEreignis>();
            this.eventListDisplayGroup = new List<NoraEreignis>();
            this.menuSubitemPos = 0;
            this.selectedMenuItem = null;
            this.timeoutTimeStamp = DateTime.MinValue;
            // Runs last so the transition table, both lists and the timestamp exist before the
            // first event is sent from Start.
            this.CheckEventList();
        }

        /// <summary>
        /// Each Build call pairs a source state and an event with a target state and the handler to
        /// run; pairs not listed here, such as any button while in Logo, have no entry.
        /// </summary>
        private void CreateTransitions()
        {
            /****************************************
            * State transitions
            *****************************************/
            this.stateMachine.Build(State.Start, Events.EventExists, State.Events, this.ShowFirstEvent);
            this.stateMachine.Build(State.Start, Events.EnterMenu, State.Menu, this.ShowMainMenu);
            this.stateMachine.Build(State.Start, Events.BtnSelect, State.Menu, this.ShowMainMenu);
            this.stateMachine.Build(State.Start, Events.NoEvents, State.Logo, this.RequestLogo);
            this.stateMachine.Build(State.Start, Events.EnterInput, State.Input, this.EnterInput);
            this.stateMachine.Build(State.Events, Events.BtnDown, State.Events, this.PositionDown);
            this.stateMachine.Build(State.Events, Events.BtnUp, State.Events, this.PositionUp);
            // An Update tick in Events re-runs the level search, so the list is re-read from the
            // model on every tick while no timeout is pending.
            this.stateMachine.Build(State.Events, Events.Update, State.Events, this.CheckEventList);
            this.stateMachine.Build(State.Events, Events.NoEvents, State.Logo, this.RequestLogo);
            this.stateMachine.Build(State.Events, Events.BtnNext, State.Events, this.EnterNextEvents);
            this.stateMachine.Build(State.Events, Events.EnterMenu, State.Menu, this.ShowMainMenu);
            // EventExists inside Events re-shows listPosition instead of resetting it, so a
            // refresh keeps the user's place in the list.
            this.stateMachine.Build(State.Events, Events.EventExists, State.Events, this.ShowCurrentEvent);
            this.stateMachine.Build(State.Events, Events.EnterInput, State.Input, this.EnterInput);
            this.stateMachine.Build(State.Events, Events.BtnOk, State.Events, this.ToggleObject);
            this.stateMachine.Build(State.Events, Events.Timeout, State.Events, this.CheckEventList);
            this.stateMachine.Build(State.Menu, Events.BtnDown, State.Menu, this.MenuChangeInto);
            this.stateMachine.Build(State.Menu, Events.BtnUp, State.Menu, this.MenuChangeFrom);
            this.stateMachine.Build(State.Menu, Events.BtnRight, State.Menu, this.ExecuteMenuItem);
            this.stateMachine.Build(State.Menu, Events.BtnLeft, State.Menu, this.GoBackMenu);
            // Timeout and LeaveMenu both go back to Start and run CheckEventList, which then picks
            // the event list or the logo.
            this.stateMachine.Build(State.Menu, Events.Timeout, State.Start, this.CheckEventList);
            this.stateMachine.Build(State.Menu, Events.BtnCancel, State.Menu, this.GoBackMenu);
            this.stateMachine.Build(State.Menu, Events.BtnOk, State.Menu, this.ExecuteMenuItem);
            this.stateMachine.Build(State.Menu, Events.BtnDigit, State.Menu, this.ExecuteMenuItem);
            this.stateMachine.Build(State.Menu, Events.LeaveMenu, State.Start, this.CheckEventList);
            // EnterMenu while already in the menu leaves it when the root is selected and
            // otherwise only redraws the current entry.
            this.stateMachine.Build(State.Menu, Events.EnterMenu, State.Menu, this.MenuChangeCancel);
            // Unlike the Start and Events path through the private EnterInput, opening input from
            // the menu keeps the current menu selection.
            this.stateMachine.Build(State.Menu, Events.EnterInput, State.Input, this.BeginInput);
            this.stateMachine.Build(State.Menu, Events.BtnSelect, State.Menu, this.ExecuteMenuItem);
            this.stateMachine.Build(State.Menu, Events.Update, State.Menu, this.EnterAndShowMenu);
            this.stateMachine.Build(State.Logo, Events.EventExists, State.Events, this.ShowFirstEvent);
            this.stateMachine.Build(State.Logo, Events.NoEvents, State.Logo, this.RequestLogo);
            // Both cancelling and finishing input go through MenuChangeCancel, which redraws the
            // menu or leaves it when the root is selected.
            this.stateMachine.Build(State.Input, Events.BtnCancel, State.Menu, this.MenuChangeCancel);
            this.stateMachine.Build(State.Input, Events.LeaveInput, State.Menu, this.MenuChangeCancel);
            this.stateMachine.Build(State.Input, Events.BtnOk, State.Input, this.FinishInput);
            this.stateMachine.Build(State.Input, Events.BtnDown, State.Input, this.InputToggle);
            this.stateMachine.Build(State.Input, Events.BtnUp, State.Input, this.InputToggle);
            this.stateMachine.Build(State.Input, Events.BtnDigit, State.Input, this.EnterDigitToInput);
            this.stateMachine.Build(State.Input, Events.BtnLeft, State.Input, this.EnterBackspace);
        }

        /// <summary>
        /// Every read also stores the root in currentMenu, so a selectedMenuItem assigned from this
        /// property is the same object as currentMenu until the next read or UpdateMenuItems.
        /// </summary>
        public TextMenuItem MainMenu => this.currentMenu = this.displayController.GetNoraTextMenu().MainMenu;

        /// <summary>
        /// Set by outside code so that the next Update re-runs the level search before the timeout
        /// check.
        /// </summary>
        public bool EventsChanged { get; set; }


        /* **************************************************************
        * Update
        ***************************************************************/
        public void Update()
        {
            EventBroker.Instance.Publish("Debug Trace", "DisplayMachine::Update");

            // Order matters: a pending list re-check runs first, then either the pending timeout
            // is tested or, when none is set, an Update event is sent.
            if (this.EventsChanged)
            {
                this.EventsChanged = false;
                this.CheckEventList();
            }

            if (this.timeoutTimeStamp != DateTime.MinValue)
            {
                // Zeit.AnzeigeZeitout is used as seconds; with a value of 30, the first Update
                // more than 30 seconds after the last menu action sends Timeout.
                if ((DateTime.Now - this.timeoutTimeStamp) > TimeSpan.FromSeconds(Zeit.AnzeigeZeitout))
                {
                    // Cleared before Timeout is sent so one period of inactivity produces only one
                    // Timeout.
                    this.timeoutTimeStamp = DateTime.MinValue;
                    this.stateMachine.Event(Events.Timeout);
                }
            }
            else
            {
                // While a timeout is pending no Update event is sent, so in the menu
                // EnterAndShowMenu runs only after the timer has been cleared.
                this.stateMachine.Event(Events.Update);
            }
        }

        /// <summary>
        /// Rebinds the menu state to a freshly fetched menu tree by replaying the selected node's
        /// index path; does nothing when no menu has been opened.
        /// </summary>
        public void UpdateMenuItems()
        {
            if (this.selectedMenuItem != null)
            {
                // Menu Path holen bevor Menu aktualisiert wird
                var path = this.selectedMenuItem.Path;

                // Neue Menustruktur
                var newMenu = this.displayController.GetNoraTextMenu().MainMenu;
                // newMenu is fetched after the path was read, so the path describes the old
                // selection while the walk runs against the current menu structure.
                var newSelect = newMenu;

                // Durchlaufe Pfad
                foreach (var pathstep in path)
                {
                    // Wenn TextElement oder Unterpunkt unbekannt
                    // dann nicht weiter navigieren
                    if ((pathstep < newSelect.Subitems.Count) && (newSelect.Subitems[pathstep].Subitems.Count > 0))
                    {
                        // Only nodes that have subitems are entered, so the walk stops at the
                        // deepest submenu that still exists; e.g. for path [2, 0], where the new
                        // Subitems[2] has children and its Subitems[0] is a leaf, Subitems[2]
                        // becomes the selection. menuSubitemPos is left as it was and is passed
                        // through Range.Count again at the next SetMenuEntry.
                        newSelect = newSelect.Subitems[pathstep];
                    }
                    else
                    {
                        break;
                    }
                }

                // Neues MainMenu
                this.currentMenu = newMenu;

                // Neue ausgewähltes Menu und Item
                this.selectedMenuItem = newSelect;
            }
        }

        /// <summary>
        /// Parameterless form for the constructor and Update; the object overload is the one
        /// registered as a state machine handler.
        /// </summary>
        private void CheckEventList()
        {
            this.CheckEventList(null);
        }

        /// <summary>
        /// Sends EventExists or NoEvents depending on whether any display level holds an event; the
        /// state table decides the effect, e.g. ShowFirstEvent from Start or Logo and
        /// ShowCurrentEvent from Events.
        /// </summary>
        private void CheckEventList(object o)
        {
            // FindFirstListElement returns a display level id. Id 1 is the
            // lowest level searched here, and int.MaxValue means no level holds any event.
            this.currentLevelId = this.FindFirstListElement(1);

            if (this.currentLevelId >= 0)
            {
                if (this.currentLevelId < int.MaxValue)
                {
                    this.stateMachine.Event(Events.EventExists);
                    return;
                }
            }
            this.stateMachine.Event(Events.NoEvents);
        }

        /// <summary>
        /// Searches from the level after the current one; e.g. with levels 1, 2, 3 listed in
        /// ascending order and events only on 1 and 3, next from level 1 shows level 3, and
        /// pressing again finds nothing and sends NoEvents, which in Events requests the logo.
        /// </summary>
        private void EnterNextEvents(object o)
        {
            this.currentLevelId = this.FindFirstListElement(this.currentLevelId + 1);

            if (this.currentLevelId >= 0)
            {
                if (this.currentLevelId < int.MaxValue)
                {
                    // The position is reset only when the level changes. A plain EventExists from
                    // CheckEventList keeps listPosition, which SetListPosition then clamps to the
                    // new group size.
                    this.listPosition = 0;
                    this.stateMachine.Event(Events.EventExists);
                    return;
                }
            }
            this.stateMachine.Event(Events.NoEvents);
        }

        /// <summary>
        /// Re-clones the model's events, then walks AnzeigeEbenen in its stored order and returns
        /// the id of the first level with id &gt;= start that has at least one event, putting those
        /// events into eventListDisplayGroup; returns int.MaxValue when none qualifies.
        /// </summary>
        private int FindFirstListElement(int start)
        {
            this.eventListDisplayFull = this.pelneLiaModel.CloneEreignisse();

            foreach (var itemLevel in this.pelneLiaModel.AnzeigeEbenen)
            {
                if (itemLevel.Id >= start)
                {
                    // The Where query is deferred, so Any and the list constructor each enumerate
                    // the same cloned list.
                    var eventIdMatchList = this.eventListDisplayFull.Where(arg => arg.Ebene == itemLevel.Id);

                    if (eventIdMatchList.Any())
                    {
                        this.eventListDisplayGroup = new List<NoraEreignis>(eventIdMatchList);
                        return itemLevel.Id;
                    }
                }
            }

            return int.MaxValue;
        }

        /// <summary>
        /// The public button methods only forward to the state machine; whether a press does
        /// anything depends on the current state's entries in CreateTransitions.
        /// </summary>
        public void ButtonDown()
        {
            this.stateMachine.Event(Events.BtnDown);
        }

        public void ButtonUp()
        {
            this.stateMachine.Event(Events.BtnUp);
        }

        public void ButtonNext()
        {
            this.stateMachine.Event(Events.BtnNext);
        }

        public void ButtonLeft()
        {
            this.stateMachine.Event(Events.BtnLeft);
        }

        public void ButtonRight()
        {
            this.stateMachine.Event(Events.BtnRight);
        }

        public void ButtonSelect()
        {
            this.stateMachine.Event(Events.BtnSelect);
        }

        public void ButtonOk()
        {
            this.stateMachine.Event(Events.BtnOk);
        }

        public void ButtonCancel()
        {
            this.stateMachine.Event(Events.BtnCancel);
        }

        public void EnterInput(string title, string label1, string label2, Action<long, int> acceptAction)
        {
            // Opens the dialog with both fields empty and no rework action.
            this.EnterInput(title, label1, label2, "", "", acceptAction);
        }

        public void EnterInput(string title, string label1, string label2, string entry1, string entry2, Action<long, int> acceptAction)
        {
            this.EnterInput(title, label1, label2, entry1, entry2, acceptAction, null);
        }

        public void EnterInput(string title, string label1, string label2, string entry1, string entry2, Action<long, int> acceptAction, Action reworkAction)
        {
            // Focus starts on the second field when entry1 has text, e.g. entry1 "12" gives
            // CurrentEntry 1. The private EnterInput receives this data from Start or Events, and
            // BeginInput receives it from Menu.
            this.stateMachine.Event(Events.EnterInput, new InputData
            {
                InputTitle = title,
                InputLabel1 = label1,
                InputLabel2 = label2,
                CurrentEntry = string.IsNullOrWhiteSpace(entry1) ? 0 : 1,
                EntryText1 = entry1,
                EntryText2 = entry2,
                AcceptAction = acceptAction,
                ReworkAction = reworkAction,
            });
        }

        public void ButtonDigit(object digit)
        {
            // The digit goes along as the event argument; menu handlers read it as a one-based
            // item number, input handlers append its text.
            this.stateMachine.Event(Events.BtnDigit, digit);
        }

        public void EnterList(string title, List<NoraObjekt> elements)
        {
        }

        public void LeaveMenu()
        {
            this.stateMachine.Event(Events.LeaveMenu);
        }

        private void PositionDown(object o)
        {
            // The raw index, which can be -1 or the group count, is passed to SetListPosition,
            // which maps it through Range.Count before use.
            this.SetListPosition(this.listPosition + 1);
        }

        private void PositionUp(object o)
        {
            this.SetListPosition(this.listPosition - 1);
        }

        private void MenuChangeInto(object o)
        {
            // Every menu navigation restarts the inactivity timer.
            this.timeoutTimeStamp = DateTime.Now;
            this.SetMenuEntry(this.menuSubitemPos + 1);
        }

        private void MenuChangeFrom(object o)
        {
            this.timeoutTimeStamp = DateTime.Now;
            this.SetMenuEntry(this.menuSubitemPos - 1);
        }

        private void MenuChangeCancel(object o)
        {
            // At the root this raises LeaveMenu without touching the timer; below the root it
            // restarts the timer and redraws the current entry.
            if (this.selectedMenuItem == this.currentMenu)
            {
                // raus aus dem Menu
                this.stateMachine.Event(Events.LeaveMenu);
                return;
            }
            this.timeoutTimeStamp = DateTime.Now;
            this.SetMenuEntry(this.menuSubitemPos);
        }

        private void EnterAndShowMenu(object o)
        {
            // Redraw for Update ticks in the menu, without restarting the timer.
            this.SetMenuEntry(this.menuSubitemPos);
        }

        /// <summary>
        /// With a digit argument, "3" first selects subitem index 2, and a number outside 1 to
        /// Count is ignored without a redraw. The highlighted subitem is then entered when it has
        /// subitems, or its action is run when it has none.
        /// </summary>
        private void ExecuteMenuItem(object o)
        {
            if (this.selectedMenuItem == null)
            {
                return;
            }

            if (o != null)
            {
                var item = int.Parse(o.ToString()) - 1;

                // Auswahl Grenzen prüfen
                if (item < 0 || item >= this.selectedMenuItem.Subitems.Count)
                {
                    return;
                }
                this.menuSubitemPos = item;
            }

            this.timeoutTimeStamp = DateTime.Now;

            // menuSubitemPos can still point past the end, e.g. after UpdateMenuItems or in an
            // empty submenu, so it is checked before indexing.
            if (this.menuSubitemPos < this.selectedMenuItem.Subitems.Count)
            {
                // Fallunterscheidung, ob es sich um einen Menüpunkt
                // oder um einen Direktzugriff (=Listepunkt) handelt

                var ausfuehrItem = this.selectedMenuItem.Subitems[this.menuSubitemPos];

                if (ausfuehrItem.Subitems.Count > 0)
                {
                    this.selectedMenuItem = ausfuehrItem;
                    this.SetMenuEntry(0);
                }
                else
                {
                    ausfuehrItem.ExecuteAction();
                }
            }
        }

        /// <summary>
        /// Left and cancel move up one level with the first entry highlighted; at the root, sending
        /// Timeout reuses the Menu timeout transition to return to Start and the event display.
        /// </summary>
        private void GoBackMenu(object o)
        {
            if (this.selectedMenuItem != null)
            {
                this.timeoutTimeStamp = DateTime.Now;

                if (this.selectedMenuItem.Parent != null)
                {
                    // Höhere Menuebene
                    this.selectedMenuItem = this.selectedMenuItem.Parent;
                    this.SetMenuEntry(0);
                }
                else
                {
                    // Oberstes Menu aktiv, zurück zur Anzeige
                    this.stateMachine.Event(Events.Timeout);
                }
            }
        }

        private void SetListPosition(int newPosition)
        {
            // The result of Range.Count is compared with the count again before indexing, so an
            // empty group shows nothing.
            this.listPosition = Range.Count(newPosition, this.eventListDisplayGroup.Count);

            if (this.listPosition < this.eventListDisplayGroup.Count)
            {
                var ereignis = this.eventListDisplayGroup[this.listPosition];
                // AnzahlGruppen counts distinct Gruppe values within the current level; e.g.
                // events with Gruppe 5, 5 and 7 give three events in two groups.
                var groups = this.eventListDisplayGroup.GroupBy(item => item.Gruppe).Select(item => new Tuple<long, List<NoraEreignis>>(item.Key, item.ToList()));
                this.OnShowEvent(this, new ShowEventEventArgs
                {
                    Ereignis = ereignis,
                    EreignisIndex = this.listPosition,
                    AnzahlEreignisse = this.eventListDisplayGroup.Count,
                    AnzahlGruppen = groups.Count(),
                    EreignisListe = this.eventListDisplayFull,
                    AnzeigeEbenen = this.pelneLiaModel.AnzeigeEbenen
                });
            }
        }

        private void SetMenuEntry(int newEntry)
        {
            // Without a selected menu item nothing is shown and menuSubitemPos keeps its value.
            if (this.selectedMenuItem != null)
            {
                this.menuSubitemPos = Range.Count(newEntry, this.selectedMenuItem.Subitems.Count);

                this.OnShowMenu(this, new ShowMenuEventArgs
                {
                    Item = this.selectedMenuItem,
                    Index = this.menuSubitemPos,
                    EreignisListe = this.eventListDisplayFull,
                    AnzeigeEbenen = this.pelneLiaModel.AnzeigeEbenen
                });
            }
        }

        private void ShowCurrentEvent(object o)
        {
            this.SetListPosition(this.listPosition);
        }

        private void ShowFirstEvent(object o)
        {
            // ShowFirstEvent starts the list at its first entry, while ShowCurrentEvent keeps the
            // position.
            this.listPosition = 0;
            this.SetListPosition(this.listPosition);
        }

        private void ShowMainMenu(object o)
        {
            // ShowMainMenu starts at the root with the first entry highlighted and starts the
            // inactivity timer.
            this.selectedMenuItem = this.MainMenu;
            this.timeoutTimeStamp = DateTime.Now;
            this.SetMenuEntry(0);
        }

        private void RequestLogo(object o)
        {
            // raise event
            this.ShowLogo?.Invoke();
        }

        private void BeginInput(object o)
        {
            // An argument that is not an InputData leaves inputData null, so the later input
            // handlers do nothing, though FinishInput still sends LeaveInput.
            this.inputData = o as InputData;

            if (this.inputData != null)
            {
                this.RenderInput();
            }
        }

        private void EnterInput(object o)
        {
            // For input opened outside the menu, the root is selected so that MenuChangeCancel,
            // run when the input ends, finds the root and raises LeaveMenu.
            this.selectedMenuItem = this.MainMenu;
            this.menuSubitemPos = 0;

            this.BeginInput(o);
        }

        private void InputToggle(object o)
        {
            if (this.inputData != null)
            {
                // There are only two fields, so up and down both swap focus between 0 and 1.
                this.inputData.CurrentEntry = this.inputData.CurrentEntry == 0 ? 1 : 0;

                this.RenderInput();
            }
        }

        private void RenderInput()
        {
            // Requires inputData to be set; every caller checks it first.
            this.OnShowInput(this, new ShowInputEventArgs
            {
                Title = this.inputData.InputTitle,
                Label1 = this.inputData.InputLabel1,
                Label2 = this.inputData.InputLabel2,
                FocusedEntry = this.inputData.CurrentEntry,
                EntryText1 = this.inputData.EntryText1,
                EntryText2 = this.inputData.EntryText2
            });
        }

        private void FinishInput(object o)
        {
            if (this.inputData != null)
            {
                // Alle Eingaben sind strings, konvertieren sofern nur numerische Eingaben zulässig sind
                long value1;
                long.TryParse(this.inputData.EntryText1, out value1);
                int value2;
                int.TryParse(this.inputData.EntryText2, out value2);

                this.inputData.AcceptAction?.Invoke(value1, value2);
                this.inputData.ReworkAction?.Invoke();
            }

            // Input Eingabe fertig, raus hier
            this.stateMachine.Event(Events.LeaveInput);
        }

        private void EnterDigitToInput(object o)
        {
            if (this.inputData != null)
            {
                var digit = o.ToString();

                // Digits go into the first field unless CurrentEntry is exactly 1.
                if (this.inputData.CurrentEntry == 0 || (this.inputData.CurrentEntry != 1))
                {
                    this.inputData.EntryText1 += digit;
                }
                else
                {
                    this.inputData.EntryText2 += digit;
                }

                this.RenderInput();
            }
        }

        private void EnterBackspace(object o)
        {
            if (this.inputData != null)
            {
                // Removes the last character of the focused field; an empty field is only redrawn.
                if (this.inputData.CurrentEntry == 0 || this.inputData.CurrentEntry != 1)
                {
                    if (this.inputData.EntryText1.Length > 0)
                    {
                        this.inputData.EntryText1 = this.inputData.EntryText1.Remove(this.inputData.EntryText1.Length - 1);
                    }
                }
                else
                {
                    if (this.inputData.EntryText2.Length > 0)
                    {
                        this.inputData.EntryText2 = this.inputData.EntryText2.Remove(this.inputData.EntryText2.Length - 1);
                    }
                }

                this.RenderInput();
            }
        }


        /// <summary>
        /// Show splash-Screen NORA!
        /// </summary>
        public event Action ShowLogo;

        private void ToggleObject(object o)
        {
            // Reports the event at listPosition in the current level group so a subscriber can
            // switch the state of its object.
            this.OnToggleObjectState(this, new ToggleObjectStateEventArgs { Ereignis = this.eventListDisplayGroup[this.listPosition] });
        }

        /// <summary>
        /// fires whenever an Event is expected to be shown; additional information from DisplayController for whole Program and UI Control (enable/disable buttons & focus) 
        /// </summary>
        public event EventHandler<ShowEventEventArgs> ShowEvent;

        protected virtual void OnShowEvent(object sender, ShowEventEventArgs args)
        {
            // Each On method invokes its event only when a handler is attached.
            this.ShowEvent?.Invoke(sender, args);
        }
        /// <summary>
        /// fires whenever a Menu is expected to be shown; additional information from DisplayController for whole Program and UI Control (enable/disable buttons & focus) 
        /// </summary>
        public event EventHandler<ShowMenuEventArgs> ShowMenu;

        protected virtual void OnShowMenu(object sender, ShowMenuEventArgs args)
        {
            this.ShowMenu?.Invoke(sender, args);
        }
        /// <summary>
        /// Fires when an input dialog should be shown
        /// </summary>
        public event EventHandler<ShowInputEventArgs> ShowInput;
        protected virtual void OnShowInput(object sender, ShowInputEventArgs args)
        {
            this.ShowInput?.Invoke(sender, args);
        }
        /// <summary>
        /// Fires when the State of an notifier object should be switched
        /// </summary>
        public event EventHandler<ToggleObjectStateEventArgs> ToggleObjectState;
        protected virtual void OnToggleObjectState(object sender, ToggleObjectStateEventArgs args)
        {
            this.ToggleObjectState?.Invoke(sender, args);
        }

        /// <summary>
        /// CurrentEntry 0 is the first field and 1 the second; the strings start empty so appending
        /// and Length checks work when no text was given.
        /// </summary>
        private sealed class InputData
        {
            public string InputTitle { get; set; } = "";

            public string InputLabel1 { get; set; } = "";

            public string InputLabel2 { get; set; } = "";

            public int CurrentEntry { get; set; }

            public string EntryText1 { get; set; } = "";

            public string EntryText2 { get; set; } = "";

            public Action<long, int> AcceptAction { get; set; }

            public Action ReworkAction { get; set; }
        }
    }
}
