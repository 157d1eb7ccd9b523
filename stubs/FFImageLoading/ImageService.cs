// Stand-in for FFImageLoading (not served here): ImageService keeps the configuration and its HttpClient; CachedImage loads an address through it.
using System;
using System.Net.Http;
using System.Threading.Tasks;
using FFImageLoading.Config;
using Xamarin.Forms;

namespace FFImageLoading.Config
{
    public class Configuration
    {
        public HttpClient HttpClient { get; set; } = new HttpClient();
    }
}

namespace FFImageLoading
{
    public class ImageService
    {
        public static ImageService Instance { get; } = new ImageService();

        public Configuration Config { get; private set; } = new Configuration();

        public void Initialize(Configuration configuration)
        {
            Config = configuration;
        }
    }
}

namespace FFImageLoading.Forms
{
    public class CachedImage : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(CachedImage),
            propertyChanged: (b, o, n) => ((CachedImage)b).Load(n as UriImageSource));

        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>Bytes loaded from the current address; -1 when loading failed.</summary>
        public int LoadedBytes { get; private set; }

        /// <summary>
        /// Only a UriImageSource is fetched, with nothing cached or shown, and any other source
        /// leaves LoadedBytes at 0, unlike FFImageLoading, which also displays file and stream
        /// sources.
        /// </summary>
        async void Load(UriImageSource source)
        {
            LoadedBytes = 0;
            if (source?.Uri == null)
                return;
            int bytes;
            try
            {
                bytes = (await ImageService.Instance.Config.HttpClient.GetByteArrayAsync(source.Uri).ConfigureAwait(false)).Length;
            }
            catch (Exception)
            {
                bytes = -1;
            }
            Device.BeginInvokeOnMainThread(() =>
            {
                if (Source == source)
                {
                    LoadedBytes = bytes;
                    OnPropertyChanged(nameof(LoadedBytes));
                }
            });
        }
    }
}
