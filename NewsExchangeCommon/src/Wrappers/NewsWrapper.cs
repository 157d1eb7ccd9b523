/*
 * Fetches news lists, single items, video URLs, thumbnails and video files from the news service
 * through one Flurl client that this class builds itself, so it can log every call and every
 * failure. Requests carry a bearer token from ContextHelper.AccessToken(). The list and item
 * methods share one error scheme: a timeout disposes and rebuilds the client and becomes
 * AppTimeoutException, a 401 becomes NotAuthorizedException, and other HTTP failures leave the
 * default result. Media methods instead fall back to null, false or a default image.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Flurl;
using Flurl.Http;
using NewsExchangeCommon.Core;
using NewsExchangeCommon.Extensions;
using NewsExchangeCommon.Interfaces;
using NewsExchangeCommon.Models;
using NewsExchangeCommon.Models.Exceptions;
using NewsExchangeCommon.Models.Realm;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Path = System.IO.Path;

namespace NewsExchangeCommon.Wrappers
{
    /// <summary>
    /// Does not derive from BaseWrapper; _flurlClient is replaced whenever a list or item request
    /// times out.
    /// </summary>
    public class NewsWrapper
    {
        private IFlurlClient _flurlClient;
        /// <summary>
        /// Name of the subfolder created under the download path, and also the album name passed to
        /// SaveToAlbum.
        /// </summary>
        public const string VIDEO_FOLDER = "NewsClips";
        /// <summary>
        /// Page size: GetNews asks for LIMIT items at offset page * LIMIT, so page 3 starts at item
        /// 30.
        /// </summary>
        private static readonly int LIMIT = 10;

        public NewsWrapper()
        {
            ResetFlurlClient();
        }

        /// <summary>
        /// Builds a fresh client with logging hooks. It is called from the constructor and from
        /// each timeout handler, which disposes the old client first.
        /// </summary>
        private void ResetFlurlClient()
        {
            _flurlClient = new FlurlClient(ContextHelper.BASE_URL).Configure(settings =>
           {
               settings.HttpClientFactory = new CustomHttpClientFactory();
               settings.BeforeCall = call =>
                    {
                        Logger.Instance.LogInfo("Calling ", call.Request.Url.ToString());
                    };

                    // OnError only logs; the exception is still thrown to the calling method
                    // unless a handler marks it handled.
                    settings.OnError = call =>
                    {
                        Logger.Instance.LogError("Call failed: ", call.Exception);
                    };
                }
           );
        }
        /// <summary>
        /// Asks the live endpoint for the plain-text URL of a social item, using the id cut from
        /// its Shotlist. Any failure is logged and gives null, including a null Shotlist or one
        /// where no '?' follows the last '/'.
        /// </summary>
        public async Task<string> GetSocialVideoUrlAsync(News news)
        {
            string result = null;
            try
            {
                var response = _flurlClient.Request("live")
                               .AppendPathSegment(getEmpId(news.Shotlist))
                               .WithHeader("Accept", "text/plain")
                               .WithOAuthBearerToken(await ContextHelper.AccessToken())
                               .WithTimeout(20)
                               .GetAsync();
                // GetAsync was not awaited above: the outer await yields the response, and the
                // inner one reads its body as a string.
                result = await (await response).GetStringAsync();
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError("CheckVideoExists", ex);
            }
            return result;

        }

        /// <summary>
        /// Returns the text between the last '/' and the first '?' after it. For "a/b/XYZ?t=1",
        /// startIndex is 4 and the '?' lies 3 characters further on, so "XYZ" is returned. Without
        /// a '?' the length is -1 and Substring throws.
        /// </summary>
        private string getEmpId(string shotlist)
        {
            var startIndex = shotlist.LastIndexOf("/") + 1;
            var finishIndex = shotlist.Substring(startIndex).IndexOf("?");
            return shotlist.Substring(startIndex, finishIndex);
        }
        /// <summary>
        /// Gets the plain-text preview URL for news.Guid. The Guid is fully encoded, so reserved
        /// characters such as '/' stay in one path segment. Failures are logged and give null.
        /// </summary>
        public async Task<string> GetVideoUrl(News news)
        {
            string result = null;
            try
            {
                var streamUrl = ContextHelper.BASE_URL.AppendPathSegment("preview")
                               .AppendPathSegment(news.Guid, true).ToString();
                var response = _flurlClient.Request(streamUrl)
                               .WithHeader("Accept", "text/plain")
                               .WithOAuthBearerToken(await ContextHelper.AccessToken())
                               .WithTimeout(20)
                               .GetAsync();
                result = await (await response).GetStringAsync();
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError("CheckVideoExists", ex);
            }
            return result;

        }
        /// <summary>
        /// Only builds a string and sends no request: cdnId "abc" gives
        /// BASE_URL/videoDownload/abc/mp4/abc.mp4.
        /// </summary>
        public string GetVideoUrlForDownload(String cdnId)
        {
            return Url.Combine(ContextHelper.BASE_URL, "videoDownload", cdnId, "mp4", cdnId + ".mp4");
        }



        /// <summary>
        /// Builds the thumbnail URL without a request. Position defaults to 0, the same index that
        /// LoadThumbnail requests.
        /// </summary>
        public string GetThumbnailUrl(String cdnId,int position = 0)
            {
            return Url.Combine(ContextHelper.BASE_URL, "thumbnail", cdnId, position.ToString());
        }

        public async Task<bool> CheckVideoExists(News news)
        {
            string result = null;
            // EYE videos need no existence check.
            if (news.TransmissionType == "EYE") {
                return true;
            }
            try
            {


                var response = _flurlClient.Request("videoExists")
                               .AppendPathSegment(news.CdnId, true)
                               .AppendPathSegment("mp4")
                               .WithOAuthBearerToken(await ContextHelper.AccessToken())
                               .WithTimeout(20)
                               .GetAsync();
                result = await (await response).GetStringAsync();
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError("CheckVideoExists", ex);
            }
            // True only when the body reads "true" in any casing. A failed request leaves result
            // null and so gives false, as does any other body.
            return "true".Equals(result, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Makes sure a NewsClips subfolder exists under downloadPath and downloads the mp4 into
        /// it. If creating the folder throws, the error is logged and the file goes straight into
        /// the given downloadPath.
        /// </summary>
        public async Task DownloadVideo(News news, string downloadPath, CancellationToken cancellationToken,
            Action<string> onFinish)
        {
            var cdnId = news.CdnId;
            var videoFolder = Path.Combine(downloadPath, VIDEO_FOLDER);
            try
            {
                if (!Directory.Exists(videoFolder))
                {
                    Directory.CreateDirectory(videoFolder);
                }
                downloadPath = videoFolder;
            }
            catch (Exception ex)
            {
                Logger.Instance.LogError("DownloadVideo", ex);
            }


            // StartNew with an async lambda returns a Task<Task>, and awaiting it waits only until
            // the lambda reaches its first await. This method can therefore return before the
            // download ends, and completion is reported through onFinish. The token only keeps the
            // work from starting; it is not passed to the request.
            await Task.Factory.StartNew(async () =>
            {

                try
                {
                    var filePath = await _flurlClient.Request("videoDownload")
                        .AppendPathSegment(cdnId, true)
                        .AppendPathSegment("mp4")
                        .WithOAuthBearerToken(await ContextHelper.AccessToken())
                        .WithTimeout(20)
                        .DownloadFileAsync(downloadPath);
                        // The saved file is also handed to the device's SaveToAlbum. onFinish runs
                        // only if the download and this call both succeed; errors are only logged.
                        DependencyService.Get<IDeviceUtils>()
                        .SaveToAlbum(VIDEO_FOLDER, filePath);

                    Logger.Instance.LogDebug("DownloadVideo", "Download finished : " + filePath);
                    onFinish?.Invoke(filePath);
                }
                catch (Exception ex)
                {
                    Logger.Instance.LogError("DownloadVideo", ex);
                }
            }, cancellationToken);
        }

        /// <summary>
        /// Requests thumbnail 0 for cdnId and wraps the bytes as an image. Any HTTP failure returns
        /// the embedded default image, with a 404 logged only as info, while other exceptions go to
        /// ExceptionHandling first.
        /// </summary>
        public async Task<ImageSource> LoadThumbnail(String cdnId)
        {

            try
            {
                var response = _flurlClient.Request("thumbnail")
                                .AppendPathSegment(cdnId, true)
                                .AppendPathSegment(0)
                                .WithOAuthBearerToken(await ContextHelper.AccessToken())
                                .WithTimeout(20)
                                .GetAsync();
                var bytes = await response.ReceiveBytes();
                // The factory makes a new MemoryStream over the same bytes on every call, so the
                // image can be loaded more than once.
                return ImageSource.FromStream(() => new MemoryStream(bytes));

            }
            catch (FlurlHttpException ex)
            {
                if (ex.StatusCode == (int)HttpStatusCode.NotFound)
                {
                    Logger.Instance.LogInfo(cdnId, "No Thumbnail Found");
                }
                return ImageSource.FromResource("videoDefaultPreview");
            }
            catch (Exception exc)
            {
                ExceptionHandling.Handle(exc);
                return ImageSource.FromResource("videoDefaultPreview");

            }
        }

        /// <summary>
        /// Uses the same fallback scheme as LoadThumbnail, but fetches video/{cdnId}/mp4 and turns
        /// those bytes into the image.
        /// </summary>
        public async Task<ImageSource> LoadImage(News news)
        {
            try
            {
                var response = _flurlClient.Request("video")
                                .AppendPathSegment(news.CdnId, true)
                                .AppendPathSegment("mp4")
                                .WithOAuthBearerToken(await ContextHelper.AccessToken())
                                .WithTimeout(20)
                                .GetAsync();

                var bytes = await response.ReceiveBytes();

                // A new MemoryStream is handed out on every open of the image source.
                return ImageSource.FromStream(() => new MemoryStream(bytes));

            }
            catch (FlurlHttpException ex)
            {
                if (ex.StatusCode == (int)HttpStatusCode.NotFound)
                {
                    Logger.Instance.LogInfo(news.CdnId, "No Thumbnail Found");
                }
                return ImageSource.FromResource("videoDefaultPreview");
            }
            catch (Exception exc)
            {
                ExceptionHandling.Handle(exc);
                return ImageSource.FromResource("videoDefaultPreview");
            }
        }

        /// <summary>
        /// Builds the filters from plain arguments. An empty includeNonDiffused is sent as null,
        /// and transmission type names are mapped to codes by GetTypes. Page 2 gives Limit 10 and
        /// Offset 20.
        /// </summary>
        public async Task<List<NewsDTO>> GetNews(int page = 0, String includeNonDiffused = null, List<String> transmissionTypes = null)
        {
            List<NewsDTO> newsList = new List<NewsDTO>();
            try
            {
                SearchFilters searchFilters = new SearchFilters
                {
                    IncludeNonDiffused = !string.IsNullOrEmpty(includeNonDiffused) ? includeNonDiffused : null,
                    SelectedTransmissionTypes = GetTypes(transmissionTypes),
                    Limit = LIMIT,
                    Offset = page * LIMIT
                };

                newsList = await _flurlClient.Request("news")
                    .WithOAuthBearerToken(await ContextHelper.AccessToken())
                    .WithTimeout(20)
                    .WithSearchFilters(searchFilters)
                    .GetAsync()
                    .ReceiveJson<List<NewsDTO>>();
            }
            catch (FlurlHttpTimeoutException ftex)
            {
                // FlurlHttpTimeoutException derives from FlurlHttpException, so this handler must
                // stay above the general one. The timed-out client is disposed and replaced before
                // AppTimeoutException is thrown, so later calls use a new client.
                _flurlClient.Dispose();
                ResetFlurlClient();
                ExceptionHandling.Handle(ftex);
                throw new AppTimeoutException();
            }
            catch (FlurlHttpException fex)
            {
                ExceptionHandling.Handle(fex);
                // Only a 401 is rethrown. Any other HTTP failure returns the empty list, and
                // non-Flurl exceptions are not caught here.
                if (fex.StatusCode == (int)HttpStatusCode.Unauthorized)
                {
                    throw new NotAuthorizedException();
                }
            }
            return newsList;
        }

        /// <summary>
        /// Mutates the caller's filters: the offset is set for every page, page 0 included.
        /// </summary>
        public async Task<List<NewsDTO>> GetNews(SearchFilters searchFilters, int page = 0)
        {
            searchFilters.Offset = page * LIMIT;
            List<NewsDTO> newsList = new List<NewsDTO>();
            try
            {

                newsList = await _flurlClient.Request("news")
                    .WithOAuthBearerToken(await ContextHelper.AccessToken())
                    .WithTimeout(20)
                    .WithSearchFilters(searchFilters)
                    .GetAsync()
                    .ReceiveJson<List<NewsDTO>>();
            }
            catch (FlurlHttpTimeoutException ftex)
            {
                _flurlClient.Dispose();
                ResetFlurlClient();
                ExceptionHandling.Handle(ftex);
                throw new AppTimeoutException();
            }
            catch (FlurlHttpException fex)
            {
                ExceptionHandling.Handle(fex);
                if (fex.StatusCode == (int)HttpStatusCode.Unauthorized)
                {
                    throw new NotAuthorizedException();
                }
            }
            return newsList;
        }

        /// <summary>
        /// A non-401 HTTP failure returns an empty NewsDTO rather than null, so a non-null result
        /// does not mean the item was found. cdnId is fully encoded to stay one path segment.
        /// </summary>
        public async Task<NewsDTO> GetNewsByCdnId(String cdnId)
        {
            NewsDTO news = new NewsDTO();
            try
            {
                news = await _flurlClient.Request("news")
                    .AppendPathSegment(cdnId, true)
                    .WithOAuthBearerToken(await ContextHelper.AccessToken())
                    .WithTimeout(20)
                    .GetAsync()
                    .ReceiveJson<NewsDTO>();

            }
            catch (FlurlHttpTimeoutException ftex)
            {
                _flurlClient.Dispose();
                ResetFlurlClient();
                ExceptionHandling.Handle(ftex);
                throw new AppTimeoutException();
            }
            catch (FlurlHttpException fex)
            {
                ExceptionHandling.Handle(fex);
                if (fex.StatusCode == (int)HttpStatusCode.Unauthorized)
                {
                    throw new NotAuthorizedException();
                }
            }
            return news;
        }

        /// <summary>
        /// Maps type names to transmission codes. A null list, or one containing "ALL", gives null,
        /// so no selection is set; an empty list gives an empty list. Unknown names add nothing,
        /// and repeated names add their codes again. For example, ["BREAKING","SOCIAL"] gives
        /// ["EVF","EYE"].
        /// </summary>
        private List<string> GetTypes(List<string> transmissionTypes)
        {
            if (transmissionTypes == null || transmissionTypes.Contains("ALL"))
            {
                return null;
            }
            List<string> result = new List<string>();
            transmissionTypes.ForEach(tt =>
            {
                switch (tt)
                {
                    case "NEWS":
                        result.Add("ELTATIA");
                        result.Add("EVNX");
                        result.Add("ERNO");
                        result.Add("ERNE");
                        result.Add("ERNM");
                        result.Add("YNE");
                        result.Add("ENS");
                        break;
                    case "BREAKING":
                        result.Add("EVF");
                        break;
                    case "SPORT":
                        result.Add("SPORT");
                        break;
                    case "LIVE":
                        result.Add("NE");
                        result.Add("NE#");
                        result.Add("NEC");
                        result.Add("SNE");
                        result.Add("SNEC");
                        result.Add("LIVE1");
                        result.Add("LIVE2");
                        result.Add("LIVE3");
                        result.Add("LIVE#");
                        break;
                    case "SOCIAL":
                        result.Add("EYE");
                        break;
                    default:
                        break;
                }


            });
            return result;
        }
    }
}
