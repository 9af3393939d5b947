/*
 * Landscape layout of the display page: after its XAML is loaded it gives the direct-switch keys
 * their command parameters and binds everything to the MainViewModel it receives, the same
 * instance that MainPage also hands to the portrait layout.
 */
using System.ComponentModel;
using NoRA;
using NoRA.Controller;
using XFControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NoRA.View
{
    public partial class LandscapeView : AutoFontSizeView
    {
        private MainViewModel _viewModel;
        /// <summary>
        /// The view model's commands are created lazily, so the bindings set up here are what first
        /// creates and registers them.
        /// </summary>
        public LandscapeView(MainViewModel viewModel)
        {
            InitializeComponent();

            // XAML cannot name the nested DirektSchaltKommando enum, so the direct keys get their
            // command parameters here.
            keySummerAus.CommandParameter = DisplayController.DirektSchaltKommando.SummerAus;
            keyAkustikAb.CommandParameter = DisplayController.DirektSchaltKommando.AkustikAb;
            keyBmzRuecksetzen.CommandParameter = DisplayController.DirektSchaltKommando.BmzRuecksetzen;
            keyUeAb.CommandParameter = DisplayController.DirektSchaltKommando.UeAb;
            keyBfstAb.CommandParameter = DisplayController.DirektSchaltKommando.BfstAb;

            _viewModel = viewModel;

            // From here on every XAML binding in this view, including the key commands, resolves
            // against the shared view model.
            BindingContext = _viewModel;

            _viewModel.PropertyChanged += _viewModel_PropertyChanged;
        }

        private void _viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            
        }
    }
}
