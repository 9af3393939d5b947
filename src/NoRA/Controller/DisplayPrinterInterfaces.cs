/*
 * Declares two display contracts: one reads text lines by index, and the other produces a
 * TextLineDisplay.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


using NoRA.Model;

namespace NoRA.Controller
{
    public interface ITextLineDisplay
    {
        string GetLine(int    index);
    }

    public interface INotifierDisplayPrinter
    {
        TextLineDisplay PrintDisplay();
    }

}
