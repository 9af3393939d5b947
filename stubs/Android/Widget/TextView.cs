// Stand-in for the Android host: Android.Widget text views and buttons.
using System;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public class TextView : View
	{
		string text = "";

		public TextView(Context context) : base(context) { }

		public enum BufferType
		{
			Normal = 0,
			Spannable = 1,
			Editable = 2,
		}

		public event EventHandler<TextChangedEventArgs> BeforeTextChanged;
		public event EventHandler<TextChangedEventArgs> TextChanged;
		public event EventHandler<AfterTextChangedEventArgs> AfterTextChanged;

		/// <summary>The shown text; setting it raises BeforeTextChanged, TextChanged and AfterTextChanged as Android does.</summary>
		public string Text
		{
			get { return text; }
			set
			{
				string old = text;
				string now = value ?? "";
				BeforeTextChanged?.Invoke(this, new TextChangedEventArgs(old, 0, old.Length, now.Length));
				text = now;
				TextChanged?.Invoke(this, new TextChangedEventArgs(now, 0, old.Length, now.Length));
				AfterTextChanged?.Invoke(this, new AfterTextChangedEventArgs(now));
			}
		}

		public void SetText(string text, BufferType type) { Text = text; }

		public void SetText(int resid) { Text = Resources.GetString(resid); }

		public string Hint { get; set; }

		public string Error { get; set; }

		public Color CurrentTextColor { get; private set; } = Color.Black;

		public void SetTextColor(Color color) { CurrentTextColor = color; }

		/// <summary>The text size in pixels.</summary>
		public float TextSize { get; set; } = 14f;

		public void SetTextSize(ComplexUnitType unit, float size)
		{
			// Every unit but Px is scaled by ScaledDensity here; Android converts Dip by Density
			// and Pt, In and Mm by the screen's dots per inch.
			TextSize = unit == ComplexUnitType.Px ? size : size * Resources.DisplayMetrics.ScaledDensity;
		}

		public GravityFlags Gravity { get; set; } = GravityFlags.Top | GravityFlags.Start;

		public Typeface Typeface { get; set; }

		/// <summary>
		/// The style argument is ignored in this stub; Android derives a bold or italic typeface
		/// from it.
		/// </summary>
		public void SetTypeface(Typeface typeface, TypefaceStyle style) { Typeface = typeface; }

		public IMovementMethod MovementMethod { get; set; }

		public int MaxLines { get; set; } = int.MaxValue;

		public void SetSingleLine(bool singleLine) { MaxLines = singleLine ? 1 : int.MaxValue; }
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context) { Focusable = true; }

		public void SetSelection(int index) { SelectionStart = index; }

		public int SelectionStart { get; private set; }
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context) { Clickable = true; }
	}

	public class CompoundButton : Button
	{
		bool isChecked;

		public CompoundButton(Context context) : base(context) { }

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public bool Checked
		{
			get { return isChecked; }
			set
			{
				if (isChecked == value)
					return;
				isChecked = value;
				CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
			}
		}

		public void Toggle() { Checked = !Checked; }

		/// <summary>A tap toggles the button, then raises Click.</summary>
		public override bool PerformClick()
		{
			Toggle();
			return base.PerformClick();
		}

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
			public bool IsChecked { get; private set; }
		}
	}

	public class CheckBox : CompoundButton
	{
		public CheckBox(Context context) : base(context) { }
	}

	public class CheckedTextView : TextView
	{
		public CheckedTextView(Context context) : base(context) { }

		public bool Checked { get; set; }

		public void Toggle() { Checked = !Checked; }
	}
}
