/*
 * Shows the state of one project's FatModel as a panel of indicator views, caption texts, eight
 * left-side LEDs and four buttons. OnCreate finds the views, maps each LED to its view and to a
 * lit and a dark drawable, picks the project from the intent and initializes its model. It then
 * posts ResizeActivity, which scales the layout once its size is known and only then makes the
 * activity the model's observer. Model changes arrive through DisplayChanged and LedChanged, which
 * move the redraw onto the UI thread into UpdateFatDisplay and SetFatLeds. Button clicks go
 * straight to model commands, and the silence command first asks for confirmation in a managed
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Gms.Gcm;
using Android.Graphics;
using Android.OS;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using IrasBasic.Utility;
using AndroidExtensions=IrasBasic.Utility.AndroidExtensions;
using ID=IrasBasic.Resource.Id;
using ZenteRen;
using A;

namespace IrasBasic.Activitys{
    [Activity(Label = "FAT", Theme = "@style/CustomTheme.IFAMIOS", Icon = "@drawable/ic_launcher")]
    public class FatActivity : Activity, IDisplayConsumer {
        #region Private Properties

        /// <summary>
        /// Model taken from the active project in OnCreate; every redraw and button command in this
        /// activity goes through it.
        /// </summary>
        private FatModel fatModel;
        /// <summary>
        /// Three indicators set in UpdateFatDisplay: the first two take opposite visibility from
        /// IsLevel1, and the third changes colour with HasFault.
        /// </summary>
        private View ledLevel1;
        private View ledLevel2;
        private View ledLevel3;
        /// <summary>
        /// Caption views refreshed in UpdateFatDisplay from the model's caption properties.
        /// </summary>
        private TextView txtCaptionLevel1;
        private TextView txtCaptionLevel2;
        private TextView txtCaptionLevel3;
        private TextView txtConventionalAlarm;
        private TextView txtSystemFault;
        private TextView txtCaptionFire;
        private TextView txtCaptionFault;
        /// <summary>
        /// This map and the two below share the same eight keys, all filled in OnCreate. SetFatLeds
        /// walks the keys of fatLeds and indexes the other two maps with them, so an LED added to
        /// one map but not to the others throws KeyNotFoundException.
        /// </summary>
        private Dictionary<FatModel.FatLed, View> fatLeds;
        /// <summary>
        /// Drawable resource ids used when an LED is drawn lit.
        /// </summary>
        private Dictionary<FatModel.FatLed, int> leftPositives;
        /// <summary>
        /// Drawable resource ids used when an LED is drawn dark.
        /// </summary>
        private Dictionary<FatModel.FatLed, int> leftZeros;
        /// <summary>
        /// Project whose model and API this screen uses, chosen in OnCreate from the intent extra
        /// or the selected project.
        /// </summary>
        private IrasProject ActiveProject;

        #endregion

        /// <summary>
        /// Runs before layout, so view sizes are still zero here; all sizing waits for
        /// ResizeActivity.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            IrasBasicApp.GetInstance().StartNotificationService(this);

            this.OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);

            this.SetContentView(Resource.Layout.Fat);

            this.fatLeds = new Dictionary<FatModel.FatLed, View>();
            this.leftPositives = new Dictionary<FatModel.FatLed, int>();
            this.leftZeros = new Dictionary<FatModel.FatLed, int>();

            this.ledLevel1 = this.FindViewById<View>(ID.view_led_1);
            this.ledLevel2 = this.FindViewById<View>(ID.view_led_2);
            this.ledLevel3 = this.FindViewById<View>(ID.view_led_3);

            this.txtCaptionLevel1 = this.FindViewById<TextView>(ID.fat_text_level_1);
            this.txtCaptionLevel2 = this.FindViewById<TextView>(ID.fat_text_level_2);
            this.txtCaptionLevel3 = this.FindViewById<TextView>(ID.fat_text_level_3);
            this.txtConventionalAlarm = this.FindViewById<TextView>(ID.fat_text_conventional_alarm);
            this.txtSystemFault = this.FindViewById<TextView>(ID.fat_text_system_fault);
            this.txtCaptionFire = this.FindViewById<TextView>(ID.fat_text_caption_fire);
            this.txtCaptionFault = this.FindViewById<TextView>(ID.fat_text_caption_fault);

            this.fatLeds.Add(FatModel.FatLed.Internal, this.FindViewById<View>(ID.fat_left_view_internal));
            this.fatLeds.Add(FatModel.FatLed.Receiver, this.FindViewById<View>(ID.fat_left_view_receiver));
            this.fatLeds.Add(FatModel.FatLed.Extern, this.FindViewById<View>(ID.fat_left_view_extern));
            this.fatLeds.Add(FatModel.FatLed.Zone1, this.FindViewById<View>(ID.fat_left_view_zone_1));
            this.fatLeds.Add(FatModel.FatLed.Zone2, this.FindViewById<View>(ID.fat_left_view_zone_2));
            this.fatLeds.Add(FatModel.FatLed.Zone3, this.FindViewById<View>(ID.fat_left_view_zone_3));
            this.fatLeds.Add(FatModel.FatLed.Zone4, this.FindViewById<View>(ID.fat_left_view_zone_4));
            this.fatLeds.Add(FatModel.FatLed.Zone5, this.FindViewById<View>(ID.fat_left_view_zone_5));

            this.leftPositives.Add(FatModel.FatLed.Internal, Resource.Drawable.left_vis_positive);
            this.leftPositives.Add(FatModel.FatLed.Receiver, Resource.Drawable.left_laz_positive);
            this.leftPositives.Add(FatModel.FatLed.Extern, Resource.Drawable.left_ext_positive);
            this.leftPositives.Add(FatModel.FatLed.Zone1, Resource.Drawable.left_zon_1_positive);
            this.leftPositives.Add(FatModel.FatLed.Zone2, Resource.Drawable.left_zon_2_positive);
            this.leftPositives.Add(FatModel.FatLed.Zone3, Resource.Drawable.left_zon_3_positive);
            this.leftPositives.Add(FatModel.FatLed.Zone4, Resource.Drawable.left_zon_4_positive);
            this.leftPositives.Add(FatModel.FatLed.Zone5, Resource.Drawable.left_zon_5_positive);

            this.leftZeros.Add(FatModel.FatLed.Internal, Resource.Drawable.left_vis_zero);
            this.leftZeros.Add(FatModel.FatLed.Receiver, Resource.Drawable.left_laz_zero);
            this.leftZeros.Add(FatModel.FatLed.Extern, Resource.Drawable.left_ext_zero);
            this.leftZeros.Add(FatModel.FatLed.Zone1, Resource.Drawable.left_zon_1_zero);
            this.leftZeros.Add(FatModel.FatLed.Zone2, Resource.Drawable.left_zon_2_zero);
            this.leftZeros.Add(FatModel.FatLed.Zone3, Resource.Drawable.left_zon_3_zero);
            this.leftZeros.Add(FatModel.FatLed.Zone4, Resource.Drawable.left_zon_4_zero);
            this.leftZeros.Add(FatModel.FatLed.Zone5, Resource.Drawable.left_zon_5_zero);

            // A missing extra becomes an empty string, so the lookup never receives null; when the
            // lookup finds no project, the store's selected project is used instead.
            string projectId = this.Intent.GetStringExtra("ProjectId") ?? string.Empty;
            this.ActiveProject = ProjectStore.Instance.ProjectByBoxIdentifier(projectId) ?? ProjectStore.Instance.SelectedProject;
            this.fatModel = this.ActiveProject.FatModel;
            // The model is initialized here, before ResizeActivity registers this activity as its
            // observer.
            this.fatModel.Initialize();
            LinearLayout container = this.FindViewById<LinearLayout>(Resource.Id.fatLinearLayoutContainer);
            // The container stays hidden until ResizeActivity has applied the final sizes, so the
            // unscaled layout is not shown.
            container.Visibility = ViewStates.Invisible;
            // Post queues ResizeActivity to run after the container has been laid out, when Width
            // and Height hold real values.
            container.Post(new Action(this.ResizeActivity));

            Button btnDisplay = this.FindViewById<Button>(Resource.Id.fat_change_display_button);
            btnDisplay.Click += this.anzeigeebene;

            Button btnSounder = this.FindViewById<Button>(Resource.Id.fat_disable_devices_button);
            btnSounder.Click += this.summerAb;

            Button btnTopMore = this.FindViewById<Button>(Resource.Id.fat_top_more_button);
            btnTopMore.Click += this.weitereMeldungenTop;

            Button btnBotMore = this.FindViewById<Button>(Resource.Id.fat_bottom_more_button);
            btnBotMore.Click += this.weitereMeldungenBot;

            // Static texts first, then one LED pass, so the left LEDs show the model's state
            // before any change is reported. Called on the UI thread, RunOnUiThread runs
            // SetFatLeds at once.
            this.InitializeFatTextBox();
            this.LedChanged();
        }

        /// <summary>
        /// Observer callback; RunOnUiThread lets the model call it from any thread, since views may
        /// only be changed on the UI thread.
        /// </summary>
        public void DisplayChanged()
        {
            this.RunOnUiThread(this.UpdateFatDisplay);
        }

        /// <summary>
        /// Observer callback for LED changes, marshalled to the UI thread like DisplayChanged.
        /// </summary>
        public void LedChanged()
        {
            this.RunOnUiThread(this.SetFatLeds);
        }

        /// <summary>
        /// Finishes the model and opens the app's start screen through CreateOpenIntent in place of
        /// the default back navigation.
        /// </summary>
        public override void OnBackPressed()
        {
            fatModel.Finish();
            this.StartActivity(IrasBasicApp.GetInstance().CreateOpenIntent(this, null));
        }

        // This method increasesses the leds, textboxes and buttons.
        private void ResizeActivity()
        {
            View viewSize = this.FindViewById<View>(Resource.Id.fatLinearLayoutContainer);
            // 50 pixels are taken off both the width and the height before the panel is fitted.
            int containerWidth = viewSize.Width - 50;
            int containerHeight= viewSize.Height - 50;

            double factor = 3.0;

            // Fits a grid of 169 by 69 units into the container and keeps the smaller per-unit
            // size. Both divisions are between ints, so factor holds a whole number. Example: a
            // 1130 by 600 container gives 1080 / 169 = 6 and 550 / 69 = 7; since 7 >= 6, factor
            // becomes 6.
            if ((containerHeight / 69) >= (containerWidth / 169))
            {
                factor = containerWidth / 169;
            }
            else
            {
                factor = containerHeight / 69;
            }

            // With factor 6: lateralWidth = round(87.0) = 87 and bottomHeight = round(252.0) =
            // 252.
            int lateralWidth = (int)Math.Round(factor * 14.5, MidpointRounding.AwayFromZero);
            int bottomHeight = (int)Math.Round(factor * 42.0, MidpointRounding.AwayFromZero);

            // Top and bottom bars get a tenth of the height left after bottomHeight, e.g. (600 -
            // 252) / 10 = 34; the side columns get a fourteenth of the width left after
            // lateralWidth, e.g. (1130 - 87) / 14 = 74.
            this.FindViewById<View>(Resource.Id.fatLinearLayoutTop).LayoutParameters.Height = (viewSize.Height - bottomHeight) / 10;
            this.FindViewById<View>(Resource.Id.fatLinearLayoutBottom).LayoutParameters.Height = (viewSize.Height - bottomHeight) / 10;
            this.FindViewById<View>(Resource.Id.fatLinearLayoutLeft).LayoutParameters.Width = (viewSize.Width - lateralWidth) / 14;
            this.FindViewById<View>(Resource.Id.fatLinearLayoutRight).LayoutParameters.Width = (viewSize.Width - lateralWidth) / 14;

            // Line-3 and info labels use the Small size and the level and caption labels the Big
            // size; both sizes are scaled by lateralWidth through SetFBFTextSize.
            AndroidExtensions.SetFBFTextSize(this.FindViewById<TextView>(Resource.Id.fat_line3_text_2), AndroidExtensions.FBFTextSize_e.Small, lateralWidth);
            AndroidExtensions.SetFBFTextSize(this.FindViewById<TextView>(Resource.Id.fat_line3_text_3), AndroidExtensions.FBFTextSize_e.Small, lateralWidth);
            AndroidExtensions.SetFBFTextSize(this.FindViewById<TextView>(Resource.Id.fat_line3_text_4), AndroidExtensions.FBFTextSize_e.Small, lateralWidth);
            AndroidExtensions.SetFBFTextSize(this.FindViewById<TextView>(Resource.Id.fat_line3_text_5), AndroidExtensions.FBFTextSize_e.Small, lateralWidth);
            AndroidExtensions.SetFBFTextSize(this.FindViewById<TextView>(Resource.Id.fat_line3_text_6), AndroidExtensions.FBFTextSize_e.Small, lateralWidth);
            AndroidExtensions.SetFBFTextSize(this.FindViewById<TextView>(Resource.Id.fat_line3_text_7), AndroidExtensions.FBFTextSize_e.Small, lateralWidth);
            AndroidExtensions.SetFBFTextSize(this.FindViewById<TextView>(Resource.Id.fat_line3_text_8), AndroidExtensions.FBFTextSize_e.Small, lateralWidth);
            AndroidExtensions.SetFBFTextSize(this.FindViewById<TextView>(Resource.Id.fat_line3_text_9), AndroidExtensions.FBFTextSize_e.Small, lateralWidth);
            AndroidExtensions.SetFBFTextSize(this.FindViewById<TextView>(Resource.Id.fat_line3_text_10), AndroidExtensions.FBFTextSize_e.Small, lateralWidth);
            AndroidExtensions.SetFBFTextSize(this.FindViewById<TextView>(Resource.Id.fat_line3_text_11), AndroidExtensions.FBFTextSize_e.Small, lateralWidth);
            AndroidExtensions.SetFBFTextSize(this.FindViewById<TextView>(Resource.Id.fat_info3_text), AndroidExtensions.FBFTextSize_e.Small, lateralWidth);

            AndroidExtensions.SetFBFTextSize(this.FindViewById<TextView>(Resource.Id.fat_text_level_1), AndroidExtensions.FBFTextSize_e.Big, lateralWidth);
            AndroidExtensions.SetFBFTextSize(this.FindViewById<TextView>(Resource.Id.fat_text_level_2), AndroidExtensions.FBFTextSize_e.Big, lateralWidth);
            AndroidExtensions.SetFBFTextSize(this.FindViewById<TextView>(Resource.Id.fat_text_level_3), AndroidExtensions.FBFTextSize_e.Big, lateralWidth);
            AndroidExtensions.SetFBFTextSize(this.FindViewById<TextView>(Resource.Id.fat_text_conventional_alarm), AndroidExtensions.FBFTextSize_e.Big, lateralWidth);
            AndroidExtensions.SetFBFTextSize(this.FindViewById<TextView>(Resource.Id.fat_text_system_fault), AndroidExtensions.FBFTextSize_e.Big, lateralWidth);
            AndroidExtensions.SetFBFTextSize(this.FindViewById<TextView>(Resource.Id.fat_text_caption_1), AndroidExtensions.FBFTextSize_e.Big, lateralWidth);
            AndroidExtensions.SetFBFTextSize(this.FindViewById<TextView>(Resource.Id.fat_text_caption_2), AndroidExtensions.FBFTextSize_e.Big, lateralWidth);
            AndroidExtensions.SetFBFTextSize(this.FindViewById<TextView>(Resource.Id.fat_text_caption_fire), AndroidExtensions.FBFTextSize_e.Big, lateralWidth);
            AndroidExtensions.SetFBFTextSize(this.FindViewById<TextView>(Resource.Id.fat_text_caption_fault), AndroidExtensions.FBFTextSize_e.Big, lateralWidth);

            // The activity becomes the model's observer only here, at the end of the posted call,
            // after all sizes are set.
            this.fatModel.Observer = this;

            // Shows the container that OnCreate hid.
            viewSize.Visibility = ViewStates.Visible;
        }

        // This method fills the textboxes with texts from the language resources.
        private void InitializeFatTextBox()
        {
            this.FindViewById<TextView>(Resource.Id.fat_line3_text_2).Text = Txt.Get(Text.FatLine3_2);
            this.FindViewById<TextView>(Resource.Id.fat_line3_text_3).Text = Txt.Get(Text.FatLine3_3);
            this.FindViewById<TextView>(Resource.Id.fat_line3_text_4).Text = Txt.Get(Text.FatLine3_4);
            this.FindViewById<TextView>(Resource.Id.fat_line3_text_5).Text = Txt.Get(Text.FatLine3_5);
            this.FindViewById<TextView>(Resource.Id.fat_line3_text_6).Text = Txt.Get(Text.FatLine3_6);
            // Texts 7 and 9 are left blank rather than read from the language resources.
            this.FindViewById<TextView>(Resource.Id.fat_line3_text_7).Text = "";
            this.FindViewById<TextView>(Resource.Id.fat_line3_text_8).Text = Txt.Get(Text.FatLine3_8);
            this.FindViewById<TextView>(Resource.Id.fat_line3_text_9).Text = "";
            this.FindViewById<TextView>(Resource.Id.fat_line3_text_10).Text = Txt.Get(Text.FatLine3_10);
            this.FindViewById<TextView>(Resource.Id.fat_line3_text_11).Text = Txt.Get(Text.FatLine3_11);
            this.FindViewById<TextView>(Resource.Id.fat_info3_text).Text = Txt.Get(Text.FatInfo3);
            this.FindViewById<TextView>(Resource.Id.fat_text_caption_1).Text = Txt.Get(Text.FatCaptionLine1);
            this.FindViewById<TextView>(Resource.Id.fat_text_caption_2).Text = Txt.Get(Text.FatCaptionLine2);
        }

        /// <summary>
        /// Forwards the display button click to the model without touching any view itself.
        /// </summary>
        public void anzeigeebene(object sender, EventArgs e)
        {
            fatModel.DisplayButtonCommand();
        }

        /// <summary>
        /// Shows the silence confirmation, dialog id 1, only when the project's API reports the
        /// panel as writable; otherwise the click does nothing. A managed dialog is built once
        /// through OnCreateDialog and reused on later calls.
        /// </summary>
        public void summerAb(object sender, EventArgs e)
        {
            if (ActiveProject.Api.FatIsWritable)
            {
                this.ShowDialog(1);
            }
        }

        /// <summary>
        /// Forwards the top button click to the model.
        /// </summary>
        public void weitereMeldungenTop(object sender, EventArgs e)
        {
            fatModel.TopButtonCommand();
        }

        /// <summary>
        /// Forwards the bottom button click to the model.
        /// </summary>
        public void weitereMeldungenBot(object sender, EventArgs e)
        {
            fatModel.BottomButtonCommand();
        }

        // This method creates the alert box.
        protected override Dialog OnCreateDialog(int id)
        {
            AlertDialog.Builder builder = new AlertDialog.Builder(this, Resource.Style.AlertDialog_Theme);
            builder.SetIconAttribute(Android.Resource.Attribute.AlertDialogIcon);

            // Cancel only closes the dialog.
            builder.SetNegativeButton(Txt.Get(Text.Cancel), delegate {
            });
            // Only id 1 is built; any other id returns null, so no dialog is shown.
            if (id == 1){
                builder.SetTitle(Txt.Get(Text.FatSilenceQuestion));
                // Confirming calls dialog_silence_clicked, which tells the model to silence.
                builder.SetPositiveButton(Txt.Get(Text.FatSilence), new EventHandler<DialogClickEventArgs>(this.dialog_silence_clicked));
                return builder.Create();
            }
            return null;
        }
        
        /// <summary>
        /// Runs on the UI thread through DisplayChanged and copies the model's level flags, fault
        /// flag and captions into the views.
        /// </summary>
        private void UpdateFatDisplay()
        {
            this.ledLevel1.Visibility = this.fatModel.IsLevel1 ? ViewStates.Visible : ViewStates.Invisible;
            // Level 2 always takes the opposite of level 1, so exactly one of the two indicators
            // is visible.
            this.ledLevel2.Visibility = this.fatModel.IsLevel1 ? ViewStates.Invisible : ViewStates.Visible;

            // Bright red when the model reports a fault, a dark shade otherwise; the view stays
            // visible in both cases.
            if (this.fatModel.HasFault)
            {
                this.ledLevel3.SetBackgroundColor(Color.Rgb(223, 0, 0));
            }
            else
            {
                this.ledLevel3.SetBackgroundColor(Color.Rgb(55, 24, 0));
            }

            // PadRight only sets a minimum width: a caption shorter than 15 characters gets
            // trailing spaces and a longer one is kept whole. The fault caption is not padded.
            this.txtCaptionLevel1.Text = this.fatModel.CaptionLevel1.PadRight(15);
            this.txtCaptionLevel2.Text = this.fatModel.CaptionLevel2.PadRight(15);
            this.txtConventionalAlarm.Text = this.fatModel.CaptionConventionAlarm.PadRight(10);
            this.txtSystemFault.Text = this.fatModel.CaptionSystemFault.PadRight(10);
            this.txtCaptionLevel3.Text = this.fatModel.CaptionLevel3.PadRight(8);
            this.txtCaptionFire.Text = this.fatModel.CaptionFire.PadRight(10);
            this.txtCaptionFault.Text = this.fatModel.CaptionFault;
        }

        /// <summary>
        /// Runs on the UI thread through LedChanged and redraws each mapped LED from its state in
        /// the model.
        /// </summary>
        private void SetFatLeds()
        {
            foreach (FatModel.FatLed led in this.fatLeds.Keys)
            {
                switch (this.fatModel.GetFatLed(led))
                {
                    // On shows the lit drawable and Off the dark one for that LED.
                    case LedState_e.On:
                        this.fatLeds[led].SetBackgroundForApi(ContextCompat.GetDrawable(this, this.leftPositives[led]));
                        break;
                    case LedState_e.Off:
                        this.fatLeds[led].SetBackgroundForApi(ContextCompat.GetDrawable(this, this.leftZeros[led]));
                        break;
                    // A blinking LED is drawn lit only while the Receiver LED is also in Blink,
                    // otherwise dark; Receiver itself in Blink always passes this check and shows
                    // lit. Nothing in this activity toggles the image over time, so it changes
                    // only on the next SetFatLeds pass.
                    case LedState_e.Blink:
                        if (this.fatModel.GetFatLed(FatModel.FatLed.Receiver) == LedState_e.Blink)
                        {
                            this.fatLeds[led].SetBackgroundForApi(ContextCompat.GetDrawable(this, this.leftPositives[led]));
                        }
                        else
                        {
                            this.fatLeds[led].SetBackgroundForApi(ContextCompat.GetDrawable(this, this.leftZeros[led]));
                        }
                        break;
                    // Any other state leaves the LED's current background unchanged.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Positive button of the silence dialog; passes the command to the model.
        /// </summary>
        private void dialog_silence_clicked(object sender, DialogClickEventArgs e)
        {
            this.fatModel.Silence();
        }
    }
}
