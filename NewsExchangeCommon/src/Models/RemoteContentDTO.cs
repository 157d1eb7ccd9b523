/*
 * Remote content entry from newsml "remoteContents". NewsDTO reads contentType, duration and
 * durationUnit from it to derive its duration in seconds.
 */
namespace NewsExchangeCommon.Models
{
    public class RemoteContentDTO
    {
        public string cdnStatus { get; set; }
        public string href { get; set; }
        public string contentType { get; set; }
        public string durationUnit { get; set; }
        public string mediaId { get; set; }
        public string format { get; set; }
        public string rendition { get; set; }
        public int duration { get; set; }
    }
}
