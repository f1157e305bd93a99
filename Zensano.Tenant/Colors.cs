/*
 * Holds the app's palette as static Color values, most built from hex strings with Xamarin.Forms
 * Color.FromHex and read by UI code through the field names. Some fields reuse another field
 * instead of giving their own hex string. Static fields initialize in textual order and Color is a
 * struct, so each of these aliases takes its source's value once, when the type is initialized.
 */
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public static class Colors
    {
        /// <summary>
        /// Color.Default is the Xamarin.Forms sentinel that makes a control fall back to its
        /// platform default instead of a fixed color.
        /// </summary>
        public static Color Default = Color.Default;
        public static Color Black = Color.FromHex("#000000");
        public static Color White = Color.FromHex("#FFFFFF");
        public static Color Yellow = Color.FromHex("#FFE500");
        public static Color RedColor = Color.FromHex("#F93A73");
        public static Color OrangeDark = Color.FromHex("#C18100");
        public static Color OrangeLight = Color.FromHex("#FFEFCE");
        public static Color Orange = Color.FromHex("#FF922E");
        public static Color RentBalanceRed = Color.FromHex("#FF3D48");
        public static Color Green = Color.FromHex("#2FFB99");
        public static Color DefaultPurple = Color.FromHex("#BD00FF");
        public static Color SplashScreenBlue = Color.FromHex("#348CFC");
        /// <summary>
        /// Copies the value SplashScreenBlue holds at this point, so reassigning SplashScreenBlue
        /// later leaves DefaultBlue unchanged. This line must stay below its source, or it would
        /// read default(Color).
        /// </summary>
        public static Color DefaultBlue = SplashScreenBlue;
        public static Color RentBalanceLineGreen = Color.FromHex("#2FF59B");
        public static Color PropertyBorderColor = Color.FromHex("#E4EEF7");
        public static Color PropertyCardBackground = Color.FromHex("F8FBFF");
        /// <summary>
        /// FromHex reads eight hex digits with the alpha first. The leading 80 therefore makes this
        /// the DarkBlueTextColor blue at about half opacity.
        /// </summary>
        public static Color CasaTextLight = Color.FromHex("#80071B58");
        public static Color Gray = CasaTextLight;
        public static Color EmergencyMessageBackgroundColor = Color.FromHex("#EEEDED");
        public static Color DarkBlueTextColor = Color.FromHex("#071B58");
        public static Color GreyTextColor2 = Color.FromHex("#4F5E7B");
        /// <summary>
        /// Same string as CasaTextLight. The 80, 40 and 10 prefixes on this line and the next two
        /// give one base blue at decreasing alpha.
        /// </summary>
        public static Color DarkBlueTextColor50 = Color.FromHex("#80071B58");
        public static Color DarkBlueTextColor25 = Color.FromHex("#40071B58");
        public static Color DarkBlueTextColor10 = Color.FromHex("#10071B58");
        public static Color TextGrey = Color.FromHex("#282761");
        public static Color IconGray = Color.FromHex("#808FBC");
        public static Color ButterflyPurple = Color.FromHex("#7B61FF");
        public static Color LightBlueColor = Color.FromHex("#D2E5FE");
        public static Color UserBalanceGreen = Color.FromHex("#4CAF50");
        /// <summary>
        /// Black with alpha 66 hex, which is 102 of 255 or about 40 percent, so whatever lies
        /// behind stays partly visible.
        /// </summary>
        public static Color DefaultPopupSurroundingColor = Color.FromHex("#66000000");
        /// <summary>
        /// These four tab colors copy DarkBlueTextColor and SplashScreenBlue at initialization.
        /// Editing those hex strings changes the tabs too, but reassigning the source fields at
        /// runtime does not.
        /// </summary>
        public static Color TabUnselectedIconColor = DarkBlueTextColor;
        public static Color TabUnselectedTextColor = DarkBlueTextColor;
        public static Color TabSelectedIconColor = SplashScreenBlue;
        public static Color TabSelectedTextColor = SplashScreenBlue;
        public static Color TabBarSeparatorColor = White;
        public static Color FormBorderGrey = Color.FromHex("#B5C2DB");
        public static Color LightGreen = Color.FromHex("#E7FFF3");
        public static Color LightRed = Color.FromHex("#FFDBDD");
        public static Color ResetPINTextColor = Color.FromHex("#1B1A57");
        public static Color RedWrongPin = Color.FromHex("#FF6971");
        public static Color SelectedThemeFrameColor = Color.FromHex("#2F80ED");
        public static Color Border = Color.FromHex("#E8F0FF");
        public static Color GreyBlue = Color.FromHex("#E4EEF6");
        public static Color White25 = Color.FromHex("#FFFFFF40");
        /// <summary>
        /// Uses the built-in Xamarin.Forms gray rather than a hex value from this palette.
        /// </summary>
        public static Color LineGray = Color.Gray;
        public static Color LightBlueBackground = Color.FromHex("#F8FBFF");
        public static Color CasaBackgroundColor = Color.FromHex("#EDEFF1");
        public static Color CasaGreen = Color.FromHex("#C0FADE");
        public static Color CasaDarkGreen = Color.FromHex("#1BBC9F");
        public static Color CasaLightGreen = Color.FromHex("#E7FFF3");
    }
}
