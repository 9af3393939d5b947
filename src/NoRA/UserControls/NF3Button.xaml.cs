/*
 * A composite button that copies its own bindable properties onto inner controls: ButtonFrame, the
 * image button and ButtonLabel. Values set on NF3Button reach those children only through
 * OnPropertyChanged, which reads each stored value and assigns it to the matching child. Each
 * click on the inner image button plays a short scale pulse on the frame. Each resize recomputes
 * BorderRadius so that the frame's corners round to half its shorter side.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;
using XFControls;
using ImageButton = XFControls.ImageButton;

namespace NoRA.UserControls
{
    public partial class NF3Button
    {
        #region Public static fields

        /// <summary>
        /// These values reach the children only when they change. A property left at its default
        /// here never raises OnPropertyChanged, so the inner controls keep whatever the XAML gives
        /// them until a value is set.
        /// </summary>
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(NF3Button), Color.White);
        public static readonly BindableProperty ImageProperty = BindableProperty.Create(nameof(Image), typeof(string), typeof(NF3Button), default(string));
        public static readonly BindableProperty InputTransparentProperty = BindableProperty.Create(nameof(InputTransparent), typeof(bool), typeof(NF3Button), false);
        public static readonly BindableProperty BorderRadiusProperty = BindableProperty.Create(nameof(BorderRadius), typeof(int), typeof(NF3Button), 0);
        public static readonly BindableProperty ImagePaddingProperty = BindableProperty.Create(nameof(ImagePadding), typeof(string), typeof(NF3Button), string.Empty);
        public static readonly BindableProperty HasShadowProperty = BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(NF3Button), true);
        public static readonly BindableProperty ShadowColorProperty = BindableProperty.Create(nameof(ShadowColor), typeof(Color), typeof(NF3Button), Color.Black);
        public static readonly BindableProperty HasGlossProperty = BindableProperty.Create(nameof(HasGloss), typeof(bool), typeof(ImageButton), true);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(NF3Button), LayoutOptions.Center);
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(NF3Button), string.Empty);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(NF3Button), default(string));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(NF3Button), default(string));
        #endregion

        #region Private fields

        /// <summary>
        /// Rebuilt on every click; the field just holds the most recent instance.
        /// </summary>
        private Animation _pulseAnimation;
        #endregion

        #region Public properties

        public Color BackgroundColor
        {
            get => (Color)GetValue(BackgroundColorProperty);
            set => SetValue(BackgroundColorProperty, value);
        }

        public string Image
        {
            get => (string)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        public bool InputTransparent
        {
            get => (bool)GetValue(InputTransparentProperty);
            set => SetValue(InputTransparentProperty, value);
        }

        public int BorderRadius
        {
            get => (int)GetValue(BorderRadiusProperty);
            set => SetValue(BorderRadiusProperty, value);
        }

        public string ImagePadding
        {
            get => (string)GetValue(ImagePaddingProperty);
            set => SetValue(ImagePaddingProperty, value);
        }

        public bool HasShadow
        {
            get => (bool)GetValue(HasShadowProperty);
            set => SetValue(HasShadowProperty, value);
        }

        public Color ShadowColor
        {
            get => (Color)GetValue(ShadowColorProperty);
            set => SetValue(ShadowColorProperty, value);
        }

        public bool HasGloss
        {
            get => (bool)GetValue(HasGlossProperty);
            set => SetValue(HasGlossProperty, value);
        }

        public LayoutOptions VerticalOptions
        {
            get => (LayoutOptions)GetValue(VerticalOptionsProperty);
            set => SetValue(VerticalOptionsProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        #endregion

        #region Public events

        /// <summary>
        /// An event handler which takes place when the button has been clicked.
        /// </summary>
        public event EventHandler Clicked
        {
            // Handlers attach straight to the inner image button's event. The constructor
            // subscribes the pulse handler first, ahead of any handler added here.
            add => ImageButton.Clicked += value;
            remove => ImageButton.Clicked -= value;
        }

        #endregion

        #region Constructor
        public NF3Button()
        {
            // Must run first because it creates ButtonFrame, ButtonLabel and the inner image
            // button that the subscriptions below use.
            InitializeComponent();
            SizeChanged += OnSizeChanged;
            ImageButton.Clicked += ImageButton_Clicked;
        }

        #endregion

        #region Overridden methods

        /// <inheritdoc />
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The base call runs first so normal change notification still fires; the switch then
            // copies the new value onto a child.
            base.OnPropertyChanged(propertyName);

            switch (propertyName)
            {
                case nameof(BackgroundColor):
                    ButtonFrame.BackgroundColor = (Color)GetValue(BackgroundColorProperty);
                    break;
                case nameof(Image):
                    ImageButton.Image = (string)GetValue(ImageProperty);
                    break;
                case nameof(InputTransparent):
                    ImageButton.InputTransparent = (bool)GetValue(InputTransparentProperty);
                    break;
                case nameof(BorderRadius):
                    ButtonFrame.BorderRadius = (int)GetValue(BorderRadiusProperty);
                    break;
                case nameof(ImagePadding):
                    ImageButton.ImagePadding = (string)GetValue(ImagePaddingProperty);
                    break;
                case nameof(HasShadow):
                    ImageButton.HasShadow = (bool)GetValue(HasShadowProperty);
                    break;
                case nameof(ShadowColor):
                    ImageButton.ShadowColor = (Color)GetValue(ShadowColorProperty);
                    break;
                case nameof(VerticalOptions):
                    // Assigned to the inherited layout property of this view itself, not to a
                    // child.
                    base.VerticalOptions = (LayoutOptions)GetValue(VerticalOptionsProperty);
                    break;
                case nameof(HasGloss):
                    ImageButton.HasGloss = (bool)GetValue(HasGlossProperty);
                    break;
                case nameof(Text):
                    ButtonLabel.Text = (string)GetValue(TextProperty);
                    break;
                case nameof(Command):
                    ImageButton.Command = (ICommand)GetValue(CommandProperty);
                    break;
                case nameof(CommandParameter):
                    ImageButton.CommandParameter = GetValue(CommandParameterProperty);
                    break;
                case nameof(IsEnabled):
                    // Reads the inherited IsEnabledProperty, so disabling the NF3Button disables
                    // its frame.
                    ButtonFrame.IsEnabled = (bool)GetValue(IsEnabledProperty);
                    break;
            }
        }

        #endregion

        #region Private methods

        private async void ImageButton_Clicked(object sender, EventArgs e)
        {
            // Total length in milliseconds, and the child ranges are fractions of it. From 0 to
            // 0.2, Scale grows from 1 to 1.1 over the first 30 ms. From 0.1 to 0.9 it eases back
            // to 1 between 15 and 135 ms, overlapping the first range. From 0.9 to 1.0 it holds at
            // 1 for the last 15 ms. The animation is committed under the name Pulse on
            // ButtonFrame, ticks every 30 ms and doesn't repeat, so a second click aborts the
            // running pulse and starts it again.
            uint prDuration = 150;
            // prepare a new animation
            _pulseAnimation = new Animation
            {
                {
                   0, 0.2, new Animation((d) => ButtonFrame.Scale = d, 1, 1.1, Easing.Linear)
                },
                {
                    0.1, 0.9, new Animation((d) => ButtonFrame.Scale = d, 1.1, 1, Easing.CubicOut)
                },
                {
                    0.9, 1.0, new Animation((d) => ButtonFrame.Scale = d, 1, 1, Easing.SpringOut)
                }
            };
            // apply the animation
            _pulseAnimation.Commit(ButtonFrame, "Pulse", rate: 30, length: prDuration, repeat: () => false);
        }
        private void OnSizeChanged(object sender, EventArgs e)
        {
            // The size of Frame include corner roundness. So we calculate the size of the small side and compute the ratio for it
            var minSize = Math.Min(ButtonFrame.Width, ButtonFrame.Height);
            // Goes through the property, so OnPropertyChanged pushes the value to ButtonFrame; any
            // BorderRadius set from outside is overwritten on the next resize. It rounds half the
            // shorter side: an 80 by 50 frame gives 25 + 0.5 = 25.5, truncated to 25, and 81 by 45
            // gives 22.5 + 0.5 = 23. An unmeasured frame reports -1, which gives -0.5 + 0.5 = 0.
            BorderRadius = (int)(minSize / 2.0 + 0.5);
        }
        #endregion
    }
}
