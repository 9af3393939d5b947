/*
 * Declares the views that SettingsFrame's constructor creates and lays out, and that its
 * properties and methods later show, hide and read.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IrasBasic;

namespace A
{
	internal sealed partial class SettingsFrame : Grid
	{

	    Label titleLabel;

        ScrollView scrollView;

        ActivityIndicator indicator;

        BoxView greyView;
        BoxView leftLine;
        Label promptLabel;
        BoxView topLine;
        Button skipTheSettingsButton;

        AbsoluteLayout absoluteLayout;
    }
}
