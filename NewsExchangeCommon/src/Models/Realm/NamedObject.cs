/*
 * Persists a bare qcode as a Realm object and uses it as the primary key, so no two NamedObjects
 * can share a qcode.
 */
using Realms;

namespace NewsExchangeCommon.Models.Realm
{
    public class NamedObject : RealmObject
    {            
        [Preserve]
        [PrimaryKey]
        [WovenProperty]
        public string Qcode { get; set; }

        [Preserve]
        public NamedObject() { }

        public NamedObject(NamedObjectDTO dto)
        {
            Qcode = dto.qcode;
        }

    }
}
