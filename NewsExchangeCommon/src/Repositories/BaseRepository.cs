/*
 * Generic Realm store for one object type T: the constructor opens the default realm, and each
 * public method either reads every object of type T or makes its change inside one write
 * transaction. If opening fails with a migration or schema error, the schema version is raised on
 * a static configuration and the open is tried again.
 */
using Realms;
using Realms.Exceptions;
using System.Collections.Generic;

namespace NewsExchangeCommon.Repositories
{
    public class BaseRepository<T> where T : RealmObject
    {
        /// <summary>
        /// A static field in a generic class exists once per closed type T. It refers to the object
        /// that DefaultConfiguration returned, so a version bump changes that object.
        /// </summary>
        private static readonly RealmConfigurationBase currentConfig = RealmConfiguration.DefaultConfiguration;
        private Realm _realm;

        public BaseRepository()
        {
            InitDatabase();
        }

        /// <summary>
        /// Retries until the realm opens; each migration or schema version error bumps the shared
        /// schema version first. A file that cannot be read or opened fails at once, since no
        /// version helps.
        /// </summary>
        private void InitDatabase()
        {
            do
            {
                try
                {
                    _realm = Realm.GetInstance(currentConfig);
                    break;
                }
                catch (RealmMigrationNeededException)
                {
                    UpdateSchemaVersion();
                }
                catch (RealmException e) when (!(e is RealmFileAccessErrorException))
                {
                    UpdateSchemaVersion();
                }
            } while (true);
        }

        private static void UpdateSchemaVersion()
        {
            // This changes the configuration object itself, so the next GetInstance attempt uses
            // the raised version, and so does every later instance for the same T.
            currentConfig.SchemaVersion++;
        }

        public virtual IEnumerable<T> GetAll()
        {
            // All<T> returns Realm's live query, not a snapshot, so a caller that enumerates it
            // later also sees objects written after this call.
            return _realm.All<T>();
        }
        
        public virtual T Save(T item)
        {
            T realmItem = default(T);
            using (var transaction = _realm.BeginWrite())
            {
                // With update set to true, Add replaces a stored object that has the same primary
                // key instead of failing. The managed object it returns is what Save hands back.
                realmItem = _realm.Add(item, true);
                transaction.Commit();
                
            }
            return realmItem;
        }
        
        public virtual void SaveAll(List<T> items)
        {
            // Every item goes into one transaction, so the items are committed together or, if an
            // exception occurs before Commit, not at all.
            using (var transaction = _realm.BeginWrite())
            {
                foreach (T item in items)
                {
                    _realm.Add(item, true);
                }

                transaction.Commit();
            }
        }

        public virtual void Delete(T item)
        {
            using (var transaction = _realm.BeginWrite())
            {
                _realm.Remove(item);
                transaction.Commit();
            }
        }
        
        /// <summary>
        /// RemoveAll&lt;T&gt; clears only the objects of type T.
        /// </summary>
        public virtual void DeleteAll()
        {
            using (var transaction = _realm.BeginWrite())
            {
                _realm.RemoveAll<T>();
                transaction.Commit();
            }
        }
    }
}
