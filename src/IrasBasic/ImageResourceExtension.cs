/*
 * A XAML markup extension that turns its Source string into an embedded-resource ImageSource. It
 * returns null when no Source is set.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace IrasBasic
{
	[ContentProperty("Source")]
	public class ImageResourceExtension : IMarkupExtension
	{
		string imageSource;

		public string Source
		{
			get { return imageSource; }
			set { imageSource = value; }
		}

		public object ProvideValue(IServiceProvider serviceProvider)
		{
			if (this.Source == null)
			{
				return null;
			}

			return ImageSource.FromResource(Source);
		}
	}
}
