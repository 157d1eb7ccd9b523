/*
 * Binding converter that starts a thumbnail lookup for a string value through a NewsWrapper,
 * running the lookup on a worker thread.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using NewsExchangeCommon.Wrappers;
using Xamarin.Forms;

namespace NewsExchangeCommon.Converters
{
    public class ThumbnailConverter : IValueConverter
    {
        public NewsWrapper Wrapper { get; set; }

        public ThumbnailConverter()
        {
            Wrapper = new NewsWrapper();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns the started Task itself, not its result, so the binding target receives a
            // Task. The string cast runs inside the lambda, so a non-string value faults the task
            // instead of throwing here.
            return Task.Run(() => {
                return Wrapper.GetThumbnailUrl((string)value, 0);
            });
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
