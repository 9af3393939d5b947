/*
 * Holds the details of one event for JSON exchange. The constructor sets the strings to empty, typ
 * to 0 and text to three null slots. mapKey and eventCode are not set and stay null and 0.
 */
using Android.Runtime;

namespace IrasBasic.Api
{ 
	[Preserve (AllMembers = true)]
	public class JSONEventDetails
	{
		public string eventCodeName;
		public string date;
		public string time;
		public string systemText;
		public int eventCode;
		public string bmzNr;
		public string gruppe;
		public string melder;
		public ushort typ;
		public string freeText;
		public string[] text;
		public string camLink;
		public string mapKey;
		public string pathName;

		public JSONEventDetails()
    {
	    eventCodeName = string.Empty;
			date = string.Empty;
			time = string.Empty;
			systemText = string.Empty;
			freeText = string.Empty;
	    text = new string[3];
			camLink = string.Empty;
			pathName = string.Empty;
			bmzNr = string.Empty;
			gruppe = string.Empty;
			melder = string.Empty;
			typ = 0;
    }
	}
}
