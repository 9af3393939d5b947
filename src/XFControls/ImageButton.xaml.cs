/*
 * Wraps a composite button (a hit button named viewButtonHit, an optional shadow and gloss layer,
 * an image and a padded contentView) behind one set of bindable properties. Each public property
 * stores its value in a BindableProperty, and OnPropertyChanged copies the new value to the
 * matching child view by property name. Image padding is kept as a string and parsed into a
 * Thickness each time it changes and each time the control resizes, because the "p" form scales
 * with the current size of contentView. Clicked subscribers are attached to both the hit button
 * and the gloss button.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Internals;
using System.Windows.Input;

namespace XFControls
{
	public partial class ImageButton : ContentView
	{
		/// <summary>
		/// Last padding text applied; it is parsed again on every size change, and "8" is used
		/// until ImagePadding is set.
		/// </summary>
		string paddingString = "8";
		/// <summary>
		/// One converter instance is reused for every FontSize change.
		/// </summary>
		FontSizeConverter fontSizeConverter = new FontSizeConverter();

		public ImageButton()
		{
			InitializeComponent();
			// Subscribing here lets proportional padding follow layout, since its result depends
			// on the size of contentView.
			SizeChanged += ImageButton_SizeChanged;
		}

		void ImageButton_SizeChanged(object sender, EventArgs e)
		{
			// Any string that ParseThickness cannot read throws here, inside the size-change
			// event.
			var thickness = ParseThickness(paddingString);
			contentView.Padding = thickness;
		}

		/// <summary>
		/// All properties below bind OneWay; a change raises OnPropertyChanged with the property
		/// name, which is how each value reaches the child views.
		/// </summary>
		public static readonly BindableProperty BackgroundColorProperty =
			BindableProperty.Create(propertyName: "BackgroundColor",
				returnType: typeof(Color),
				declaringType: typeof(ImageButton),
				defaultValue: Color.White,
				defaultBindingMode: BindingMode.OneWay);

		public static readonly BindableProperty ImageProperty =
			BindableProperty.Create(propertyName: "Image",
				returnType: typeof(string),
				declaringType: typeof(ImageButton),
				defaultValue: null,
				defaultBindingMode: BindingMode.OneWay);

		public static readonly BindableProperty InputTransparentProperty =
			BindableProperty.Create(propertyName: "InputTransparent",
				returnType: typeof(bool),
				declaringType: typeof(ImageButton),
				defaultValue: default(bool),
				defaultBindingMode: BindingMode.OneWay);

		public static readonly BindableProperty BorderRadiusProperty =
			BindableProperty.Create(propertyName: "BorderRadius",
				returnType: typeof(int),
				declaringType: typeof(ImageButton),
				defaultValue: default(int),
				defaultBindingMode: BindingMode.OneWay);

		/// <summary>
		/// Accepts "n", "np", "h,v" or "l,t,r,b" as read by ParseThickness.
		/// </summary>
		public static readonly BindableProperty ImagePaddingProperty =
			BindableProperty.Create(propertyName: "ImagePadding",
				returnType: typeof(string),
				declaringType: typeof(ImageButton),
				defaultValue: string.Empty,
				defaultBindingMode: BindingMode.OneWay);

		public static readonly BindableProperty HasShadowProperty =
			BindableProperty.Create(propertyName: "HasShadow",
				returnType: typeof(bool),
				declaringType: typeof(ImageButton),
				defaultValue: false,
				defaultBindingMode: BindingMode.OneWay);

		public static readonly BindableProperty ShadowColorProperty =
			BindableProperty.Create(propertyName: "ShadowColor",
				returnType: typeof(Color),
				declaringType: typeof(ImageButton),
				defaultValue: Color.Black,
				defaultBindingMode: BindingMode.OneWay);

		public static readonly BindableProperty HasGlossProperty =
			BindableProperty.Create(propertyName: "HasGloss",
				returnType: typeof(bool),
				declaringType: typeof(ImageButton),
				defaultValue: false,
				defaultBindingMode: BindingMode.OneWay);

		public static readonly BindableProperty TextProperty =
			BindableProperty.Create(propertyName: "Text",
				returnType: typeof(string),
				declaringType: typeof(ImageButton),
				defaultValue: string.Empty,
				defaultBindingMode: BindingMode.OneWay);

		public static readonly BindableProperty TextColorProperty =
			BindableProperty.Create(propertyName: "TextColor",
				returnType: typeof(Color),
				declaringType: typeof(ImageButton),
				defaultValue: Color.Black,
				defaultBindingMode: BindingMode.OneWay);

		/// <summary>
		/// Kept as text, so named sizes such as the default "Medium" and plain numbers both pass
		/// through ConvertFontSize.
		/// </summary>
		public static readonly BindableProperty FontSizeProperty =
			BindableProperty.Create(propertyName: "FontSize",
				returnType: typeof(string),
				declaringType: typeof(ImageButton),
				defaultValue: "Medium",
				defaultBindingMode: BindingMode.OneWay);

		public static readonly BindableProperty FontAttributesProperty =
			BindableProperty.Create(propertyName: "FontAttributes",
				returnType: typeof(FontAttributes),
				declaringType: typeof(ImageButton),
				defaultValue: FontAttributes.None,
				defaultBindingMode: BindingMode.OneWay);

		public static readonly BindableProperty CommandProperty =
			BindableProperty.Create(propertyName: "Command",
				returnType: typeof(ICommand),
				declaringType: typeof(ImageButton),
				defaultValue: null,
				defaultBindingMode: BindingMode.OneWay);

		public static readonly BindableProperty CommandParameterProperty =
			BindableProperty.Create(propertyName: "CommandParameter",
				returnType: typeof(object),
				declaringType: typeof(ImageButton),
				defaultValue: null,
				defaultBindingMode: BindingMode.OneWay);

		public Color BackgroundColor
		{
			set { SetValue(BackgroundColorProperty, value); }
			get { return (Color)GetValue(BackgroundColorProperty); }
		}

		public string Image
		{
			set { SetValue(ImageProperty, value); }
			get { return (string)GetValue(ImageProperty); }
		}

		public bool InputTransparent
		{
			set { SetValue(InputTransparentProperty, value); }
			get { return (bool)GetValue(InputTransparentProperty); }
		}

		public int BorderRadius
		{
			set { SetValue(BorderRadiusProperty, value); }
			get { return (int)GetValue(BorderRadiusProperty); }
		}

		public string ImagePadding
		{
			set { SetValue(ImagePaddingProperty, value); }
			get { return (string)GetValue(ImagePaddingProperty); }
		}

		public bool HasShadow
		{
			set { SetValue(HasShadowProperty, value); }
			get { return (bool)GetValue(HasShadowProperty); }
		}

		public Color ShadowColor
		{
			set { SetValue(ShadowColorProperty, value); }
			get { return (Color)GetValue(ShadowColorProperty); }
		}

		public bool HasGloss
		{
			set { SetValue(HasGlossProperty, value); }
			get { return (bool)GetValue(HasGlossProperty); }
		}

		public string Text
		{
			set { SetValue(TextProperty, value); }
			get { return (string)GetValue(TextProperty); }
		}

		public Color TextColor
		{
			set { SetValue(TextColorProperty, value); }
			get { return (Color)GetValue(TextColorProperty); }
		}

		public string FontSize
		{
			set { SetValue(FontSizeProperty, value); }
			get { return (string)GetValue(FontSizeProperty); }
		}

		public FontAttributes FontAttributes
		{
			set { SetValue(FontAttributesProperty, value); }
			get { return (FontAttributes)GetValue(FontAttributesProperty); }
		}

		public ICommand Command
		{
			set { SetValue(CommandProperty, value); }
			get { return (ICommand)GetValue(CommandProperty); }
		}

		public object CommandParameter
		{
			set { SetValue(CommandParameterProperty, value); }
			get { return GetValue(CommandParameterProperty); }
		}

		public event EventHandler Clicked
		{
			add
			{
				viewButtonHit.Clicked += value;
				// The same handler goes on both buttons, so it fires whichever of them receives
				// the tap.
				buttonGloss.Clicked += value;
			}
			remove
			{
				viewButtonHit.Clicked -= value;
				buttonGloss.Clicked -= value;
			}
		}

		protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);

			// Names not listed fall through with no effect beyond the base call.
			switch (propertyName)
			{
				case "BackgroundColor":
					viewButtonHit.BackgroundColor = (Color)GetValue(BackgroundColorProperty);
					break;

				case "Image":
					image.Source = (string)GetValue(ImageProperty);
					break;

				case "InputTransparent":
					viewButtonHit.InputTransparent = (bool)GetValue(InputTransparentProperty);
					break;

				case "BorderRadius":
					// The radius goes to all three button layers so the hit area, shadow and gloss
					// keep the same outline.
					viewButtonHit.BorderRadius = (int)GetValue(BorderRadiusProperty);
					buttonShadow.BorderRadius = (int)GetValue(BorderRadiusProperty);
					buttonGloss.BorderRadius = (int)GetValue(BorderRadiusProperty);
					break;

				case "ImagePadding":
					// Stored first so later size changes parse the new text instead of the old
					// one.
					paddingString = GetValue(ImagePaddingProperty) as string;
					var thickness = ParseThickness(paddingString);
					contentView.Padding = thickness;
					break;

				case "HasShadow":
					buttonShadow.IsVisible = (bool)GetValue(HasShadowProperty);
					break;

				case "ShadowColor":
					buttonShadow.BackgroundColor = (Color)GetValue(ShadowColorProperty);
					break;

				case "HasGloss":
					buttonGloss.IsVisible = (bool)GetValue(HasGlossProperty);
					break;

				case "Text":
					viewButtonHit.Text = (string)GetValue(TextProperty);
					break;

				case "TextColor":
					viewButtonHit.TextColor = (Color)GetValue(TextColorProperty);
					break;

				case "FontSize":
					// The string value is turned into a double before it reaches the button.
					viewButtonHit.FontSize = ConvertFontSize(GetValue(FontSizeProperty));
					break;

				case "FontAttributes":
					viewButtonHit.FontAttributes = (FontAttributes)GetValue(FontAttributesProperty);
					break;

				case "Command":
					viewButtonHit.Command = (ICommand)GetValue(CommandProperty);
					break;

				case "CommandParameter":
					viewButtonHit.CommandParameter = GetValue(CommandParameterProperty);
					break;

				case "IsEnabled":
					// IsEnabledProperty is the inherited one, so enabling or disabling the whole
					// control also toggles the hit button.
					viewButtonHit.IsEnabled = (bool)GetValue(IsEnabledProperty);
					break;
			}
		}

		double ConvertFontSize(object size)
		{
			// The converter reads named sizes and numeric strings; the result is cast to double.
			return (double)fontSizeConverter.ConvertFromInvariantString(size as string);
		}

		void SetButtonPadding(Thickness thickness)
		{
			contentView.Padding = thickness;
		}

		/// <summary>
		/// A value that is not a string, or text that matches none of the four patterns, reaches
		/// the final throw.
		/// </summary>
		Thickness ParseThickness(object value)
		{
			if (value is string)
			{
				Match match;

				// Single number, e.g. "8" gives 8 on every side.
				if ((match = Regex.Match((string)value, @"^\s*(\d+)\s*$")).Success)
				{
					int padd = 0;

					// A digit run too large for int fails TryParse and falls through to the
					// exception.
					if (int.TryParse(match.Groups[1].Value, out padd))
						return new Thickness(padd);
				}

				else if ((match = Regex.Match((string)value, @"^\s*(\d+)p\s*$")).Success)
				{
					int padd = 0;

					if (int.TryParse(match.Groups[1].Value, out padd))
					{
						// The shorter side of contentView is the base for the "p" form.
						double padBase = Math.Min(contentView.Height, contentView.Width);

						// At 56 or less, including before the first layout, the padding collapses
						// to zero.
						if (padBase > 56)
						{
							// For "10p" with contentView 200 by 300: padBase 200, 10 * 200 / 160 =
							// 12.5, plus 0.5 is 13.0, truncated to 13 on every side.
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
					// Two numbers, e.g. "4,8": both groups must parse as int.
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
						// The first number is the left and right padding, the second the top and
						// bottom.
						return new Thickness(values[0], values[1]);
					}
				}

				else if ((match = Regex.Match((string)value, @"^\s*(\d+)\s*,\s*(\d+)\s*,\s*(\d+)\s*,\s*(\d+)\s*$")).Success)
				{
					bool success = true;
					// Four numbers, e.g. "1,2,3,4".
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
						// Order is left, top, right, bottom.
						return new Thickness(values[0], values[1], values[2], values[3]);
					}
				}
			}

			// Also reached when a pattern matched but a group overflowed int.
			throw new ArgumentException("Invalid format");
		}
	}
}
