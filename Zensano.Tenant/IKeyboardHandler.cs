/*
 * Receives keyboard events carrying the keyboard height and whether it is open.
 */
namespace Zensano.Tenant
{
    public interface IKeyboardHandler
    {
        void OnKeyboardEvent(double keyboardHeight, bool keyboardOpen);
    }
}
