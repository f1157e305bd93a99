/*
 * Extends ObservableCollection with bulk operations that change the inner Items list directly, so
 * no per-item events fire, and then raise one set of property and collection-changed
 * notifications. Refresh rebuilds the contents through ReplaceWith after an optional per-item
 * conversion, and RefreshItem writes a single item back into its slot before notifying.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;

namespace Zensano.Tenant.Mobile.Core
{
    public class ObservableCollectionFast<T> : ObservableCollection<T>
    {
        public ObservableCollectionFast()
        {
        }

        public ObservableCollectionFast(IEnumerable<T> collection) : base(collection)
        {
        }

        public ObservableCollectionFast(List<T> list) : base(list)
        {
        }

        public virtual void AddRange(IEnumerable<T> items)
        {
            // A null or empty sequence returns with no events raised. The sequence is enumerated
            // up to three times, so a lazy source must yield the same elements each time.
            if (items is null || !items.Any())
            {
                return;
            }
            foreach (T item in items)
            {
                Items.Add(item);
            }

            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Items"));
            
            var changedItems = items.ToList();
            // The whole batch goes out as one Add event with starting index 0, whatever the list
            // held before.
            var args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, changedItems, 0);
            
            OnCollectionChanged(args);
        }

        public virtual void Refresh(Func<T, T> converter = null)
        {
            var items = new List<T>();

            foreach (var item in Items)
            {
                // With no converter the same items are re-added, which still makes bound views
                // redraw.
                var cnv = converter != null ? converter(item) : item;
                items.Add(cnv);
            }

            // Clear raises the base collection's own notifications before ReplaceWith raises its
            // own.
            Clear();
            ReplaceWith(items);
        }

        public virtual void RefreshItem(T item)
        {
#pragma warning disable S1155 // Use 'Count' property instead of Enumerable.Any
            if ((Items?.Any() ?? false) && item != null)
#pragma warning restore S1155 // Use 'Count' property instead of Enumerable.Any
            {
                // IndexOf finds the slot by equality, so an equal item replaces the stored one. A
                // null or missing item changes nothing, but the event below is still raised.
                var currentIndex = Items.IndexOf(item);
                if (currentIndex >= 0)
                {
                    Items[currentIndex] = item;
                }
            }

            var items = Items?.ToList() ?? new List<T>();
            var olditems = new List<T> { };

            // The Replace event lists the whole collection as new items and none as old ones.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, items, olditems));
        }

        public virtual void ReplaceWith(IEnumerable<T> items)
        {
#pragma warning disable S1155 // Use 'Count' property instead of Enumerable.Any
            if (items is null)
#pragma warning restore S1155
            {
                // A null sequence leaves the contents unchanged and raises no events.
                return;
            }

            Items?.Clear();
            if (items != null)
            {
                foreach (var item in items)
                {
                    Items.Add(item);
                }
            }
            
            OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));

            var items2 = items != null ? items.ToList() : new List<T>();
            var olditems = new List<T> { };
            // An empty result is reported as Reset, and anything else as a Replace carrying all
            // new items.
            OnCollectionChanged(items2.Count == 0
                ? new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset)
                : new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, items2, olditems));
        }
    }
}
