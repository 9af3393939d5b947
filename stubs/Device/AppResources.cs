// Stand-in for the Android device: the app's resources (src/Resources) read from their files, as the
// packaged app's resource table would give them: strings, layouts inflated to views, preference screens.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Preferences;
using Android.Views;
using Android.Widget;

namespace AndroidDevice
{
	public sealed class AppResources
	{
		static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
		readonly Assembly app;
		readonly Dictionary<string, Dictionary<string, int>> ids = new Dictionary<string, Dictionary<string, int>>();
		readonly Dictionary<int, string> idNames = new Dictionary<int, string>();
		readonly Dictionary<string, string> dimens = new Dictionary<string, string>();

		public AppResources(Assembly app)
		{
			this.app = app;
			Folder = FindFolder();
			// The app's Resource class (IrasBasic.Resource, as the Xamarin build writes it): one nested class of ids per kind.
			var resource = app.GetTypes().First(t => t.Name == "Resource" && t.DeclaringType == null && t.GetNestedType("Layout") != null);
			foreach (var kind in resource.GetNestedTypes())
			{
				var map = new Dictionary<string, int>();
				foreach (var field in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
					map[field.Name] = (int)field.GetValue(null);
				ids[kind.Name] = map;
			}
			foreach (var id in Ids("Id"))
				idNames[id.Value] = id.Key;
			LoadValues();
		}

		/// <summary>The folder holding layout/, values/, xml/ …</summary>
		public string Folder { get; private set; }

		/// <summary>Copied beside the program by its build (app/Resources), else where the build found them in the checkout.</summary>
		static string FindFolder()
		{
			string copied = Path.Combine(AppContext.BaseDirectory, "app", "Resources");
			if (Directory.Exists(copied))
				return copied;
			string baked = typeof(AppResources).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "AppResources").Value;
			if (Directory.Exists(baked))
				return baked;
			throw new DirectoryNotFoundException("the app's resources are neither in " + copied + " nor in " + baked);
		}

		Dictionary<string, int> Ids(string kind) { return ids.TryGetValue(kind, out var map) ? map : new Dictionary<string, int>(); }

		/// <summary>The name of a view id (Resource.Id), or null.</summary>
		public string IdName(int id) { return idNames.TryGetValue(id, out string name) ? name : null; }

		/// <summary>The name of a resource id of that kind (Layout, Xml, Raw …); an unknown id throws, as on Android.</summary>
		public string NameOf(string kind, int id)
		{
			foreach (var pair in Ids(kind))
				if (pair.Value == id)
					return pair.Key;
			throw new Android.Content.Res.Resources.NotFoundException("Resource ID #0x" + id.ToString("x") + " (no " + kind.ToLowerInvariant() + " resource)");
		}

		/// <summary>
		/// Only the default values folder is read, and only its string and dimen entries are kept,
		/// so a language or screen qualifier folder never applies, unlike Android, which picks
		/// values by the device configuration.
		/// </summary>
		void LoadValues()
		{
			foreach (string file in Directory.GetFiles(Path.Combine(Folder, "values"), "*.xml"))
				foreach (var element in XDocument.Load(file).Root.Elements())
				{
					string name = (string)element.Attribute("name");
					if (element.Name == "string" && Ids("String").TryGetValue(name, out int id))
						lock (Android.Content.Res.Resources.Strings)
							Android.Content.Res.Resources.Strings[id] = Unescape(element.Value);
					else if (element.Name == "dimen")
						dimens[name] = element.Value.Trim();
				}
		}

		static string Unescape(string text)
		{
			return text.Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\n", "\n").Replace("\\t", "\t");
		}

		/// <summary>A text attribute: plain, or @string/name.</summary>
		string Text(string value)
		{
			if (value != null && value.StartsWith("@string/"))
				return Android.App.Application.Context.Resources.GetString(Ids("String")[value.Substring(8)]);
			return value;
		}

		/// <summary>The id of an @string/name reference, else 0.</summary>
		int StringId(string value)
		{
			return value != null && value.StartsWith("@string/") ? Ids("String")[value.Substring(8)] : 0;
		}

		/// <summary>A size attribute in pixels: match_parent/wrap_content, NNdp/sp/px or @dimen/name.</summary>
		int Size(string value, float density)
		{
			if (value == null || value == "wrap_content")
				return ViewGroup.LayoutParams.WrapContent;
			if (value == "match_parent" || value == "fill_parent")
				return ViewGroup.LayoutParams.MatchParent;
			if (value.StartsWith("@dimen/"))
				value = dimens[value.Substring(7)];
			string number = new string(value.TakeWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
			float size = float.Parse(number, CultureInfo.InvariantCulture);
			// Every unit but px is scaled by density here, so sp ignores the font scale and pt, in
			// or mm come out wrong; the cast also truncates where Android rounds, so 10.5dp at
			// density 1 gives 10 here and 11 on Android.
			return (int)(value.EndsWith("px") ? size : size * density);
		}

		/// <summary>Inflates the layout resource of that id (what LayoutInflater.Inflate and SetContentView do).</summary>
		public View Inflate(Context context, int layoutId)
		{
			string name = NameOf("Layout", layoutId);
			string file = Path.Combine(Folder, "layout", name + ".axml");
			if (!File.Exists(file))
				file = Path.Combine(Folder, "layout", name + ".xml");
			var root = XDocument.Load(file, LoadOptions.SetLineInfo).Root;
			return Create(context, root, null, name);
		}

		/// <summary>
		/// Only the attributes read below are applied, so margins, padding and RelativeLayout rules
		/// such as layout_below are dropped, and include and merge tags fail as unknown classes.
		/// Every parent but RelativeLayout gives its children LinearLayout parameters, and so does
		/// a layout's root, which Android leaves without any when it is inflated with no parent.
		/// </summary>
		View Create(Context context, XElement element, ViewGroup parent, string layout)
		{
			Type type = ViewType(element.Name.LocalName);
			if (type == null)
				throw new InflateException("Binary XML file " + layout + " line #" + ((System.Xml.IXmlLineInfo)element).LineNumber + ": Error inflating class " + element.Name.LocalName);
			var view = (View)Activator.CreateInstance(type, context);
			string Attr(string attr) { return (string)element.Attribute(AndroidNs + attr); }

			string id = Attr("id");
			if (id != null && Ids("Id").TryGetValue(id.Substring(id.IndexOf('/') + 1), out int viewId))
				view.Id = viewId;
			float density = context.Resources.DisplayMetrics.Density;
			ViewGroup.LayoutParams layoutParams;
			if (parent is RelativeLayout)
				layoutParams = new RelativeLayout.LayoutParams(Size(Attr("layout_width"), density), Size(Attr("layout_height"), density));
			else
			{
				var linear = new LinearLayout.LayoutParams(Size(Attr("layout_width"), density), Size(Attr("layout_height"), density));
				if (Attr("layout_weight") != null)
					linear.Weight = float.Parse(Attr("layout_weight"), CultureInfo.InvariantCulture);
				if (Attr("layout_gravity") != null)
					linear.Gravity = Gravity(Attr("layout_gravity"));
				layoutParams = linear;
			}
			view.LayoutParameters = layoutParams;
			switch (Attr("visibility"))
			{
				case "gone": view.Visibility = ViewStates.Gone; break;
				case "invisible": view.Visibility = ViewStates.Invisible; break;
			}
			if (view is LinearLayout linearLayout && Attr("orientation") == "vertical")
				linearLayout.Orientation = Android.Widget.Orientation.Vertical;
			if (view is TextView textView)
			{
				if (Attr("text") != null)
					textView.Text = Text(Attr("text"));
				if (Attr("hint") != null)
					textView.Hint = Text(Attr("hint"));
			}
			if (view is ViewGroup group)
				foreach (var child in element.Elements())
					group.AddView(Create(context, child, group, layout));
			return view;
		}

		static GravityFlags Gravity(string value)
		{
			GravityFlags gravity = GravityFlags.NoGravity;
			foreach (string part in value.Split('|'))
				gravity |= (GravityFlags)Enum.Parse(typeof(GravityFlags), part.Replace("_", ""), true);
			return gravity;
		}

		/// <summary>The view class of a layout element: a framework name (TextView → Android.Widget.TextView), a
		/// full Java name (android.support.v4.widget.DrawerLayout), or one of the app's own views (com.sylelia.ScaleImageView).</summary>
		Type ViewType(string name)
		{
			var framework = typeof(View).Assembly;
			if (!name.Contains('.'))
				return framework.GetType("Android.Widget." + name) ?? framework.GetType("Android.Views." + name);
			var views = framework.GetTypes().Concat(app.GetTypes()).Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract).ToList();
			return views.FirstOrDefault(t => string.Equals(t.FullName, name, StringComparison.OrdinalIgnoreCase))
				?? views.FirstOrDefault(t => string.Equals(Java.Lang.Class.FromType(t).Name, name, StringComparison.OrdinalIgnoreCase))
				?? views.FirstOrDefault(t => t.Assembly == app && t.Name == name.Substring(name.LastIndexOf('.') + 1));
		}

		/// <summary>The preferences of a preference-screen XML resource.</summary>
		public IEnumerable<Preference> Preferences(Context context, int xmlId)
		{
			var root = XDocument.Load(Path.Combine(Folder, "xml", NameOf("Xml", xmlId) + ".xml")).Root;
			// The screen comes back flattened: categories are listed beside their children and
			// nothing is nested, unlike the hierarchy Android inflates.
			foreach (var element in root.Descendants())
			{
				var type = typeof(Preference).Assembly.GetType("Android.Preferences." + element.Name.LocalName) ?? typeof(Preference);
				var preference = (Preference)Activator.CreateInstance(type, context);
				preference.Key = Text((string)element.Attribute(AndroidNs + "key"));
				preference.Title = Text((string)element.Attribute(AndroidNs + "title"));
				preference.Summary = Text((string)element.Attribute(AndroidNs + "summary"));
				string defaultValue = Text((string)element.Attribute(AndroidNs + "defaultValue"));
				// As PreferenceManager.setDefaultValues does: a default is stored when the key has no value yet.
				var prefs = PreferenceManager.GetDefaultSharedPreferences(context);
				if (preference.Key != null && defaultValue != null && !prefs.Contains(preference.Key))
				{
					if (defaultValue == "true" || defaultValue == "false")
						prefs.Edit().PutBoolean(preference.Key, defaultValue == "true").Commit();
					else
						prefs.Edit().PutString(preference.Key, defaultValue).Commit();
				}
				yield return preference;
			}
		}

		/// <summary>The headers of a preference-headers XML resource.</summary>
		public IEnumerable<PreferenceActivity.Header> Headers(Context context, int xmlId)
		{
			var root = XDocument.Load(Path.Combine(Folder, "xml", NameOf("Xml", xmlId) + ".xml")).Root;
			foreach (var element in root.Elements())
			{
				string id = (string)element.Attribute(AndroidNs + "id");
				string title = (string)element.Attribute(AndroidNs + "title");
				string summary = (string)element.Attribute(AndroidNs + "summary");
				yield return new PreferenceActivity.Header
				{
					Id = id != null && Ids("Id").TryGetValue(id.Substring(id.IndexOf('/') + 1), out int headerId) ? headerId : -1,
					Title = title != null && title.StartsWith("@string/") ? null : title,
					TitleRes = StringId(title),
					Summary = summary != null && summary.StartsWith("@string/") ? null : summary,
					SummaryRes = StringId(summary),
					Fragment = (string)element.Attribute(AndroidNs + "fragment"),
				};
			}
		}
	}
}
