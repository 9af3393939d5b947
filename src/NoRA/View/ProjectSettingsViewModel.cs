/*
 * Holds the settings page's project list and selection; setting either raises PropertyChanged, and
 * a new non-null selection is handed to the controller as its OriginalProject.
 */
using System.Collections.Generic;
using System.ComponentModel;
using NoRA.Controller;
using NoRA.Helper;

namespace NoRA.View
{
    /// <summary>
    /// The projects shown on the project settings page and the one chosen there.
    /// </summary>
    public class ProjectSettingsViewModel : INotifyPropertyChanged
    {
        private ProjectSettingsController controller;
        /// <summary>
        /// Starts empty, not null; Projects raises the event on every assignment, even of the same
        /// list, but changes made inside a list raise nothing.
        /// </summary>
        private List<BindableProject> projects = new List<BindableProject>();
        private BindableProject selectedProject;

        public ProjectSettingsViewModel(ProjectSettingsController controller)
        {
            this.controller = controller;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }

        public List<BindableProject> Projects
        {
            get { return projects; }
            set
            {
                projects = value;
                OnPropertyChanged("Projects");
            }
        }

        /// <summary>
        /// Choosing a project selects it in the project store.
        /// </summary>
        public BindableProject SelectedProject
        {
            get { return selectedProject; }
            set
            {
                // An unchanged value raises nothing and does not select the project again; null is
                // stored and raises the event but skips the controller.
                if (value != selectedProject)
                {
                    selectedProject = value;
                    OnPropertyChanged("SelectedProject");
                    if (value != null)
                        controller.SelectProject(value.OriginalProject);
                }
            }
        }
    }
}
