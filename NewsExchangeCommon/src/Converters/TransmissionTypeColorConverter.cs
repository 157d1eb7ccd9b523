/*
 * One-way binding converter that picks a display colour for a transmission type code, using exact,
 * case-sensitive matching.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace NewsExchangeCommon.Converters
{
    public class TransmissionTypeColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            return GetColor((string)value);
        }

        /// <summary>
        /// Reverse conversion is not supported, so bindings using this converter must be one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The groups mirror TransmissionTypeTextConverter. News codes and live codes both map to
        /// green, so colour alone does not tell them apart. EVF is red, sports is purple and EYE is
        /// orange. Null or any unlisted code, such as lower-case "evf", falls to black.
        /// </summary>
        private static Color GetColor(string transmissionType) {
            switch (transmissionType) {
                case "ELTATIA":
                case "EVNX":
                case "ERNO":
				case "ERNE":
				case "ERNM":
				case "YNE":
				case "ENS":
                    return Color.Green;
                case "EVF":
                    return Color.Red;
                case "SPORTS":
                case "SPORT":
                    return Color.Purple;
                case "NE":
				case "NE_D":
				case "NE#":
				case "NEC":
				case "SNE":
				case "SNEC":
				case "LIVE1":
				case "LIVE2":
				case "LIVE3":
				case "LIVE#":
                    return Color.Green;
                case "EYE":
                    return Color.Orange;
                default:
                    return Color.Black;
            }
        }
    }
}
