/*
 * Persists a source keyed by its qcode as a Realm object. It is built from a NamedObjectDTO and
 * holds a list of Metadata entries.
 */
using System.Collections.Generic;
using Realms;

namespace NewsExchangeCommon.Models.Realm
{
    public class Source : RealmObject
    {
        [Preserve]
        [PrimaryKey]
        [WovenProperty]
        public string Qcode { get; set; }

        [Preserve]
        [WovenProperty]
        public IList<Metadata> Metadatas { get; }

        [Preserve]
        public Source() { }

        public Source(NamedObjectDTO namedObject)
        {
            Qcode = namedObject.qcode;
        }

    }
}
