// Stand-in for part of the Xamarin.Forms package: templates (DataTemplate, DataTemplateSelector, ControlTemplate)
// and the item views (CollectionView, CarouselView, ListView with ViewCell, IndicatorView). Each item is realised
// from the item template with the item as its BindingContext and becomes a logical child of the view, so the
// bindings inside item templates run; as nothing is drawn, there is nothing to scroll.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    /// <summary>
    /// An item view realises its items whenever ItemsSource or ItemTemplate changes, and for
    /// grouped views also when IsGrouped or GroupHeaderTemplate changes. The ItemRealizer drops the
    /// old elements, builds one per item, plus a header per group when a header template is set,
    /// and listens to the source's CollectionChanged. Ungrouped Add and Remove events with a known
    /// index are patched in place, and any other change rebuilds every element. Unlike
    /// Xamarin.Forms, which makes views only for items near the screen and reuses them, every item
    /// gets its own element at once and nothing is recycled.
    /// </summary>
    public class ElementTemplate : IDataTemplate
    {
        Func<object> loadTemplate;

        internal ElementTemplate()
        {
        }

        internal ElementTemplate(Type type) : this(() => Activator.CreateInstance(type))
        {
            if (type == null) throw new ArgumentNullException(nameof(type));
        }

        internal ElementTemplate(Func<object> loadTemplate) => this.loadTemplate = loadTemplate ?? throw new ArgumentNullException(nameof(loadTemplate));

        Func<object> IDataTemplate.LoadTemplate
        {
            get => loadTemplate;
            set => loadTemplate = value;
        }

        public object CreateContent()
        {
            if (loadTemplate == null)
                throw new InvalidOperationException("LoadTemplate should not be null");
            if (this is DataTemplateSelector)
                throw new InvalidOperationException("Cannot call CreateContent directly on a DataTemplateSelector");
            return loadTemplate();
        }
    }

    public class DataTemplate : ElementTemplate
    {
        public DataTemplate()
        {
        }

        public DataTemplate(Type type) : base(type)
        {
        }

        public DataTemplate(Func<object> loadTemplate) : base(loadTemplate)
        {
        }
    }

    public abstract class DataTemplateSelector : DataTemplate
    {
        public DataTemplate SelectTemplate(object item, BindableObject container)
        {
            var result = OnSelectTemplate(item, container);
            if (result is DataTemplateSelector)
                throw new NotSupportedException("DataTemplateSelector.OnSelectTemplate must not return another DataTemplateSelector");
            return result;
        }

        protected abstract DataTemplate OnSelectTemplate(object item, BindableObject container);
    }

    public class ControlTemplate : ElementTemplate
    {
        public ControlTemplate()
        {
        }

        public ControlTemplate(Type type) : base(type)
        {
        }

        public ControlTemplate(Func<object> createTemplate) : base(createTemplate)
        {
        }
    }

    internal static class ItemTemplates
    {
        /// <summary>Makes the view for one item: the selected template's content (a ViewCell's View) or a Label showing the item.</summary>
        public static View CreateView(object item, DataTemplate template, BindableObject container)
        {
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, container);
            var content = template?.CreateContent();
            var view = content as View ?? (content as ViewCell)?.View ?? new Label { Text = item?.ToString() };
            if (content is ViewCell cell)
                cell.View = null;
            view.BindingContext = item;
            return view;
        }
    }

    /// <summary>Keeps one realised element per item of a source collection as logical children of the owner.</summary>
    internal sealed class ItemRealizer
    {
        readonly Element owner;
        readonly Func<object, Element> create;
        readonly Action changed;
        readonly List<Element> realized = new List<Element>();
        INotifyCollectionChanged observed;
        IEnumerable source;
        bool grouped;
        Func<object, Element> createGroupHeader;

        public ItemRealizer(Element owner, Func<object, Element> create, Action changed = null)
        {
            this.owner = owner;
            this.create = create;
            this.changed = changed;
        }

        public IReadOnlyList<Element> Realized => realized;

        public void Reset(IEnumerable source, bool grouped, Func<object, Element> createGroupHeader = null)
        {
            if (observed != null)
                observed.CollectionChanged -= OnCollectionChanged;
            observed = source as INotifyCollectionChanged;
            if (observed != null)
                observed.CollectionChanged += OnCollectionChanged;
            foreach (var element in realized)
                owner.RemoveLogicalChild(element);
            realized.Clear();
            this.source = source;
            this.grouped = grouped;
            this.createGroupHeader = createGroupHeader;
            foreach (var item in source ?? Array.Empty<object>())
            {
                if (grouped && item is IEnumerable group && !(item is string))
                {
                    if (createGroupHeader != null)
                        Add(createGroupHeader(item), realized.Count);
                    foreach (var child in group)
                        Add(create(child), realized.Count);
                }
                else
                    Add(create(item), realized.Count);
            }
            changed?.Invoke();
        }

        void Add(Element element, int index)
        {
            realized.Insert(index, element);
            owner.AddLogicalChild(element);
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (!grouped && e.Action == NotifyCollectionChangedAction.Add && e.NewStartingIndex >= 0)
            {
                for (var i = 0; i < e.NewItems.Count; i++)
                    Add(create(e.NewItems[i]), e.NewStartingIndex + i);
            }
            else if (!grouped && e.Action == NotifyCollectionChangedAction.Remove && e.OldStartingIndex >= 0)
            {
                for (var i = 0; i < e.OldItems.Count; i++)
                {
                    owner.RemoveLogicalChild(realized[e.OldStartingIndex]);
                    realized.RemoveAt(e.OldStartingIndex);
                }
            }
            else
            {
                Reset(source, grouped, createGroupHeader);
                return;
            }
            changed?.Invoke();
        }
    }

    public class ItemsViewScrolledEventArgs : EventArgs
    {
        public double HorizontalDelta { get; set; }
        public double VerticalDelta { get; set; }
        public double HorizontalOffset { get; set; }
        public double VerticalOffset { get; set; }
        public int FirstVisibleItemIndex { get; set; }
        public int CenterItemIndex { get; set; }
        public int LastVisibleItemIndex { get; set; }
    }

    public abstract class ItemsView : View
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).Realize());
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsView), null,
            propertyChanged: (b, o, n) => ((ItemsView)b).Realize());
        public static readonly BindableProperty EmptyViewProperty = BindableProperty.Create(nameof(EmptyView), typeof(object), typeof(ItemsView), null,
            propertyChanged: OnExtraChanged);
        public static readonly BindableProperty HorizontalScrollBarVisibilityProperty = BindableProperty.Create(nameof(HorizontalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ItemsView), ScrollBarVisibility.Default);
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BindableProperty.Create(nameof(VerticalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ItemsView), ScrollBarVisibility.Default);

        readonly ItemRealizer realizer;

        internal ItemsView() => realizer = new ItemRealizer(this, item => ItemTemplates.CreateView(item, ItemTemplate, this), OnItemsChanged);

        internal virtual void OnItemsChanged()
        {
        }

        /// <summary>
        /// Nothing in this stub raises Scrolled, not even ScrollTo; on a device the platform raises
        /// it while the items scroll.
        /// </summary>
        public event EventHandler<ItemsViewScrolledEventArgs> Scrolled;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public object EmptyView { get => GetValue(EmptyViewProperty); set => SetValue(EmptyViewProperty, value); }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); set => SetValue(HorizontalScrollBarVisibilityProperty, value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }

        internal IReadOnlyList<Element> RealizedItems => realizer.Realized;

        internal virtual void Realize() => realizer.Reset(ItemsSource, false);

        internal void Realize(bool grouped, Func<object, Element> createGroupHeader) => realizer.Reset(ItemsSource, grouped, createGroupHeader);

        /// <summary>Header, footer and empty view: a View among them becomes a logical child that inherits the BindingContext.</summary>
        internal static void OnExtraChanged(BindableObject b, object oldValue, object newValue)
        {
            ((Element)b).RemoveLogicalChild(oldValue as Element);
            ((Element)b).AddLogicalChild(newValue as Element);
        }

        /// <summary>Nothing is drawn, so there is nothing to scroll; the items stay realised.</summary>
        public void ScrollTo(int index, int groupIndex = -1, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true)
        {
        }

        public void ScrollTo(object item, object group = null, ScrollToPosition position = ScrollToPosition.MakeVisible, bool animate = true)
        {
        }
    }

    public interface IItemsLayout
    {
    }

    public abstract class ItemsLayout : BindableObject, IItemsLayout
    {
        protected ItemsLayout(ItemsLayoutOrientation orientation) => Orientation = orientation;

        public ItemsLayoutOrientation Orientation { get; }
    }

    public class LinearItemsLayout : ItemsLayout
    {
        public static readonly IItemsLayout Vertical = new LinearItemsLayout(ItemsLayoutOrientation.Vertical);
        public static readonly IItemsLayout Horizontal = new LinearItemsLayout(ItemsLayoutOrientation.Horizontal);
        public static readonly BindableProperty ItemSpacingProperty = BindableProperty.Create(nameof(ItemSpacing), typeof(double), typeof(LinearItemsLayout), 0d);

        public LinearItemsLayout(ItemsLayoutOrientation orientation) : base(orientation)
        {
        }

        public double ItemSpacing { get => (double)GetValue(ItemSpacingProperty); set => SetValue(ItemSpacingProperty, value); }
    }

    public class StructuredItemsView : ItemsView
    {
        public static readonly BindableProperty ItemsLayoutProperty = BindableProperty.Create(nameof(ItemsLayout), typeof(IItemsLayout), typeof(StructuredItemsView), null,
            defaultValueCreator: b => new LinearItemsLayout(ItemsLayoutOrientation.Vertical));
        public static readonly BindableProperty FooterProperty = BindableProperty.Create(nameof(Footer), typeof(object), typeof(StructuredItemsView), null,
            propertyChanged: OnExtraChanged);

        internal StructuredItemsView()
        {
        }

        public IItemsLayout ItemsLayout { get => (IItemsLayout)GetValue(ItemsLayoutProperty); set => SetValue(ItemsLayoutProperty, value); }
        public object Footer { get => GetValue(FooterProperty); set => SetValue(FooterProperty, value); }
    }

    public class SelectableItemsView : StructuredItemsView
    {
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(SelectableItemsView), SelectionMode.None);

        internal SelectableItemsView()
        {
        }

        public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
    }

    public class GroupableItemsView : SelectableItemsView
    {
        public static readonly BindableProperty IsGroupedProperty = BindableProperty.Create(nameof(IsGrouped), typeof(bool), typeof(GroupableItemsView), false,
            propertyChanged: (b, o, n) => ((GroupableItemsView)b).Realize());
        public static readonly BindableProperty GroupHeaderTemplateProperty = BindableProperty.Create(nameof(GroupHeaderTemplate), typeof(DataTemplate), typeof(GroupableItemsView), null,
            propertyChanged: (b, o, n) => ((GroupableItemsView)b).Realize());

        internal GroupableItemsView()
        {
        }

        public bool IsGrouped { get => (bool)GetValue(IsGroupedProperty); set => SetValue(IsGroupedProperty, value); }
        public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }

        internal override void Realize() =>
            Realize(IsGrouped, GroupHeaderTemplate == null ? null : (Func<object, Element>)(group => ItemTemplates.CreateView(group, GroupHeaderTemplate, this)));
    }

    public class CollectionView : GroupableItemsView
    {
    }

    public class CarouselView : ItemsView
    {
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(int), typeof(CarouselView), 0, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((CarouselView)b).SyncIndicator());
        public static readonly BindableProperty IndicatorViewProperty = BindableProperty.Create(nameof(IndicatorView), typeof(IndicatorView), typeof(CarouselView), null,
            propertyChanged: (b, o, n) => ((CarouselView)b).SyncIndicator());

        public int Position { get => (int)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public IndicatorView IndicatorView { set => SetValue(IndicatorViewProperty, value); }

        internal override void OnItemsChanged() => SyncIndicator();

        /// <summary>
        /// Copies Count and Position to the indicator in one direction only, when the items,
        /// Position or the indicator change. A Position set on the indicator does not move the
        /// carousel, whereas Xamarin.Forms binds the indicator to the carousel's items and
        /// position.
        /// </summary>
        void SyncIndicator()
        {
            if (!(GetValue(IndicatorViewProperty) is IndicatorView indicator))
                return;
            indicator.Count = RealizedItems.Count;
            indicator.Position = Position;
        }
    }

    public class IndicatorView : TemplatedView
    {
        public static readonly BindableProperty IndicatorColorProperty = BindableProperty.Create(nameof(IndicatorColor), typeof(Color), typeof(IndicatorView), Color.Default);
        public static readonly BindableProperty SelectedIndicatorColorProperty = BindableProperty.Create(nameof(SelectedIndicatorColor), typeof(Color), typeof(IndicatorView), Color.Default);
        public static readonly BindableProperty IndicatorsShapeProperty = BindableProperty.Create(nameof(IndicatorsShape), typeof(IndicatorShape), typeof(IndicatorView), IndicatorShape.Circle);
        public static readonly BindableProperty IndicatorSizeProperty = BindableProperty.Create(nameof(IndicatorSize), typeof(double), typeof(IndicatorView), 6d);
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(int), typeof(IndicatorView), 0, BindingMode.TwoWay);
        public static readonly BindableProperty CountProperty = BindableProperty.Create(nameof(Count), typeof(int), typeof(IndicatorView), 0);

        public Color IndicatorColor { get => (Color)GetValue(IndicatorColorProperty); set => SetValue(IndicatorColorProperty, value); }
        public Color SelectedIndicatorColor { get => (Color)GetValue(SelectedIndicatorColorProperty); set => SetValue(SelectedIndicatorColorProperty, value); }
        public IndicatorShape IndicatorsShape { get => (IndicatorShape)GetValue(IndicatorsShapeProperty); set => SetValue(IndicatorsShapeProperty, value); }
        public double IndicatorSize { get => (double)GetValue(IndicatorSizeProperty); set => SetValue(IndicatorSizeProperty, value); }
        public int Position { get => (int)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
        public int Count { get => (int)GetValue(CountProperty); set => SetValue(CountProperty, value); }
    }

    // ---- ListView and cells ----

    public abstract class Cell : Element
    {
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(Cell), true);

        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }
        public double Height { get; set; } = -1;
    }

    [ContentProperty(nameof(View))]
    public class ViewCell : Cell
    {
        View view;

        public View View
        {
            get => view;
            set
            {
                if (view == value)
                    return;
                OnPropertyChanging();
                RemoveLogicalChild(view);
                view = value;
                AddLogicalChild(view);
                OnPropertyChanged();
            }
        }
    }

    public sealed class ItemVisibilityEventArgs : EventArgs
    {
        public ItemVisibilityEventArgs(object item, int itemIndex)
        {
            Item = item;
            ItemIndex = itemIndex;
        }

        public object Item { get; }
        public int ItemIndex { get; }
    }

    public abstract class ItemsView<TVisual> : View where TVisual : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(ItemsView<TVisual>), null,
            propertyChanged: (b, o, n) => ((ItemsView<TVisual>)b).Realize());
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(ItemsView<TVisual>), null,
            propertyChanged: (b, o, n) => ((ItemsView<TVisual>)b).Realize());

        readonly ItemRealizer realizer;

        internal ItemsView() => realizer = new ItemRealizer(this, item => CreateCell(item) as Element, OnItemsRealized);

        internal virtual void OnItemsRealized()
        {
        }

        internal IReadOnlyList<Element> RealizedItems => realizer.Realized;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }

        void Realize() => realizer.Reset(ItemsSource, false);

        TVisual CreateCell(object item)
        {
            var template = ItemTemplate;
            if (template is DataTemplateSelector selector)
                template = selector.SelectTemplate(item, this);
            var content = template?.CreateContent();
            // With no template this builds a ViewCell around a Label showing the item's text,
            // where Xamarin.Forms' ListView builds a TextCell. A template that gives a View rather
            // than a Cell is also wrapped in a ViewCell.
            var cell = content as TVisual ?? (TVisual)(object)new ViewCell { View = content as View ?? new Label { Text = item?.ToString() } };
            cell.BindingContext = item;
            return cell;
        }
    }

    public class ListView : ItemsView<Cell>
    {
        public static readonly BindableProperty HasUnevenRowsProperty = BindableProperty.Create(nameof(HasUnevenRows), typeof(bool), typeof(ListView), false);
        public static readonly BindableProperty SeparatorVisibilityProperty = BindableProperty.Create(nameof(SeparatorVisibility), typeof(SeparatorVisibility), typeof(ListView), SeparatorVisibility.Default);
        public static readonly BindableProperty VerticalScrollBarVisibilityProperty = BindableProperty.Create(nameof(VerticalScrollBarVisibility), typeof(ScrollBarVisibility), typeof(ListView), ScrollBarVisibility.Default);
        public static readonly BindableProperty FooterProperty = BindableProperty.Create(nameof(Footer), typeof(object), typeof(ListView), null,
            propertyChanged: ItemsView.OnExtraChanged);

        public bool HasUnevenRows { get => (bool)GetValue(HasUnevenRowsProperty); set => SetValue(HasUnevenRowsProperty, value); }
        public SeparatorVisibility SeparatorVisibility { get => (SeparatorVisibility)GetValue(SeparatorVisibilityProperty); set => SetValue(SeparatorVisibilityProperty, value); }
        public ScrollBarVisibility VerticalScrollBarVisibility { get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); set => SetValue(VerticalScrollBarVisibilityProperty, value); }
        public object Footer { get => GetValue(FooterProperty); set => SetValue(FooterProperty, value); }

        /// <summary>Raised for each item whose row comes on screen: a new list shows its first <see cref="ScreenRows"/> rows; ScrollTo brings more.</summary>
        public event EventHandler<ItemVisibilityEventArgs> ItemAppearing;
        public event EventHandler<ScrolledEventArgs> Scrolled;

        /// <summary>How many rows a phone screen shows at once.</summary>
        public const int ScreenRows = 10;

        readonly HashSet<Element> appeared = new HashSet<Element>();
        int rowsOnScreen = ScreenRows;

        /// <summary>
        /// This stands in for the platform's row tracking. When no realised cell has appeared yet,
        /// the rows go back to ScreenRows: a new source, an emptied list, or a rebuild after
        /// Replace, Move, Reset or a template change. An Add or Remove patched in place keeps the
        /// scroll depth, so only rows not yet raised appear. For example, with 25 items, a ScrollTo
        /// of the item at index 14 gives 15 rows. If one item is then inserted at index 0, only the
        /// new cell at row 0 appears.
        /// </summary>
        internal override void OnItemsRealized()
        {
            var cells = RealizedItems;
            if (!cells.Any(appeared.Contains))
                rowsOnScreen = ScreenRows;
            appeared.IntersectWith(cells);
            ShowRows();
        }

        void ShowRows()
        {
            var cells = RealizedItems;
            for (var i = 0; i < Math.Min(cells.Count, rowsOnScreen); i++)
                if (appeared.Add(cells[i]))
                    ItemAppearing?.Invoke(this, new ItemVisibilityEventArgs(cells[i].BindingContext, i));
        }

        /// <summary>Scrolls until the item's row is on screen; the rows passed on the way appear.</summary>
        public void ScrollTo(object item, ScrollToPosition position, bool animated)
        {
            // An item that is not in the list gives -1, and an item already on screen changes
            // nothing. Otherwise the rows grow to reach the item: index 14 gives 15 rows and
            // raises ItemAppearing for rows 10 to 14. Scrolled carries the row index as its
            // vertical offset rather than a measured distance, and position and animated are
            // ignored.
            var index = RealizedItems.ToList().FindIndex(cell => Equals(cell.BindingContext, item));
            if (index >= rowsOnScreen)
            {
                rowsOnScreen = index + 1;
                Scrolled?.Invoke(this, new ScrolledEventArgs(0, index));
                ShowRows();
            }
        }

        /// <summary>
        /// This overload is empty, unlike the one above: no rows come on screen, and neither
        /// Scrolled nor ItemAppearing is raised.
        /// </summary>
        public void ScrollTo(object item, object group, ScrollToPosition position, bool animated)
        {
        }
    }
}
