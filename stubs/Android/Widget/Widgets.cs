// Stand-in for the Android host: Android.Widget layouts, images, progress bars.
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;

namespace Android.Widget
{
	public enum Orientation
	{
		Horizontal = 0,
		Vertical = 1,
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context) { }

		public Orientation Orientation { get; set; } = Orientation.Horizontal;

		public float WeightSum { get; set; } = -1f;

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
		{
			return Orientation == Orientation.Horizontal
				? new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
				: new LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
		}

		public new class LayoutParams : ViewGroup.MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height) { }

			public LayoutParams(int width, int height, float weight) : base(width, height) { Weight = weight; }

			public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }

			public float Weight { get; set; }

			public GravityFlags Gravity { get; set; } = (GravityFlags)(-1);
		}
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context) : base(context) { }

		public new class LayoutParams : ViewGroup.MarginLayoutParams
		{
			readonly int[] rules = new int[22];

			public LayoutParams(int width, int height) : base(width, height) { }

			public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }

			public void AddRule(LayoutRules verb) { rules[(int)verb] = -1; }

			public void AddRule(LayoutRules verb, int subject) { rules[(int)verb] = subject; }

			public int[] GetRules() { return rules; }
		}
	}

	public enum LayoutRules
	{
		LeftOf = 0,
		RightOf = 1,
		Above = 2,
		Below = 3,
		AlignBaseline = 4,
		AlignLeft = 5,
		AlignTop = 6,
		AlignRight = 7,
		AlignBottom = 8,
		AlignParentLeft = 9,
		AlignParentTop = 10,
		AlignParentRight = 11,
		AlignParentBottom = 12,
		CenterInParent = 13,
		CenterHorizontal = 14,
		CenterVertical = 15,
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context) { }
	}

	public class ScrollView : FrameLayout
	{
		public ScrollView(Context context) : base(context) { }
	}

	public class ImageView : View
	{
		public ImageView(Context context) : base(context) { }

		public enum ScaleType
		{
			Matrix = 0,
			FitXy = 1,
			FitStart = 2,
			FitCenter = 3,
			FitEnd = 4,
			Center = 5,
			CenterCrop = 6,
			CenterInside = 7,
		}

		public Drawable Drawable { get; private set; }

		public ScaleType Scale { get; private set; } = ScaleType.FitCenter;

		public void SetScaleType(ScaleType scaleType) { Scale = scaleType; }

		public void SetImageResource(int resId) { Drawable = new ResourceDrawable(resId); }

		public void SetImageBitmap(Bitmap bm) { Drawable = bm == null ? null : new BitmapDrawable(bm); }

		public void SetImageDrawable(Drawable drawable) { Drawable = drawable; }
	}

	public class ImageButton : ImageView
	{
		public ImageButton(Context context) : base(context) { Clickable = true; Focusable = true; }
	}

	public class ProgressBar : View
	{
		int progress;

		public ProgressBar(Context context) : base(context) { }

		/// <summary>
		/// Lowering Max here leaves a larger Progress unchanged and keeps a negative Max, whereas
		/// Android's setMax pulls Progress down to the new maximum and turns a negative maximum
		/// into 0.
		/// </summary>
		public int Max { get; set; } = 100;

		public int Progress
		{
			get { return progress; }
			set { progress = value < 0 ? 0 : value > Max ? Max : value; }
		}

		public bool Indeterminate { get; set; }
	}
}
