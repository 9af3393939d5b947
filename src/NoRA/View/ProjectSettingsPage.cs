using Xamarin.Forms;

namespace NoRA.View
{
    /// <summary>
    /// Master page of the RootPage: the list of projects; tapping one shows its display.
    /// </summary>
    public class ProjectSettingsPage : ContentPage
    {
        public ProjectSettingsPage(ProjectSettingsViewModel viewModel)
        {
            // A MasterDetailPage needs a title on its master page.
            Title = "Projekte";
            BindingContext = viewModel;

            var projectList = new ListView();
            projectList.SetBinding(ListView.ItemsSourceProperty, "Projects");
            projectList.SetBinding(ListView.SelectedItemProperty, "SelectedProject", BindingMode.TwoWay);
            Content = projectList;
        }
    }
}
