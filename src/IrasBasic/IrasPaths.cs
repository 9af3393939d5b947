namespace IrasBasic
{
	/// <summary>
	/// Fixed keys under which the app keeps files of its own in the file cache, next to the
	/// cached media addresses.
	/// </summary>
	internal sealed class IrasPaths
	{
		/// <summary>
		/// The image shown with the revision (maintenance) view of a project.
		/// </summary>
		internal static readonly IrasPaths ReviewImageEvent = new IrasPaths("ReviewImageEvent");

		/// <summary>
		/// The key in the file cache.
		/// </summary>
		internal readonly string path;

		private IrasPaths(string path)
		{
			this.path = path;
		}
	}
}
