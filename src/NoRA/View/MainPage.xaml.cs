/*
 * Display page that holds a landscape view and a portrait view, both built once over the same
 * MainViewModel, and after each size change shows whichever matches the page's current
 * proportions.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static NoRA.Util.Logger;

namespace NoRA.View
{
    public partial class MainPage : ContentPage
    {
        private Xamarin.Forms.View _landscapeView;
        private Xamarin.Forms.View _portraitView;

        private MainViewModel _viewModel;

        internal MainPage(MainViewModel viewModel)
        {
            InitializeComponent();

            // Writes the device idiom between two fixed marker lines when the page is constructed.
            L("Android for Enterprise");
            L(Device.Idiom.ToString());
            L("Android for Enterprise");

            _viewModel = viewModel;

            // Both views exist for the page's whole life, so a change of orientation swaps
            // instances rather than rebuilding them, and both stay bound to the same view model.
            _landscapeView = new LandscapeView(_viewModel);
            _portraitView = new PortraitView(_viewModel);

            // Every size change shows the view of the page's orientation.
            SizeChanged += (sender, e) => { Content = IsPortrait(this) ? _portraitView : _landscapeView; };
        }

        private async void ShowSettingsPage()
        {

        }

        public static bool IsPortrait(Page p)
        {
            // Strict comparison: a square page, for example 500 by 500, counts as landscape.
            return p.Width < p.Height;
        }

        /// <summary>
        /// The same instance that both layouts are bound to.
        /// </summary>
        public IMainViewModel GetMainViewModel()
        {
            return _viewModel;
        }

        protected override void OnAppearing()
        {
        }
    }
}
