/*
 * Callbacks by which forms ask their hosting screen to close.
 */
namespace IrasBasic
{
	public interface IFilterLauncher
	{
		void CloseForm(bool _OKClicked);
	}

	public interface INotificationEditLauncher
	{
		void CloseNotificationEdit();
	}
}
