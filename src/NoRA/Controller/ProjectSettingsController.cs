using System.Linq;
using IrasBasic;
using NoRA.Helper;
using NoRA.View;

namespace NoRA.Controller
{
    /// <summary>
    /// Fills the project settings page from the project store and selects the project chosen
    /// there.
    /// </summary>
    public class ProjectSettingsController
    {
        private ProjectSettingsViewModel viewModel;

        public void SetViewModel(ProjectSettingsViewModel viewModel)
        {
            this.viewModel = viewModel;
        }

        /// <summary>
        /// Reads the project list from the store into the view model.
        /// </summary>
        public void Update()
        {
            viewModel.Projects = A.ProjectStore.Instance.GetProjects().Select(project => new BindableProject(project)).ToList();
        }

        /// <summary>
        /// Makes the project the store's selected one; the store then tells its listener (the
        /// App), which shows that project's display.
        /// </summary>
        public void SelectProject(IrasProject project)
        {
            A.ProjectStore.Instance.SelectedProject = project;
        }
    }
}
