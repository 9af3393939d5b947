// Stand-in for the Android host: Android.Content.ISharedPreferences, kept in an XML file in the device's data folder.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Android.Content
{
	public interface ISharedPreferencesOnSharedPreferenceChangeListener
	{
		void OnSharedPreferenceChanged(ISharedPreferences sharedPreferences, string key);
	}

	public interface ISharedPreferencesEditor
	{
		ISharedPreferencesEditor PutString(string key, string value);
		ISharedPreferencesEditor PutInt(string key, int value);
		ISharedPreferencesEditor PutLong(string key, long value);
		ISharedPreferencesEditor PutFloat(string key, float value);
		ISharedPreferencesEditor PutBoolean(string key, bool value);
		ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values);
		ISharedPreferencesEditor Remove(string key);
		ISharedPreferencesEditor Clear();
		bool Commit();
		void Apply();
	}

	public interface ISharedPreferences
	{
		IDictionary<string, object> All { get; }
		bool Contains(string key);
		string GetString(string key, string defValue);
		int GetInt(string key, int defValue);
		long GetLong(string key, long defValue);
		float GetFloat(string key, float defValue);
		bool GetBoolean(string key, bool defValue);
		ICollection<string> GetStringSet(string key, ICollection<string> defValues);
		ISharedPreferencesEditor Edit();
		void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);
		void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener);
	}

	/// <summary>One named preference store: values in a dictionary, changed through an editor.</summary>
	public class SharedPreferences : Java.Lang.Object, ISharedPreferences
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();
		readonly List<ISharedPreferencesOnSharedPreferenceChangeListener> listeners = new List<ISharedPreferencesOnSharedPreferenceChangeListener>();

		/// <summary>The store of that name: data/data/&lt;package&gt;/shared_prefs/&lt;name&gt;.xml in the device's folder, read if it is there.</summary>
		public SharedPreferences(string name)
		{
			Name = name;
			FilePath = Path.Combine(Android.OS.Environment.DataDirectory.Path, "data", Context.AppPackageName, "shared_prefs", name + ".xml");
			if (File.Exists(FilePath))
				foreach (var element in XDocument.Load(FilePath).Root.Elements())
					values[(string)element.Attribute("name")] = Read(element);
		}

		public string Name { get; private set; }

		public string FilePath { get; private set; }

		static object Read(XElement element)
		{
			string value = (string)element.Attribute("value");
			switch (element.Name.LocalName)
			{
				case "int": return int.Parse(value, CultureInfo.InvariantCulture);
				case "long": return long.Parse(value, CultureInfo.InvariantCulture);
				case "float": return float.Parse(value, CultureInfo.InvariantCulture);
				case "boolean": return bool.Parse(value);
				case "set": return element.Elements().Select(e => e.Value).ToList();
				default: return element.Value;
			}
		}

		static XElement Write(string key, object value)
		{
			string kind = value is int ? "int" : value is long ? "long" : value is float ? "float" : value is bool ? "boolean" : value is string ? "string" : "set";
			var element = new XElement(kind, new XAttribute("name", key));
			if (value is string text)
				element.Value = text;
			else if (value is ICollection<string> set)
				element.Add(set.Select(v => new XElement("string", v)));
			else
				element.Add(new XAttribute("value", System.Convert.ToString(value, CultureInfo.InvariantCulture).ToLowerInvariant()));
			return element;
		}

		void Save()
		{
			XDocument document;
			lock (values)
				document = new XDocument(new XElement("map", values.Select(v => Write(v.Key, v.Value))));
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			document.Save(FilePath);
		}

		/// <summary>Raised after a commit (the store is saved by then), with the keys it changed.</summary>
		public event System.EventHandler<ICollection<string>> Committed;

		public IDictionary<string, object> All
		{
			get { lock (values) return new Dictionary<string, object>(values); }
		}

		public bool Contains(string key) { lock (values) return values.ContainsKey(key); }

		T Get<T>(string key, T defValue)
		{
			// A value stored under another type gives the default here, where Android throws
			// ClassCastException.
			lock (values)
				return values.TryGetValue(key, out object value) && value is T typed ? typed : defValue;
		}

		public string GetString(string key, string defValue) { return Get(key, defValue); }
		public int GetInt(string key, int defValue) { return Get(key, defValue); }
		public long GetLong(string key, long defValue) { return Get(key, defValue); }
		public float GetFloat(string key, float defValue) { return Get(key, defValue); }
		public bool GetBoolean(string key, bool defValue) { return Get(key, defValue); }
		public ICollection<string> GetStringSet(string key, ICollection<string> defValues) { return Get(key, defValues); }

		public ISharedPreferencesEditor Edit() { return new Editor(this); }

		public void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener)
		{
			// Listeners are held strongly, while Android keeps them only weakly.
			lock (listeners)
				if (!listeners.Contains(listener))
					listeners.Add(listener);
		}

		public void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener)
		{
			lock (listeners)
				listeners.Remove(listener);
		}

		void Apply(bool clear, Dictionary<string, object> changes)
		{
			var changed = new List<string>();
			lock (values)
			{
				if (clear)
				{
					changed.AddRange(values.Keys);
					values.Clear();
				}
				foreach (var change in changes)
				{
					if (change.Value == null)
						values.Remove(change.Key);
					else
						values[change.Key] = change.Value;
					if (!changed.Contains(change.Key))
						changed.Add(change.Key);
				}
			}
			Save();
			Committed?.Invoke(this, changed);
			ISharedPreferencesOnSharedPreferenceChangeListener[] toTell;
			lock (listeners)
				toTell = listeners.ToArray();
			// Every key put or removed is reported, even when its value is unchanged or it was
			// absent, and a clear reports each old key. This runs on the committing thread;
			// Android reports only real changes, on the main thread.
			foreach (string key in changed)
				foreach (var listener in toTell)
					listener.OnSharedPreferenceChanged(this, key);
		}

		sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
		{
			readonly SharedPreferences owner;
			readonly Dictionary<string, object> changes = new Dictionary<string, object>();
			bool clear;

			public Editor(SharedPreferences owner) { this.owner = owner; }

			ISharedPreferencesEditor Put(string key, object value) { changes[key] = value; return this; }

			public ISharedPreferencesEditor PutString(string key, string value) { return Put(key, value); }
			public ISharedPreferencesEditor PutInt(string key, int value) { return Put(key, value); }
			public ISharedPreferencesEditor PutLong(string key, long value) { return Put(key, value); }
			public ISharedPreferencesEditor PutFloat(string key, float value) { return Put(key, value); }
			public ISharedPreferencesEditor PutBoolean(string key, bool value) { return Put(key, value); }
			/// <summary>
			/// Stored as a list, so duplicates survive, where Android copies the values into a set.
			/// </summary>
			public ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values) { return Put(key, values == null ? null : new List<string>(values)); }
			public ISharedPreferencesEditor Remove(string key) { return Put(key, null); }
			public ISharedPreferencesEditor Clear() { clear = true; return this; }

			public bool Commit()
			{
				owner.Apply(clear, changes);
				changes.Clear();
				clear = false;
				return true;
			}

			/// <summary>
			/// Writes the file at once on the calling thread, where Android applies in memory and
			/// saves in the background.
			/// </summary>
			public void Apply() { Commit(); }
		}
	}
}
