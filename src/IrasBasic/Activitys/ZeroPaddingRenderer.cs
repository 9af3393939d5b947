/*
 * Android renderer for MyButton controls. Once the base renderer has created the native button, it
 * sets the button's padding to zero on all four sides.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using IrasBasic.Utility;

[assembly: ExportRenderer(typeof(IrasBasic.MyButton), typeof(IrasBasic.Activitys.ZeroPaddingRenderer))]

namespace IrasBasic.Activitys {
	public class ZeroPaddingRenderer : ButtonRenderer {

		protected override void OnElementChanged(ElementChangedEventArgs<Button> e) {
			base.OnElementChanged(e);

            var button = Control;

            // Control can be null at this point, and in that case nothing is changed.
            if (button == null)
            {
                return;
            }

            button.SetPadding(0, 0, 0, 0);			
		}
	}
}
