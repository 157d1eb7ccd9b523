/*
 * Realm store for Metadata objects that uses the base methods unchanged.
 */
using NewsExchangeCommon.Models.Realm;

namespace NewsExchangeCommon.Repositories
{
    public class MetadataRepository : BaseRepository<Metadata>
    {
    }
}
