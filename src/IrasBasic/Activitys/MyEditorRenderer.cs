/*
 * Android renderer for MyEditor controls. After the base renderer has built the native editor, it
 * forces white text and paints both the renderer view and the native control with the shared
 * text-box background colour. Any styling error is only written to the console.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Graphics.Drawables;
using IrasBasic.Utility;

[assembly: ExportRenderer(typeof(IrasBasic.MyEditor), typeof(IrasBasic.Activitys.MyEditorRenderer))]

namespace IrasBasic.Activitys
{
	public class MyEditorRenderer : EditorRenderer {

		protected override void OnElementChanged (ElementChangedEventArgs<Editor> e)
		{
			base.OnElementChanged (e);

			try 
			{
				Control.SetTextColor(UniColor.RGB (255, 255, 255));

                this.SetBackgroundForApi(new ColorDrawable(IrasColors.TextBoxBackground));
                Control.SetBackgroundForApi(new ColorDrawable(IrasColors.TextBoxBackground));
			}
			catch (Exception ex) {
				Console.WriteLine (ex.Message);
			}			
		}		
	}
}
