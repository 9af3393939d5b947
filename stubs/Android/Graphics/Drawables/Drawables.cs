// Stand-in for the Android host: Android.Graphics.Drawables.
namespace Android.Graphics.Drawables
{
	public abstract class Drawable : Java.Lang.Object
	{
	}

	public class ColorDrawable : Drawable
	{
		public ColorDrawable(Color color) { Color = color; }
		public Color Color { get; set; }
	}

	public class BitmapDrawable : Drawable
	{
		public BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; }
		public Bitmap Bitmap { get; private set; }
	}

	/// <summary>A drawable resource of the app, known by its id (Resource.Drawable).</summary>
	public class ResourceDrawable : Drawable
	{
		public ResourceDrawable(int resourceId) { ResourceId = resourceId; }
		public int ResourceId { get; private set; }
	}
}
