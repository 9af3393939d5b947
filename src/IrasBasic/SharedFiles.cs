using System.IO;
using A;

namespace IrasBasic
{
	/// <summary>
	/// Files the app hands to other apps (viewers) and no longer needs once it starts anew.
	/// </summary>
	internal static class SharedFiles
	{
		/// <summary>
		/// Deletes the document that IrasBasicApp.OpenDocument writes for the viewer app; a missing file is no error.
		/// </summary>
		internal static void Delete()
		{
			string filePath = Path.Combine(IrasBasicApp.GetProjectsPath(), IrasBasicApp.IrasX_Downloaded_FileName);
			if (File.Exists(filePath))
			{
				File.Delete(filePath);
			}
		}
	}
}
