// Stand-in for the Android host: Android.OS.Bundle, a string-keyed value store.
using System.Collections.Generic;

namespace Android.OS
{
	public sealed class Bundle : Java.Lang.Object
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();

		public Bundle() { }

		public Bundle(Bundle other)
		{
			if (other != null)
				PutAll(other);
		}

		public int Size() { return values.Count; }

		public bool IsEmpty { get { return values.Count == 0; } }

		public bool ContainsKey(string key) { return key != null && values.ContainsKey(key); }

		public ICollection<string> KeySet() { return new List<string>(values.Keys); }

		public void Remove(string key) { values.Remove(key); }

		public void Clear() { values.Clear(); }

		public void PutAll(Bundle other)
		{
			foreach (var pair in other.values)
				values[pair.Key] = pair.Value;
		}

		public object Get(string key) { return key != null && values.TryGetValue(key, out object value) ? value : null; }

		/// <summary>
		/// A null key throws here, because Dictionary refuses it; Android's Bundle accepts null
		/// keys.
		/// </summary>
		internal void Put(string key, object value) { values[key] = value; }

		T GetValue<T>(string key, T defaultValue)
		{
			object value = Get(key);
			return value is T typed ? typed : defaultValue;
		}

		public void PutString(string key, string value) { Put(key, value); }
		public void PutInt(string key, int value) { Put(key, value); }
		public void PutLong(string key, long value) { Put(key, value); }
		public void PutBoolean(string key, bool value) { Put(key, value); }
		public void PutFloat(string key, float value) { Put(key, value); }
		public void PutDouble(string key, double value) { Put(key, value); }
		public void PutStringArray(string key, string[] value) { Put(key, value); }
		public void PutBundle(string key, Bundle value) { Put(key, value); }

		/// <summary>
		/// Any stored value comes back through ToString, so an int 5 gives "5"; Android gives null
		/// for a value that is not a string.
		/// </summary>
		public string GetString(string key) { return Get(key)?.ToString(); }
		public string GetString(string key, string defaultValue) { return Get(key)?.ToString() ?? defaultValue; }
		public int GetInt(string key) { return GetValue(key, 0); }
		public int GetInt(string key, int defaultValue) { return GetValue(key, defaultValue); }
		public long GetLong(string key) { return GetValue(key, 0L); }
		public long GetLong(string key, long defaultValue) { return GetValue(key, defaultValue); }
		public bool GetBoolean(string key) { return GetValue(key, false); }
		public bool GetBoolean(string key, bool defaultValue) { return GetValue(key, defaultValue); }
		public float GetFloat(string key) { return GetValue(key, 0f); }
		public double GetDouble(string key) { return GetValue(key, 0d); }
		public string[] GetStringArray(string key) { return GetValue<string[]>(key, null); }
		public Bundle GetBundle(string key) { return GetValue<Bundle>(key, null); }
	}
}
