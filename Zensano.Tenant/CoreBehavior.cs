using Xamarin.Forms;

namespace Zensano.Tenant
{
    /// <summary>
    /// A behavior whose attaching can be started from outside, as a behavior collection attaches its members.
    /// </summary>
    public class CoreBehavior<T> : Behavior<T> where T : BindableObject
    {
        /// <summary>
        /// OnAttachedTo is protected; this public wrapper lets outside code call it.
        /// </summary>
        public void OnAttachedToExposed(T bindable)
        {
            OnAttachedTo(bindable);
        }
    }
}
