/*
 * Subclass of Entry with only an empty constructor, adding no behaviour.
 */
using Xamarin.Forms;

namespace IrasBasic
{
    public class MyEntry : Entry
    {
        public MyEntry()
        {
        }
    }
}
