/*
 * Icon reference and its content type, filled from the newsml "itemPartMetas" array.
 */
namespace NewsExchangeCommon.Models
{
    public class ItemMetaDTO
    {
        public string iconRef { get; set; }
        public string iconContentType { get; set; }
    }
}
