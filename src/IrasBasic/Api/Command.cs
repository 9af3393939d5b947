/*
 * Holds a named command with a value and string key/value parameters, all null until set.
 */
namespace IrasBasic.Api
{
	public class Command
	{
		public string name;
		public string value;
		public System.Collections.Generic.Dictionary<string, string> param;

		public Command()
		{
			
		}

	}
}
