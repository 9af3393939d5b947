/*
 * Shows an image named by a string, preferring an embedded resource of this assembly whose
 * manifest name contains that string, and otherwise using the string's implicit conversion to
 * ImageSource. Resource names are read once and cached.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Internals;

namespace XFControls
{
	public partial class MyImage : ContentView
	{
		public MyImage()
		{
			InitializeComponent();
		}

		public static readonly BindableProperty SourceProperty = BindableProperty.Create(
			propertyName: "Source",
			returnType: typeof(string),
			declaringType: typeof(MyImage),
			defaultValue: default(string),
			defaultBindingMode: BindingMode.OneWay);

		public string Source
		{
			get { return (string)GetValue(SourceProperty); }
			set { SetValue(SourceProperty, value); }
		}

		private List<string> _resourcePaths;
		/// <summary>
		/// Filled on first use and reused afterwards.
		/// </summary>
		private List<string> ResourcePaths
		{
			get
			{
				if (_resourcePaths == null)
				{
					var assembly = typeof(MyImage).GetTypeInfo().Assembly;
					_resourcePaths = new List<string>();
					var resources = assembly.GetManifestResourceNames();

					foreach (var res in resources)
					{
						_resourcePaths.Add(res);
					}
				}

				return _resourcePaths;
			}
		}

		protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);

			if (propertyName == "Source")
			{
				var value = (string)GetValue(SourceProperty);

				// The implicit conversion gives the fallback when no resource matches.
				ImageSource source = value;

				// Substring match: "logo.png" matches "XFControls.Images.logo.png", and the first
				// matching name in manifest order wins; a null value skips the lookup.
				var embededResource = value == null ? null : ResourcePaths.FirstOrDefault(res => res.Contains(value));
				if (embededResource != null)
					source = ImageSource.FromResource(embededResource, typeof(MyImage).GetTypeInfo().Assembly);

				image.Source = source;
			}
		}
	}
}
