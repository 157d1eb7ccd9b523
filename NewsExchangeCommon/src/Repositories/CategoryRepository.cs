/*
 * Realm store for Category objects that uses the base methods unchanged.
 */
using NewsExchangeCommon.Models.Realm;

namespace NewsExchangeCommon.Repositories
{
    public class CategoryRepository : BaseRepository<Category>
    {
    }
}
