/*
 * Builds the font family strings for each Nunito weight and picks the string format by platform on
 * every read.
 */
using Xamarin.Forms;

namespace Zensano.Tenant
{
    public static class Fonts
    {

        /// <summary>
        /// Shared by every weight below. Each property puts it into the result twice on platforms
        /// other than iOS.
        /// </summary>
        private static string _fontNamePrefix = "Nunito";

        /// <summary>
        /// iOS gets the bare font name, for example Nunito-Bold. Other platforms get the file name,
        /// then '#', then the font name, for example Nunito-Bold.ttf#Nunito-Bold, which is how
        /// Xamarin.Forms locates a bundled font file there.
        /// </summary>
        public static string NunitoBold => Device.RuntimePlatform == Device.iOS
            ?
            _fontNamePrefix + "-Bold"
            :
            _fontNamePrefix + "-Bold.ttf#" + _fontNamePrefix + "-Bold";

        public static string NunitoLight => Device.RuntimePlatform == Device.iOS
            ?
            _fontNamePrefix + "-Light"
            :
            _fontNamePrefix + "-Light.ttf#" + _fontNamePrefix + "-Light";

        public static string NunitoMedium => Device.RuntimePlatform == Device.iOS
            ?
            _fontNamePrefix + "-Medium"
            :
            _fontNamePrefix + "-Medium.ttf#" + _fontNamePrefix + "-Medium";

        public static string NunitoRegular => Device.RuntimePlatform == Device.iOS
            ?
            _fontNamePrefix + "-Regular"
            :
            _fontNamePrefix + "-Regular.ttf#" + _fontNamePrefix + "-Regular";

        public static string NunitoSemibold => Device.RuntimePlatform == Device.iOS
            ?
            _fontNamePrefix + "-Semibold"
            :
            _fontNamePrefix + "-Semibold.ttf#" + _fontNamePrefix + "-Semibold";
    }
}
