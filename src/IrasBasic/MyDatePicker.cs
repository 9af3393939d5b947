/*
 * Subclasses Xamarin.Forms DatePicker with only an empty constructor, adding no behavior.
 */
using Xamarin.Forms;

namespace IrasBasic
{
	public class MyDatePicker : DatePicker
	{
		public MyDatePicker ()
		{
		}
	}
}
