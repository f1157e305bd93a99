using Xamarin.Forms;

namespace Zensano.Tenant
{
    /// <summary>
    /// A custom CollectionView control.
    /// </summary>
    public class CTCollectionView : CollectionView
    {
        /// <summary>
        /// The ScrollToItemCommand property.
        /// </summary>
        public static readonly BindableProperty ScrollToItemCommandProperty =
            BindableProperty.Create(nameof(ScrollToItemCommand), typeof(Command<BaseViewModel>), typeof(CTCollectionView), null, BindingMode.OneWay);

        /// <summary>
        /// Initializes a new instance of the <see cref="CTCollectionView"/> class.
        /// </summary>
        public CTCollectionView() : base()
        {
            // Set locally at construction, so the control always starts with a working command;
            // any later local value or binding on this property replaces it.
            ScrollToItemCommand = new Command<BaseViewModel>((viewModel) =>
            {
                // MakeVisible scrolls only as far as needed to bring the item into view; the view
                // model is the item itself, not an index.
                ScrollTo(viewModel, position: ScrollToPosition.MakeVisible, animate: true);
            });
        }

        /// <summary>
        /// Gets or sets the ScrollToItemCommand.
        /// </summary>
        public Command<BaseViewModel> ScrollToItemCommand
        {
            get => (Command<BaseViewModel>)GetValue(ScrollToItemCommandProperty);
            set => SetValue(ScrollToItemCommandProperty, value);
        }
    }
}
