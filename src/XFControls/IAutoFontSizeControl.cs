/*
 * Describes a control whose FontSize is set from outside within a named AutoSizeGroup.
 */
using Xamarin.Forms;

namespace XFControls
{
    public interface IAutoFontSizeControl
    {
        string AutoSizeGroup { get;  }
        double PreferredFontSize { get; }

        double FontSize { get; set; }

        Element Parent { get; }
    }
}
