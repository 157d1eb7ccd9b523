/*
 * Realm store for TransmissionType objects that uses the base methods unchanged.
 */
using NewsExchangeCommon.Models.Realm;

namespace NewsExchangeCommon.Repositories
{
    public class TransmissionTypeRepository : BaseRepository<TransmissionType>
    {
    }
}
