// Stand-in for the renderer bookkeeping of Xamarin.Forms.Platform.Android. Real Xamarin.Forms sets the attached
// property "Renderer" (Platform.RendererProperty) on each VisualElement it creates a renderer for, i.e. on every
// element of a page on screen, and clears it when the renderer is disposed (the element leaves the screen); the
// shared app's BindableContentView raises its OnAppearing/OnDisappearing from exactly those changes. No renderer
// is created here, so RendererTracker does that bookkeeping for the loaded application:
// - when a page appears (and for the pages on screen when the app is loaded), every VisualElement of its tree
//   (Element.LogicalChildren: layout children, Content, control-template content, realised items) gets a
//   renderer value;
// - elements added later to a tree on screen get one too: a layout's Children change, a Content (or any other
//   element-valued) property that is replaced, items realised for a change of an ItemsSource collection, and
//   children that templates create after a property change (picked up at the next change seen in the tree, as
//   the Forms stand-in raises no "child added" event);
// - an element that leaves a tree on screen, and the whole tree of a page that leaves the application (popped,
//   removed, replaced as MainPage, closed popup), has its value cleared. A page merely covered by another keeps
//   its renderers, as on Android, where its renderer lives until the page is removed.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms.Platform.Android
{
    public static class Platform
    {
        public static readonly BindableProperty RendererProperty = BindableProperty.CreateAttached("Renderer", typeof(IVisualElementRenderer),
            typeof(Platform), default(IVisualElementRenderer));

        public static IVisualElementRenderer GetRenderer(VisualElement bindable) => (IVisualElementRenderer)bindable.GetValue(RendererProperty);

        public static void SetRenderer(VisualElement bindable, IVisualElementRenderer value) => bindable.SetValue(RendererProperty, value);
    }

    /// <summary>The value put in Platform.RendererProperty for an element on screen: a renderer that draws nothing.</summary>
    internal sealed class StandInRenderer : IVisualElementRenderer
    {
        public StandInRenderer(VisualElement element) => Element = element;

        public VisualElement Element { get; private set; }
        public global::Android.Views.View View => null;
        public void SetElement(VisualElement element) => Element = element;
        public override string ToString() => $"renderer of {Element?.GetType().Name}";
    }

    internal sealed class RendererTracker
    {
        static readonly ConditionalWeakTable<Application, RendererTracker> Trackers = new ConditionalWeakTable<Application, RendererTracker>();
        static readonly ConcurrentDictionary<(Type, string), PropertyInfo> ElementProperties = new ConcurrentDictionary<(Type, string), PropertyInfo>();

        readonly Application application;
        readonly ConditionalWeakTable<Element, object> watched = new ConditionalWeakTable<Element, object>();
        readonly ConditionalWeakTable<Element, SourceWatch> sources = new ConditionalWeakTable<Element, SourceWatch>();
        readonly List<Element> dirty = new List<Element>();

        RendererTracker(Application application)
        {
            this.application = application;
            application.PageAppearing += (s, page) =>
            {
                Flush();
                Attach(page);
            };
            application.PageDisappearing += (s, page) =>
            {
                Flush();
                if (!InApplication(page))
                    Detach(page);
            };
        }

        public static RendererTracker For(Application application) => Trackers.GetValue(application, a => new RendererTracker(a));

        /// <summary>Gives renderers to the pages on screen now: the MainPage's tree and the modal pages.</summary>
        public void ShowCurrentPages()
        {
            if (application.MainPage == null)
                return;
            Attach(application.MainPage);
            foreach (var modal in application.MainPage.Navigation.ModalStack)
                Attach(modal);
        }

        static bool HasRenderer(Element element) => element is VisualElement visual && visual.GetValue(Platform.RendererProperty) != null;

        bool InApplication(Element element)
        {
            for (var e = element; e != null; e = e.Parent)
                if (e == application)
                    return true;
            return false;
        }

        /// <summary>True when the nearest VisualElement above has a renderer (the element sits in a tree on screen).</summary>
        static bool ParentRendered(Element element)
        {
            for (var e = element.Parent; e != null; e = e.Parent)
                if (e is VisualElement visual)
                    return HasRenderer(visual);
            return false;
        }

        static List<Element> Tree(Element root)
        {
            var list = new List<Element>();
            var stack = new Stack<Element>();
            stack.Push(root);
            while (stack.Count > 0)
            {
                var element = stack.Pop();
                list.Add(element);
                var children = element.LogicalChildren;
                for (var i = children.Count - 1; i >= 0; i--)
                    stack.Push(children[i]);
            }
            return list;
        }

        void Watch(Element element)
        {
            lock (watched)
            {
                if (watched.TryGetValue(element, out _))
                    return;
                watched.Add(element, null);
            }
            element.PropertyChanged += OnPropertyChanged;
            if (element is Layout<View> layout && layout.Children is INotifyCollectionChanged children)
                children.CollectionChanged += OnChildrenChanged;
            WatchItemsSource(element);
        }

        /// <summary>
        /// Follows the ItemsSource collection of an items view, after the view's own realiser (which subscribed when the
        /// source was set), so that items realised for a change get their renderers at once.
        /// </summary>
        void WatchItemsSource(Element element)
        {
            var source = (element as ItemsView)?.ItemsSource ?? (element as ItemsView<Cell>)?.ItemsSource;
            SourceWatch watch;
            lock (sources)
            {
                if (!sources.TryGetValue(element, out watch))
                {
                    if (source == null)
                        return;
                    watch = new SourceWatch(this, element);
                    sources.Add(element, watch);
                }
            }
            watch.Follow(source as INotifyCollectionChanged);
        }

        void Resync(Element element)
        {
            if (HasRenderer(element))
                foreach (var child in element.LogicalChildren)
                    if (!HasRenderer(child) && ParentRendered(child))
                        Attach(child);
        }

        sealed class SourceWatch
        {
            readonly RendererTracker tracker;
            readonly WeakReference<Element> view;
            INotifyCollectionChanged followed;

            public SourceWatch(RendererTracker tracker, Element view)
            {
                this.tracker = tracker;
                this.view = new WeakReference<Element>(view);
            }

            public void Follow(INotifyCollectionChanged source)
            {
                lock (this)
                {
                    if (source == followed)
                        return;
                    if (followed != null)
                        followed.CollectionChanged -= OnSourceChanged;
                    followed = source;
                    if (followed != null)
                        followed.CollectionChanged += OnSourceChanged;
                }
            }

            void OnSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
            {
                // Step behind the realiser again (it re-subscribes when it resets), then look at the realised items.
                var source = (INotifyCollectionChanged)sender;
                source.CollectionChanged -= OnSourceChanged;
                source.CollectionChanged += OnSourceChanged;
                if (!view.TryGetTarget(out var element))
                    return;
                tracker.Flush();
                tracker.Resync(element);
                tracker.MarkDirty(element);
            }
        }

        void MarkDirty(Element element)
        {
            lock (dirty)
                if (!dirty.Contains(element))
                    dirty.Add(element);
        }

        /// <summary>Gives a renderer to each VisualElement of the tree that has none, top down.</summary>
        void Attach(Element root)
        {
            var tree = Tree(root);
            foreach (var element in tree)
                Watch(element);
            foreach (var element in tree)
                if (element is VisualElement visual && !HasRenderer(visual) && (element == root || ParentRendered(element)))
                    Platform.SetRenderer(visual, new StandInRenderer(visual));
        }

        /// <summary>Clears the renderers of the tree, children before their parents (as renderers are disposed).</summary>
        void Detach(Element root)
        {
            var tree = Tree(root);
            lock (dirty)
                dirty.RemoveAll(tree.Contains);
            for (var i = tree.Count - 1; i >= 0; i--)
                if (tree[i] is VisualElement visual && HasRenderer(visual))
                    visual.ClearValue(Platform.RendererProperty);
        }

        /// <summary>Picks up the children that changed under elements that had a property change since the last look.</summary>
        void Flush()
        {
            while (true)
            {
                Element[] pending;
                lock (dirty)
                {
                    if (dirty.Count == 0)
                        return;
                    pending = dirty.ToArray();
                    dirty.Clear();
                }
                foreach (var element in pending)
                {
                    WatchItemsSource(element);
                    Resync(element);
                }
            }
        }

        void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var element = (Element)sender;
            var name = e.PropertyName;
            if (name == "Renderer")
                return;
            Flush();
            if (name == "Parent")
            {
                if (element.Parent != null && ParentRendered(element))
                    Attach(element);
                else if (HasRenderer(element) && !(element is Page && InApplication(element)))
                    Detach(element);
                return;
            }
            if (!HasRenderer(element))
                return;
            // The Forms stand-in changes children after raising PropertyChanged: look again at the next change,
            // and watch a new element-valued property value (Content, View, Header...) so that its Parent
            // change, which comes right after, attaches it.
            MarkDirty(element);
            if (ElementValue(element, name) is Element value)
                Watch(value);
        }

        void OnChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Flush();
            foreach (var item in e.NewItems?.OfType<Element>() ?? Enumerable.Empty<Element>())
                Watch(item);
        }

        static object ElementValue(Element element, string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
                return null;
            var property = ElementProperties.GetOrAdd((element.GetType(), propertyName), key =>
                key.Item1.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(p => p.Name == key.Item2 && p.GetIndexParameters().Length == 0 && typeof(Element).IsAssignableFrom(p.PropertyType))
                    .OrderByDescending(p => Depth(p.DeclaringType))
                    .FirstOrDefault());
            try
            {
                return property?.GetValue(element);
            }
            catch (Exception)
            {
                return null;
            }
        }

        static int Depth(Type type)
        {
            var depth = 0;
            for (var t = type; t != null; t = t.BaseType)
                depth++;
            return depth;
        }
    }
}
