// Stand-in for the Android host: the Java.Lang classes the app uses besides Object.
using System;

namespace Java.Lang
{
	public sealed class Class : Object
	{
		readonly Type type;

		Class(Type type) { this.type = type; }

		public static Class FromType(Type type) { return new Class(type); }

		/// <summary>The Java class name: the one given by [Register], else the lower-cased namespace and the
		/// type name (nested types joined with '_'), as Xamarin writes it.</summary>
		public string Name
		{
			get
			{
				var register = (Android.Runtime.RegisterAttribute)Attribute.GetCustomAttribute(type, typeof(Android.Runtime.RegisterAttribute), false);
				if (register != null)
					return register.Name.Replace('/', '.');
				string name = type.Name;
				for (Type outer = type.DeclaringType; outer != null; outer = outer.DeclaringType)
					name = outer.Name + "_" + name;
				string ns = type.Namespace == null ? "" : type.Namespace.ToLowerInvariant() + ".";
				return ns + name;
			}
		}

		public string SimpleName { get { return type.Name; } }
	}

	public class Throwable : System.Exception
	{
		public Throwable() { }
		public Throwable(string message) : base(message) { }
	}

	public class Error : Throwable
	{
		public Error() { }
		public Error(string message) : base(message) { }
	}

	/// <summary>What the VM throws when a thread's stack runs out.</summary>
	public class StackOverflowError : Error
	{
		public StackOverflowError() { }
		public StackOverflowError(string message) : base(message) { }
	}

	public class AbstractMethodError : Error
	{
		public AbstractMethodError() { }
		public AbstractMethodError(string message) : base(message) { }
	}

	public class IllegalStateException : Throwable
	{
		public IllegalStateException() { }
		public IllegalStateException(string message) : base(message) { }
	}
}
