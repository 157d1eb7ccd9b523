/*
 * Persists scheduling data for a news item as a Realm object: a qcode, a live flag, and start and
 * end values for both transmission and schedule.
 */
using Realms;

namespace NewsExchangeCommon.Models.Realm
{
    public class MetaScheduled : RealmObject
    {
        [Preserve]
        [WovenProperty]
        public string Qcode { get; set; }

        [Preserve]
        [WovenProperty]
        public bool Live { get; set; }

        /// <summary>
        /// The four start and end values are kept as raw longs, in whatever unit the DTO supplies.
        /// </summary>
        [Preserve]
        [WovenProperty]
        public long TransmissionStart { get; set; }

        [Preserve]
        [WovenProperty]
        public long ScheduledStart { get; set; }

        [Preserve]
        [WovenProperty]
        public long TransmissionEnd { get; set; }

        [Preserve]
        [WovenProperty]
        public long ScheduledEnd { get; set; }

        [Preserve]
        [WovenProperty]
        public News News { get; set; }

        [Preserve]
        public MetaScheduled() { }

        /// <summary>
        /// Copies every scalar field one to one from the DTO. The News link is left unset.
        /// </summary>
        public MetaScheduled(MetaScheduledDTO dto)
        {
            Qcode = dto.qcode;
            Live = dto.live;
            TransmissionStart = dto.transmissionStart;
            ScheduledStart = dto.scheduledStart;
            TransmissionEnd = dto.transmissionEnd;
            ScheduledEnd = dto.scheduledEnd;
        }
    }
}
