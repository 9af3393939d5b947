/*
 * Android screen that mirrors the lights, keys and labels held by a project's FBF model, and lets
 * the user start five model actions through confirmation dialogs. OnCreate finds the project and
 * maps model cell IDs to views. It also wires five click handlers, asks the project API to start
 * the elevated FBF activity, registers itself on the model as fbfGuiUpdaterRef, and then writes
 * the default labels and the model texts. LedChanged, KeyChanged, TextsChanged and ForceClose push
 * their view work through RunOnUiThread, so they can be called from any thread. A tile click opens
 * a dialog with ShowDialog, and the dialog's positive button calls the matching model action.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.Content;

using IrasBasic.Api;

using IrasBasic.Utility;
using System.Collections.Generic;
using Android.Views;
using Android.Widget;
using ZenteRen;
using A;

namespace IrasBasic.Activitys
{
	[Activity (Label = "FBF", Theme = "@android:style/Theme.NoTitleBar", Icon = "@drawable/ic_launcher")]
	public class FbfActivity : Activity, IPanelConsumer
	{
		/// <summary>
		/// Taken from the project in OnCreate and may be null. Most members check it first, but
		/// OnCreateDialog and the confirm handlers use it directly.
		/// </summary>
		private CommunicationIf_FBF Model;

		/// <summary>
		/// Indicator cells mapped to the views whose visibility and background LedChanged sets.
		/// Every key here must also be in IndicatorDrawableIDs, because the default colour case
		/// looks the key up there.
		/// </summary>
		private Dictionary<FBFCellID_e, View> LedButtons;
		/// <summary>
		/// Key cells mapped to the views that KeyChanged recolours or hides.
		/// </summary>
		private Dictionary<FBFCellID_e, View> KeyButtons;
		/// <summary>
		/// Text cells mapped to the labels that setTexts overwrites whenever the model returns a
		/// non-null string for that cell.
		/// </summary>
		private Dictionary<FBFCellID_e, TextView> FBFTexts;
		/// <summary>
		/// Fallback background for each indicator cell, used when the model reports a colour other
		/// than red, green or blue.
		/// </summary>
		private Dictionary<FBFCellID_e, int> IndicatorDrawableIDs;

		/// <summary>
		/// Resolved once in OnCreate. The later lifecycle calls and the project-name fallback in
		/// setTexts all use this same instance.
		/// </summary>
		private IrasProject _project;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
            IrasBasicApp.GetInstance().AddActivity(this);
			OverridePendingTransition(Resource.Animation.fade_in,Resource.Animation.fade_out);
			SetContentView(Resource.Layout.fbf);
			// A missing project id becomes empty; an id that finds no project falls back to the
			// selected project.
			var _projectID = Intent.GetStringExtra("a") ?? string.Empty;

			// An empty id goes to ProjectByBoxIdentifier like any other id. Only a null result
			// triggers the fallback, and if SelectedProject is also null the next line throws.
			_project = ProjectStore.Instance.ProjectByBoxIdentifier(_projectID) ?? ProjectStore.Instance.SelectedProject;

			Model = _project.FbfModel;

			LedButtons = new Dictionary<FBFCellID_e, View>();
			KeyButtons = new Dictionary<FBFCellID_e, View>();
			FBFTexts = new Dictionary<FBFCellID_e, TextView>();

			IndicatorDrawableIDs = new Dictionary<FBFCellID_e, int>();


			// Dictionary.Add throws ArgumentException on a duplicate key, so each cell may be
			// added to a given map only once.
			IndicatorDrawableIDs.Add(FBFCellID_e.APPLE,Resource.Drawable.fbf_apple);
			IndicatorDrawableIDs.Add(FBFCellID_e.SATELLITE,Resource.Drawable.fbf_satellite);
			IndicatorDrawableIDs.Add(FBFCellID_e.INTERNET,Resource.Drawable.fbf_internet);
			IndicatorDrawableIDs.Add(FBFCellID_e.HDMI,Resource.Drawable.fbf_hdmi);
			IndicatorDrawableIDs.Add(FBFCellID_e.DISC,Resource.Drawable.fbf_disc);
			IndicatorDrawableIDs.Add(FBFCellID_e.CABLE,Resource.Drawable.fbf_cable);
			IndicatorDrawableIDs.Add(FBFCellID_e.GOOGLE,Resource.Drawable.fbf_google);

			
			// These seven keys match the seven in IndicatorDrawableIDs.
			LedButtons.Add(FBFCellID_e.APPLE,FindViewById<View>(Resource.Id.view_numpad_enter));
			LedButtons.Add(FBFCellID_e.SATELLITE,FindViewById<View>(Resource.Id.view_numpad_top));
			LedButtons.Add(FBFCellID_e.INTERNET,FindViewById<View>(Resource.Id.view_numpad_bottom));
			LedButtons.Add(FBFCellID_e.HDMI,FindViewById<View>(Resource.Id.view_numpad_left));
			LedButtons.Add(FBFCellID_e.DISC,FindViewById<View>(Resource.Id.view_numpad_right));
			LedButtons.Add(FBFCellID_e.CABLE,FindViewById<View>(Resource.Id.view_numpad_aonepress));
			LedButtons.Add(FBFCellID_e.GOOGLE,FindViewById<View>(Resource.Id.view_numpad_atwopress));

		
			FBFTexts.Add(FBFCellID_e.KEY_1,FindViewById<TextView>(Resource.Id.text_numpad_atwopress));
			FBFTexts.Add(FBFCellID_e.KEY_2,FindViewById<TextView>(Resource.Id.text_numpad_aonepress));

			FBFTexts.Add(FBFCellID_e.BUTTON_4,FindViewById<TextView>(Resource.Id.text_numpad_btwopress));
			FBFTexts.Add(FBFCellID_e.BUTTON_5,FindViewById<TextView>(Resource.Id.text_numpad_bonepress));
			FBFTexts.Add(FBFCellID_e.BUTTON_6,FindViewById<TextView>(Resource.Id.text_numpad_catwopress));
			FBFTexts.Add(FBFCellID_e.BUTTON_7,FindViewById<TextView>(Resource.Id.text_numpad_coneonpress));
			FBFTexts.Add(FBFCellID_e.BUTTON_8,FindViewById<TextView>(Resource.Id.text_numpad_twopress));
			FBFTexts.Add(FBFCellID_e.BUTTON_9,FindViewById<TextView>(Resource.Id.text_numpad_onepress));

			// BUTTON_4 also appears in FBFTexts. Each map is separate, so one cell can have both a
			// key view and a label.
			KeyButtons.Add(FBFCellID_e.BUTTON_1,FindViewById<View>(Resource.Id.view_numpad_btwopress));
			KeyButtons.Add(FBFCellID_e.BUTTON_2,FindViewById<View>(Resource.Id.view_numpad_bonepress));
			KeyButtons.Add(FBFCellID_e.BUTTON_3,FindViewById<View>(Resource.Id.view_numpad_ctwopress));
			KeyButtons.Add(FBFCellID_e.BUTTON_4,FindViewById<View>(Resource.Id.view_numpad_coneonpress));
			KeyButtons.Add(FBFCellID_e.POWER,FindViewById<View>(Resource.Id.view_numpad_areapress));


			// The overlay stays invisible until resizeFBF has scaled it, so the unscaled layout is
			// never shown. Post queues the resize on the UI thread to run after OnCreate returns.
			var overlay = FindViewById<LinearLayout>(Resource.Id.fbf_overlay);
			overlay.Visibility = ViewStates.Invisible;
			overlay.Post(resizeFBF);

			FindViewById<RelativeLayout>(Resource.Id.button_apple).Click += btnAppleTVPressed;
			FindViewById<RelativeLayout>(Resource.Id.button_tv).Click += btnCableTVPressed;
			FindViewById<RelativeLayout>(Resource.Id.button_dvd).Click += btnDVDPressed;
			FindViewById<RelativeLayout>(Resource.Id.button_stb).Click += btnSatPressed;
			FindViewById<RelativeLayout>(Resource.Id.button_google).Click += btnGooglePressed;

			// OnCreate starts the elevated activity itself because OnRestart does not run on the
			// first start.
			_project.Api.StartElevatedFBFActivity();

			if(Model != null)
			{
				// Registers this activity as the model's GUI updater, which gives the model access
				// to the public update methods below.
				Model.fbfGuiUpdaterRef = this;
			}

			// updateButtons writes the fixed default captions first, then setTexts overwrites the
			// labels for which the model has text.
			updateButtons ();
			setTexts ();
		}

        /// <summary>
        /// Called by the model whenever indicator states change, possibly off the UI thread, so
        /// each view update is marshalled with RunOnUiThread. Mode On shows the colour, BLINK shows
        /// the blink drawable and OFF removes the view from the layout. Any other mode leaves the
        /// view as it was.
        /// </summary>
        public void LedChanged()
        {
			foreach(var key in LedButtons.Keys)
			{
					// Since C# 5 each foreach pass has its own key variable, so every queued
					// lambda updates its own cell even when it runs after the loop has ended.
					RunOnUiThread(() =>
					{
						if(Model != null)
						{
							if(Model.FbfWPLesenLedGet(key) == LedState_e.On)
							{
								LedButtons[key].Visibility = ViewStates.Visible;
								var color = Model.FbfWPLesenColorGet(key);
								switch(color)
								{

									case LedColor_e.RED:
									LedButtons[key].SetBackgroundForApi(ContextCompat.GetDrawable(this,Resource.Drawable.fbf_button_red));
									break;
									case LedColor_e.GREEN:
									LedButtons[key].SetBackgroundForApi(ContextCompat.GetDrawable(this,Resource.Drawable.fbf_button_green));
									break;
									case LedColor_e.BLUE:
									LedButtons[key].SetBackgroundForApi(ContextCompat.GetDrawable(this,Resource.Drawable.fbf_button_blue));
									break;
									default:
									// Any other colour falls back to the cell's own icon from
									// IndicatorDrawableIDs.
									LedButtons[key].SetBackgroundForApi(ContextCompat.GetDrawable(this,IndicatorDrawableIDs[key]));
									break;
								}
							}
							else if((int)Model.FbfWPLesenLedGet(key) == (int)FBFLedMode_e.BLINK)
							{
								LedButtons[key].Visibility = ViewStates.Visible;
								LedButtons[key].SetBackgroundForApi(ContextCompat.GetDrawable(this,Resource.Drawable.fbf_button_blink));
							}
							else if((int)Model.FbfWPLesenLedGet(key) == (int)FBFLedMode_e.OFF)
							{
							
								LedButtons[key].Visibility = ViewStates.Gone;
							}
						}

					});


			}
        }

        /// <summary>
        /// Works like LedChanged for the key views, but reads the state with FbfWPSchreibenLedGet
        /// and the colour with FbfWPLesenColorBlinkGet. A state that is neither On, BLINK nor OFF
        /// leaves the view unchanged.
        /// </summary>
        public void KeyChanged()
        {
			foreach(var key in KeyButtons.Keys)
			{
					RunOnUiThread(() =>
					{
						if(Model != null)
						{
							if(Model.FbfWPSchreibenLedGet(key) == LedState_e.On)
							{
								KeyButtons[key].Visibility = ViewStates.Visible;
								var color = Model.FbfWPLesenColorBlinkGet(key);


								switch(color)
								{
								case LedColor_e.RED:
									KeyButtons[key].SetBackgroundForApi(ContextCompat.GetDrawable(this,Resource.Drawable.fbf_key_red));
									break;
								case LedColor_e.GREEN:
									KeyButtons[key].SetBackgroundForApi(ContextCompat.GetDrawable(this,Resource.Drawable.fbf_key_green));
									break;
								case LedColor_e.BLUE:
									KeyButtons[key].SetBackgroundForApi(ContextCompat.GetDrawable(this,Resource.Drawable.fbf_key_blue));
									break;
								
								// An unknown colour gets the plain key drawable rather than a
								// per-cell icon.
								default:
									KeyButtons[key].SetBackgroundForApi(ContextCompat.GetDrawable(this,Resource.Drawable.fbf_key));
									break;
								}
							}
							else if((int)Model.FbfWPSchreibenLedGet(key) == (int)FBFLedMode_e.BLINK)
							{
								KeyButtons[key].Visibility = ViewStates.Visible;
								KeyButtons[key].SetBackgroundForApi(ContextCompat.GetDrawable(this,Resource.Drawable.fbf_key_blink));
							}
							else if((int)Model.FbfWPSchreibenLedGet(key) == (int)FBFLedMode_e.OFF)
							{
								KeyButtons[key].Visibility = ViewStates.Gone;
							}
						}
		

					});
			}
        }

        /// <summary>
        /// Reloads every text cell and the source label through setTexts.
        /// </summary>
        public void TextsChanged()
        {
			setTexts();
        }

		/// <summary>
		/// Queues one UI-thread update per text cell. Each update also rewrites the text_source
		/// label, so that label ends up with the same value whichever cell runs last.
		/// </summary>
		void setTexts()
		{
			foreach(var key in FBFTexts.Keys)
			{
					RunOnUiThread(() =>
					{
						// With a null Model or null text, the label keeps whatever updateButtons
						// or an earlier call put there.
						var text = Model?.FbfWPLesenTextGet(key);
						if(text != null)
						{
							FBFTexts[key].Text = text;
						}
       					TextView txt = null;
						txt = FindViewById<TextView>(Resource.Id.text_source);


						// A present configuration with active == 0 leaves the source label
						// unchanged. A missing configuration, which includes a null Model, shows
						// "Project: " plus the project name.
						if(Model?.fbfKonfiguration != null)
						{
							if(Model.fbfKonfiguration.active != 0)
							{
							    txt.Text = Model.fbfKonfiguration.name;
							}
						}
						else
						{
						    txt.Text = Txt.Get(Text.Project) + ": " + _project.ProjectName;
						}

					});
			}
		}

		/// <summary>
		/// Starts the elevated activity again after OnStop has stopped it.
		/// </summary>
		protected override void OnRestart ()
		{
			base.OnRestart ();
			_project.Api.StartElevatedFBFActivity();
		}

		protected override void OnStop ()
		{
			base.OnStop ();
			_project.Api.StopElevatedFBFActivity();
		}



		/// <summary>
		/// Picks one scale factor so that a 464 by 390 unit panel fits the overlay minus a 40 px
		/// horizontal and 20 px vertical margin, limited by the tighter dimension. For example, a
		/// 1000 by 500 overlay gives ratios 480/390 ≈ 1.231 and 960/464 ≈ 2.069. The height is
		/// tighter, so the scale is 1.231, buttonW = 546 and buttonH = 70.
		/// </summary>
		void resizeFBF()
		{
			var overlay = FindViewById<View>(Resource.Id.fbf_overlay);
			var maxWidth = overlay.Width - 40;
			var maxHeight = overlay.Height - 20;
			var scaleFactor = 1.0d;
			if(maxHeight/390d >= maxWidth/464d)
			{
				scaleFactor = maxWidth / 464d;

			}
			else
			{
				scaleFactor = maxHeight / 390d;
			}

			// Banker's rounding is used, so an exact .5 result rounds to the even integer.
			var buttonW = (int)Math.Round((scaleFactor * 444), 0, MidpointRounding.ToEven);
			var buttonH = (int)Math.Round((scaleFactor * 57), 0, MidpointRounding.ToEven);

			// Spacers of (overlay size − button size)/2 centre the button block. In the example
			// the two top spacers are (500 − 70)/2 = 215 px high and the side views (1000 − 546)/2
			// = 227 px wide. Integer division drops an odd pixel.
			FindViewById<View>(Resource.Id.view_btoppress).LayoutParameters.Height = (overlay.Height - buttonH) / 2;
			FindViewById<View>(Resource.Id.view_atoppress).LayoutParameters.Height = (overlay.Height - buttonH) / 2;
			FindViewById<View>(Resource.Id.view_numpad_left).LayoutParameters.Width = (overlay.Width - buttonW) / 2;
			FindViewById<View>(Resource.Id.view_numpad_right).LayoutParameters.Width = (overlay.Width - buttonW) / 2;

			// Text sizes are derived from the scaled button width, so labels grow and shrink with
			// the panel.
			FindViewById<TextView>(Resource.Id.text_btopleft).SetFBFTextSize(AndroidExtensions.FBFTextSize_e.MEDIUM, buttonW);
			FindViewById<TextView>(Resource.Id.text_btopcenter).SetFBFTextSize(AndroidExtensions.FBFTextSize_e.MEDIUM, buttonW);
			FindViewById<TextView>(Resource.Id.text_btopright).SetFBFTextSize(AndroidExtensions.FBFTextSize_e.MEDIUM, buttonW);
			FindViewById<TextView>(Resource.Id.text_ctopleft).SetFBFTextSize(AndroidExtensions.FBFTextSize_e.MEDIUM, buttonW);
			FindViewById<TextView>(Resource.Id.text_ctopcenter).SetFBFTextSize(AndroidExtensions.FBFTextSize_e.MEDIUM, buttonW);
			FindViewById<TextView>(Resource.Id.text_ctopright).SetFBFTextSize(AndroidExtensions.FBFTextSize_e.MEDIUM, buttonW);
			FindViewById<TextView>(Resource.Id.text_atopleft).SetFBFTextSize(AndroidExtensions.FBFTextSize_e.MEDIUM, buttonW);
			FindViewById<TextView>(Resource.Id.text_atopcenter).SetFBFTextSize(AndroidExtensions.FBFTextSize_e.MEDIUM, buttonW);
			FindViewById<TextView>(Resource.Id.text_atopright).SetFBFTextSize(AndroidExtensions.FBFTextSize_e.MEDIUM, buttonW);

			// Revealed only after all sizes are set.
			overlay.Visibility = ViewStates.Visible;
		}



		/// <summary>
		/// Writes the localized default caption into each label the model leaves empty. When Model
		/// is null, only the first label gets its default and the rest keep their layout text.
		/// </summary>
		void updateButtons()
		{
       		TextView txt = null;
			txt = FindViewById<TextView>(Resource.Id.text_btopleft);
			// The first label uses a different rule: it gets its default unless an active
			// configuration exists, regardless of any model text.
			if(Model == null || Model.fbfKonfiguration == null || Model.fbfKonfiguration.active == 0)
			{
				txt.Text = Txt.Get(Text.Input1);
			}
			txt = FindViewById<TextView>(Resource.Id.text_btopcenter);
			if(Model != null)
			{
				// A label's default is chosen by the model text of one particular cell. For
				// example, text_btopcenter depends on BUTTON_4.
				if(Model.FbfWPLesenTextGet(FBFCellID_e.BUTTON_4) == null)
				{
				    txt.Text = Txt.Get(Text.Input2);
				}
			}
			txt = FindViewById<TextView>(Resource.Id.text_btopright);
			if(Model != null)
			{
				if(Model.FbfWPLesenTextGet(FBFCellID_e.BUTTON_5) == null)
				{
				    txt.Text = Txt.Get(Text.Input3);
				}
			}
			txt = FindViewById<TextView>(Resource.Id.text_ctopleft);
			if(Model != null)
			{
				if(Model.FbfWPLesenTextGet(FBFCellID_e.BUTTON_6) == null)
				{
				    txt.Text = Txt.Get(Text.Input4);
				}
			}
			txt = FindViewById<TextView>(Resource.Id.text_ctopcenter);
			if(Model != null)
			{
				if(Model.FbfWPLesenTextGet(FBFCellID_e.BUTTON_7) == null)
				{
				    txt.Text = Txt.Get(Text.Input5);
				}
			}
			txt = FindViewById<TextView>(Resource.Id.text_ctopright);
			if(Model != null)
			{
				if(Model.FbfWPLesenTextGet(FBFCellID_e.BUTTON_8) == null)
				{
				    txt.Text = Txt.Get(Text.Input6);
				}
			}
			txt = FindViewById<TextView>(Resource.Id.text_atopleft);
			if(Model != null)
			{
				if(Model.FbfWPLesenTextGet(FBFCellID_e.BUTTON_9) == null)
				{
				    txt.Text = Txt.Get(Text.Input7);
				}
			}
			txt = FindViewById<TextView>(Resource.Id.text_atopcenter);
			if(Model != null)
			{
				if(Model.FbfWPLesenTextGet(FBFCellID_e.KEY_2) == null)
				{
				    txt.Text = Txt.Get(Text.Input8);
				}
			}
			txt = FindViewById<TextView>(Resource.Id.text_atopright);
			if(Model != null)
			{
				if(Model.FbfWPLesenTextGet(FBFCellID_e.KEY_1) == null)
				{
				    txt.Text = Txt.Get(Text.Input9);
				}
			}
	
		}


		/// <summary>
		/// Builds the dialog for ShowDialog. The id is a layout resource used only as a key. Each
		/// title is the model text of one cell, or a localized header when that text is null, and
		/// Cancel does nothing.
		/// </summary>
		protected override Dialog OnCreateDialog (int id)
		{
			Dialog dialog = null;

			var builder = new AlertDialog.Builder(this,Resource.Style.NewDialog)
				.SetIconAttribute(Android.Resource.Attribute.AlertDialogIcon)
				.SetNegativeButton(Txt.Get(Text.DialogCancel),delegate {});

			switch(id)
			{
				case Resource.Layout.pop_off:
				builder	.SetTitle(Model.FbfWPLesenTextGet(FBFCellID_e.BUTTON_5) ?? Txt.Get(Text.PopoffDialogHeader))
				.SetPositiveButton(Txt.Get (Text.EnableButton),btnXboxConfirm);
				dialog = builder.Create();
				break;

				case Resource.Layout.source:
				builder	.SetTitle(Model.FbfWPLesenTextGet(FBFCellID_e.KEY_2) ?? Txt.Get(Text.SourceDialogHeader))
				.SetPositiveButton(Txt.Get (Text.EnableButton),btnSonyConfirm);
				dialog = builder.Create();
				break;

				case Resource.Layout.malfunction:
				builder	.SetTitle(Model.FbfWPLesenTextGet(FBFCellID_e.KEY_1) ?? Txt.Get(Text.MalfunctionDialogHeader))
				.SetPositiveButton(Txt.Get (Text.EnableButton),btnPanasonicConfirm);
				dialog = builder.Create();
				break;

				case Resource.Layout.help:
				builder	.SetTitle(Model.FbfWPLesenTextGet(FBFCellID_e.BUTTON_3) ?? Txt.Get(Text.HelpDialogHeader))
				.SetPositiveButton(Txt.Get (Text.EnableButton),btnJVCConfirm);
				dialog = builder.Create();
				break;
				// The app dialog takes its title from the SPLASH cell and confirms through
				// btnOttoConfirm.
				case Resource.Layout.app:
				builder	.SetTitle(Model.FbfWPLesenTextGet(FBFCellID_e.SPLASH) ?? Txt.Get(Text.AppDialogHeader))
				.SetPositiveButton(Txt.Get (Text.EnableButton),btnOttoConfirm);
				dialog = builder.Create();
				break;
				// An unknown id returns null.
				default:
					break;
			}

			return dialog;
		}
		/// <summary>
		/// Finish runs on the UI thread. Any exception from it is logged instead of being passed
		/// up.
		/// </summary>
		public void ForceClose()
		{
			RunOnUiThread(() => 
			{
				try
				{
					Finish();
				}
				catch (System.Exception e)
				{
					Logger.Write(LogCategory.Error, e.Message + "\n" + e.StackTrace);
				}
			
			});
		}


		/// <summary>
		/// Each of the five tile handlers shows its dialog only when the model and its
		/// configuration exist and FBFFunctionComServer is non-zero. Otherwise the click does
		/// nothing.
		/// </summary>
		void btnAppleTVPressed(object s, EventArgs e)
		{
			if(Model != null)
			{
				if(Model.fbfKonfiguration != null)
				{
					if(Model.fbfKonfiguration.FBFFunctionComServer != 0)
					{
						ShowDialog(Resource.Layout.pop_off);
					}
				}
			}
		}
		void btnCableTVPressed(object s, EventArgs e)
		{
			if(Model != null)
			{
				if(Model.fbfKonfiguration != null)
				{
					if(Model.fbfKonfiguration.FBFFunctionComServer != 0)
					{
						ShowDialog(Resource.Layout.help);
					}
				}
			}
		}
		void btnDVDPressed(object s, EventArgs e)
		{
			if(Model != null)
			{
				if(Model.fbfKonfiguration != null)
				{
					if(Model.fbfKonfiguration.FBFFunctionComServer != 0)
					{
						ShowDialog(Resource.Layout.malfunction);
					}
				}
			}
		}
		void btnSatPressed(object s, EventArgs e)
		{
			if(Model != null)
			{
				if(Model.fbfKonfiguration != null)
				{
					if(Model.fbfKonfiguration.FBFFunctionComServer != 0)
					{
						ShowDialog(Resource.Layout.source);
					}
				}
			}
		}

		void btnGooglePressed(object s, EventArgs e)
		{
			if(Model != null)
			{
				if(Model.fbfKonfiguration != null)
				{
					if(Model.fbfKonfiguration.FBFFunctionComServer != 0)
					{
						ShowDialog(Resource.Layout.app);
					}
				}
			}
		}


		/// <summary>
		/// The positive-button handlers each call one model action. pop_off maps to
		/// FbfKeyBurnUp_Action, source to fbfKeyBmz_Action, malfunction to fbfKeyUeAbActionHandler,
		/// help to fbfKeyAkkSignaleAb_Action and app to FbfKeyUePruefen_Action.
		/// </summary>
		void btnXboxConfirm(object s, DialogClickEventArgs e)
		{
			Model.FbfKeyBurnUp_Action();
		}
		void btnSonyConfirm(object s, DialogClickEventArgs e)
		{		
			Model.fbfKeyBmz_Action();
		}
		void btnPanasonicConfirm(object s, DialogClickEventArgs e)
		{
			Model.fbfKeyUeAbActionHandler();
		}
		void btnOttoConfirm(object s, DialogClickEventArgs e)
		{
			Model.FbfKeyUePruefen_Action();
		}
		void btnJVCConfirm(object s, DialogClickEventArgs e)
		{		
			Model.fbfKeyAkkSignaleAb_Action();
		}


	}
}
