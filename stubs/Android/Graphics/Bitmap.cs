// Stand-in for the Android host: Android.Graphics bitmaps (decoding reads the size from a PNG, GIF or JPEG header).
using System;

namespace Android.Graphics
{
	public enum TypefaceStyle
	{
		Normal = 0,
		Bold = 1,
		Italic = 2,
		BoldItalic = 3,
	}

	public class Typeface : Java.Lang.Object
	{
		Typeface(TypefaceStyle style) { Style = style; }

		public TypefaceStyle Style { get; private set; }

		public static Typeface Default { get; } = new Typeface(TypefaceStyle.Normal);
		public static Typeface DefaultBold { get; } = new Typeface(TypefaceStyle.Bold);
	}

	public sealed class Bitmap : Java.Lang.Object
	{
		internal Bitmap(int width, int height, byte[] data)
		{
			Width = width;
			Height = height;
			Data = data;
		}

		public int Width { get; private set; }
		public int Height { get; private set; }

		/// <summary>The encoded image the bitmap was decoded from.</summary>
		public byte[] Data { get; private set; }

		public bool IsRecycled { get; private set; }

		/// <summary>
		/// Only sets the flag; there are no pixels to free.
		/// </summary>
		public void Recycle() { IsRecycled = true; }
	}

	public static class BitmapFactory
	{
		public class Options : Java.Lang.Object
		{
			public bool InJustDecodeBounds;
			public int InSampleSize = 1;
			public int OutWidth = -1;
			public int OutHeight = -1;
			public string OutMimeType;
		}

		public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
		{
			return DecodeByteArray(data, offset, length, null);
		}

		/// <summary>Null when the bytes are no image (as on Android) or when only the bounds were asked for.</summary>
		public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
		{
			if (data == null || !ReadSize(data, offset, length, out int width, out int height, out string mime))
				return null;
			int sample = opts != null && opts.InSampleSize > 1 ? opts.InSampleSize : 1;
			// Any sample above 1 divides as given, rounding up: 3 on a 100 px width gives 34,
			// where Android rounds the sample down to a power of two.
			width = (width + sample - 1) / sample;
			height = (height + sample - 1) / sample;
			if (opts != null)
			{
				opts.OutWidth = width;
				opts.OutHeight = height;
				opts.OutMimeType = mime;
				if (opts.InJustDecodeBounds)
					return null;
			}
			var bytes = new byte[length];
			Array.Copy(data, offset, bytes, 0, length);
			return new Bitmap(width, height, bytes);
		}

		/// <summary>
		/// Only PNG, GIF and JPEG headers are recognised, so WebP or BMP bytes, which Android
		/// decodes, give null here.
		/// </summary>
		static bool ReadSize(byte[] d, int o, int n, out int width, out int height, out string mime)
		{
			width = height = 0;
			mime = null;
			int end = o + n;
			if (n >= 24 && d[o] == 0x89 && d[o + 1] == 'P' && d[o + 2] == 'N' && d[o + 3] == 'G')
			{
				width = (d[o + 16] << 24) | (d[o + 17] << 16) | (d[o + 18] << 8) | d[o + 19];
				height = (d[o + 20] << 24) | (d[o + 21] << 16) | (d[o + 22] << 8) | d[o + 23];
				mime = "image/png";
				return true;
			}
			if (n >= 10 && d[o] == 'G' && d[o + 1] == 'I' && d[o + 2] == 'F')
			{
				width = d[o + 6] | (d[o + 7] << 8);
				height = d[o + 8] | (d[o + 9] << 8);
				mime = "image/gif";
				return true;
			}
			if (n >= 4 && d[o] == 0xFF && d[o + 1] == 0xD8)
			{
				int i = o + 2;
				while (i + 9 < end)
				{
					if (d[i] != 0xFF) { i++; continue; }
					byte marker = d[i + 1];
					int segment = (d[i + 2] << 8) | d[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						height = (d[i + 5] << 8) | d[i + 6];
						width = (d[i + 7] << 8) | d[i + 8];
						mime = "image/jpeg";
						return true;
					}
					i += 2 + segment;
				}
			}
			return false;
		}
	}
}
