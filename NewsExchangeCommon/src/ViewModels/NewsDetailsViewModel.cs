/*
 * Backs a news detail screen that holds one News item, either built from a DTO fetched by cdnId or
 * assigned directly. It uses NewsWrapper to load that item's thumbnail, image, video URL and video
 * file. DownloadTask checks the device's videos folder for the file and asks the caller before
 * downloading again. DownloadVideo then shows a toast when the download starts and another when it
 * finishes. Every method except the constructor and LoadNews reads NewsItem, so NewsItem must be
 * set before they are called.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using NewsExchangeCommon.Extensions;
using NewsExchangeCommon.Interfaces;
using NewsExchangeCommon.Models;
using NewsExchangeCommon.Models.Realm;
using NewsExchangeCommon.Wrappers;
using Plugin.Toasts;
using Xamarin.Forms;

namespace NewsExchangeCommon.ViewModels
{
    public class NewsDetailsViewModel : BaseViewModel
    {
        public NewsWrapper Wrapper { get; set; }

        private News _newsItem;
        public News NewsItem
        {
            get => _newsItem;
            set
            {
                // Assigning the same item again raises no change notification.
                if (Equals(_newsItem, value)) return;
                _newsItem = value;
                NotifyPropertyChanged();
            }
        }

        public NewsDetailsViewModel()
        {
            Wrapper = new NewsWrapper();
        }

        public async Task<ImageSource> LoadImage()
        {
            return await Wrapper.LoadThumbnail(NewsItem.CdnId);
        }

        /// <summary>
        /// Because this method is async void, the caller cannot await it; the caller learns the
        /// item has arrived only through the NewsItem change notification.
        /// </summary>
        public async void LoadNews(string cdnId)
        {
            NewsDTO newsDto = await Wrapper.GetNewsByCdnId(cdnId);
            
            NewsItem = new News(newsDto);
        }

        public async Task<ImageSource> LoadVideo()
        {
            return await Wrapper.LoadImage(NewsItem);
        }

        public async Task DownloadVideo(string downloadPath, Action otherEndAction = null)
        {
            DependencyService.Get<IToastNotificator>().Notify(new NotificationOptions
            {
                Description = "Download started"
            });
            CancellationTokenSource tokenSource = new CancellationTokenSource();

            // The wrapper calls this callback with a file path. The callback runs otherEndAction
            // first and then shows a toast with only the file name; for example, a path ending in
            // videos/a.mp4 shows "a.mp4".
            await Wrapper.DownloadVideo(NewsItem, downloadPath, tokenSource.Token, path =>
            { 
                otherEndAction?.Invoke();
                DependencyService.Get<IToastNotificator>().Notify(new NotificationOptions
                {
                    Description = $"Download finished for file {System.IO.Path.GetFileName(path)}"
                });
            });
        }

        /// <summary>
        /// Looks for the file in the subfolder of downloadPath that DownloadVideo saves to, using a fixed fallback
        /// name when the item has no Filename.
        /// </summary>
        public bool ExistsVideoFileIn(string downloadPath)
        {
            string filename = "VELVERIX-No_name";
            if (NewsItem.Filename != null)
            {
                filename = NewsItem.Filename;
            }
            var directoryPath = System.IO.Path.Combine(downloadPath, NewsWrapper.VIDEO_FOLDER);
            var currentPath = System.IO.Path.Combine(directoryPath, filename);
            return File.Exists(currentPath);
        }

        public async Task<string> GetVideoUrl()
        {
            try
            {
                if (isSocialNews()) //Look for social video, otherwise search VELVERIX
                {
                    var videoUrl = await Wrapper.GetSocialVideoUrlAsync(NewsItem);
                    // An empty URL becomes null. A null URL also passes through as null, because
                    // string.Empty.Equals(null) is false, so callers need only one null check.
                    return !string.Empty.Equals(videoUrl) ? videoUrl : null;
                }
                
                var url = await Wrapper.GetVideoUrl(NewsItem);
                return !string.Empty.Equals(url) ? url : null;
            }
            catch (Flurl.Http.FlurlHttpException)
            {
                return null;
            }
        }

        public bool isSocialNews()
        {
            // Social items are recognized only by this exact, case-sensitive type code.
            return NewsItem.TransmissionType.Equals("EYE");
        }

        public async Task<bool> CheckVideoExists()
        {
            return await  Wrapper.CheckVideoExists(NewsItem);
        }

        /// <summary>
        /// This overload checks the device's videos folder, which is the same folder DownloadTask
        /// downloads into.
        /// </summary>
        public bool ExistsVideoFileIn()
        {
            var downloadPath = DependencyService.Get<IDeviceUtils>().VideosPath();
            return ExistsVideoFileIn(downloadPath);
        }

        /// <summary>
        /// If the file is absent, downloadingAction runs and the download starts, and
        /// endDownloading runs from the finish callback. If the file exists, the download runs only
        /// when askAction returns true.
        /// </summary>
        public async Task DownloadTask(Func<Task<bool>> askAction, Action downloadingAction, Action endDownloading) {
            bool download;
            if (ExistsVideoFileIn())
            {
                // When askAction is null, an existing file is never downloaded again.
                download = askAction != null;
                if (download)
                {
                    download = await askAction.Invoke();
                }
            }
            else
            {
                download = true;
            }

            if (!download) return;
            
            downloadingAction?.Invoke();
            var downloadPath = DependencyService.Get<IDeviceUtils>().VideosPath();
            await DownloadVideo(downloadPath, endDownloading);
        }
    }
}
