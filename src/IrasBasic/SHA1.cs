using System.Text;

namespace IrasBasic
{
	/// <summary>
	/// SHA-1 of a text, as the ServerBox login expects the password.
	/// </summary>
	public static class SHA1
	{
		/// <summary>
		/// Hash of the UTF-8 bytes of the text, as lower-case hex (40 characters).
		/// </summary>
		public static string Hash(string text)
		{
			byte[] hash = System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes(text));
			StringBuilder hex = new StringBuilder(hash.Length * 2);
			foreach (byte b in hash)
			{
				hex.Append(b.ToString("x2"));
			}
			return hex.ToString();
		}
	}
}
