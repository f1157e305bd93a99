/*
 * Renderer exported for the base Xamarin.Forms Entry, so plain entries across the app get this
 * styling: placeholder and text colors copied from the element, a transparent background that
 * drops the native underline, zero padding, and a keyboard action button matching the entry's
 * ReturnType. CTEntry has its own renderer, so it is styled there instead.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Graphics;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Android.Widget;
using Android.Views.InputMethods;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Entry), typeof(Zensano.Tenant.Mobile.Droid.Renderers.CustomEntryRenderer))]
namespace Zensano.Tenant.Mobile.Droid.Renderers
{
    public class CustomEntryRenderer : EntryRenderer
    {
        public CustomEntryRenderer(Context context) : base(context)
        {
        }

        /// <summary>
        /// Reads the standard ReturnType. Values without a case, Default and Done, map to the Done
        /// action and label.
        /// </summary>
        private void SetReturnType(Entry entry)
        {
            switch (entry.ReturnType)
            {
                case ReturnType.Go:
                    Control.ImeOptions = ImeAction.Go;
                    Control.SetImeActionLabel("Go", ImeAction.Go);
                    break;
                case ReturnType.Next:
                    Control.ImeOptions = ImeAction.Next;
                    Control.SetImeActionLabel("Next", ImeAction.Next);
                    break;
                case ReturnType.Send:
                    Control.ImeOptions = ImeAction.Send;
                    Control.SetImeActionLabel("Send", ImeAction.Send);
                    break;
                case ReturnType.Search:
                    Control.ImeOptions = ImeAction.Search;
                    Control.SetImeActionLabel("Search", ImeAction.Search);
                    break;
                default:
                    Control.ImeOptions = ImeAction.Done;
                    Control.SetImeActionLabel("Done", ImeAction.Done);
                    break;
            }
        }

        /// <summary>
        /// Styling is applied once when an element is attached. This renderer does not react to
        /// later property changes.
        /// </summary>
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                var entry = Element;

                if (entry != null)
                {
                    Control.SetHintTextColor(entry.PlaceholderColor.ToAndroid());
                    Control.SetTextColor(entry.TextColor.ToAndroid());
                    Control.Background = new ColorDrawable(Android.Graphics.Color.Transparent);
                    // Zero padding removes the EditText's built-in inner spacing, leaving spacing
                    // to the Forms layout.
                    Control.SetPadding(0, 0, 0, 0);

                    SetReturnType(entry);
                }
            }
        }
    }
}
