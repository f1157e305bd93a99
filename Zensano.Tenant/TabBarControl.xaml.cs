/*
 * Supplies the tab bar view, bound to TabBarViewModel, and two one-way converters that style each
 * tab from the currently selected tab type. Both converters compare the bound value, the selected
 * TabItemType, with the TabItemType of the TabItem that is the Source of the Binding passed as
 * converter parameter. A tab's color and icon switch to the selected variant only when the two
 * match.
 */
using System;
using Autofac;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Zensano.Tenant
{
    public partial class TabBarControl : BindableContentView<TabBarViewModel>
    {
        public TabBarControl()
        {
            InitializeComponent();
        }
    }

    public class TabItemTypeToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is TabItemType type)
            {
                // The parameter must be a Binding whose Source is a TabItem with a TabItemType.
                // Otherwise the color falls through to Color.Default.
                if (parameter is Binding tabItemBinding &&
                    (tabItemBinding.Source as TabItem)?.TabItemType is { } tabItemType)
                {
                    return type == tabItemType ? Colors.TabSelectedIconColor : Colors.TabUnselectedIconColor;
                }
            }

            return Color.Default;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only Convert is supported, so any binding using this converter must not be two-way.
            throw new NotSupportedException($"{nameof(BindingMode)} value {BindingMode.TwoWay} is not supported with this converter.");
        }
    }

    public class TabItemTypeToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is TabItemType type)
            {
                if (parameter is Binding tabItemBinding &&
                    (tabItemBinding.Source as TabItem)?.TabItemType is { } tabItemType)
                {
                    // Picks the icon pair for this tab, then the clicked variant when it is the
                    // selected one. Example: with Rent selected, the Home tab gets Images.TabHome
                    // and the Rent tab gets Images.TabRentClicked.
                    switch (tabItemType)
                    {
                        case TabItemType.Home:
                            return type == tabItemType ? Images.TabHomeClicked : Images.TabHome;
                        case TabItemType.Rent:
                            return type == tabItemType ? Images.TabRentClicked : Images.TabRent;
                        case TabItemType.Maintenance:
                            return type == tabItemType ? Images.TabMaintenanceClicked : Images.TabMaintenance;
                        case TabItemType.MyCasa:
                            return type == tabItemType ? Images.TabMyCasaIconClicked : Images.TabMyCasaIcon;
                        case TabItemType.Chat:
                            return type == tabItemType ? Images.TabChatClicked : Images.TabChat;
                    }
                }
            }

            // Reached when the inputs are not usable or the tab type has no case above, such as
            // None. An empty string is then returned as the image.
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException($"{nameof(BindingMode)} value {BindingMode.TwoWay} is not supported with this converter.");
        }
    }
}
