using NoRA.Controller;
using XFControls;

namespace NoRA.View
{
    public partial class PortraitView : AutoFontSizeView
    {
        /// <summary>
        /// Holds the same view model as MainPage, shared with the landscape view.
        /// </summary>
        private MainViewModel _viewModel;

        public PortraitView(MainViewModel viewModel)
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

            BindingContext = _viewModel;
        }
    }
}
