// Stand-in for the renderer bases of Xamarin.Forms.Platform.Android (legacy, .AppCompat and .FastRenderers),
// ExportRendererAttribute and PlatformEffect. Here no renderer is ever created or drawn: the classes exist so
// that the head's custom renderers and effects compile as they would on Android. A renderer that is given an
// element (SetElement) still behaves like one: it creates its native control, raises OnElementChanged and
// passes on the element's property changes.
using System;
using System.ComponentModel;
using global::Android.Content;
using global::Android.Views;
using global::Android.Widget;
using global::AndroidX.CardView.Widget;
using AView = global::Android.Views.View;

namespace Xamarin.Forms
{
    /// <summary>
    /// Lets the head's renderers and effects compile against a small renderer model. Each renderer
    /// base keeps its element in an ElementSlot. On SetElement the slot unhooks the old element's
    /// PropertyChanged, hooks the renderer's OnElementPropertyChanged to the new one, then calls
    /// OnElementChanged. ViewRenderer's override builds the native control on the first non-null
    /// element, via CreateNativeControl, before ElementChanged is raised. Setting the same element
    /// again does nothing.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : Attribute
    {
        public ExportRendererAttribute(Type handler, Type target)
        {
            Handler = handler;
            Target = target;
        }

        public Type Handler { get; }
        public Type Target { get; }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// Only three members are declared here. Xamarin.Forms' IVisualElementRenderer also has, among
    /// others, GetDesiredSize, UpdateLayout, Tracker, ViewGroup and the ElementChanged and
    /// ElementPropertyChanged events.
    /// </summary>
    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }
        AView View { get; }
        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    /// <summary>Keeps a renderer's element and forwards its changes (shared by the renderer bases).</summary>
    internal sealed class ElementSlot<TElement> where TElement : VisualElement
    {
        PropertyChangedEventHandler handler;

        public TElement Element { get; private set; }

        public void Set(TElement element, PropertyChangedEventHandler onPropertyChanged, Action<ElementChangedEventArgs<TElement>> onElementChanged)
        {
            var old = Element;
            if (old == element)
                return;
            if (old != null && handler != null)
                old.PropertyChanged -= handler;
            Element = element;
            handler = onPropertyChanged;
            if (element != null)
                element.PropertyChanged += handler;
            onElementChanged(new ElementChangedEventArgs<TElement>(old, element));
        }
    }

    public class FormsViewGroup : ViewGroup
    {
        public FormsViewGroup(Context context) : base(context)
        {
        }
    }

    public abstract class VisualElementRenderer<TElement> : FormsViewGroup, IVisualElementRenderer where TElement : VisualElement
    {
        readonly ElementSlot<TElement> slot = new ElementSlot<TElement>();

        protected VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element => slot.Element;
        VisualElement IVisualElementRenderer.Element => Element;
        AView IVisualElementRenderer.View => this;

        public event EventHandler<ElementChangedEventArgs<TElement>> ElementChanged;

        public void SetElement(TElement element) => slot.Set(element, OnElementPropertyChanged, OnElementChanged);

        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) => ElementChanged?.Invoke(this, e);

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            AddView(control);
        }

        protected virtual TNativeView CreateNativeControl() => (TNativeView)Activator.CreateInstance(typeof(TNativeView), Context);

        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            if (e.NewElement != null && Control == null)
                SetNativeControl(CreateNativeControl());
            base.OnElementChanged(e);
        }
    }

    public class FormsEditText : EditText
    {
        public FormsEditText(Context context) : base(context)
        {
        }
    }

    /// <summary>
    /// This renderer only gets a blank FormsEditText from the base and copies none of the Entry's
    /// properties to it, as do the other renderers here. Xamarin.Forms' renderers keep the native
    /// control in step with the element's text, colours and the like.
    /// </summary>
    public class EntryRenderer : ViewRenderer<Entry, FormsEditText>
    {
        public EntryRenderer(Context context) : base(context)
        {
        }
    }

    public class EditorRenderer : ViewRenderer<Editor, FormsEditText>
    {
        public EditorRenderer(Context context) : base(context)
        {
        }
    }

    public class LabelRenderer : ViewRenderer<Label, TextView>
    {
        public LabelRenderer(Context context) : base(context)
        {
        }
    }

    public class ImageRenderer : ViewRenderer<Image, ImageView>
    {
        public ImageRenderer(Context context) : base(context)
        {
        }
    }

    public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>
    {
        public WebViewRenderer(Context context) : base(context)
        {
        }
    }

    public class SwitchRenderer : ViewRenderer<Switch, global::Android.Widget.Switch>
    {
        public SwitchRenderer(Context context) : base(context)
        {
        }
    }

    public class FrameRenderer : VisualElementRenderer<Frame>
    {
        public FrameRenderer(Context context) : base(context)
        {
        }
    }

    /// <summary>A platform effect: the head's effects attach to the native control of an element.</summary>
    public abstract class PlatformEffect
    {
        public Element Element { get; private set; }
        public ViewGroup Container { get; private set; }
        public AView Control { get; private set; }
        public bool IsAttached { get; private set; }

        protected abstract void OnAttached();
        protected abstract void OnDetached();

        /// <summary>Attaches the effect to a native control, as the platform does when the element's renderer is set up.</summary>
        public void Attach(Element element, AView control, ViewGroup container = null)
        {
            Element = element;
            Control = control;
            Container = container;
            IsAttached = true;
            OnAttached();
        }

        public void Detach()
        {
            OnDetached();
            IsAttached = false;
            Element = null;
            Control = null;
            Container = null;
        }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public class SwitchRenderer : ViewRenderer<Switch, global::AndroidX.AppCompat.Widget.SwitchCompat>
    {
        public SwitchRenderer(Context context) : base(context)
        {
        }
    }

    public class FrameRenderer : CardView, IVisualElementRenderer
    {
        readonly ElementSlot<Frame> slot = new ElementSlot<Frame>();

        public FrameRenderer(Context context) : base(context)
        {
        }

        public Frame Element => slot.Element;
        VisualElement IVisualElementRenderer.Element => Element;
        AView IVisualElementRenderer.View => this;
        protected CardView Control => this;

        public event EventHandler<ElementChangedEventArgs<Frame>> ElementChanged;

        public void SetElement(VisualElement element) => slot.Set((Frame)element, OnElementPropertyChanged, OnElementChanged);

        protected virtual void OnElementChanged(ElementChangedEventArgs<Frame> e) => ElementChanged?.Invoke(this, e);

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android.FastRenderers
{
    public class FrameRenderer : CardView, IVisualElementRenderer
    {
        readonly ElementSlot<Frame> slot = new ElementSlot<Frame>();

        public FrameRenderer(Context context) : base(context)
        {
        }

        public Frame Element => slot.Element;
        VisualElement IVisualElementRenderer.Element => Element;
        AView IVisualElementRenderer.View => this;

        public event EventHandler<ElementChangedEventArgs<Frame>> ElementChanged;

        public void SetElement(VisualElement element) => slot.Set((Frame)element, OnElementPropertyChanged, OnElementChanged);

        protected virtual void OnElementChanged(ElementChangedEventArgs<Frame> e) => ElementChanged?.Invoke(this, e);

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }
}
