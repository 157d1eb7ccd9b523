/*
 * Stores an item's icon reference and icon content type as a Realm object copied from an
 * ItemMetaDTO, with a link to its News.
 */
using Realms;

namespace NewsExchangeCommon.Models.Realm
{
    public class ItemMeta : RealmObject
    {
        [Preserve]
        [WovenProperty]
        public string IconRef { get; set; }

        [Preserve]
        [WovenProperty]
        public string IconContentType { get; set; }

        [Preserve]
        [WovenProperty]
        public News News { get; set; }

        [Preserve]
        public ItemMeta() { }

        /// <summary>
        /// The News link is not set here.
        /// </summary>
        public ItemMeta(ItemMetaDTO dto)
        {
            IconRef = dto.iconRef;
            IconContentType = dto.iconContentType;
        }

    }
}
