/*
 * Persists a transmission type keyed by its qcode as a Realm object, holding the Metadata entries
 * that refer to it.
 */
using System.Collections.Generic;
using Realms;

namespace NewsExchangeCommon.Models.Realm
{
    public class TransmissionType : RealmObject
    {
        /// <summary>
        /// A static, shared and mutable list that is not persisted. It holds the qcodes treated as
        /// live transmissions.
        /// </summary>
        public static List<string> LiveTransmissions = new List<string> { "NE", "NE_D", "NE#", "NEC", "SNE", "SNEC" };

        [Preserve]
        [PrimaryKey]
        [WovenProperty]
        public string Qcode { get; set; }

        [Preserve]
        [WovenProperty]
        public IList<Metadata> Metadatas { get; }

        [Preserve]
        public TransmissionType() { }

        public TransmissionType(NamedObjectDTO namedObject)
        {
            Qcode = namedObject.qcode;
        }

    }
}
