/*
 * Persists descriptive text fields of a news item, such as slug, city and transmission type, as a
 * Realm object filled from a MetadataDTO, with a link to its News.
 */
using Realms;

namespace NewsExchangeCommon.Models.Realm
{
    public class Metadata : RealmObject
    {
        [Preserve]
        [WovenProperty]
        public string Slug { get; set; }

        /// <summary>
        /// Stored as a plain string, not as a link to a Source object.
        /// </summary>
        [Preserve]
        [WovenProperty]
        public string Source { get; set; }

        [Preserve]
        [WovenProperty]
        public string Origin { get; set; }

        [Preserve]
        [WovenProperty]
        public string City { get; set; }

        [Preserve]
        [WovenProperty]
        public string ClipBasename { get; set; }

        /// <summary>
        /// Stored as a plain string code, not as a link to a TransmissionType object.
        /// </summary>
        [Preserve]
        [WovenProperty]
        public string TransmissionType { get; set; }

        [Preserve]
        [WovenProperty]
        public News News { get; set; }

        [Preserve]
        public Metadata() { }

        public Metadata(MetadataDTO dto)
        {
            Slug = dto.slug;
            Source = dto.source;
            Origin = dto.origin;
            City = dto.city;
            ClipBasename = dto.clipBasename;
            TransmissionType = dto.transmissionType;
        }
    }
}
