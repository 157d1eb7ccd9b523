/*
 * Entry of the newsml "metaScheduleds" array: a qcode, a live flag and four long start and end
 * stamps.
 */
namespace NewsExchangeCommon.Models
{
    public class MetaScheduledDTO
    {
        public string qcode { get; set; }
        public bool live { get; set; }
        public long transmissionStart { get; set; }
        public long scheduledStart { get; set; }
        public long transmissionEnd { get; set; }
        public long scheduledEnd { get; set; }
    }
}
