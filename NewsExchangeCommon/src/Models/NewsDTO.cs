/*
 * Represents one news item built from JSON. Plain fields come straight from serialized properties,
 * while assigning newsml unpacks that raw JObject into lists (schedules, item metas, remote
 * contents, categories) and into scalar fields such as guid, headline, creator, duration and
 * restrictions. Assigning metadata copies its slug, and assigning scheduledStartStamp fills
 * scheduledStart as local time. These setters overwrite fields, so whichever assignment comes last
 * wins for a shared field. Parsing errors in newsml go to ExceptionHandling.Handle instead of
 * escaping the setter.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using NewsExchangeCommon.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NewsExchangeCommon.Models
{
    public class NewsDTO
    {
        public string state { get; set; }
        public string type { get; set; }
        public string cdnId { get; set; }
        public int version { get; set; }
        public string guid { get; set; }
        public string itemState { get; set; }
        public string slug { get; set; }
        public long lastUpdate { get; set; }
        public int contentCreated { get; set; }
        public string serviceId { get; set; }
        public string transmissionType { get; set; }
        public string refinedTypeQcode { get; set; }
        public long duration { get; set; }
        public string creator { get; set; }
        public string creatorName { get; set; }
        public string location { get; set; }
        public string language { get; set; }
        public string soundType { get; set; }
        public string headline { get; set; }
        public string shotlist { get; set; }
        public string dopesheet { get; set; }
        public string dateline { get; set; }
        public string restrictions { get; set; }

        /// <summary>
        /// Not serialized; the scheduledStartStamp setter derives it.
        /// </summary>
        [JsonIgnore]
        public DateTime scheduledStart { get; set; }
        MetadataDTO _metadata;
        public MetadataDTO metadata
        {
            get
            {
                return _metadata;
            }
            set
            {
                // The value must not be null, because its slug is read at once; a null assignment
                // throws NullReferenceException here.
                _metadata = value;
                this.slug = _metadata.slug;
            }
        }
        JObject _newsml;
        public JObject newsml
        {
            get
            {
                return _newsml;
            }
            set
            {
                _newsml = value;

                // The steps run in order inside one try. If one throws, fields filled earlier keep
                // their new values and all later steps are skipped. For example, without a "guid"
                // key GetValue returns null, ToString throws, and itemState, creator, headline and
                // restrictions stay as they were.
                try
                {
                    if (_newsml != null)
                    {
                        var metaScheds = _newsml.GetValue("metaScheduleds");
                        if (metaScheds != null)
                        {
                            // Each list is replaced only when its key exists; otherwise the
                            // previous list, null by default, stays.
                            schedules = metaScheds.ToObject<List<MetaScheduledDTO>>();
                        }
                        var newsItemMetas = _newsml.GetValue("itemPartMetas");
                        if (newsItemMetas != null)
                        {
                            itemMetas = newsItemMetas.ToObject<List<ItemMetaDTO>>();
                        }

                        var newsRemoteContent = _newsml.GetValue("remoteContents");
                        if (newsRemoteContent != null)
                        {
                            remoteContents = newsRemoteContent.ToObject<List<RemoteContentDTO>>();
                            // Only a contentType of exactly "video/mp4" counts, and only the first
                            // such entry sets duration.
                            var videos = remoteContents.Where(rc => "video/mp4".Equals(rc.contentType));
                            if (videos.Count() > 0 && videos.First() != null)
                            {
                                // Milliseconds must be tested first, because "milliseconds" also
                                // contains "seconds". The division is on integers, so 2500 becomes
                                // 2. A null durationUnit throws into the catch, and any other unit
                                // leaves duration unchanged.
                                if (videos.First().durationUnit.Contains("milliseconds"))
                                {
                                    duration = videos.First().duration / 1000;
                                }
                                else if (videos.First().durationUnit.Contains("seconds"))
                                {
                                    duration = videos.First().duration;
                                }
                            }
                        }

                        var newsCategories = _newsml.GetValue("categories");
                        if (newsCategories != null)
                        {
                            categories = newsCategories.ToObject<List<NamedObjectDTO>>();
                        }

                        // A missing "lastModified" throws. A value that is not a number leaves
                        // lastUpdate at 0; a millisecond stamp fits the long.
                        var strLastModified = _newsml["lastModified"].ToString();
                        var tmpLastModified = 0L;
                        Int64.TryParse(strLastModified, out tmpLastModified);
                        lastUpdate = tmpLastModified;



                        // guid and itemState are required keys; a missing one throws and ends
                        // parsing here.
                        guid = _newsml.GetValue("guid").ToString();
                        itemState = _newsml.GetValue("itemState").ToString();

                        // The as-casts skip a whole section when its key is missing or is not an
                        // object. Inside a section, keys read without ?. must exist.
                        var newsMainCreator = _newsml["mainCreator"] as JObject;
                        if (newsMainCreator != null)
                        {
                            creator = newsMainCreator.GetValue("qcode").ToString();
                            creatorName = newsMainCreator.GetValue("name").ToString();
                            location = newsMainCreator.GetValue("location").ToString();
                        }

                        var newsContentMeta = _newsml["contentMeta"] as JObject;
                        if (newsContentMeta != null)
                        {
                            // These four keys are optional and become null when absent; headline,
                            // dopesheet and dateline below are required.
                            shotlist = newsContentMeta.GetValue("shotlist")?.ToString();
                            serviceId = newsContentMeta.GetValue("serviceId")?.ToString();
                            transmissionType = newsContentMeta.GetValue("transmissionType")?.ToString();
                            refinedTypeQcode = newsContentMeta.GetValue("refinedTypeQcode")?.ToString();
                            headline = newsContentMeta.GetValue("headline").ToString();
                            dopesheet = newsContentMeta.GetValue("dopesheet").ToString();
                            dateline = newsContentMeta.GetValue("dateline").ToString();
                        }

                        var newsItemMeta = _newsml["itemMeta"] as JObject;
                        if (newsItemMeta != null)
                        {
                            var newsRes = newsItemMeta.GetValue("restrictions").ToString();
                            var newsRestr = newsItemMeta.GetValue("additionalRestrictions").ToString();
                            // Joins the two with a newline, so "A" and "B" give "A\nB".
                            this.restrictions = String.Format("{0}\n{1}", newsRes, newsRestr);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandling.Handle(ex);
                }
            }
        }

        private long _scheduledStartStamp;
        public long scheduledStartStamp
        {
            get => _scheduledStartStamp;

            set
            {
                _scheduledStartStamp = value;
                DateTime origin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                // The same truncation to whole seconds as above: 90999 ms gives 90 s after the
                // origin, converted to local time.
                double epochStamp = Convert.ToDouble(_scheduledStartStamp / 1000);
                this.scheduledStart = origin.AddSeconds(epochStamp).ToLocalTime();
            }
        }

        public List<MetaScheduledDTO> schedules { get; set; }
        public List<ItemMetaDTO> itemMetas { get; set; }
        public List<RemoteContentDTO> remoteContents { get; set; }
        public List<NamedObjectDTO> categories { get; set; }
    }
}
