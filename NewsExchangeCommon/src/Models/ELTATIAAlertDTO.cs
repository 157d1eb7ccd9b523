/*
 * Holds one alert as read from JSON and keeps two millisecond Unix stamps. Each stamp setter also
 * fills a local DateTime, and those DateTime properties are JSON-ignored, so only the stamps
 * travel in JSON.
 */
using System;
using Newtonsoft.Json;

namespace NewsExchangeCommon.Models
{
    public class ELTATIAAlertDTO
    {
        private long _dateCreationStamp;
        private long _dateModificationStamp;

        public long id { get; set; }
        public string description { get; set; }
        public string link { get; set; }

        public long dateCreationStamp
        {
            get => _dateCreationStamp;

            set
            {
                _dateCreationStamp = value;
                DateTime origin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                // The division is on longs, so the milliseconds are dropped before conversion:
                // 1500 becomes 1 second after the UTC origin, which is then shifted to the
                // device's local time zone.
                double epochStamp = Convert.ToDouble(_dateCreationStamp / 1000);
                this.dateCreation = origin.AddSeconds(epochStamp).ToLocalTime();
            }
        }
        [JsonIgnore]
        public DateTime dateCreation { get; set; }
        public long dateModificationStamp
        {
            get => _dateModificationStamp;

            set
            {
                _dateModificationStamp = value;
                DateTime origin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                // Same conversion as for the creation stamp. Setting dateModification directly
                // does not update the stamp.
                double epochStamp = Convert.ToDouble(_dateModificationStamp / 1000);
                this.dateModification = origin.AddSeconds(epochStamp).ToLocalTime();
            }
        }
        [JsonIgnore]
        public DateTime dateModification { get; set; }
        public string authorCreationId { get; set; }
        public string authorModificationId { get; set; }
        public string type { get; set; }
        public int presetId { get; set; }
        public string useFirstName { get; set; }
        public string useLastName { get; set; }
    }
}
