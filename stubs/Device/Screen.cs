// Stand-in for the Android device: what is on the screen, as text — the top activity's views or Forms page,
// list rows as their adapters give them, an open dialog or menu — with a number for each control a user can touch.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Views;
using Android.Widget;
using Xamarin.Forms.Platform.Android;
using FormsView = Xamarin.Forms.View;

namespace AndroidDevice
{
	public sealed class Screen
	{
		readonly Phone phone;
		readonly List<object> touchable = new List<object>();
		readonly HashSet<Xamarin.Forms.Page> appeared = new HashSet<Xamarin.Forms.Page>();
		StringBuilder text;
		Menu menu;

		public Screen(Phone phone) { this.phone = phone; }

		/// <summary>The screen as text (built on the main thread); the numbers it gives are what the commands use.</summary>
		public string Render()
		{
			string result = null;
			phone.Main.Run(() => result = Build());
			return result;
		}

		string Build()
		{
			text = new StringBuilder();
			touchable.Clear();
			var activity = phone.Top;
			if (activity == null)
				Line(0, "(home screen)");
			else
			{
				Line(0, "== " + activity.GetType().Name + (activity.Title != null ? " \"" + activity.Title + "\"" : "") + " ==");
				if (activity is FormsApplicationActivity forms && forms.FormsApplication != null)
					Page(1, forms.FormsApplication.MainPage);
				else if (activity.ContentView != null)
					View(1, activity.ContentView);
				if (activity is Android.Preferences.PreferenceActivity preferences)
					Preferences(1, preferences);
				if (menu != null)
				{
					Line(1, "-- menu --");
					for (int i = 0; i < menu.Size(); i++)
						if (menu.GetItem(i).IsVisible)
							Line(2, Number(menu.GetItem(i)) + menu.GetItem(i).TitleFormatted);
				}
			}
			foreach (var dialog in phone.Dialogs)
				Dialog(dialog);
			return text.ToString();
		}

		void Line(int depth, string line) { text.Append(' ', depth * 2).AppendLine(line); }

		string Number(object target)
		{
			touchable.Add(target);
			return "[" + touchable.Count + "] ";
		}

		static string Quote(string value) { return value == null ? "" : " \"" + value.Replace("\n", "\\n") + "\""; }

		void View(int depth, View view)
		{
			if (view.Visibility != ViewStates.Visible)
				return;
			string name = phone.Resources.IdName(view.Id);
			string line = view.GetType().Name + (name != null ? " #" + name : "");
			if (view is TextView textView)
				line += Quote(textView.Text) + (textView.Hint != null && textView.Text.Length == 0 ? " (hint: " + textView.Hint + ")" : "");
			if (view is CompoundButton compound)
				line += compound.Checked ? " [x]" : " [ ]";
			if (view is CheckedTextView checkedText)
				line += checkedText.Checked ? " (checked)" : "";
			if (!view.Enabled)
				line += " (disabled)";
			bool touch = view.Enabled && (view.HasOnClickListeners || view.HasOnLongClickListeners || view is EditText || view is CompoundButton || view is AdapterView);
			Line(depth, (touch ? Number(view) : "") + line);
			if (view is ExpandableListView expandable)
				ExpandableRows(depth + 1, expandable);
			else if (view is AbsListView list)
				Rows(depth + 1, list);
			else if (view is ViewGroup group)
				for (int i = 0; i < group.ChildCount; i++)
					View(depth + 1, group.GetChildAt(i));
		}

		void Rows(int depth, AbsListView list)
		{
			var adapter = list.Adapter;
			if (adapter == null)
			{
				Line(depth, "(no adapter)");
				return;
			}
			Line(depth, "(" + adapter.Count + " rows)");
			// Every row the adapter reports is built here, each with a null convertView, unlike an
			// Android list, which builds views only for the rows on screen and reuses old row
			// views. So getView runs for all rows on every render.
			for (int i = 0; i < adapter.Count; i++)
				Row(depth, "row " + i + (list.IsItemChecked(i) ? " (checked)" : ""), adapter.GetView(i, null, list));
		}

		void ExpandableRows(int depth, ExpandableListView list)
		{
			var adapter = list.ExpandableListAdapter;
			if (adapter == null)
				return;
			int flat = 0;
			Line(depth, "(" + adapter.GroupCount + " groups)");
			for (int g = 0; g < adapter.GroupCount; g++)
			{
				bool expanded = list.IsGroupExpanded(g);
				Row(depth, "row " + flat++ + " group " + g + (expanded ? " (expanded)" : ""), adapter.GetGroupView(g, expanded, null, list));
				if (expanded)
					for (int c = 0; c < adapter.GetChildrenCount(g); c++)
						Row(depth + 1, "row " + flat++ + " child " + c, adapter.GetChildView(g, c, c == adapter.GetChildrenCount(g) - 1, null, list));
			}
		}

		void Row(int depth, string label, View row)
		{
			Line(depth, label + ":");
			if (row != null)
				View(depth + 1, row);
		}

		void Dialog(Dialog dialog)
		{
			Line(0, "== dialog" + Quote(dialog.Title) + " ==");
			if (dialog is AlertDialog alert)
			{
				if (alert.Message != null)
					Line(1, alert.Message);
				if (alert.Items != null)
					for (int i = 0; i < alert.Items.Count; i++)
						Line(1, Number(new DialogChoice(alert, i)) + alert.Items[i]);
				if (alert.ListAdapter != null)
					for (int i = 0; i < alert.ListAdapter.Count; i++)
						Row(1, Number(new DialogChoice(alert, i)) + "row " + i, alert.ListAdapter.GetView(i, null, null));
			}
			if (dialog.ContentView != null)
				View(1, dialog.ContentView);
			if (dialog is AlertDialog buttons)
				foreach (int which in new[] { AlertDialog.ButtonPositive, AlertDialog.ButtonNeutral, AlertDialog.ButtonNegative })
					if (buttons.GetButtonText(which) != null)
						Line(1, Number(new DialogChoice(buttons, which)) + "Button \"" + buttons.GetButtonText(which) + "\"");
		}

		/// <summary>A preference screen: its headers as a list, and the preferences of the fragments it shows.</summary>
		void Preferences(int depth, Android.Preferences.PreferenceActivity activity)
		{
			if (activity.Headers.Count > 0)
			{
				Line(depth, Number(activity.Headers) + "headers");
				for (int i = 0; i < activity.Headers.Count; i++)
				{
					var header = activity.Headers[i];
					string title = header.Title ?? (header.TitleRes != 0 ? activity.GetString(header.TitleRes) : "");
					string summary = header.Summary ?? (header.SummaryRes != 0 ? activity.GetString(header.SummaryRes) : null);
					Line(depth + 1, "row " + i + ": " + title + (summary != null ? " — " + summary : ""));
				}
			}
			foreach (var fragment in activity.FragmentManager.Fragments.OfType<Android.Preferences.PreferenceFragment>())
				foreach (var preference in fragment.PreferenceList)
				{
					string value = preference is Android.Preferences.EditTextPreference edit ? Quote(edit.Text)
						: preference is Android.Preferences.TwoStatePreference state ? (state.Checked ? " [x]" : " [ ]") : "";
					bool touch = preference is Android.Preferences.EditTextPreference || preference is Android.Preferences.TwoStatePreference;
					Line(depth, (touch ? Number(preference) : "") + preference.GetType().Name + " " + preference.Key + Quote(preference.Title) + value);
				}
		}

		sealed class DialogChoice
		{
			public DialogChoice(AlertDialog dialog, int which) { Dialog = dialog; Which = which; }
			public AlertDialog Dialog;
			public int Which;
		}

		// ---- Forms pages ----

		void Page(int depth, Xamarin.Forms.Page page)
		{
			if (page == null)
				return;
			var modal = page.Navigation.ModalStack.LastOrDefault();
			if (modal != null)
				page = modal;
			Enable(page);
			Line(depth, "Page " + page.GetType().Name + Quote(page.Title));
			switch (page)
			{
				case Xamarin.Forms.NavigationPage navigation: Page(depth + 1, navigation.CurrentPage); break;
				case Xamarin.Forms.TabbedPage tabs: Page(depth + 1, tabs.CurrentPage); break;
				case Xamarin.Forms.FlyoutPage flyout: Page(depth + 1, flyout.IsPresented ? flyout.Flyout : flyout.Detail); break;
				case Xamarin.Forms.ContentPage content: Element(depth + 1, content.Content); break;
			}
		}

		/// <summary>What a renderer does when it shows a page: the platform is on, and the page appears (once).</summary>
		void Enable(Xamarin.Forms.Page page)
		{
			// Each page gets Appearing at most once for the life of this Screen, and never
			// Disappearing. Xamarin.Forms sends Disappearing when a page leaves the screen and
			// Appearing again when it comes back.
			typeof(Xamarin.Forms.VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(page, true);
			if (appeared.Add(page))
				typeof(Xamarin.Forms.Page).GetMethod("SendAppearing", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(page, null);
		}

		void Element(int depth, Xamarin.Forms.Element element)
		{
			if (element == null || (element is Xamarin.Forms.VisualElement visual && !visual.IsVisible))
				return;
			string line = element.GetType().Name + (string.IsNullOrEmpty(element.StyleId) ? "" : " #" + element.StyleId);
			bool touch = element is FormsView view && view.GestureRecognizers.OfType<Xamarin.Forms.TapGestureRecognizer>().Any();
			switch (element)
			{
				case Xamarin.Forms.Label label: line += Quote(label.Text ?? label.FormattedText?.ToString()); break;
				case Xamarin.Forms.Button button: line += Quote(button.Text); touch = true; break;
				case Xamarin.Forms.Entry entry: line += Quote(entry.IsPassword && !string.IsNullOrEmpty(entry.Text) ? "••••" : entry.Text) + (string.IsNullOrEmpty(entry.Text) && entry.Placeholder != null ? " (hint: " + entry.Placeholder + ")" : ""); touch = true; break;
				case Xamarin.Forms.Editor editor: line += Quote(editor.Text); touch = true; break;
				case Xamarin.Forms.Switch toggle: line += toggle.IsToggled ? " [on]" : " [off]"; touch = true; break;
				case Xamarin.Forms.Image image: line += image.Source != null ? " (" + image.Source + ")" : ""; break;
				case Xamarin.Forms.Picker picker: line += Quote(picker.SelectedItem?.ToString()); touch = true; break;
				case Xamarin.Forms.ListView list: touch = true; break;
			}
			if (element is Xamarin.Forms.VisualElement ve && !ve.IsEnabled)
			{
				line += " (disabled)";
				touch = false;
			}
			Line(depth, (touch ? Number(element) : "") + line);
			if (element is Xamarin.Forms.ListView listView && listView.ItemsSource != null)
			{
				int i = 0;
				foreach (object item in listView.ItemsSource)
					Line(depth + 1, "row " + i++ + ": " + item);
			}
			else if (element is Xamarin.Forms.Picker pickerView)
				for (int i = 0; i < pickerView.Items.Count; i++)
					Line(depth + 1, "item " + i + ": " + pickerView.Items[i]);
			else if (element is Xamarin.Forms.Layout layout)
				foreach (var child in layout.Children)
					Element(depth + 1, child);
			else if (element is Xamarin.Forms.ContentView contentView)
				Element(depth + 1, contentView.Content);
			else if (element is Xamarin.Forms.ScrollView scroll)
				Element(depth + 1, scroll.Content);
		}

		// ---- what the user does ----

		object Target(int number)
		{
			if (number < 1 || number > touchable.Count)
				throw new ArgumentException("no control numbered " + number + " on the last screen");
			return touchable[number - 1];
		}

		/// <summary>A tap on the control of that number.</summary>
		public void Tap(int number)
		{
			var target = Target(number);
			phone.Main.Run(() =>
			{
				switch (target)
				{
					case DialogChoice choice: choice.Dialog.Click(choice.Which); break;
					case IMenuItem item: menu = null; phone.Top?.OnOptionsItemSelected(item); break;
					case View view: view.PerformClick(); break;
					case Android.Preferences.TwoStatePreference state: state.Checked = !state.Checked; break;
					case Xamarin.Forms.Button button: ((Xamarin.Forms.IButtonController)button).SendClicked(); break;
					case Xamarin.Forms.Switch toggle: toggle.IsToggled = !toggle.IsToggled; break;
					case FormsView formsView:
						foreach (var tap in formsView.GestureRecognizers.OfType<Xamarin.Forms.TapGestureRecognizer>())
							typeof(Xamarin.Forms.TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(tap, new object[] { formsView });
						break;
				}
			});
		}

		public void LongTap(int number)
		{
			var target = Target(number) as View ?? throw new ArgumentException("control " + number + " has no long press");
			phone.Main.Run(() => target.PerformLongClick());
		}

		/// <summary>Types text into a text field (it replaces what was there).</summary>
		public void Type(int number, string value)
		{
			var target = Target(number);
			phone.Main.Run(() =>
			{
				switch (target)
				{
					case EditText edit: edit.RequestFocus(); edit.Text = value; break;
					case Android.Preferences.EditTextPreference preference: preference.Text = value; break;
					// Completed is raised after every typed text. In Xamarin.Forms it fires only
					// when the user confirms the entry, for example with the return key.
					case Xamarin.Forms.Entry entry: entry.Text = value; ((Xamarin.Forms.IEntryController)entry).SendCompleted(); break;
					case Xamarin.Forms.Editor editor: editor.Text = value; break;
					default: throw new ArgumentException("control " + number + " takes no text");
				}
			});
		}

		/// <summary>A tap on a row of a list (or a choice of a picker).</summary>
		public void Item(int number, int position)
		{
			var target = Target(number);
			phone.Main.Run(() =>
			{
				switch (target)
				{
					case ExpandableListView expandable:
						long packed = expandable.GetExpandableListPosition(position);
						int child = ExpandableListView.GetPackedPositionChild(packed);
						int group = ExpandableListView.GetPackedPositionGroup(packed);
						if (group < 0)
							throw new ArgumentException("no row " + position);
						if (child < 0)
							expandable.PerformGroupClick(null, group);
						else
							expandable.PerformChildClick(null, group, child);
						break;
					case AbsListView list:
						var adapter = list.Adapter;
						if (adapter == null || position < 0 || position >= adapter.Count)
							throw new ArgumentException("no row " + position);
						list.SetItemChecked(position, true);
						list.PerformItemClick(adapter.GetView(position, null, list), position, adapter.GetItemId(position));
						break;
					case IList<Android.Preferences.PreferenceActivity.Header> headers:
						var activity = (Android.Preferences.PreferenceActivity)phone.Top;
						activity.OnHeaderClick(headers[position], position);
						break;
					case Xamarin.Forms.ListView formsList: formsList.NotifyRowTapped(position, null); break;
					case Xamarin.Forms.Picker picker: picker.SelectedIndex = position; break;
					default: throw new ArgumentException("control " + number + " has no rows");
				}
			});
		}

		/// <summary>The menu key: the top activity fills its options menu; its items get numbers.</summary>
		public void Menu()
		{
			phone.Main.Run(() =>
			{
				var activity = phone.Top;
				var filled = new Menu();
				// A new menu is created on every menu key press, and both OnCreateOptionsMenu and
				// OnPrepareOptionsMenu run on it each time. Android creates an activity's options
				// menu once, until it is invalidated, and runs only the prepare step each time the
				// menu is shown.
				if (activity != null && activity.OnCreateOptionsMenu(filled) && activity.OnPrepareOptionsMenu(filled) && filled.Size() > 0)
					menu = filled;
				else
					menu = null;
			});
		}

		/// <summary>The back key: an open dialog is cancelled, an open menu closed, else the activity handles it.</summary>
		public void Back()
		{
			phone.Main.Run(() =>
			{
				var dialog = phone.Dialogs.LastOrDefault();
				if (menu != null)
					menu = null;
				else if (dialog != null)
				{
					if (dialog.Cancelable)
						dialog.Cancel();
				}
				else
					phone.Back();
			});
		}
	}
}
