using Android.Content;
using Android.Widget;

namespace com.sylelia
{
	/// <summary>
	/// The image view of the alarm screen's camera frames (layout AlarmFragment, id iras_footage).
	/// The stream loop asks GesturePending so that it does not replace the frame while the user
	/// is in the middle of a zoom or pan gesture on it.
	/// </summary>
	public class ScaleImageView : ImageView
	{
		public ScaleImageView(Context context) : base(context)
		{
		}

		/// <summary>
		/// True while a zoom or pan gesture on the image has begun and not yet ended.
		/// </summary>
		public bool GesturePending { get; private set; }
	}
}
