/*
 * Builds a filter editor page over a FilterSettings object with three switchable sections: a time
 * range, per-layer in/out switches and a free-text filter. Each section's switch shows or hides
 * its controls through a Toggled handler. The constructor builds every control first and then
 * calls Initialize, which copies the settings into the controls. Search runs Apply to write the
 * controls back into the same FilterSettings instance the caller passed in, then calls the
 * launcher's CloseForm(true). Cancel calls CloseForm(false) and leaves the settings untouched.
 */
using System.Collections.Generic;
using IrasBasic.Api;
using static IrasBasic.IrasProject;
using Xamarin.Forms;

namespace IrasBasic
{
    public class FilterLayoutPage : ContentPage
	{
        private MyDatePicker _fromDate;
        private MyDatePicker _toDate;
        private MyTimePicker _fromTime;
        private MyTimePicker _toTime;
        private Grid _dateGrid;
        private Grid _layerGrid;
        private Entry _filterText;
        private Button _search;
        private Button _cancel;
        private IFilterLauncher _launcher;
        private Switch _date;
        private Switch _layer;
        private Switch _object;
        private List<LayerFilterCell> _layerFilters;
        /// <summary>
        /// This is the caller's instance: Apply overwrites its fields in place, so the caller reads
        /// the result from its own reference after CloseForm(true).
        /// </summary>
        private FilterSettings _filter;

        public FilterLayoutPage(IFilterLauncher _launcher, FilterSettings _filter) : 
            this(_launcher, _filter, IrasLayoutOption.Phone)
        {
        }

        public FilterLayoutPage(IFilterLauncher _launcher, FilterSettings _filter, IrasLayoutOption _layout)
        {
            // Fallback font and padding are kept when the layout is not Phone and the platform
            // matches none of the cases below, for example 30-point text with 20 units of padding.
            var f = Font.OfSize("Default", 30);
            var p = 20;

            this._launcher = _launcher;
            this._filter = _filter;

            var device_font = Device.GetNamedSize(NamedSize.Small, new Label());
            var tablet_font = Device.GetNamedSize(NamedSize.Large, new Label());

            // Phone layout picks smaller fonts and halves the padding to 10; every other layout
            // option keeps padding 20 and uses medium or large sizes.
            if (_layout == IrasLayoutOption.Phone)
            {
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS: f = Font.SystemFontOfSize(device_font); break;
                    case Device.Android: f = Font.OfSize("Default", 15); break;
                    case Device.UWP: f = Font.OfSize("Segoe UI", NamedSize.Small); break;
                }
                p = 10;
            }
            else
            {
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS: f = Font.SystemFontOfSize(tablet_font); break;
                    case Device.Android: f = Font.OfSize("Default", NamedSize.Medium); break;
                    case Device.UWP: f = Font.OfSize("Segoe UI", NamedSize.Medium); break;
                }
            }

            var page = new StackLayout { Orientation = StackOrientation.Vertical, BackgroundColor = new Color(237.0 / 255.0, 237.0 / 255.0, 237.0 / 255.0), Padding = new Thickness(0, 20, 0, 20) };

            var area = new StackLayout() { Orientation = StackOrientation.Vertical, Padding = p };

            var scroll = new ScrollView() { Content = area, VerticalOptions = LayoutOptions.FillAndExpand };

            var labelColor = new Color(32 / 255.0, 110 / 255.0, 134 / 255.0);

            //append a headline bar
            var sub1 = new StackLayout() { Orientation = StackOrientation.Vertical, Padding = p, BackgroundColor = new Color(237.0 / 255.0, 237.0 / 255.0, 237.0 / 255.0) };

            // Star widths 10:1 give the label about 10/11 of the row and the switch the remaining
            // 1/11.
            var check = new Grid() { RowSpacing = 10, ColumnSpacing = p };
            check.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(10.0, GridUnitType.Star) });
            check.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.0, GridUnitType.Star) });

            check.Children.Add(new Label() { Text = "Zeitfilter", FontFamily = f.FontFamily, FontSize = f.FontSize, TextColor = labelColor }, 0, 0);

            _date = new Switch();
            _date.Toggled += DateToggle;
            check.Children.Add(_date, 1, 0);

            sub1.Children.Add(check);

            area.Children.Add(sub1);


            var dateGrid = new Grid() { RowSpacing = 10, ColumnSpacing = p };

            dateGrid.Children.Add(new Label() { Text = "Von", FontFamily = f.FontFamily, FontSize = f.FontSize, TextColor = labelColor }, 0, 0);

            dateGrid.Children.Add(new Label() { Text = "Bis", FontFamily = f.FontFamily, FontSize = f.FontSize, TextColor = labelColor }, 0, 1);

            // These picker values are overwritten by Initialize at the end of the constructor.
            _fromDate = new MyDatePicker { Date = new System.DateTime(2017, 5, 5) };
            dateGrid.Children.Add(_fromDate, 1, 0);

            _fromTime = new MyTimePicker { Time = new System.TimeSpan(0, 0, 0) };
            dateGrid.Children.Add(_fromTime, 2, 0);

            _toDate = new MyDatePicker { Date = System.DateTime.Now };
            dateGrid.Children.Add(_toDate, 1, 1);

            _toTime = new MyTimePicker { Time = new System.TimeSpan(23, 59, 0) };
            dateGrid.Children.Add(_toTime, 2, 1);

            sub1.Children.Add(dateGrid);
            _dateGrid = dateGrid;
            // The grid starts hidden and the switch starts off so both agree. Initialize then sets
            // IsToggled from the settings, and the Toggled handler attached above makes the grid
            // visible when that value is true.
            dateGrid.IsVisible = false;
            _date.IsToggled = false;


            //append a headline bar
            var sub2 = new StackLayout() { Orientation = StackOrientation.Horizontal, Padding = p, BackgroundColor = new Color(237.0 / 255.0, 237.0 / 255.0, 237.0 / 255.0) };


            var check1 = new Grid() { RowSpacing = 10, ColumnSpacing = p };
            check1.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(10.0, GridUnitType.Star) });
            check1.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.0, GridUnitType.Star) });

            check1.Children.Add(new Label() { Text = "Ebenenfilter", FontFamily = f.FontFamily, FontSize = f.FontSize, TextColor = labelColor }, 0, 0);

            _layer = new Switch();
            _layer.Toggled += LayerToggle;
            check1.Children.Add(_layer, 1, 0);

            sub2.Children.Add(check1);

            area.Children.Add(sub2);





            //append a zone with a row for each layer
            var layerGrid = _layerGrid = new Grid() { RowSpacing = 10, ColumnSpacing = p };
            layerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            layerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            layerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });


            layerGrid.Children.Add(new Label() { Text = "Ebene", FontFamily = f.FontFamily, FontSize = f.FontSize, TextColor = labelColor }, 0, 0);
            layerGrid.Children.Add(new Label() { Text = "Zugang", FontFamily = f.FontFamily, FontSize = f.FontSize, TextColor = labelColor }, 1, 0);

            // One row per event layer definition of the currently selected project, starting at
            // row 1 because row 0 holds the column headers.
            var layerDefs = A.ProjectStore.Instance.SelectedProject.Api.GetEventLayerDefinitions();

            _layerFilters = new List<LayerFilterCell>();

            // With three layer definitions they fill rows 1 to 3, and the extra Neutral row below
            // lands on row 4.
            int next = 1;
            foreach (var ld in layerDefs)
            {
                layerGrid.Children.Add(new Label() { Text = ld.Name, FontFamily = f.FontFamily, FontSize = f.FontSize, TextColor = labelColor }, 0, next);
                // Each cell ties a layer id to its two switches; Initialize and Apply find the
                // layer's state only through this list, not through the grid.
                var cell = new LayerFilterCell { Layerid = ld.LayerId, Comming = new Switch(), Going = new Switch() };
                _layerFilters.Add(cell);
                layerGrid.Children.Add(cell.Comming, 1, next);
                layerGrid.Children.Add(cell.Going, 2, next);
                next += 1;
            }

            layerGrid.Children.Add(new Label() { Text = "Neutral", FontFamily = f.FontFamily, FontSize = f.FontSize, TextColor = labelColor }, 0, next);
            // The Neutral row uses layer id 0, so a stored filter entry with Id 0 drives these
            // switches and Apply always writes an entry with Id 0.
            var neutral = new LayerFilterCell { Layerid = 0, Comming = new Switch(), Going = new Switch() };
            _layerFilters.Add(neutral);
            layerGrid.Children.Add(neutral.Comming, 1, next);
            layerGrid.Children.Add(neutral.Going, 2, next);


            sub2.Children.Add(layerGrid);
            _layerGrid = layerGrid;
            layerGrid.IsVisible = false;
            _layer.IsToggled = false;




            var sub3 = new StackLayout() { Orientation = StackOrientation.Horizontal, Padding = p, BackgroundColor = new Color(237.0 / 255.0, 237.0 / 255.0, 237.0 / 255.0) };

            var check2 = new Grid() { RowSpacing = 10, ColumnSpacing = p };
            check2.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(10.0, GridUnitType.Star) });
            check2.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.0, GridUnitType.Star) });

            check2.Children.Add(new Label() { Text = "Textfilter", FontFamily = f.FontFamily, FontSize = f.FontSize, TextColor = labelColor }, 0, 0);

            _object = new Switch();
            _object.Toggled += ObjectToggled;
            check2.Children.Add(_object, 1, 0);

            sub3.Children.Add(check2);

            area.Children.Add(sub3);





            var filterText = _filterText = new Entry();
            sub3.Children.Add(filterText);
            _filterText.IsVisible = false;
            // As with the other sections, the entry stays hidden until Initialize or the user
            // turns the switch on.
            _object.IsToggled = false;

            var body = new StackLayout() { Orientation = StackOrientation.Vertical };
            body.Children.Add(scroll);
            page.Children.Add(body);

            var footer = new Grid() { RowSpacing = 10, ColumnSpacing = 20 };
            footer.Padding = p;
            footer.MinimumHeightRequest = 70;
            footer.BackgroundColor = new Color(48.0 / 255.0, 156.0 / 255.0, 200.0 / 255.0);
            // EndAndExpand pushes the button bar to the bottom of the page below the scrolling
            // body.
            footer.VerticalOptions = LayoutOptions.EndAndExpand;

            // Pixel width divided by density gives the screen width in device-independent units,
            // used for the button sizes below.
            var width = Android.App.Application.Context.Resources.DisplayMetrics.WidthPixels / Android.App.Application.Context.Resources.DisplayMetrics.Density;

            var search = _search = new Button { Text = "Suchen",  Font = f };
            search.TextColor = Color.FromRgb(237.0, 237.0, 237.0);
            search.BackgroundColor = new Color(48.0 / 255.0, 156.0 / 255.0, 200.0 / 255.0);
            search.HorizontalOptions = LayoutOptions.Start;
            // Each button gets half the screen width minus 40 units of padding and spacing, in the
            // device-independent units Forms lays out in; on a 1080 px screen of density 3 that is
            // (360 - 40) / 2 = 160.
            search.WidthRequest = (width - 40) / 2;
            footer.Children.Add(search, 0, 0);
            search.Clicked += Search;

            var cancel = _cancel = new Button { Text = "Cancel", Font = f };
            cancel.TextColor = Color.FromRgb(237.0, 237.0, 237.0);
            cancel.BackgroundColor = new Color(48.0 / 255.0, 156.0 / 255.0, 200.0 / 255.0);
            cancel.HorizontalOptions = LayoutOptions.Start;
            cancel.WidthRequest = (width - 40) / 2;
            _cancel.Clicked += Cancel;
            footer.Children.Add(cancel, 1, 0);

            page.Children.Add(footer);


            // Must run after every control exists and the Toggled handlers are attached, since it
            // sets switch states that drive section visibility.
            Initialize();
            this.Content = page;
        }

        private void Initialize()
        {
            _date.IsToggled = _filter.Dateused;
            _layer.IsToggled = _filter.Layerused;
            _object.IsToggled = _filter.Objectused;
            // Date and time come from the same stored DateTime but go to separate pickers, so the
            // date part and the hour, minute and second part are split here; fractions of a second
            // are dropped.
            _fromDate.Date = new System.DateTime(_filter.From.Year, _filter.From.Month, _filter.From.Day);
            _toDate.Date = new System.DateTime(_filter.To.Year, _filter.To.Month, _filter.To.Day);
            _fromTime.Time = new System.TimeSpan(_filter.From.Hour, _filter.From.Minute, _filter.From.Second);
            _toTime.Time = new System.TimeSpan(_filter.To.Hour, _filter.To.Minute, _filter.To.Second);

            // Entries are matched to cells by id. Filter entries whose id has no cell are ignored,
            // and cells with no entry keep their switches off. If two entries share an id, the
            // later one wins.
            foreach (var f in _filter.Layerfilter)
            {
                foreach (var d in _layerFilters)
                {
                    if (d.Layerid == f.Id)
                    {
                        // Any value other than Neutral turns the switch on, while Apply writes
                        // back only Neutral or InComingOnly (OutGoingOnly for the going side).
                        d.Comming.IsToggled = f.InComing != IrasBasic.Api.LayerFilter.Neutral;
                        d.Going.IsToggled = f.OutGoing != IrasBasic.Api.LayerFilter.Neutral;
                    }
                }
            }
            _filterText.Text = _filter.FilterText;
        }

        private void Apply()
        {
            _filter.Dateused = _date.IsToggled;
            _filter.Layerused = _layer.IsToggled;
            _filter.Objectused = _object.IsToggled;
            // Recombines each date picker with its time picker; for example 5 May and 08:30:00
            // become 5 May 08:30:00.
            _filter.From = new System.DateTime(_fromDate.Date.Year, _fromDate.Date.Month, _fromDate.Date.Day, _fromTime.Time.Hours, _fromTime.Time.Minutes, _fromTime.Time.Seconds);
            _filter.To = new System.DateTime(_toDate.Date.Year, _toDate.Date.Month, _toDate.Date.Day, _toTime.Time.Hours, _toTime.Time.Minutes, _toTime.Time.Seconds);
            // The list is rebuilt from scratch rather than updated, so it ends up with exactly one
            // entry per cell, including the Neutral row, whether or not the layer section is
            // switched on.
            _filter.Layerfilter = new List<Api.LevelFilter>();
            foreach( var f in _layerFilters)
            {
                _filter.Layerfilter.Add(
                    new Api.LevelFilter { Id = f.Layerid,
                        InComing = f.Comming.IsToggled == false ? Api.LayerFilter.Neutral : Api.LayerFilter.InComingOnly,
                        OutGoing = f.Going.IsToggled == false ? Api.LayerFilter.Neutral : Api.LayerFilter.OutGoingOnly
                    });
            }
            // The text is copied even when the text filter is off; Objectused records whether it
            // applies.
            _filter.FilterText = _filterText.Text;
        }

        private void Search(object sender, System.EventArgs e)
        {
            // Apply must run before CloseForm so the launcher sees the updated settings when it is
            // told the form closed with true.
            Apply();
            _launcher.CloseForm(true);
        }

        private void Cancel(object sender, System.EventArgs e)
        {
            // No Apply here, so switch and picker changes made on the page are discarded.
            _launcher.CloseForm(false);
        }

        private void ObjectToggled(object sender, ToggledEventArgs e)
        {
            // Each handler is attached to exactly one switch, so the cast always yields that
            // switch.
            _filterText.IsVisible = (sender as Switch).IsToggled;
        }

        private void LayerToggle(object sender, ToggledEventArgs e)
        {
            _layerGrid.IsVisible = (sender as Switch).IsToggled;
        }

        private void DateToggle(object sender, ToggledEventArgs e)
        {
            _dateGrid.IsVisible = (sender as Switch).IsToggled;
        }
    }
}
