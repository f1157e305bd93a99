/*
 * Supplies layout sizes, mostly fixed numbers, plus tab-bar measurements that depend on the
 * platform and the device. Plain static fields are computed once at type initialization. The
 * properties with getters are re-evaluated on every read, so TabBarHeight picks up the current
 * safe-area insets from the registered IDeviceService each time it is read.
 */
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public static class Dimens
    {
        public const int ButtonCornerRadius = 12;
        public const double ButtonFontSize = 12;
        public const double ButtonHeight = 40;
        public static double DefaultButtonHeight = 48;
        public static float FrameCornerRadius = 2f;

        public static Thickness InputMargin => new Thickness(18, 0, 18, 0);
        public static Thickness InputIconMargin => new Thickness(0, 0, 1, 0);

        public static double TabBarHeightBase = 72.0;

        public static double TabItemIconRowHeight
        {
            get
            {
                var iconRowHeight = 38;
                if (Device.RuntimePlatform == Device.Android)
                {
                    iconRowHeight = 46;
                }

                return iconRowHeight;
            }
        }

        public static double TabItemTextRowHeight
        {
            get
            {
                var textRowHeight = 22;
                if (Device.RuntimePlatform == Device.Android)
                {
                    textRowHeight = 25;
                }

                return textRowHeight;
            }
        }

        /// <summary>
        /// Evaluated once, from the platform-specific row heights. On iOS 72 - 38 - 22 gives 12,
        /// and on Android 72 - 46 - 25 gives 1.
        /// </summary>
        public static double TabItemIconTextSpacing = TabBarHeightBase - TabItemIconRowHeight - TabItemTextRowHeight;

        public static double TabBarHeight
        {
            get
            {
                var height = TabBarHeightBase;
                var safeAreaInets = DependencyService.Get<IDeviceService>().SafeAreaInsets;
                // Only the bottom inset is added. With no insets the base 72 is returned, and a
                // bottom inset of 34 gives 106.
                if (safeAreaInets != default(Thickness))
                {
                    height += safeAreaInets.Bottom;
                }

                return height;
            }
        }

        public static double EntryHeight = 56;

        public static double Font16 = 16;
        public static double Font14 = 14;

        /// <summary>
        /// Copies the value of Font16 at initialization, so later changes to Font16 do not carry
        /// over.
        /// </summary>
        public static double EntryFontSize = Font16;

        public const double EntryDefaultUnderlineHeight = 1.0;
    }
}
