// Stand-in for the Android host: Android.Graphics.Color, an ARGB value.
using System.Globalization;

namespace Android.Graphics
{
	public struct Color
	{
		readonly int argb;

		public Color(int argb) { this.argb = argb; }

		public Color(int r, int g, int b) : this(r, g, b, 255) { }

		public Color(int r, int g, int b, int a) { argb = ((a & 0xFF) << 24) | ((r & 0xFF) << 16) | ((g & 0xFF) << 8) | (b & 0xFF); }

		public Color(byte r, byte g, byte b) : this((int)r, g, b, 255) { }

		public Color(byte r, byte g, byte b, byte a) : this((int)r, g, b, a) { }

		public byte A { get { return (byte)((argb >> 24) & 0xFF); } }
		public byte R { get { return (byte)((argb >> 16) & 0xFF); } }
		public byte G { get { return (byte)((argb >> 8) & 0xFF); } }
		public byte B { get { return (byte)(argb & 0xFF); } }

		public int ToArgb() { return argb; }

		public static Color Argb(int alpha, int red, int green, int blue) { return new Color(red, green, blue, alpha); }

		public static Color Rgb(int red, int green, int blue) { return new Color(red, green, blue, 255); }

		/// <summary>Parses "#RRGGBB" or "#AARRGGBB".</summary>
		public static Color ParseColor(string colorString)
		{
			// TrimStart also lets text without '#' through, and names such as "red", which Android
			// accepts, make int.Parse throw FormatException.
			string hex = colorString.TrimStart('#');
			int value = int.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			return new Color(hex.Length == 6 ? (int)(value | 0xFF000000) : value);
		}

		public static Color Black { get { return new Color(0, 0, 0); } }
		public static Color White { get { return new Color(255, 255, 255); } }
		public static Color Transparent { get { return new Color(0); } }
		public static Color Red { get { return new Color(255, 0, 0); } }
		public static Color Green { get { return new Color(0, 255, 0); } }
		public static Color Blue { get { return new Color(0, 0, 255); } }
		public static Color Gray { get { return new Color(128, 128, 128); } }
		public static Color DarkGray { get { return new Color(169, 169, 169); } }
		public static Color LightGray { get { return new Color(211, 211, 211); } }
		public static Color Silver { get { return new Color(192, 192, 192); } }
		public static Color Yellow { get { return new Color(255, 255, 0); } }
		public static Color Orange { get { return new Color(255, 165, 0); } }

		public static bool operator ==(Color left, Color right) { return left.argb == right.argb; }
		public static bool operator !=(Color left, Color right) { return left.argb != right.argb; }
		public override bool Equals(object obj) { return obj is Color other && other.argb == argb; }
		public override int GetHashCode() { return argb; }

		public override string ToString() { return "#" + argb.ToString("X8", CultureInfo.InvariantCulture); }
	}
}
