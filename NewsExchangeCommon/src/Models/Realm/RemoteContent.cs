/*
 * Realm-persisted record of a remote media item, filled field by field from a RemoteContentDTO.
 * The parameterless constructor lets Realm create instances itself.
 */
using Realms;

namespace NewsExchangeCommon.Models.Realm
{
    public class RemoteContent : RealmObject
    {
        public string CdnStatus { get; set; }

        public string Href { get; set; }

        public string ContentType { get; set; }

        public string DurationUnit { get; set; }

        public string MediaId { get; set; }

        public string Format { get; set; }

        public string Rendition { get; set; }

        public int Duration { get; set; }

        // Needed for realm deserialization
        public RemoteContent() { }

        /// <summary>
        /// Copies each DTO field as it is, with no checks or conversion, so a null dto throws
        /// NullReferenceException.
        /// </summary>
        public RemoteContent(RemoteContentDTO dto)
        {
            CdnStatus = dto.cdnStatus;
            Href = dto.href;
            ContentType = dto.contentType;
            DurationUnit = dto.durationUnit;
            MediaId = dto.mediaId;
            Format = dto.format;
            Rendition = dto.rendition;
            Duration = dto.duration;
        }
    }
}
