/*
 * Subclass of Editor with only an empty constructor, adding no behaviour.
 */
using Xamarin.Forms;

namespace IrasBasic
{
    public class MyEditor : Editor
    {
        public MyEditor()
        {
        }
    }
}
