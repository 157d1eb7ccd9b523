/*
 * Persists a category as a Realm object keyed by its qcode. It is built from a NamedObjectDTO and
 * holds a list of News entries.
 */
using System.Collections.Generic;
using Realms;

namespace NewsExchangeCommon.Models.Realm
{
    public class Category : RealmObject
    {
        [Preserve]
        [PrimaryKey]
        [WovenProperty]
        public string Qcode { get; set; }

        [Preserve]
        [WovenProperty]
        public IList<News> News { get; }

        [Preserve]
        public Category() { }

        public Category(NamedObjectDTO namedObject)
        {
            Qcode = namedObject.qcode;
        }

    }
}
