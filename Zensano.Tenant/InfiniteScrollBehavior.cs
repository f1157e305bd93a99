/*
 * Runs a bound command when one of the last items of a ListView appears, so that more items can be
 * loaded. OnAttachedTo copies the list's binding context onto the behavior and keeps the two in
 * step through BindingContextChanged. Because of that copy, ItemType, LoadItemsThreshold and
 * LoadMoreCommand can be bound against the same view model as the list. Each ItemAppearing event
 * is checked against the list's ItemsSource. OnDetachingFrom removes both handlers and drops the
 * list reference.
 */
using System;
using System.Collections;
using System.Windows.Input;
using Xamarin.Forms;

namespace Zensano.Tenant
{
    /// <summary>
    /// Asks a list for more items when one of its last <see cref="LoadItemsThreshold"/> items of <see cref="ItemType"/> appears.
    /// </summary>
    public class InfiniteScrollBehavior : Behavior<ListView>
    {
        public static readonly BindableProperty ItemTypeProperty =
            BindableProperty.Create(nameof(ItemType), typeof(Type), typeof(InfiniteScrollBehavior));

        /// <summary>
        /// This is the number of trailing items that trigger loading. The default is 0, which
        /// OnItemAppearing treats as 1.
        /// </summary>
        public static readonly BindableProperty LoadItemsThresholdProperty =
            BindableProperty.Create(nameof(LoadItemsThreshold), typeof(int), typeof(InfiniteScrollBehavior), 0);

        public static readonly BindableProperty LoadMoreCommandProperty =
            BindableProperty.Create(nameof(LoadMoreCommand), typeof(ICommand), typeof(InfiniteScrollBehavior));

        private ListView _listView;

        public Type ItemType
        {
            get => (Type)GetValue(ItemTypeProperty);
            set => SetValue(ItemTypeProperty, value);
        }

        public int LoadItemsThreshold
        {
            get => (int)GetValue(LoadItemsThresholdProperty);
            set => SetValue(LoadItemsThresholdProperty, value);
        }

        public ICommand LoadMoreCommand
        {
            get => (ICommand)GetValue(LoadMoreCommandProperty);
            set => SetValue(LoadMoreCommandProperty, value);
        }

        protected override void OnAttachedTo(ListView bindable)
        {
            base.OnAttachedTo(bindable);
            _listView = bindable;
            // Behaviors do not inherit the binding context of the element they attach to, so it is
            // copied here to let the bindable properties resolve.
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnListBindingContextChanged;
            bindable.ItemAppearing += OnItemAppearing;
        }

        protected override void OnDetachingFrom(ListView bindable)
        {
            bindable.BindingContextChanged -= OnListBindingContextChanged;
            bindable.ItemAppearing -= OnItemAppearing;
            _listView = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnListBindingContextChanged(object sender, EventArgs e)
        {
            BindingContext = _listView?.BindingContext;
        }

        private void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // Only an IList source can be searched by index. Items that are not instances of
            // ItemType are ignored, and a null ItemType accepts every item.
            if (!(_listView?.ItemsSource is IList items) || e.Item == null || (ItemType != null && !ItemType.IsInstanceOfType(e.Item)))
                return;

            // With 20 items and a threshold of 5, the items at index 15 to 19 trigger the command.
            // A threshold of 0 or less acts as 1, so only the last item does. Each such item that
            // appears calls the command again unless CanExecute returns false.
            if (items.IndexOf(e.Item) >= items.Count - Math.Max(LoadItemsThreshold, 1) && LoadMoreCommand?.CanExecute(null) == true)
                LoadMoreCommand.Execute(null);
        }
    }
}
