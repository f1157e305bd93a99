/*
 * View model for a chooser of items shown as a plugin modal: the constructor copies the given
 * items into an observable list and binds SelectItemCommand to SelectItemAsync, which passes the
 * chosen item's Guid to OnSelect and then closes the modal.
 */
using Autofac;
using Zensano.Tenant.Mobile.Core;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.CommunityToolkit.ObjectModel;

namespace Zensano.Tenant
{
    public class ItemChoosingViewModel : BaseViewModel
    {
        #region Fields

        private int _height;

        #endregion

        #region Constructors

        public ItemChoosingViewModel(IEnumerable<PageItem> pageList, Func<Guid, Task> onSelect, int height)
        {
            SelectItemCommand = new AsyncCommand<Guid>(SelectItemAsync);
            ItemsList = new ObservableCollectionFast<PageItem>(pageList);
            Height = height;
            OnSelect = onSelect;
        }

        #endregion

        #region Properties

        public int Height
        {
            get => _height;
            set => SetProperty(ref _height, value);
        }
        public ObservableCollectionFast<PageItem> ItemsList { get; }
        public Func<Guid, Task> OnSelect { get; set; }
        public ICommand SelectItemCommand { get; }

        #endregion

        #region Methods

        /// <summary>
        /// The callback is awaited before the pop, so the modal closes only after it finishes, and
        /// stays open if it throws. A null OnSelect, or one returning a null task, is skipped and
        /// the modal still closes.
        /// </summary>
        private async Task SelectItemAsync(Guid itemId)
        {
            var onSelectTask = OnSelect?.Invoke(itemId);
            if (onSelectTask != null)
                await onSelectTask;
            // The navigation service is resolved from the container on each selection rather than
            // held as a field.
            await DIContainer.Instance.Resolve<INavigationPage>().PopRgPluginsModalAsync(true);
        }

        #endregion

        #region Nested classes 

        public class PageItem
        {
            #region Properties

            public string ImageName { get; set; }
            /// <summary>
            /// Items with a null or empty ImageName report false, so their image can be hidden.
            /// </summary>
            public bool IsImageVisible => !(string.IsNullOrEmpty(ImageName));
            public bool IsSelected { get; set; }
            public Guid ItemId { get; set; }
            public string Name { get; set; }

            #endregion
        }

        #endregion
    }
}
