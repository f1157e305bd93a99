

/*
 * Declares a Xamarin.Forms routing effect with a settable EntryText value for the platform
 * implementation.
 */
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public class KeepKeyboardVisible : RoutingEffect
    {
        public const string EffectId = "CTResident.KeepKeyboardVisible";
        public const string UniqueName = nameof(KeepKeyboardVisible);

        /// <summary>
        /// RoutingEffect looks up the platform effect registered under this exact string.
        /// </summary>
        public KeepKeyboardVisible() : base("MyCompany.KeepKeyboardVisible") { }

        public string EntryText { get; set; }
    }
}
