/*
 * Static palette and font settings shared by the UI: brand colours, light and dark theme triples,
 * and two main colours copied from the brand ones.
 */
using Xamarin.Forms;

namespace NewsExchangeCommon.Core
{
    public class CoreDesign
    {
        public static Color SystemBarColor     = Color.FromHex("#FFA000");
        public static Color BarColor           = Color.FromHex("#957763");
        public static Color BackgroundColor    = Color.FromHex("#f0e8e2");
        public static Color VELVERIX_LightBlueColor = Color.FromHex("#60D0EF");
        public static Color VELVERIX_BlueColor      = Color.FromHex("#183D9A");
        public static Color VELVERIX_GreenColor     = Color.FromHex("#00AD69");
        public static Color VELVERIX_GrayBackgroundColor = Color.FromHex("#EFEFEF");

        public static Color LightPrimaryColor     = Color.WhiteSmoke;
        public static Color LightSecondaryColor   = Color.Black;
        public static Color LightTertiaryColor    = Color.FromHex("#DDDDDD");

        public static Color DarkPrimaryColor      = Color.FromHex("#333333");
        public static Color DarkSecondaryColor    = Color.White;
        public static Color DarkTertiaryColor     = Color.FromHex("#555555");

        /// <summary>
        /// Static initialisers run in declaration order, so the brand colours above must stay
        /// declared first. Color is a struct, so a later change to VELVERIX_BlueColor does not
        /// reach MainColor.
        /// </summary>
        public static Color MainColor                      = VELVERIX_BlueColor;
        public static Color SecondColor                    = VELVERIX_LightBlueColor;

        /// <summary>
        /// Returns the same font name on every platform. The setter discards any value, so
        /// assignments have no effect.
        /// </summary>
        public static string FontFamilyBase {
            get {
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS: 
                        return "Noteworthy";
                    case Device.Android:
                        return "Noteworthy";
                    default:
                        return "Noteworthy";
                }
            }
            set {
            }
        }
    }
}
