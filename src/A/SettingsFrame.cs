/*
 * Builds a settings frame with three rows: a 38-unit title bar holding a header label and three
 * tappable icons, a 10-unit gap, and a content area. The content area holds a scroll view under a
 * hidden cover made of a grey overlay, a prompt, a line and a skip button. Callers put their
 * content into ScrollView, set Title, and toggle the cover with ShowIndicator or ShowCoverView,
 * which switch every cover view together and add or remove a spinning indicator. Icon taps and
 * skip-button clicks surface as the three public events, each raised through a Safe method with
 * this frame as sender. Phones get different font sizes and positions from other idioms.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IrasBasic;

namespace A
{
	internal sealed partial class SettingsFrame : Grid
	{

        /// <summary>
        /// Creates every view and wires every handler, so all fields are set once construction
        /// ends; the cover views start hidden and only the ShowIndicator setter reveals them.
        /// </summary>
        public SettingsFrame()
        {

            ColumnSpacing = 0;
            RowSpacing = 0;

            Padding = new Thickness(4, 4, 4, 4);

            BackgroundColor = IrasBasic.IrasColors.ProjectSettingsBackground;

            // Row 0 (38 units) holds the title bar, row 1 is a fixed 10-unit gap, and row 2 takes
            // all remaining height for the content layout added below.
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(38, GridUnitType.Absolute) });
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(10, GridUnitType.Absolute) });
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            // The indicator is not placed in any layout here; ShowIndicator adds it when shown and
            // removes it when hidden.
            indicator = new ActivityIndicator();
            indicator.Color = Color.Blue;

            scrollView = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
            };

            promptLabel = new Label
            {
                LineBreakMode = LineBreakMode.WordWrap,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
            promptLabel.TextColor = Color.Blue;
            // Phones use the smaller body font for the prompt, and other idioms use the header
            // font.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                promptLabel.FontSize = FormHelpers.MyFont.FontSize;
            }
            else
            {
                promptLabel.FontSize = FormHelpers.MyFontHeader.FontSize;
            }
            promptLabel.IsVisible = false;

            // Grey at alpha 0.5, laid over the scroll view so the content is dimmed while the
            // cover is shown.
            greyView = new BoxView
            {
                BackgroundColor = new Color(128.0/255, 128.0/255, 128.0/255, 0.5),
                IsVisible = false,
            };

            // Dark grey at alpha 241/255, about 94% opaque; it covers the title bar when shown.
            leftLine = new BoxView
            {
                BackgroundColor = new Color(64.0/255, 64.0/255, 64.0/255, 241.0/255),
                IsVisible = false,
            };
            topLine = new BoxView
            {
                BackgroundColor = Color.White,
                IsVisible = false,
            };

            // On phones the button gets the main font size and a 16-unit margin on every side;
            // other idioms keep the button's default font and margin.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                skipTheSettingsButton = new MyButton
                {
                    Text = "SkipTheSettings",
                    IsVisible = false,
                    BackgroundColor = IrasBasic.IrasColors.DarkBlue,
                    FontSize = FormHelpers.MyFontMain.FontSize,
                    Margin = new Thickness(16),
                };
            }
            else
            {
                skipTheSettingsButton = new MyButton
                {
                    Text = "SkipTheSettings",
                    IsVisible = false,
                    BackgroundColor = IrasBasic.IrasColors.DarkBlue,
                };
            }

            // Clicks pass through OnSkipTheSettingsButtonClicked to the
            // SkipTheSettingsButtonClicked event.
            skipTheSettingsButton.Clicked += OnSkipTheSettingsButtonClicked;



            // Children are added bottom to top: the scroll view first, then the grey overlay,
            // line, prompt and button, so the cover views draw over the content when visible.
            absoluteLayout = new AbsoluteLayout();

            if (Device.Idiom == TargetIdiom.Phone)
            {
                // With SizeProportional, x and y are absolute 0 and the 1 by 1 size means the full
                // width and height of the layout.
                absoluteLayout.Children.Add(
                    scrollView,
                    new Rectangle(0, 0, 1, 1),
                    AbsoluteLayoutFlags.SizeProportional
                    );
                absoluteLayout.Children.Add(
                    greyView,
                    new Rectangle(0, 0, 1, 1),
                    AbsoluteLayoutFlags.SizeProportional
                    );
                absoluteLayout.Children.Add(
                    topLine,
                    new Rectangle(0, 0, 1, 1),
                    AbsoluteLayoutFlags.SizeProportional
                    );

                // With AbsoluteLayoutFlags.All, x 0.5 centres the view horizontally and width 0.8
                // makes it 80% of the layout width; height 1 fills it.
                absoluteLayout.Children.Add(
                    promptLabel,
                    new Rectangle(0.5, 0, 0.8, 1),
                    AbsoluteLayoutFlags.All
                    );
                // The button takes the top 40% of the height at 80% width, centred, and sits over
                // the prompt label.
                absoluteLayout.Children.Add(
                    skipTheSettingsButton,
                    new Rectangle(0.5, 0, 0.8, 0.4),
                    AbsoluteLayoutFlags.All
                    );
            }
            else
            {
                // On other idioms the content is a centred column 90% wide, and the top line and
                // the button each take the top 10% of the height.
                absoluteLayout.Children.Add(
                    scrollView,
                    new Rectangle(0.5, 0, 0.9, 1),
                    AbsoluteLayoutFlags.All
                    );
                absoluteLayout.Children.Add(
                    greyView,
                    new Rectangle(0, 0, 1, 1),
                    AbsoluteLayoutFlags.All
                    );
                absoluteLayout.Children.Add(
                    topLine,
                    new Rectangle(0.5, 0, 0.9, 0.1),
                    AbsoluteLayoutFlags.All
                    );

                absoluteLayout.Children.Add(
                    promptLabel,
                    new Rectangle(0.5, 0, 0.9, 1),
                    AbsoluteLayoutFlags.All
                    );
                absoluteLayout.Children.Add(
                    skipTheSettingsButton,
                    new Rectangle(0.5, 0, 0.9, 0.1),
                    AbsoluteLayoutFlags.All
                    );
            }



            // Column 0, row 2: the content area below the title bar and the gap.
            Children.Add(absoluteLayout, 0, 2);


            // Four equal star columns: the title label in column 0 and one icon in each of columns
            // 1 to 3.
            var titleGrid = new Grid
            {
                ColumnSpacing = 10.0,
                RowSpacing = 10.0
            };
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            titleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var titleLayout = new AbsoluteLayout();
            titleLayout.Children.Add(
                titleGrid,
                new Rectangle(0, 0, 1, 1),
                AbsoluteLayoutFlags.All
                );
            // leftLine overlays the whole title grid at full size, so when the cover is shown it
            // dims the title bar as well.
            titleLayout.Children.Add(
                leftLine,
                new Rectangle(0, 0, 1, 1),
                AbsoluteLayoutFlags.SizeProportional
                );

            // The label's background matches the frame background, so it blends into the title
            // bar.
            titleLabel = new Label
            {
                BackgroundColor = IrasBasic.IrasColors.ProjectSettingsBackground,
                FontFamily = FormHelpers.MyFontHeader.FontFamily,
                FontSize = FormHelpers.MyFontHeader.FontSize,
                TextColor = IrasBasic.UniColor.RGB(56, 56, 56),
                StyleId = "CloseThisPage",
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
            };

            titleGrid.Children.Add(titleLabel, 0, 0);

		    // FormHelpers builds a fresh Image on each get, so each frame gets its own icons.
		    var screenLockImg = FormHelpers.MyValuesImage;
		    var taskBarImg = FormHelpers.HistoryImage;
		    var closeImg = FormHelpers.DiaryImage;

		    // Each single tap runs a Command that forwards to the matching Safe raiser.
		    screenLockImg.GestureRecognizers.Add(new TapGestureRecognizer
		    {
		        NumberOfTapsRequired = 1,
		        Command = new Command(ExecuteScreenLockImage)
		    });

		    taskBarImg.GestureRecognizers.Add(new TapGestureRecognizer
		    {
		        NumberOfTapsRequired = 1,
		        Command = new Command(ExecuteTaskBarImage)
		    });

		    // Tapping this image raises SkipTheSettingsButtonClicked, the same event as the skip
		    // button.
		    closeImg.GestureRecognizers.Add(new TapGestureRecognizer
		    {
		        NumberOfTapsRequired = 1,
		        Command = new Command(ExecuteClose)
		    });

		    titleGrid.Children.Add(screenLockImg, 1, 0);
		    titleGrid.Children.Add(taskBarImg, 2, 0);
		    titleGrid.Children.Add(closeImg, 3, 0);
		    // Placed in row 0 of the frame, the fixed 38-unit title row.
		    Children.Add(titleLayout, 0, 0);
		}

	    /// <summary>
	    /// Raised with this frame as sender and EventArgs.Empty when the icon in column 1 is
	    /// tapped.
	    /// </summary>
	    public event EventHandler ScreenLockImageClicked;

        public event EventHandler TaskBarImageClicked;

        /// <summary>
        /// Raised both by the skip button and by the icon in column 3.
        /// </summary>
        public event EventHandler SkipTheSettingsButtonClicked;



        /// <summary>
        /// Reads and writes the title label's text directly; no separate copy is kept.
        /// </summary>
        public string Title
        {
            get { return titleLabel.Text; }
            set { titleLabel.Text = value; }
        }


        /// <summary>
        /// Exposes the inner scroll view so callers can set its Content; it stays the bottom child
        /// of the content layout.
        /// </summary>
        public Xamarin.Forms.ScrollView ScrollView
        {
            get { return scrollView; }
        }


        /// <summary>
        /// The getter reports only the indicator's visibility, which the setter keeps equal to the
        /// visibility of every cover view.
        /// </summary>
        public bool ShowIndicator
        {
            get { return indicator.IsVisible; }
            set
            {
                // IsRunning follows IsVisible, so the spinner animates only while it is shown.
                indicator.IsVisible = value;
                indicator.IsRunning = value;

                greyView.IsVisible = value;
                leftLine.IsVisible = value;
                promptLabel.IsVisible = value;
                topLine.IsVisible = value;
                skipTheSettingsButton.IsVisible = value;

                // Adding the indicator last puts it above the cover views, centred horizontally at
                // the top with 20% of the width and height.
                if (value)
                    absoluteLayout.Children.Add(
                        indicator,
                        new Rectangle(0.5, 0, 0.2, 0.2),
                        AbsoluteLayoutFlags.All
                        );
                else
                    absoluteLayout.Children.Remove(indicator);
            }
        }

        /// <summary>
        /// Toggles the cover and then sets the prompt text; the text is replaced even when show is
        /// false.
        /// </summary>
        public void ShowCoverView(bool show, string prompt)
        {
            ShowIndicator = show;
            promptLabel.Text = prompt;
        }

        /// <summary>
        /// Forwards button clicks to the shared raiser, discarding the sender and arguments.
        /// </summary>
        void OnSkipTheSettingsButtonClicked(Object sender, EventArgs e)
        {
            SafeOnSkipTheSettingsButtonClicked();
        }

        /// <summary>
        /// Copies the delegate to a local before the null check, so an unsubscribe between the
        /// check and the call cannot leave it null; with no subscribers nothing happens.
        /// </summary>
        void SafeOnScreenLockImageClicked()
        {
            var handler = ScreenLockImageClicked;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        void SafeOnTaskBarImageClicked()
        {
            var handler = TaskBarImageClicked;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        void SafeOnSkipTheSettingsButtonClicked()
        {
            var handler = SkipTheSettingsButtonClicked;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        void ExecuteScreenLockImage()
        {
            SafeOnScreenLockImageClicked();
        }

        void ExecuteTaskBarImage()
        {
            SafeOnTaskBarImageClicked();
        }

        /// <summary>
        /// Forwards to the skip raiser, so subscribers cannot tell this tap from a skip-button
        /// click.
        /// </summary>
        void ExecuteClose()
        {
            SafeOnSkipTheSettingsButtonClicked();
        }
    }
}
