/*
 * Fetches a live stream address for the set Id through LiveWrapper. An empty answer or a Flurl
 * HTTP failure becomes null, and IsLoading is set around the call.
 */
using Flurl.Http;
using NewsExchangeCommon.Core;
using NewsExchangeCommon.Wrappers;
using System.Threading.Tasks;

namespace NewsExchangeCommon.ViewModels
{
    public class LiveDetailsViewModel : BaseViewModel
    {
        public LiveWrapper Wrapper { get; set; }

        public string Id { get; set; }

        public LiveDetailsViewModel()
        {
            Wrapper = new LiveWrapper();
        }

        /// <summary>
        /// The stream address of live Id, or null when the backend cannot give one.
        /// </summary>
        public async Task<string> GetLiveStreamingSourceAsync()
        {
            // The finally block clears IsLoading on every path, including exceptions other than
            // FlurlHttpException, which still propagate to the caller.
            IsLoading = true;
            try
            {
                var source = await Wrapper.GetLiveStreamingSource(Id);
                return !string.IsNullOrEmpty(source) ? source : null;
            }
            catch (FlurlHttpException fex)
            {
                ExceptionHandling.Handle(fex);
                return null;
            }
            finally
            {
                IsLoading = false;
            }
        }
    }
}
