// The head's controls namespace, which the CTEditor, CTFrame, CTGradientLabel and CTImage renderers import.
// None of its classes came with the project; the controls they render live in the shared app (Zensano.Tenant).
namespace Zensano.Tenant.Droid.Controls
{
}
