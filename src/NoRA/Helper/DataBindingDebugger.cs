/*
 * A binding value converter that passes each value through unchanged in both directions, calling
 * Debugger.Break first so the bound value can be inspected in a debugger.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using Xamarin.Forms;

namespace NoRA.Helper
{
    public class DataBindingDebugger : IValueConverter
    {
        #region Methods

        public object Convert(object value, Type targetType,
                              object parameter, CultureInfo culture)
        {
            Debugger.Break();

            return value;
        }

        public object ConvertBack(object value, Type targetType,
                                  object parameter, CultureInfo culture)
        {
            Debugger.Break();

            return value;
        }
        #endregion
    }
}
