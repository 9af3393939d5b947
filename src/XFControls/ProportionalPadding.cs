/*
 * Applies the padding text formats used by ImageButton to any ContentView's own Padding. The
 * constructor hooks the view's SizeChanged, so each resize reparses the stored text; ValueChanged
 * replaces the text and applies it at once. The "p" form scales with the view's shorter side and
 * gives zero until that side exceeds 56.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace XFControls
{
	public class ProportionalPadding
	{
		ContentView view;
		/// <summary>
		/// Default text used until ValueChanged supplies another.
		/// </summary>
		string paddingString = "8";

		public ProportionalPadding(ContentView view) : this(view, "8")
		{
		}

		public ProportionalPadding(ContentView view, string padding)
		{
			this.view = view;
			this.paddingString = padding;

			// The handler keeps this object reachable for as long as the view raises SizeChanged.
			view.SizeChanged += View_SizeChanged;
		}

		void View_SizeChanged(object sender, EventArgs e)
		{
			calcPadding();
		}

		public void ValueChanged(object newValue)
		{
			// newValue must be non-null because ToString is called on it; any object whose text
			// matches a pattern is accepted.
			paddingString = newValue.ToString();
			calcPadding();
		}

		void calcPadding()
		{
			var thickness = ParseThickness(view, paddingString);
			// Invalid text throws before Padding is assigned, leaving the previous padding in
			// place.
			view.Padding = thickness;
		}

		/// <summary>
		/// Same rules as ImageButton.ParseThickness, but reads the size from the given view.
		/// </summary>
		Thickness ParseThickness(ContentView contentView, object value)
		{
			if (value is string)
			{
				Match match;

				if ((match = Regex.Match((string)value, @"^\s*(\d+)\s*$")).Success)
				{
					int padd = 0;

					if (int.TryParse(match.Groups[1].Value, out padd))
						return new Thickness(padd);
				} else if ((match = Regex.Match((string)value, @"^\s*(\d+)p\s*$")).Success)
				{
					int padd = 0;

					if (int.TryParse(match.Groups[1].Value, out padd))
					{
						double padBase = Math.Min(contentView.Height, contentView.Width);
						if (padBase > 56)
						{
							// For "5p" on a 320 by 480 view: 5 * 320 / 160 = 10, plus 0.5,
							// truncated to 10.
							return new Thickness((int)((padd * padBase) / 160 + 0.5));
						}
						else
						{
							return new Thickness(0);
						}
					}

				}

				else if ((match = Regex.Match((string)value, @"^\s*(\d+)\s*,\s*(\d+)\s*$")).Success)
				{
					bool success = true;
					int[] values = new int[2];

					for (int i = 0; i < 2; i++)
					{
						if (!int.TryParse(match.Groups[i + 1].Value, out values[i]))
						{
							success = false;
							break;
						}
					}

					if (success)
					{
						// The first value is the horizontal padding, the second the vertical.
						return new Thickness(values[0], values[1]);
					}
				}

				else if ((match = Regex.Match((string)value, @"^\s*(\d+)\s*,\s*(\d+)\s*,\s*(\d+)\s*,\s*(\d+)\s*$")).Success)
				{
					bool success = true;
					int[] values = new int[4];

					for (int i = 0; i < 4; i++)
					{
						if (!int.TryParse(match.Groups[i + 1].Value, out values[i]))
						{
							success = false;
							break;
						}
					}

					if (success)

					{
						return new Thickness(values[0], values[1], values[2], values[3]);
					}
				}
			}

			// Reached for non-string values, unmatched text or numbers that overflow int.
			throw new ArgumentException("Invalid format");
		}
	}
}
