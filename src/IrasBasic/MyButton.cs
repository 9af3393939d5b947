/*
 * Subclass of Button with only an empty constructor, adding no behaviour.
 */
using Xamarin.Forms;

namespace IrasBasic
{
    public class MyButton : Button
    {
        public MyButton()
        {
        }
    }
}
