/*
 * Realm store for Source objects that uses the base methods unchanged.
 */
using NewsExchangeCommon.Models.Realm;

namespace NewsExchangeCommon.Repositories
{
    public class SourceRepository : BaseRepository<Source>
    {
    }
}
