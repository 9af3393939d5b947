/*
 * Holds a process-wide flag that starts false; SetIsPhone is the only way to set it, and only to
 * true.
 */
namespace IrasBasic
{
	public static class Gadget
	{
		private static bool isPhone;

		public static bool IsPhone { get { return isPhone; } private set { isPhone = value; } }

		public static void SetIsPhone()
		{
			IsPhone = true;
		}
	}
}
