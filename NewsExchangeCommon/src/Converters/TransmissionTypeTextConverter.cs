/*
 * One-way binding converter that reduces a transmission type code to one of five category labels.
 * It groups codes the same way TransmissionTypeColorConverter colours them, so the two switches
 * must be changed together.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace NewsExchangeCommon.Converters
{
    public class TransmissionTypeTextConverter : IValueConverter
    {
        public const string NEWS = "NEWS";
        public const string BREAKING = "BREAKING";
        public const string SPORTS = "SPORTS";
        public const string LIVE = "LIVE";
        public const string SOCIAL = "SOCIAL";
        
        /// <summary>
        /// The value must be a string or null; any other type throws InvalidCastException here.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            return GetTransmissionService((string)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Matching is exact and case-sensitive. The SPORTS case label is the constant itself, so
        /// both "SPORTS" and "SPORT" yield SPORTS. Null and unlisted codes give an empty string, so
        /// a bound label shows nothing.
        /// </summary>
        private static string GetTransmissionService(string transmissionType) {
            switch (transmissionType) {
                case "ELTATIA":
                case "EVNX":
                case "ERNO":
				case "ERNE":
				case "ERNM":
				case "YNE":
				case "ENS":
                    return NEWS;
                case "EVF":
                    return BREAKING;
                case SPORTS:
                case "SPORT":
                    return SPORTS;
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
                    return LIVE;
                case "EYE":
                    return SOCIAL;
                default:
                    return string.Empty;
            }
        }
    }
}
