// Stand-in for the Android host: Java.Lang.Object, the base of every Java-side object in Mono.Android.
using System;

namespace Java.Lang
{
	public class Object : IDisposable
	{
		public Object() { }

		/// <summary>Whatever a primitive or string was wrapped from (Java boxes it; here it is kept).</summary>
		internal object Boxed;

		/// <summary>
		/// Always zero here; in Mono.Android it is the object's JNI reference.
		/// </summary>
		public IntPtr Handle { get { return IntPtr.Zero; } }

		public Class Class { get { return Class.FromType(GetType()); } }

		/// <summary>
		/// A plain C# cast that gives null on a mismatch; Mono.Android's JavaCast throws instead.
		/// </summary>
		public T JavaCast<T>() where T : class { return this as T; }

		public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }

		protected virtual void Dispose(bool disposing) { }

		public override string ToString() { return Boxed != null ? Boxed.ToString() : base.ToString(); }

		public override bool Equals(object obj)
		{
			if (Boxed != null && obj is Object o && o.Boxed != null)
				return Boxed.Equals(o.Boxed);
			return base.Equals(obj);
		}

		public override int GetHashCode() { return Boxed != null ? Boxed.GetHashCode() : base.GetHashCode(); }

		static Object Wrap(object value) { return value == null ? null : new Object { Boxed = value }; }

		public static implicit operator Object(string value) { return Wrap(value); }
		public static implicit operator Object(int value) { return Wrap(value); }
		public static implicit operator Object(long value) { return Wrap(value); }
		public static implicit operator Object(bool value) { return Wrap(value); }
		public static implicit operator Object(float value) { return Wrap(value); }
		public static implicit operator Object(double value) { return Wrap(value); }

		public static explicit operator string(Object value) { return value?.ToString(); }
		public static explicit operator int(Object value) { return Convert.ToInt32(value.Boxed); }
		public static explicit operator long(Object value) { return Convert.ToInt64(value.Boxed); }
		public static explicit operator bool(Object value) { return Convert.ToBoolean(value.Boxed); }
	}
}
