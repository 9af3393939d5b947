/*
 * Subclasses Xamarin.Forms TimePicker with only an empty constructor, adding no behavior.
 */
using Xamarin.Forms;

namespace IrasBasic
{
	public class MyTimePicker : TimePicker
	{
		public MyTimePicker ()
		{
		}
	}
}
