namespace Zensano.Tenant
{
    public partial class ButterflyKeychainTemplate : CTGrid
    {
        public ButterflyKeychainTemplate()
        {
            // Builds the elements declared in the paired XAML file for this control.
            InitializeComponent();
        }
    }
}
