/*
 * A content view that centres its child at a fixed width-to-height ratio by turning the spare
 * space into padding whenever its size changes. The ratio is kept in a bindable string property of
 * the form "width:height" and parsed back into a Size on every read.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace XFControls
{
    public class AspectRatioView: ContentView
    {
        public AspectRatioView() : base()
        {
            Padding = new Thickness(0.3);
            // Sets a valid square ratio so the getter never has to parse the empty default string.
            AspectRatio = new Xamarin.Forms.Size(30, 30);

            this.SizeChanged += (object sender, EventArgs e) => {
                var widthRatio = (this.Width / this.AspectRatio.Width);
                var heightRatio = (this.Height / this.AspectRatio.Height);
                // A vertically expanding view fills its height and a horizontally expanding one
                // its width; otherwise the smaller ratio keeps the content inside. E.g. ratio 16:9
                // in 320x240 gives ratios 20 and 26.67, so min 20, content 320x180, padding 0 left
                // and right, 30 top and bottom.
                var ratioMultiplier = VerticalOptions.Expands
                    ? heightRatio : HorizontalOptions.Expands
                    ? widthRatio : Math.Min(widthRatio, heightRatio);
                var width = (Math.Floor(ratioMultiplier * this.AspectRatio.Width));
                var height = (Math.Floor(ratioMultiplier * this.AspectRatio.Height));
                var yPadding = (this.Height - height) / 2.000;
                var xPadding = (this.Width - width) / 2.000;
                this.Padding = new Thickness(xPadding, yPadding);
            };
        }

        public Xamarin.Forms.Size AspectRatio
        {
            get
            {
                return this.StringToSize((string)GetValue(AspectRatioProperty));
            }
            set
            {
                // Written with the invariant culture so that a decimal ratio such as 1.5:1 parses
                // back the same on any locale.
                SetValue(AspectRatioProperty, string.Format("{0}:{1}", value.Width.ToString(CultureInfo.InvariantCulture.NumberFormat), value.Height.ToString(CultureInfo.InvariantCulture.NumberFormat)));
            }
        }

        public static readonly BindableProperty AspectRatioProperty =
    BindableProperty.Create("AspectRatio", typeof(string), typeof(AspectRatioView), string.Empty);

        [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic", Justification = "NOP")]
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // A string set directly, for example from XAML, is parsed and written back normalised,
            // so " 4 : 3" becomes "4:3", and a malformed one throws here.
            if (propertyName == "AspectRatio")
            {
                var value = GetValue(AspectRatioProperty);
                AspectRatio = this.StringToSize(value as string);
            }
        }

        private Xamarin.Forms.Size StringToSize(string value)
        {
            var values = value?.Split(new Char[] { ':' });
            if (values == null || values.Length != 2)
            {
                throw new ArgumentException("AspectRatio must be specified as 'width:height'");
            }
            double width, height;
            if (!double.TryParse(values[0].Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out width))
            {
                throw new ArgumentException("AspectRatio must be specified as 'width:height'");
            }
            if (!double.TryParse(values[1].Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out height))
            {
                throw new ArgumentException("AspectRatio must be specified as 'width:height'");
            }
            return new Xamarin.Forms.Size(width, height);
        }

    }
}
