/*
 * Members that a page's binding context exposes to the shared control template: the title, an
 * image, search icon visibility and toggle, and the back and support-info commands.
 */
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public interface IDefaultControlTemplateUser
    {
        ImageSource ImageSource { get; }

        string PageTitle { get; }

        Command PopPageCommand { get; }

        bool SearchIconIsVisible { get; }

        Command SupportInfoCommand { get; }

        Command ToggleSearchBarCommand { get; }
    }
}
