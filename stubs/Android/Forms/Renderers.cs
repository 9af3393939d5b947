// Stand-in for Xamarin.Forms.Platform.Android: the renderers that put a Forms element on a native view.
using System;
using global::Android.Content;

namespace Xamarin.Forms.Platform.Android
{
	public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
	{
		public ElementChangedEventArgs(TElement oldElement, TElement newElement)
		{
			OldElement = oldElement;
			NewElement = newElement;
		}

		public TElement OldElement { get; private set; }
		public TElement NewElement { get; private set; }
	}

	public class FormsViewGroup : global::Android.Views.ViewGroup
	{
		public FormsViewGroup(Context context) : base(context) { }
	}

	public class FormsEditText : global::Android.Widget.EditText
	{
		public FormsEditText(Context context) : base(context) { }
	}

	public abstract class VisualElementRenderer<TElement> : FormsViewGroup where TElement : VisualElement
	{
#pragma warning disable CS0618
		protected VisualElementRenderer() : this(Forms.Context) { }
#pragma warning restore CS0618

		protected VisualElementRenderer(Context context) : base(context) { }

		public TElement Element { get; private set; }

		/// <summary>Shows the element through this renderer (raises OnElementChanged).</summary>
		public void SetElement(TElement element)
		{
			TElement old = Element;
			Element = element;
			// Only swaps Element and raises OnElementChanged; the Xamarin.Forms renderer also
			// follows the element's PropertyChanged, which this stub never does.
			OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
		}

		protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
	}

	public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView>
		where TView : View
		where TNativeView : global::Android.Views.View
	{
		protected ViewRenderer() { }

		protected ViewRenderer(Context context) : base(context) { }

		public TNativeView Control { get; private set; }

		protected void SetNativeControl(TNativeView control)
		{
			if (Control != null)
				RemoveView(Control);
			Control = control;
			if (control != null)
			{
				AddView(control);
				if (Element != null)
					Forms.SendViewInitialized(Element, control);
			}
		}
	}

	public class EntryRenderer : ViewRenderer<Entry, FormsEditText>
	{
		public EntryRenderer() { }

		public EntryRenderer(Context context) : base(context) { }

		protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
		{
			base.OnElementChanged(e);
			if (e.NewElement == null)
				return;
			if (Control == null)
				SetNativeControl(new FormsEditText(Context));
			// Copied once, so later Text or Placeholder changes, or typing into the control, reach
			// neither side, unlike the Xamarin.Forms EntryRenderer.
			Control.Text = e.NewElement.Text;
			Control.Hint = e.NewElement.Placeholder;
		}
	}

	public class EditorRenderer : ViewRenderer<Editor, FormsEditText>
	{
		public EditorRenderer() { }

		public EditorRenderer(Context context) : base(context) { }

		protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
		{
			base.OnElementChanged(e);
			if (e.NewElement == null)
				return;
			if (Control == null)
				SetNativeControl(new FormsEditText(Context));
			Control.Text = e.NewElement.Text;
		}
	}

	public class ButtonRenderer : ViewRenderer<Button, global::Android.Widget.Button>
	{
		public ButtonRenderer() { }

		public ButtonRenderer(Context context) : base(context) { }

		protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
		{
			base.OnElementChanged(e);
			if (e.NewElement == null)
				return;
			if (Control == null)
				SetNativeControl(new global::Android.Widget.Button(Context));
			Control.Text = e.NewElement.Text;
		}
	}
}
