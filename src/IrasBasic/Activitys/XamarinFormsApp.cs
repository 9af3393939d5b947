using Xamarin.Forms;

namespace IrasBasic.Activitys
{
	/// <summary>
	/// Same as XamarinFormsApp; each activity wraps the page it is given as root.
	/// </summary>
	public class ProjectSettingsApp : Xamarin.Forms.Application
	{
		public ProjectSettingsApp (Page _page)
		{			
			// The root page of your application
			this.MainPage = _page;
		}		
	}

	public class XamarinFormsApp : Xamarin.Forms.Application
	{
        
		public XamarinFormsApp (Page _page)
		{			
			// The root page of your application
			this.MainPage = _page;
		}	
	}
}
