/*
 * Holds the bindable state of the display page and the commands its keys trigger. That state
 * covers the connection text and color, six display lines, two input fields with labels,
 * visibility and colors, the Sammel and Betrieb colors, and the Kontext view flags. Each setter
 * raises PropertyChanged only when the new value differs, so writing the same value again causes
 * no UI update. Commands forward to the DisplayController and are created on first read. All but
 * the settings command go into one list, so UpdateCommandsCanExecute can re-query them on the main
 * thread. Select, Ok, Cancel, Digit and DirektSchalt are gated by BedienungMoeglich, which accepts
 * an escape parameter or a matching licence value from the ServerBoxApi.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using NoRA.Controller;
using Xamarin.Forms;
using IrasBasic;

namespace NoRA.View
{
    public class MainViewModel : IMainViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Receives every key press and the settings request issued by the commands below.
        /// </summary>
        private DisplayController controller;

        /// <summary>
        /// Read only by BedienungMoeglich, for its licence lookup.
        /// </summary>
        private ServerBoxApi serverboxApi;

        /// <summary>
        /// Every command made by AddCommand; it is also the lock shared by AddCommand and
        /// UpdateCommandsCanExecute, so a command added during a refresh does not disturb the
        /// enumeration.
        /// </summary>
        private List<Command> myCommands;

        public MainViewModel(DisplayController controller, ServerBoxApi serverboxApi)
        {
            this.controller = controller;
            this.serverboxApi = serverboxApi;
            // false || true evaluates to true, so the logo flag starts set; the event it raises
            // has no subscribers yet.
            DisplayShowLogo = false || true;
            myCommands = new List<Command>();
            // false && true evaluates to false, which equals the field's default, so the setter
            // changes nothing and raises no event.
            ShowProjectSettingsButton = false && true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string info)
        {
            // Raised on the calling thread; the null-conditional call makes writes harmless before
            // any view has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }

        #region bedienung

        /// <summary>
        /// Returns true for a parameter whose text is "Escape" or "Esc", whatever the licence;
        /// otherwise only when the licence entry equals the fixed serial string. Select, Ok and
        /// Cancel pass null, so for them only the licence decides; DirektSchalt parameters are
        /// DirektSchaltKommando values whose names, such as SummerAus, never equal the escape
        /// texts, so they also depend on the licence.
        /// </summary>
        private bool BedienungMoeglich(object param)
        {
            if (param != null) { 
                // ToString turns any parameter type, including enum values, into text before the
                // comparison.
                var text = param.ToString();
            
                if (text == "Escape" || text == "Esc") 
                    return true;
            }
            
            // String != compares by value, so any other value, null included, makes the command
            // not executable.
            if (serverboxApi._Lizenzeinfo["sn"]["Codeit"] != "serverbox-0194")
                return false;
            
            return true;
        }

        #endregion

        public void UpdateCommandsCanExecute()
        {
            // Marshalled to the main thread because ChangeCanExecute raises CanExecuteChanged,
            // which bound controls answer by updating themselves; the method returns before the
            // refresh has actually run.
            Device.BeginInvokeOnMainThread(() =>
            {
                lock (myCommands)
                {
                    foreach (var com in myCommands)
                        com.ChangeCanExecute();
                }
            });
        }

        private string _ConnectionText;

        public string ConnectionText
        {
            get
            {
                return _ConnectionText;
            }
            set
            {
                // Skipping equal values means that rewriting the same text raises no event and
                // leaves bound labels untouched.
                if (value != _ConnectionText)
                {
                    _ConnectionText = value;
                    OnPropertyChanged("ConnectionText");
                }
            }
        }

        private Color _ConnectionColor;

        public Color ConnectionColor
        {
            get
            {
                return _ConnectionColor;
            }
            set
            {
                // Color compares by its components, so a newly created color with the same values
                // counts as unchanged.
                if (value != _ConnectionColor)
                {
                    _ConnectionColor = value;
                    OnPropertyChanged("ConnectionColor");
                }
            }
        }

        // Kontext an /aus
        #region Kontext

        private bool _displayShowLogo;

        /// <summary>
        /// Starts true from the constructor; the other Kontext flags keep their false default until
        /// a setter changes them.
        /// </summary>
        public bool DisplayShowLogo
        {
            get { return _displayShowLogo; }
            set
            {
                if (_displayShowLogo != value)
                {
                    _displayShowLogo = value;
                    OnPropertyChanged("DisplayShowLogo");
                }
            }
        }

        private bool _displayShowTextlines;

        public bool DisplayShowTextlines
        {
            get { return _displayShowTextlines; }
            set
            {
                if (_displayShowTextlines != value)
                {
                    _displayShowTextlines = value;
                    OnPropertyChanged("DisplayShowTextlines");
                }
            }
        }

        private bool _displayShowInput;

        public bool DisplayShowInput
        {
            get { return _displayShowInput; }
            set
            {
                if (_displayShowInput != value)
                {
                    _displayShowInput = value;
                    OnPropertyChanged("DisplayShowInput");
                }
            }
        }

        private bool _DisplayShowListView;

        public bool DisplayShowListView
        {
            get
            {
                return _DisplayShowListView;
            }
            set
            {
                if (value != _DisplayShowListView)
                {
                    _DisplayShowListView = value;
                    OnPropertyChanged("DisplayShowListView");
                }
            }
        }
        #endregion

        #region ehemals Singleton

        private string _EventDisplayZeile1;

        public string DisplayZeile1
        {
            get
            {
                return _EventDisplayZeile1;
            }
            set
            {
                if (value != _EventDisplayZeile1)
                {
                    _EventDisplayZeile1 = value;
                    // The name passed must be the property's name, not the backing field's,
                    // because bindings match on it: DisplayZeile1 reports "DisplayZeile1" although
                    // its field is _EventDisplayZeile1.
                    OnPropertyChanged("DisplayZeile1");
                }
            }
        }

        private string _EventDisplayZeile2;

        public string DisplayZeile2
        {
            get
            {
                return _EventDisplayZeile2;
            }
            set
            {
                if (value != _EventDisplayZeile2)
                {
                    _EventDisplayZeile2 = value;
                    OnPropertyChanged("DisplayZeile2");
                }
            }
        }

        private string _EventDisplayZeile3;

        public string DisplayZeile3
        {
            get
            {
                return _EventDisplayZeile3;
            }
            set
            {
                if (value != _EventDisplayZeile3)
                {
                    _EventDisplayZeile3 = value;
                    OnPropertyChanged("DisplayZeile3");
                }
            }
        }

        private string _EventDisplayZeile4;

        public string DisplayZeile4
        {
            get
            {
                return _EventDisplayZeile4;
            }
            set
            {
                if (value != _EventDisplayZeile4)
                {
                    _EventDisplayZeile4 = value;
                    OnPropertyChanged("DisplayZeile4");
                }
            }
        }

        private string _EventDisplayZeile5;

        public string DisplayZeile5
        {
            get
            {
                return _EventDisplayZeile5;
            }
            set
            {
                if (value != _EventDisplayZeile5)
                {
                    _EventDisplayZeile5 = value;
                    OnPropertyChanged("DisplayZeile5");
                }
            }
        }

        private string _EventDisplayZeile6;

        public string DisplayZeile6
        {
            get
            {
                return _EventDisplayZeile6;
            }
            set
            {
                if (value != _EventDisplayZeile6)
                {
                    _EventDisplayZeile6 = value;
                    OnPropertyChanged("DisplayZeile6");
                }
            }
        }

        private string _InputTitle;

        public string InputTitle
        {
            get
            {
                return _InputTitle;
            }
            set
            {
                if (value != _InputTitle)
                {
                    _InputTitle = value;
                    OnPropertyChanged("InputTitle");
                }
            }
        }

        private string _InputLabel1;

        public string InputLabel1
        {
            get
            {
                return _InputLabel1;
            }
            set
            {
                if (value != _InputLabel1)
                {
                    _InputLabel1 = value;
                    OnPropertyChanged("InputLabel1");
                }
            }
        }

        private string _InputLabel2;

        public string InputLabel2
        {
            get
            {
                return _InputLabel2;
            }
            set
            {
                if (value != _InputLabel2)
                {
                    _InputLabel2 = value;
                    OnPropertyChanged("InputLabel2");
                }
            }
        }

        private string _InputEntryText1;

        public string InputEntryText1
        {
            get
            {
                return _InputEntryText1;
            }
            set
            {
                if (value != _InputEntryText1)
                {
                    _InputEntryText1 = value;
                    OnPropertyChanged("InputEntryText1");
                }
            }
        }

        private string _InputEntryText2;

        public string InputEntryText2
        {
            get
            {
                return _InputEntryText2;
            }
            set
            {
                if (value != _InputEntryText2)
                {
                    _InputEntryText2 = value;
                    OnPropertyChanged("InputEntryText2");
                }
            }
        }

        private bool _EntryIsVisible1;

        public bool EntryIsVisible1
        {
            get
            {
                return _EntryIsVisible1;
            }
            set
            {
                if (value != _EntryIsVisible1)
                {
                    _EntryIsVisible1 = value;
                    OnPropertyChanged("EntryIsVisible1");
                }
            }
        }

        private bool _EntryIsVisible2;

        public bool EntryIsVisible2
        {
            get
            {
                return _EntryIsVisible2;
            }
            set
            {
                if (value != _EntryIsVisible2)
                {
                    _EntryIsVisible2 = value;
                    OnPropertyChanged("EntryIsVisible2");
                }
            }
        }

        private Color _EntryBgColor1;

        public Color EntryBgColor1
        {
            get
            {
                return _EntryBgColor1;
            }
            set
            {
                if (value != _EntryBgColor1)
                {
                    _EntryBgColor1 = value;
                    OnPropertyChanged("EntryBgColor1");
                }
            }
        }

        private Color _EntryTxtColor1;

        public Color EntryTxtColor1
        {
            get
            {
                return _EntryTxtColor1;
            }
            set
            {
                if (value != _EntryTxtColor1)
                {
                    _EntryTxtColor1 = value;
                    OnPropertyChanged("EntryTxtColor1");
                }
            }
        }

        private Color _EntryBgColor2;

        public Color EntryBgColor2
        {
            get
            {
                return _EntryBgColor2;
            }
            set
            {
                if (value != _EntryBgColor2)
                {
                    _EntryBgColor2 = value;
                    OnPropertyChanged("EntryBgColor2");
                }
            }
        }

        private Color _EntryTxtColor2;

        public Color EntryTxtColor2
        {
            get
            {
                return _EntryTxtColor2;
            }
            set
            {
                if (value != _EntryTxtColor2)
                {
                    _EntryTxtColor2 = value;
                    OnPropertyChanged("EntryTxtColor2");
                }
            }
        }

        /// <summary>
        /// Like the other color properties, this starts at default(Color) and keeps it until the
        /// setter first gets a different value.
        /// </summary>
        private Color _SammelFeuerColor;

        public Color SammelFeuerColor
        {
            get
            {
                return _SammelFeuerColor;
            }
            set
            {
                if (value != _SammelFeuerColor)
                {
                    _SammelFeuerColor = value;
                    OnPropertyChanged("SammelFeuerColor");
                }
            }
        }

        private Color _SammelStoerungColor;

        public Color SammelStoerungColor
        {
            get
            {
                return _SammelStoerungColor;
            }
            set
            {
                if (value != _SammelStoerungColor)
                {
                    _SammelStoerungColor = value;
                    OnPropertyChanged("SammelStoerungColor");
                }
            }
        }

        private Color _SammelAbschaltungColor;

        public Color SammelAbschaltungColor
        {
            get
            {
                return _SammelAbschaltungColor;
            }
            set
            {
                if (value != _SammelAbschaltungColor)
                {
                    _SammelAbschaltungColor = value;
                    OnPropertyChanged("SammelAbschaltungColor");
                }
            }
        }

        private Color _SammelTestColor;

        public Color SammelTestColor
        {
            get
            {
                return _SammelTestColor;
            }
            set
            {
                if (value != _SammelTestColor)
                {
                    _SammelTestColor = value;
                    OnPropertyChanged("SammelTestColor");
                }
            }
        }

        private Color _BetriebColor;

        public Color BetriebColor
        {
            get
            {
                return _BetriebColor;
            }
            set
            {
                if (value != _BetriebColor)
                {
                    _BetriebColor = value;
                    OnPropertyChanged("BetriebColor");
                }
            }
        }

        private bool _ShowProjectSettingsButton;

        public bool ShowProjectSettingsButton
        {
            get
            {
                return _ShowProjectSettingsButton;
            }
            set
            {
                if (value != _ShowProjectSettingsButton)
                {
                    _ShowProjectSettingsButton = value;
                    OnPropertyChanged("ShowProjectSettingsButton");
                }
            }
        }

        #endregion

        #region commands

        private ICommand AddCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            lock (myCommands)
            {
                // A null canExecute is replaced by a predicate that always returns true, so the
                // Command always gets a non-null predicate.
                Func<object, bool> realCanExecute = (param) => true;
                realCanExecute = canExecute ?? realCanExecute;
                
                var com = new Command(execute, realCanExecute);
                // Registering here is what lets UpdateCommandsCanExecute reach this command; a
                // command whose property is never read is never created or registered.
                myCommands.Add(com);
                return com;
            }
        }

        private ICommand _downCommand;

        public ICommand DownCommand
        {
            get
            {
                // Created on first read and then cached, so every binding shares one instance and
                // it enters myCommands only once; no predicate is given, so it is always
                // executable.
                return _downCommand ?? (_downCommand = AddCommand(param => controller.ButtonDown()));
            }
        }

        private ICommand _upCommand;

        public ICommand UpCommand
        {
            get
            {
                return _upCommand ?? (_upCommand = AddCommand(param => controller.ButtonUp()));
            }
        }

        private ICommand _leftCommand;

        public ICommand LeftCommand
        {
            get
            {
                return _leftCommand ?? (_leftCommand = AddCommand(param => controller.ButtonLeft()));
            }
        }

        private ICommand _rightCommand;

        public ICommand RightCommand
        {
            get
            {
                return _rightCommand ?? (_rightCommand = AddCommand(param => controller.ButtonRight()));
            }
        }

        private ICommand _selectCommand;

        public ICommand SelectCommand
        {
            get
            {
                // Passes null rather than param, so the escape shortcut can never apply and only
                // the licence check decides.
                return _selectCommand ?? (_selectCommand = AddCommand(param => controller.ButtonSelect(), param => BedienungMoeglich(null)));
            }
        }

        private ICommand _nextLevelCommand;

        public ICommand NextLevelCommand
        {
            get
            {
                return _nextLevelCommand ?? (_nextLevelCommand = AddCommand(param => controller.ButtonNextLevel()));
            }
        }

        private ICommand _okCommand;

        public ICommand OkCommand
        {
            get
            {
                return _okCommand ?? (_okCommand = AddCommand(param => controller.ButtonOk(), param => BedienungMoeglich(null)));
            }
        }

        private ICommand _cancelCommand;

        public ICommand CancelCommand
        {
            get
            {
                return _cancelCommand ?? (_cancelCommand = AddCommand(param => controller.ButtonCancel(), param => BedienungMoeglich(null)));
            }
        }

        private ICommand _digitCommand;

        public ICommand DigitCommand
        {
            get
            {
                // The same param goes to the controller and to the gate; for example, a parameter
                // of "Esc" keeps the command executable even when the licence check fails.
                return _digitCommand ?? (_digitCommand = AddCommand(param => controller.ButtonDigit(param),
                                                     param => BedienungMoeglich(param)));
            }
        }

        private ICommand _direktSchaltCommand;

        public ICommand DirektSchaltCommand
        {
            get
            {
                // Parameters arrive from the LandscapeView keys as
                // DisplayController.DirektSchaltKommando values and are forwarded unchanged to
                // DirektSchaltBefehl.
                return _direktSchaltCommand ?? (_direktSchaltCommand = AddCommand(param => controller.DirektSchaltBefehl(param),
                                                     param => BedienungMoeglich(param)));
            }
        }

        private ICommand _ProjektSettingsCommand;

        public ICommand ProjektSettingsCommand
        {
            get
            {
                // Built directly rather than through AddCommand, so it is not in myCommands and
                // UpdateCommandsCanExecute never refreshes it; having no predicate, it is always
                // executable.
                return _ProjektSettingsCommand ?? (_ProjektSettingsCommand = new Command(
                                                 param => controller.ProjektSettingsBefehl()));
            }
        }

        #endregion
    }
}
