/*
 * Qcode-only entry, used for the newsml "categories" array.
 */
namespace NewsExchangeCommon.Models
{
    public class NamedObjectDTO
    {
        public string qcode { get; set; }
    }
}
