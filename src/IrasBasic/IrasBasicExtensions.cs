using System;
using System.Reflection;
using System.Text;
using A;

namespace IrasBasic
{
	/// <summary>
	/// Iras basic extensions.
	/// </summary>
	public static class IrasBasicExtensions
	{
		/// <summary>
		/// Shallows the compare public properties.
		/// </summary>
		/// <returns><c>true</c>, if compare public properties was shallowed, <c>false</c> otherwise.</returns>
		/// <param name="obj">Object.</param>
		/// <param name="comparedObj">Compared object.</param>
		public static bool ShallowComparePublicProperties(this object obj, object comparedObj)
		{
			// Equal references, including both null, count as equal before any property is read.
			if (obj == comparedObj)
			{
				return true;
			}

			if (comparedObj == null)
			{
				return false;
			}

			// Objects of different runtime types never compare equal, even if their properties
			// match.
			if (obj.GetType() != comparedObj.GetType())
			{
				return false;
			}

			PropertyInfo[] properties = obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);

			for (int i = 0; i < properties.Length; i = i + 1)
			{
				PropertyInfo property = properties[i];

				object valueA = property.GetValue(obj);
				object valueB = property.GetValue(comparedObj);

				// Object.Equals compares property values one level deep, so reference-type
				// properties must be the same instance or define their own equality.
				if (!object.Equals(valueA, valueB))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Sanitize the specified str.
		/// </summary>
		/// <returns>The sanitize.</returns>
		/// <param name="str">String.</param>
		public static string Sanitize(this string str)
		{
			StringBuilder result = new StringBuilder();

			bool previousFound = (byte)II.C(12489) != 0;
			// A null string throws here; an empty string returns an empty result.
			for (int i = 0; i < str.Length; i = i + 1)
			{
				int c = str[i];
				// While the flag is set, characters are dropped until one above the threshold
				// appears, and only then does normal filtering resume.
				if (previousFound)
				{
					if (c > II.C(12497))
					{
						previousFound = false;
						result.Append((char)c);
					}
				}
				else if (c >= II.C(12505))
				{
					result.Append((char)c);
				}
			}

			return result.ToString();
		}
	}
}
