/*
 * Declares the bindable state of the main view: connection text and colour, whether the logo, the
 * text lines or the input panel shows, six display lines, and two input fields with labels and
 * colours.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using NoRA.Model;

namespace NoRA.View
{
    public interface IMainViewModel
    {
        string ConnectionText { get; set; }
        Color ConnectionColor { get; set; }

        /// <summary>
        /// These three flags choose which panel shows; setting more than one at a time is left to
        /// the implementer.
        /// </summary>
        bool DisplayShowLogo { get; set; }
        bool DisplayShowTextlines { get; set; }
        bool DisplayShowInput { get; set; }

        string DisplayZeile1 { get; set; }
        string DisplayZeile2 { get; set; }
        string DisplayZeile3 { get; set; }
        string DisplayZeile4 { get; set; }
        string DisplayZeile5 { get; set; }
        string DisplayZeile6 { get; set; }

        string InputTitle { get; set; }
        string InputLabel1 { get; set; }
        string InputLabel2 { get; set; }
        string InputEntryText1 { get; set; }
        bool EntryIsVisible1 { get; set; }
        string InputEntryText2 { get; set; }
        bool EntryIsVisible2 { get; set; }
        Color EntryBgColor1 { get; set; }
        Color EntryBgColor2 { get; set; }
        Color EntryTxtColor1 { get; set; }
        Color EntryTxtColor2 { get; set; }
        
        /// <summary>
        /// These are status colours for the Sammel flags and for Betrieb, together with a flag that
        /// shows the project settings button.
        /// </summary>
        Color SammelFeuerColor { get; set; }
        Color SammelStoerungColor { get; set; }
        Color SammelAbschaltungColor { get; set; }
        Color SammelTestColor { get; set; }
        Color BetriebColor { get; set; }
        bool ShowProjectSettingsButton { get; set; }

        /// <summary>
        /// Lets the model ask the view to refresh whether its commands are enabled after state
        /// changes.
        /// </summary>
        void UpdateCommandsCanExecute();
    }
}
