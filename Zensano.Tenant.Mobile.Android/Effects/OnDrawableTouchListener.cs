/*
 * Treats a finger lifted over the right-hand compound drawable of an EditText as a send request.
 * The request goes to a keyboard service taken from the Autofac container.
 */
using Android.Views;
using Android.Widget;
using Autofac;
using Java.Lang;
using System;

namespace Zensano.Tenant.Mobile.Droid.Effects
{
    public class OnDrawableTouchListener : Java.Lang.Object, View.IOnTouchListener
    {
        private IKeyboardService keyboardService;
        private IKeyboardService KeyboardService
        {
            get
            {
                // The service is resolved on first use and cached, so later taps reuse the same
                // instance.
                return keyboardService ?? (keyboardService = DIContainer.Instance.Resolve<IKeyboardService>());
            }
        }

        public bool OnTouch(View v, MotionEvent e)
        {
            if (v is EditText editText && e.Action == MotionEventActions.Up)
            {
                // GetCompoundDrawables returns left, top, right and bottom in that order, so index
                // 2 is the right drawable.
                var _drawableRight = 2;

                // A tap counts when its x lies within the icon's width of the right edge. For
                // example, a 400 px field with a 48 px icon accepts x ≥ 352.
                if (e.GetX() >= (editText.Width - editText.GetCompoundDrawables()[_drawableRight].Bounds
                      .Width()))
                {
                    this.KeyboardService.SendMessage();
                    return true;
                }
            }

            // Returning false leaves every other touch to the EditText's normal handling, such as
            // focus and cursor placement.
            return false;
        }
    }
}
