using Xamarin.Forms;

namespace NoRA.View
{
    /// <summary>
    /// The App's main page: the project settings as master, a project's display as detail.
    /// </summary>
    public class RootPage : MasterDetailPage
    {
    }
}
