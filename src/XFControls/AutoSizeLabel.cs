/*
 * Wraps a Label in a ContentView and estimates a font size at which the text fits inside the
 * view's own bounds. Changes to Text or LineCount, made through their setters, and every
 * SizeChanged event run SetFontSize. It derives the estimate from the view's size and padding, the
 * longest word and the line count, then stores it in PreferredFontSize. That setter registers the
 * control with AutoFontSizeView on first use and hands it each estimate. The font size actually
 * shown lives on the inner label and is read and written through FontSize, while the remaining
 * bindable properties are copied onto that label by OnPropertyChanged.
 */
using System;
using System.Linq;
using Xamarin.Forms;

namespace XFControls
{
    public class AutoSizeLabel : ContentView, IAutoFontSizeControl
    {
        /// <summary>
        /// Assigning through the Text property also reruns SetFontSize; a value set only through
        /// SetValue is copied to the label by OnPropertyChanged but the estimate waits for the next
        /// SizeChanged.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create (
                propertyName: nameof(Text),
                returnType: typeof (string), 
                declaringType: typeof (AutoSizeLabel),
                defaultValue: string.Empty,
                defaultBindingMode: BindingMode.OneTime);

        /// <summary>
        /// Zero or less makes SetFontSize count one line per word.
        /// </summary>
        public static readonly BindableProperty LineCountProperty =
            BindableProperty.Create(
                propertyName: nameof(LineCount),
                returnType: typeof(int), 
                declaringType: typeof(AutoSizeLabel),
                defaultValue: 0,
                defaultBindingMode: BindingMode.OneTime);

        public static readonly BindableProperty TextColorProperty = 
            BindableProperty.Create(
                propertyName: nameof(TextColor),
                returnType: typeof(Color),
                declaringType: typeof(AutoSizeLabel),
                defaultValue: Color.Black,
                defaultBindingMode: BindingMode.OneTime);

        public static readonly BindableProperty VerticalOptionsProperty = 
            BindableProperty.Create(
                propertyName: nameof(VerticalOptions),
                returnType: typeof(LayoutOptions),
                declaringType: typeof(AutoSizeLabel),
                defaultValue: LayoutOptions.Start);

        public static readonly BindableProperty HorizontalOptionsProperty = 
            BindableProperty.Create(
                propertyName: nameof(HorizontalOptions),
                returnType: typeof(LayoutOptions),    
                declaringType: typeof(AutoSizeLabel),
                defaultValue: LayoutOptions.Start);

        /// <summary>
        /// The default Style is built once in this static field, so every instance shares that same
        /// object as its default.
        /// </summary>
        public static readonly BindableProperty StyleProperty = 
            BindableProperty.Create(
                propertyName: nameof(Style),
                returnType: typeof(Style),     
                declaringType: typeof(AutoSizeLabel),
                defaultValue: new Style(typeof(Label)));

        public static readonly BindableProperty FontProperty = 
            BindableProperty.Create(
                propertyName: nameof(Font),
                returnType: typeof(Font),
                declaringType: typeof(AutoSizeLabel),
                defaultValue: default(Font));

        public static readonly BindableProperty ProportionalPaddingProperty = 
            BindableProperty.Create(
                propertyName: nameof(ProportionalPadding),    
                returnType: typeof(string),
                declaringType: typeof(AutoSizeLabel),
                defaultValue: String.Empty);

        public static readonly BindableProperty VerticalTextAlignmentProperty = 
            BindableProperty.Create(
                propertyName: nameof(VerticalTextAlignment),
                returnType: typeof(TextAlignment), 
                declaringType: typeof(AutoSizeLabel),
                defaultValue: TextAlignment.Start);

        public static readonly BindableProperty HorizontalTextAlignmentProperty = 
            BindableProperty.Create(
                propertyName: nameof(HorizontalTextAlignment),
                returnType: typeof(TextAlignment),
                declaringType: typeof(AutoSizeLabel),
                defaultValue: TextAlignment.Start);

        /// <summary>
        /// Gives direct access to the inner label; changes made on it skip the bindable properties
        /// of this view.
        /// </summary>
        public static implicit operator Label (AutoSizeLabel asl)
        {
            return asl.label;
        }

        #region Fields
        Label label;
        /// <summary>
        /// Null until SetPreferredFontSize first registers this control; if registration returns
        /// null it stays null and is tried again with the next estimate.
        /// </summary>
        AutoFontSizeView autoSize;
        ProportionalPadding propPad;
        string autoSizeGroup;
        double preferredFontSize;
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the name of the group of Labels that will share their FontSize.
        /// </summary>
        /// <value>The name of the auto size group.</value>
        public string AutoSizeGroup
        {
            get { return autoSizeGroup; }
            set { autoSizeGroup = value; }
        }

        /// <summary>
        /// Gets the preferred size of the control based on its SizeRequest.
        /// </summary>
        /// <value>The preferred size.</value>
        public double PreferredFontSize 
        {
            get { return preferredFontSize; }
            // Pushes the estimate to AutoFontSizeView on every assignment, including when it did
            // not change.
            private set {
                if (preferredFontSize != value) {
                    preferredFontSize = value;
                }
                SetPreferredFontSize ();
            }
        }

        /// <summary>
        /// Reads and writes the inner label directly; nothing in this class copies
        /// PreferredFontSize into it.
        /// </summary>
        public double FontSize {
            get { return label.FontSize; } 
            set { label.FontSize = value; } 
        }

        /// <summary>
        /// Hands the view's own Parent to callers that see the control only through
        /// IAutoFontSizeControl.
        /// </summary>
        Element IAutoFontSizeControl.Parent {
            get { return this.Parent; }
        }

        public string Text {
            get { return (string)GetValue (TextProperty); }
            set {
                SetValue (TextProperty, value);
                SetFontSize(this);
            }
        }

        public int LineCount {
            get { return (int)GetValue (LineCountProperty); }
            set {
                SetValue (LineCountProperty, value);
                SetFontSize (this);
            }
        }

        public Color TextColor {
            get { return (Color)GetValue (TextColorProperty); }
            set { SetValue (TextColorProperty, value); }
        }

        /// <summary>
        /// Hides View.VerticalOptions: this value positions the inner label, while the constructor
        /// makes the container itself fill its slot through base.VerticalOptions.
        /// </summary>
        public LayoutOptions VerticalOptions {
            get { return (LayoutOptions)GetValue (VerticalOptionsProperty); }
            set { SetValue (VerticalOptionsProperty, value); }
        }

        public new LayoutOptions HorizontalOptions {
            get { return (LayoutOptions)GetValue (HorizontalOptionsProperty); }
            set { SetValue (HorizontalOptionsProperty, value); }
        }

        public new Style Style {
            get { return (Style)GetValue (StyleProperty); }
            set { SetValue (StyleProperty, value); }
        }

        public Font Font {
            get { return (Font)GetValue (FontProperty); }
            set { SetValue (FontProperty, value); }
        }

        public string ProportionalPadding {
            get { return (string)GetValue (ProportionalPaddingProperty); }
            set { SetValue (ProportionalPaddingProperty, value); }
        }

        public TextAlignment VerticalTextAlignment {
            get { return (TextAlignment)GetValue (VerticalTextAlignmentProperty); }
            set { SetValue (VerticalTextAlignmentProperty, value); }
        }

        public TextAlignment HorizontalTextAlignment {
            get { return (TextAlignment)GetValue (HorizontalTextAlignmentProperty); }
            set { SetValue (HorizontalTextAlignmentProperty, value); }
        }
        #endregion

        #region Constructors
        public AutoSizeLabel ()
        {
            autoSizeGroup = String.Empty;

            Padding = new Thickness (5);

            // The container fills its slot; its own VerticalOptions and HorizontalOptions are
            // forwarded to the inner label instead.
            base.VerticalOptions = LayoutOptions.Fill;
            base.HorizontalOptions = LayoutOptions.Fill;
            BackgroundColor = Color.Transparent;

            // These run before label exists, which holds only because LineCount has no forwarding
            // case and Text and TextColor get values equal to their defaults. Each setter that
            // reruns SetFontSize finds empty text and passes an estimate of 0 to
            // SetPreferredFontSize.
            LineCount = 1;
            Text = string.Empty;
            TextColor = Color.Black;

            label = new Label {
                TextColor = Color.Black
            };

            // Created after Padding is set, since it is handed this view.
            propPad = new ProportionalPadding (this, "13p"); // 0.08 of the smaller side, in the 1/160 units of "Np"
            // Every later size change recomputes the estimate against the new bounds.
            this.SizeChanged += HandleSizeChanged;

            Content = label;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Sets the preferred size of the font size.
        /// </summary>
        void SetPreferredFontSize ()
        {
            // Registration is lazy, so the first estimate, even one of 0 from the constructor,
            // triggers it.
            if (autoSize == null)
                autoSize = AutoFontSizeView.AddControlToAutoSizeView (this);
                
            if (autoSize != null)
                autoSize.UpdatePreferredSize (this);
        }

        void HandleSizeChanged (object sender, EventArgs e)
        {
            // The handler is attached only to this view, so sender is this AutoSizeLabel.
            var parent = sender as View;
            SetFontSize (parent);
        }

        void SetFontSize (View parent)
        {
            double padding = 0d;
            // Fallback padding of 5 on each side, used only when parent is not a ContentView.
            double pad = 5;
            Thickness pt = new Thickness (pad);

            string text = Text;
            double fontSize = 0;
            if (!string.IsNullOrEmpty (text)) {
                int textLen = text.Length;
                // Text of 3 characters or fewer, text of separators only, or a parent of 10 units
                // or less in either dimension, leaves fontSize at 0.
                if (textLen > 3 && text.Trim (' ', '-', '/').Length > 0 && parent != null
                    && parent.Width > 10 && parent.Height > 10) {
                    // Both callers pass this view, an AutoSizeLabel, so its current Padding is
                    // subtracted.
                    if (parent is ContentView) {
                        pt = (parent as ContentView).Padding;
                    }
                    double AveCharHeight = Device.OnPlatform<double>(
                        iOS: 16,
                        Android: 17,
                        WinPhone: 18);
                    // Runs of separators produce no empty entries.
                    string[] words = text.Split (new char[3] {' ', '-', '/'},
                                        System.StringSplitOptions.RemoveEmptyEntries);
                    // On ties the first word of the longest length is used.
                    int longestLength = words.Max(word => word.Length);
                    string longestWord = words.Where(w => w.Length == longestLength).FirstOrDefault();
                    int numCap = longestWord.Count(c => char.IsUpper(c) || char.IsDigit(c));
                    int numLow = longestWord.Count(c => char.IsLower(c));
                    int numPun = longestWord.Count(c => char.IsPunctuation(c));
                    // Example: longest word "Hello" has 1 capital and 4 lowercase letters, so
                    // aveCharWidth = (0.721 + 4 × 0.557) / 5 = 0.5898.
                    double aveCharWidth = (((double)numCap * 0.721d) + ((double)numLow * 0.557d)
                                         + ((double)numPun * 0.277d)) / ((double)numCap + (double)numLow + (double)numPun);
                    // Example: LineCount 0 with "Hello World" counts 2 lines.
                    int lineCount = (LineCount <= 0) ? words.Length : LineCount;
                    // Example on iOS, 200 × 200 view, padding 5 each side, LineCount 1: (200 − 10)
                    // / 16 = 11.875, minus 2 gives 9.875.
                    double calcHeight = (parent.Height - pt.VerticalThickness) 
                                      / (lineCount * AveCharHeight);
                    padding = 2d;
                    calcHeight -= padding;
                    // Same example: (200 − 10) / (5 × 0.5898) ≈ 64.43, minus 2 gives about 62.43.
                    double calcWidth = (parent.Width - pt.HorizontalThickness)
                                       / (longestLength * aveCharWidth);
                    padding = 2;
                    calcWidth -= padding;
                    // The tighter dimension wins: 9.875 here, which becomes 5.875 after the final
                    // 4 is subtracted.
                    double fontReq = Math.Min (calcHeight, calcWidth);

                    fontSize = fontReq;                                       
                    padding = 4;
                    // A parent too small for the padding gives 0, not a negative size.
                    fontSize = Math.Max (0, fontSize - padding);
                }
            }
            // Every path, including the early exits that keep 0, ends by assigning the estimate.
            PreferredFontSize = fontSize;
        }

        /// <summary>
        /// Only the properties listed below are forwarded to the inner label, and LineCount,
        /// AutoSizeGroup and FontSize are not among them.
        /// </summary>
        protected override void OnPropertyChanged ([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged (propertyName);
            switch (propertyName) {
            case nameof(VerticalOptions):
                label.VerticalOptions = this.VerticalOptions;
                break;
            case nameof(HorizontalOptions):
                label.HorizontalOptions = this.HorizontalOptions;
                break;
            case nameof(TextColor):
                label.TextColor = TextColor;
                break;
            case nameof(Text):
                label.Text = Text;
                break;
            case nameof(Style):
                label.Style = Style;
                break;
            case nameof(ProportionalPadding):
                // The raw stored value is handed over, and ProportionalPadding interprets it.
                propPad.ValueChanged (GetValue (ProportionalPaddingProperty));
                break;
            case nameof(Font):
                label.Font = Font;
                break;
            case nameof(VerticalTextAlignment):
                label.VerticalTextAlignment = VerticalTextAlignment;
                break;
            case nameof(HorizontalTextAlignment):
                label.HorizontalTextAlignment = HorizontalTextAlignment;
                break;
            } 
        }
        #endregion
    }
}
