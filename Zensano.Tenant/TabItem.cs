/*
 * A content view that carries one bindable TabItemType value, so XAML or bindings can mark a view
 * with it. When unset, it reads None.
 */
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class TabItem : ContentView
    {
        public static readonly BindableProperty TabItemTypeProperty = BindableProperty.Create(
            propertyName: nameof(TabItemType),
            returnType: typeof(TabItemType),
            declaringType: typeof(TabItem),
            defaultValue: TabItemType.None);

        public TabItemType TabItemType
        {
            get => (TabItemType)this.GetValue(TabItemTypeProperty);
            set => this.SetValue(TabItemTypeProperty, value);
        }
    }
}
