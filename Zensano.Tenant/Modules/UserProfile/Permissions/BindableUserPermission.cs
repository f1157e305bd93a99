
/*
 * Holds a permission's name and granted flag for binding, raising change notifications through
 * SetProperty, with Name marked LocalizedString.
 */
namespace Zensano.Tenant.Modules.UserProfile.Permissions
{
    public class BindableUserPermission : BaseViewModel
    {
        bool _isGranted;
        string _name;

        public bool IsGranted
        {
            get => _isGranted;
            set => SetProperty(ref _isGranted, value);
        }
        [LocalizedString]
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }
    }
}
