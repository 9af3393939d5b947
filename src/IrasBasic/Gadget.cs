namespace IrasBasic
{
	public static class Gadget
	{
		private static bool C;

		public static bool IsPhone { get { return C; } private set { C = value; } }

		public static void SetIsPhone()
		{
			// Once set, the flag can't be cleared, since the setter is private and this is the
			// only writer.
			IsPhone = true;
		}
	}
}
