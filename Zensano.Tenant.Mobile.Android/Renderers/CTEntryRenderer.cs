/*
 * Android renderer for CTEntry. When the element is attached, it copies placeholder and text
 * colors to the native field, optionally hides the underline, removes padding, and maps the
 * element's Return_Type to the keyboard action button. Pressing that button raises the element's
 * completed event. Delete and Back key presses are forwarded to the element's OnBackPressed before
 * normal key handling.
 */
using System.ComponentModel;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Zensano.Tenant.Mobile;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Zensano.Tenant.CTEntry), typeof(Zensano.Tenant.Mobile.Droid.Renderers.CTEntryRenderer))]
namespace Zensano.Tenant.Mobile.Droid.Renderers
{
	public class CTEntryRenderer : EntryRenderer
	{
		public CTEntryRenderer(Context context) : base(context)
		{
		}

		/// <summary>
		/// Each case sets both the IME action and its button label. Any value without a case, such
		/// as Default or Done, falls back to Done.
		/// </summary>
		private void SetReturnType(CTEntry entry)
		{
			switch (entry.Return_Type)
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


		private void UnderlineAsLayer()
		{
		}

		protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
		{
			base.OnElementChanged(e);

			if (Control != null)
			{
        var entry = Element as CTEntry;

        if (entry != null)
        {
          Control.SetHintTextColor(entry.PlaceholderColor.ToAndroid());
          Control.SetTextColor(entry.TextColor.ToAndroid());

          // The transparent drawable replaces the native EditText background, which is what draws
          // the underline.
          if (!entry.DrawUnderline)
          {
            Control.Background = new ColorDrawable(Android.Graphics.Color.Transparent);
          }

          Control.SetPadding(0, 0, 0, 0);

          SetReturnType(entry);

          // For Next, focus is kept so another field can take over; every other return type
          // unfocuses the entry first. Completed is raised in both cases.
          this.Control.EditorAction += (sender, args) =>
          {
            if (entry.Return_Type != ReturnType.Next)
            {
              entry.Unfocus();
            }

						entry.InvokeCompleted();
          };
        }
			}
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);

			switch (e.PropertyName)
			{
				case "Height":
				case "Width":
				case "IsFocused":
					UnderlineAsLayer();
					break;
			}
		}

		public override bool DispatchKeyEvent(KeyEvent e)
		{
			// Only key-down events are forwarded, so one press notifies the element once. Base
			// dispatch still runs, so the key keeps its normal effect.
			if (e.Action == KeyEventActions.Down && new[] { Keycode.Del, Keycode.Back }.Contains(e.KeyCode))
			{
				var entry = Element as CTEntry;
				entry.OnBackPressed();
			}

			return base.DispatchKeyEvent(e);
		}
	}
}
