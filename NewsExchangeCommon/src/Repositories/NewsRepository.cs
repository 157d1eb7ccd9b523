/*
 * Realm store for News objects that adds two queries: the ten items with the latest
 * ScheduledStart, and the items whose transmission type appears in
 * TransmissionType.LiveTransmissions.
 */
using NewsExchangeCommon.Models.Realm;
using System.Collections.Generic;
using System.Linq;

namespace NewsExchangeCommon.Repositories
{
    public class NewsRepository : BaseRepository<News>
    {
        public IEnumerable<News> LoadFirstNews()
        {
            return GetAll().OrderByDescending(n => n.ScheduledStart).ToList().Take(10);
        }

        public IEnumerable<News> LoadLive()
        {
            return GetAll().Where(n => TransmissionType.LiveTransmissions.Contains(n.TransmissionType));
        }

        public override void SaveAll(List<News> items)
        {
            base.SaveAll(items);
        }
    }
}
