/*
 * Plain data holder for one news item and its video, with no behaviour of its own; every property
 * has a public getter and setter and starts at its type's default value.
 */
using System;
using Realms;

namespace NewsExchangeCommon.Models
{
    /// <summary>
    /// Does not derive from RealmObject, so Realm does not store it as it stands despite the Realms
    /// import.
    /// </summary>
    public class NewsItem
    {
        public string CdnId { get; set; }
        public string ThumbnailUrl { get; set; }
        public string Slug { get; set; }
        public DateTime LastUpdate { get; set; }
        public string Guid { get; set; }
        public int Version { get; set; }
        /// <summary>
        /// ContentCreated is an int while LastUpdate is a DateTime, so comparing the two needs a
        /// conversion.
        /// </summary>
        public int ContentCreated { get; set; }
        public string ServiceId { get; set; }
        public string TransmissionType { get; set; }
        public string RefinedTypeQcode { get; set; }
        /// <summary>
        /// int here, while NewsDTO.duration is long; copying needs a narrowing cast.
        /// </summary>
        public int VideoLength { get; set; }
        public string MediaId { get; set; }
        public string VideoUrl { get; set; }
        public string ItemState { get; set; }
        public string Creator { get; set; }
        public string CreatorName { get; set; }
        public string Location { get; set; }
        public string Language { get; set; }
        public string SoundType { get; set; }
        public string Restrictions { get; set; }
        public string Headline { get; set; }
        public string Shotlist { get; set; }
        public string Dopesheet { get; set; }
        public string DateLine { get; set; }
        /// <summary>
        /// Categories starts as null, not an empty array, so check it before iterating.
        /// </summary>
        public string[] Categories { get; set; }
        public string CategoryImage { get; set; }
        public string CategoryType { get; set; }
        public string DownloadState { get; set; }
        /// <summary>
        /// No range is enforced here, so any float value, negative ones included, can be stored.
        /// </summary>
        public float DownloadProgress { get; set; }
        public string DownloadRequest { get; set; }
        /// <summary>
        /// Stays false until a caller sets it.
        /// </summary>
        public bool HasToBeDownloaded { get; set; }
    }
}
