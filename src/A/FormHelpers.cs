/*
 * Static helpers for building a form. The image properties return a new Image whose source depends
 * on the running platform. The font properties pick a family and size for each platform and device
 * idiom. The Add… methods place views into one row of the caller's Grid. The two-part row helpers
 * put a caption in column 0 and a control in column 1. They hand the new control back through a
 * ref parameter or return value so the caller can read it or attach handlers. No helper adds
 * RowDefinitions, so the caller chooses and advances gridStart.
 */
using System;
using Xamarin.Forms;
namespace A
{
	sealed class FormHelpers
	{
		/// <summary>
		/// Each read builds a new Image. Android loads the picture by file name, and iOS loads it
		/// from an embedded resource whose name carries the A. prefix. On any other platform Source
		/// stays unset, so only the background colour shows.
		/// </summary>
		public static Image MyValuesImage
		{
			get
			{
				Image image = new Image { BackgroundColor = IrasBasic.IrasColors.ProjectSettingsBackground };
				switch (Device.RuntimePlatform)
				{
					case Device.Android:
						image.Source = ImageSource.FromFile("iras.png");
						break;
					case Device.iOS:
						image.Source = ImageSource.FromResource("A.iras.png");
						break;
				}
				return image;
			}
		}
		/// <summary>
		/// Same platform switch as MyValuesImage, for the history picture.
		/// </summary>
		public static Image HistoryImage
		{
			get
			{
				Image image = new Image { BackgroundColor = IrasBasic.IrasColors.ProjectSettingsBackground };
				switch (Device.RuntimePlatform)
				{
					case Device.Android:
						image.Source = ImageSource.FromFile("history.png");
						break;
					case Device.iOS:
						image.Source = ImageSource.FromResource("A.history.png");
						break;
				}
				return image;
			}
		}

		/// <summary>
		/// Same platform switch as MyValuesImage, for the diary picture.
		/// </summary>
		public static Image DiaryImage
		{
			get
			{
				Image image = new Image { BackgroundColor = IrasBasic.IrasColors.ProjectSettingsBackground };
				switch (Device.RuntimePlatform)
				{
					case Device.Android:
						image.Source = ImageSource.FromFile("diary.png");
						break;
					case Device.iOS:
						image.Source = ImageSource.FromResource("A.diary.png");
						break;
				}
				return image;
			}
		}

		/// <summary>
		/// Sizes come from the platform's named sizes as measured for a Label. Android uses Droid
		/// Sans Mono at Small. iOS uses Arial at Small on phones and at one and a half times Small
		/// on other idioms, so a Small of 14 gives 21 on a tablet. UWP passes NamedSize.Small
		/// directly, and other platforms get Arial at Small.
		/// </summary>
		public static Xamarin.Forms.Font MyFont
		{
			get
			{
				Double temp1 = Device.GetNamedSize(NamedSize.Medium, new Label());
				Double temp = Device.GetNamedSize(NamedSize.Small, new Label());
				switch (Device.RuntimePlatform)
				{
					case Device.Android:
						return Xamarin.Forms.Font.OfSize("Droid Sans Mono", temp);
					case Device.iOS:
	                    if ((Device.Idiom == TargetIdiom.Phone)) {
	                        return Xamarin.Forms.Font.OfSize("Arial", temp*1);
	                    }
	                    else { 
							return Xamarin.Forms.Font.OfSize("Arial", temp*1.5);
						}
					case Device.UWP:
						return Xamarin.Forms.Font.OfSize("Segoe UI", NamedSize.Small);
					default:
						return Xamarin.Forms.Font.OfSize("Arial", temp);

				}
			}

		}

		/// <summary>
		/// Every branch uses the Large named size: Droid Sans Mono on Android, Segoe UI on UWP and
		/// Arial elsewhere. Both iOS idioms get the same size.
		/// </summary>
		public static Xamarin.Forms.Font MyFontHeader
		{
			get
			{
				Double temp = Device.GetNamedSize(NamedSize.Large, new Label());
				Double temp1 = Device.GetNamedSize(NamedSize.Large, new Label());
				switch (Device.RuntimePlatform)
				{
					case Device.Android:
						return Xamarin.Forms.Font.OfSize("Droid Sans Mono", temp1);
					case Device.iOS:
						if ((Device.Idiom == TargetIdiom.Phone))
						{
							return Xamarin.Forms.Font.OfSize("Arial", temp);
						}
						else
						{
							return Xamarin.Forms.Font.OfSize("Arial", temp);
						}
					case Device.UWP:
						return Xamarin.Forms.Font.OfSize("Segoe UI", NamedSize.Large);
					default:
						return Xamarin.Forms.Font.OfSize("Arial", temp);

				}
			}


		}
		/// <summary>
		/// Android uses the Micro size. iOS phones get nine tenths of Large, so a Large of 22
		/// becomes 19.8. Other iOS idioms and unlisted platforms get Large, and UWP passes
		/// NamedSize.Large.
		/// </summary>
		public static Xamarin.Forms.Font MyFontMain
		{
			get
			{
				Double temp = Device.GetNamedSize(NamedSize.Large, new Label());
				Double temp1 = Device.GetNamedSize(NamedSize.Micro, new Label());
				switch (Device.RuntimePlatform)
				{
					case Device.Android:
						return Xamarin.Forms.Font.OfSize("Droid Sans Mono", temp1);
					case Device.iOS:

						if ((Device.Idiom == TargetIdiom.Phone))
						{
							return Xamarin.Forms.Font.OfSize("Arial", temp *0.9);
						}
						else
						{
							return Xamarin.Forms.Font.OfSize("Arial", temp);
						}
					case Device.UWP:
						return Xamarin.Forms.Font.OfSize("Segoe UI", NamedSize.Large);
	                 
					default:
						return Xamarin.Forms.Font.OfSize("Arial", temp);
				}
			}

		}



		/// <summary>
		/// The Switch is created here and returned through mySwitch, replacing whatever the
		/// caller's variable held. Its StyleId is set to switchName.
		/// </summary>
		public static void AddHorizontalSwithcLine(Grid grid, String labelText, Xamarin.Forms.Font MyFont,
			Xamarin.Forms.Color textFontColor, ref Xamarin.Forms.Switch mySwitch,string switchName, int gridStart)
		{
			grid.Children.Add(new Label {
					Text = labelText,
					FontFamily = MyFont.FontFamily,
					FontSize = MyFont.FontSize,
					TextColor = textFontColor,
					HorizontalOptions = LayoutOptions.StartAndExpand,
					VerticalOptions = LayoutOptions.CenterAndExpand}, 0, gridStart);
			mySwitch = new Xamarin.Forms.Switch { HorizontalOptions = LayoutOptions.StartAndExpand,VerticalOptions = LayoutOptions.CenterAndExpand, StyleId=switchName};
			grid.Children.Add(mySwitch, 1, gridStart);
		}

		/// <summary>
		/// The result label starts empty and comes back through ResultLable, so the caller can fill
		/// it in later.
		/// </summary>
		public static void AddHorizontalLable(Grid grid, String labelText, Xamarin.Forms.Font MyFont,
			Xamarin.Forms.Color textFontColor, ref Xamarin.Forms.Label ResultLable, int gridStart)


		{
			grid.Children.Add(new Label { Text = labelText , FontFamily=MyFont.FontFamily, FontSize=MyFont.FontSize, TextColor = textFontColor}, 0, gridStart);
			ResultLable =new Label { Text = "" , FontFamily=MyFont.FontFamily, FontSize=MyFont.FontSize, TextColor = textFontColor};
			grid.Children.Add(ResultLable, 1, gridStart);		
		}

		/// <summary>
		/// A single label spanning both columns, for text that needs the full row.
		/// </summary>
		public static void AddLable(Grid grid, String labelText, Xamarin.Forms.Font MyFont,
			Xamarin.Forms.Color textFontColor, int gridStart)
		{
			var Lable = new Label { Text = labelText , FontFamily=MyFont.FontFamily, FontSize=MyFont.FontSize, TextColor = textFontColor};
			grid.Children.Add(Lable,0,gridStart);
			Xamarin.Forms.Grid.SetColumnSpan(Lable,2);
		}

		/// <summary>
		/// Column 1 holds a nested Grid, so the result label (inner column 0) and the button (inner
		/// column 1) share one outer cell. Both views are returned through ref parameters.
		/// </summary>
		public static void AddHorizontalLableAndButton(Grid grid, String labelText, 
			Xamarin.Forms.Font MyFont, Xamarin.Forms.Color textFontColor,  
			ref Xamarin.Forms.Label result,
			ref Xamarin.Forms.Button copyButton,
			string buttonText,
			int gridStart)
		{
			grid.Children.Add(new Label {
					Text = labelText,
					FontFamily = MyFont.FontFamily,
					FontSize = MyFont.FontSize,
					TextColor = textFontColor,
					HorizontalOptions = LayoutOptions.StartAndExpand,
					VerticalOptions = LayoutOptions.CenterAndExpand}, 0, gridStart);

			Grid g = new Grid();
			result = new Label {
				Text = "",
				FontFamily = MyFont.FontFamily,
				FontSize = MyFont.FontSize,
				TextColor = textFontColor,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			g.Children.Add(result, 0, 0);
			copyButton = new Button { 
				HorizontalOptions = LayoutOptions.FillAndExpand, 
				VerticalOptions = LayoutOptions.CenterAndExpand,
				TextColor = new Color (0.0, 0.0, 0.0),
				Text = buttonText,
				BackgroundColor = IrasBasic.IrasColors.DarkBlue
			};
			g.Children.Add (copyButton, 1, 0);
			grid.Children.Add (g, 1, gridStart);

		}

		/// <summary>
		/// The entry fills column 1 and masks its text when IsPassword is true. It gets the text
		/// colour but not the font.
		/// </summary>
		public static void AddHorizontalMyEntry(Grid grid, String labelText, Xamarin.Forms.Font MyFont,
			Xamarin.Forms.Color textFontColor, ref IrasBasic.MyEntry entry, string entryStyleId, bool IsPassword, int gridStart)
		{
			grid.Children.Add(new Label { Text = labelText, FontFamily = MyFont.FontFamily, FontSize = MyFont.FontSize, TextColor = textFontColor,
				HorizontalOptions = LayoutOptions.StartAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand}, 0, gridStart);
            entry = new IrasBasic.MyEntry { TextColor = textFontColor, BackgroundColor = IrasBasic.IrasColors.TextBoxBackground, IsPassword=IsPassword, StyleId= entryStyleId, 
				HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand};
			grid.Children.Add(entry, 1, gridStart);
		}

		/// <summary>
		/// Here the style id comes before the font in the parameter list. The editor gets a fixed
		/// width request of 400 and no font or text colour.
		/// </summary>
		public static void AddHorizontalMyEditor(Grid grid, String labelText, String editorStyleId, Xamarin.Forms.Font MyFont,
			Xamarin.Forms.Color textFontColor, ref IrasBasic.MyEditor editor, int gridStart)
		{
			grid.Children.Add(new Label { Text = labelText, FontFamily = MyFont.FontFamily, FontSize = MyFont.FontSize, TextColor = textFontColor}, 0, gridStart);
            editor = new IrasBasic.MyEditor {  WidthRequest=400, BackgroundColor = IrasBasic.IrasColors.TextBoxBackground, StyleId= editorStyleId};
			grid.Children.Add(editor, 1, gridStart);

		}

		/// <summary>
		/// The button spans both columns and is returned so the caller can attach its handler. It
		/// receives the whole Font value.
		/// </summary>
		public static Xamarin.Forms.Button AddHorizontalButton(Grid grid, String buttonText, String buttonStyleid, Xamarin.Forms.Font font, int gridStart)
		{
			Xamarin.Forms.Button button = new Xamarin.Forms.Button { Text = buttonText, Font = font,
				TextColor = new Color(0.0, 0.0, 0.0),
				BackgroundColor = IrasBasic.IrasColors.DarkBlue,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				StyleId = buttonStyleid,
			};
			grid.Children.Add(button, 0, gridStart);
			Xamarin.Forms.Grid.SetColumnSpan(button,2);
			return button;
		}

		/// <summary>
		/// Overload that spans both columns.
		/// </summary>
		public static void AddHorizontalSeperator(Grid grid, Int32 gridStart)
		{
			AddHorizontalSeperator(grid, gridStart, true);
		}

		/// <summary>
		/// Draws a line one unit high in column 0. When spanColumns is false it covers only that
		/// column.
		/// </summary>
		public static void AddHorizontalSeperator(Grid grid, Int32 gridStart, Boolean spanColumns)
		{
			var MyLine = new BoxView
			{
				Color = IrasBasic.IrasColors.Seperator,
				HeightRequest = 1
			};
			grid.Children.Add(MyLine, 0, gridStart);
			if (spanColumns)
			{
				Xamarin.Forms.Grid.SetColumnSpan(MyLine, 2);
			}
		}
	}
}
