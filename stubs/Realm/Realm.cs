// Stand-in for Realm's object store (no Realm package is served here): an in-memory store per configuration, kept by type and primary key.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using Realms.Exceptions;
using Realms.Weaving;

namespace Realms
{
    public class RealmConfigurationBase
    {
        internal readonly Dictionary<Type, List<RealmObjectBase>> Tables = new Dictionary<Type, List<RealmObjectBase>>();

        public ulong SchemaVersion { get; set; }
    }

    public class RealmConfiguration : RealmConfigurationBase
    {
        public static RealmConfigurationBase DefaultConfiguration { get; set; } = new RealmConfiguration();
    }

    public class Realm
    {
        private readonly Dictionary<Type, List<RealmObjectBase>> tables;

        private Realm(RealmConfigurationBase config)
        {
            tables = config.Tables;
        }

        public static Realm GetInstance(RealmConfigurationBase config) => new Realm(config);

        private List<RealmObjectBase> Table(Type type)
        {
            if (!tables.TryGetValue(type, out var table))
            {
                tables[type] = table = new List<RealmObjectBase>();
            }
            return table;
        }

        public IQueryable<T> All<T>() where T : RealmObject
        {
            lock (tables) return Table(typeof(T)).Cast<T>().ToList().AsQueryable();
        }

        /// <summary>
        /// Woven types get a row that their helper's CopyToRealm fills; others are kept as they are.
        /// With update, the object takes the place (and row) of the one with the same primary key.
        /// </summary>
        public T Add<T>(T obj, bool update = false) where T : RealmObjectBase
        {
            lock (tables)
            {
                if (obj.Realm?.tables == tables) return obj;
                var type = obj.GetType();
                var table = Table(type);
                var key = type.GetProperties().FirstOrDefault(p => p.IsDefined(typeof(PrimaryKeyAttribute)));
                var woven = type.GetCustomAttribute<WovenAttribute>();
                var helper = woven == null ? null : (IRealmObjectHelper)Activator.CreateInstance(woven.HelperType);
                var pk = key?.GetValue(obj);
                if (helper != null && !helper.TryGetPrimaryKeyValue(obj as RealmObject, out pk)) key = null;
                var i = key == null ? -1 : table.FindIndex(o => Equals(key.GetValue(o), pk));
                if (i >= 0 && !update) throw new RealmException($"A {type.Name} with primary key {pk} is already stored");
                var existing = i >= 0 ? table[i] : null;
                if (helper != null) obj.Row = existing?.Row ?? NewRow(type, key, pk);
                obj.Realm = this;
                if (existing != null) table[i] = obj;
                else table.Add(obj);
                helper?.CopyToRealm(obj, update, existing == null);
                return obj;
            }
        }

        private static Dictionary<string, object> NewRow(Type type, PropertyInfo key, object pk)
        {
            var row = type.GetProperties().Where(p => p.IsDefined(typeof(WovenPropertyAttribute)) && p.PropertyType.IsValueType)
                .ToDictionary(p => p.Name, p => Activator.CreateInstance(p.PropertyType));
            if (key != null) row[key.Name] = pk;
            return row;
        }

        public void Remove(RealmObjectBase obj)
        {
            lock (tables) Table(obj.GetType()).RemoveAll(o => o == obj || o.Row != null && o.Row == obj.Row);
        }

        public void RemoveAll()
        {
            lock (tables) tables.Clear();
        }

        /// <summary>
        /// Holds the store until committed or disposed, so other threads see the writes together.
        /// </summary>
        public Transaction BeginWrite() => new Transaction(tables);
    }

    public class Transaction : IDisposable
    {
        private object gate;

        internal Transaction(object gate)
        {
            Monitor.Enter(gate);
            this.gate = gate;
        }

        public void Commit() => Dispose();

        public void Dispose()
        {
            if (gate != null) Monitor.Exit(gate);
            gate = null;
        }
    }

    public abstract class RealmObjectBase : INotifyPropertyChanged
    {
        internal Dictionary<string, object> Row;

        public event PropertyChangedEventHandler PropertyChanged;

        public Realm Realm { get; internal set; }

        public bool IsManaged => Realm != null;

        protected void RaisePropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        protected object GetValue(string propertyName) => Row.TryGetValue(propertyName, out var value) ? value : null;

        protected void SetValue(string propertyName, object value)
        {
            Row[propertyName] = value;
            RaisePropertyChanged(propertyName);
        }

        protected void SetValueUnique(string propertyName, object value)
        {
            if (!Equals(GetValue(propertyName), value)) throw new RealmException($"The primary key {propertyName} of a stored object cannot change");
        }

        protected IList<T> GetListValue<T>(string propertyName)
        {
            if (!Row.TryGetValue(propertyName, out var list)) Row[propertyName] = list = new List<T>();
            return (IList<T>)list;
        }
    }

    public abstract class RealmObject : RealmObjectBase
    {
    }

    public class PreserveAttribute : Attribute
    {
        public bool AllMembers { get; set; }
    }

    public class PrimaryKeyAttribute : Attribute
    {
    }

    public class IgnoredAttribute : Attribute
    {
    }

    public class WovenPropertyAttribute : Attribute
    {
    }

    public class WovenAttribute : Attribute
    {
        public WovenAttribute(Type helperType)
        {
            HelperType = helperType;
        }

        public Type HelperType { get; }
    }
}

namespace Realms.Weaving
{
    public interface IRealmObjectHelper
    {
        RealmObjectBase CreateInstance();

        void CopyToRealm(RealmObjectBase instance, bool update, bool skipDefaults);

        bool TryGetPrimaryKeyValue(RealmObject instance, out object value);
    }
}

namespace Realms.Exceptions
{
    public class RealmException : Exception
    {
        public RealmException(string message) : base(message)
        {
        }
    }

    public class RealmMigrationNeededException : RealmException
    {
        public RealmMigrationNeededException(string message) : base(message)
        {
        }
    }
}
