// Stand-in for the Android host: Android.Text (text change events, movement methods).
using System;
using System.Collections.Generic;

namespace Android.Text
{
	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(IEnumerable<char> text, int start, int beforeCount, int afterCount)
		{
			Text = text;
			Start = start;
			BeforeCount = beforeCount;
			AfterCount = afterCount;
		}

		public IEnumerable<char> Text { get; private set; }
		public int Start { get; private set; }
		public int BeforeCount { get; private set; }
		public int AfterCount { get; private set; }
	}

	public class AfterTextChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Editable is a plain string in this stub; in Xamarin.Android it is an IEditable.
		/// </summary>
		public AfterTextChangedEventArgs(string editable) { Editable = editable; }
		public string Editable { get; private set; }
	}

	public interface IMovementMethod { }
}

namespace Android.Text.Method
{
	public class ScrollingMovementMethod : Java.Lang.Object, IMovementMethod
	{
	}
}
