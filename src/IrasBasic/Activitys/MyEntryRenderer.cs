/*
 * Android renderer for MyEntry controls. Once the base renderer has created the native entry, both
 * the renderer view and that control get the shared text-box background colour. Styling errors are
 * only written to the console.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Graphics;
using Android.Graphics.Drawables;
using IrasBasic.Utility;

[assembly: ExportRenderer(typeof(IrasBasic.MyEntry), typeof(IrasBasic.Activitys.MyEntryRenderer))]

namespace IrasBasic.Activitys
{
	public class MyEntryRenderer : EntryRenderer {

		protected override void OnElementChanged (ElementChangedEventArgs<Entry> e)
		{
			base.OnElementChanged (e);

			try
			{
                this.SetBackgroundForApi(new ColorDrawable(IrasColors.TextBoxBackground));
                Control.SetBackgroundForApi(new ColorDrawable(IrasColors.TextBoxBackground));
            }
			catch (Exception ex) {
				Console.WriteLine (ex.Message);
			}			
		}		
	}
}
