// Stand-in for Realm's object store (no Realm package is served here): objects kept by type and primary key,
// in a file at the configuration's database path that is read when first opened and written on each commit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Realms.Exceptions;
using Realms.Weaving;
using Xamarin.Essentials;

namespace Realms
{
    public class RealmConfigurationBase
    {
        /// <summary>
        /// SchemaVersion is never read in this stub, unlike Realm, which throws
        /// RealmMigrationNeededException when the model's schema changed without a higher version.
        /// </summary>
        public ulong SchemaVersion { get; set; }

        /// <summary>As on Android: default.realm in the app's files folder, the device's data folder.</summary>
        internal string DatabasePath => Path.Combine(FileSystem.AppDataDirectory, "default.realm");
    }

    public class RealmConfiguration : RealmConfigurationBase
    {
        public static RealmConfigurationBase DefaultConfiguration { get; set; } = new RealmConfiguration();
    }

    public class Realm
    {
        private readonly RealmFile file;
        private readonly Dictionary<Type, List<RealmObjectBase>> tables;

        internal Realm(RealmFile file)
        {
            this.file = file;
            tables = file.Tables;
        }

        public static Realm GetInstance(RealmConfigurationBase config) => new Realm(RealmFile.Open(config.DatabasePath));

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
            // Gives a copy of the table at the time of the call, so later adds and removes don't
            // show in it, unlike Realm, whose All results are live and follow later writes.
            lock (tables) return Table(typeof(T)).Cast<T>().ToList().AsQueryable();
        }

        /// <summary>
        /// Woven types get a row that their helper's CopyToRealm fills; others are kept as they are.
        /// With update, the object takes the place (and row) of the one with the same primary key.
        /// </summary>
        public T Add<T>(T obj, bool update = false) where T : RealmObjectBase
        {
            // Add, Remove, RemoveAll and SetValue work here without an open transaction, unlike
            // Realm, which throws when a write is made outside one; only the lock on the tables is
            // taken.
            lock (tables)
            {
                if (obj.Realm?.tables == tables) return obj;
                var type = obj.GetType();
                var table = Table(type);
                var key = PrimaryKey(type);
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

        internal static PropertyInfo PrimaryKey(Type type) => type.GetProperties().FirstOrDefault(p => p.IsDefined(typeof(PrimaryKeyAttribute)));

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

        public void RemoveAll<T>() where T : RealmObject
        {
            lock (tables) Table(typeof(T)).Clear();
        }

        /// <summary>
        /// Holds the store until committed or disposed, so other threads see the writes together.
        /// </summary>
        public Transaction BeginWrite() => new Transaction(file);
    }

    public class Transaction : IDisposable
    {
        private RealmFile file;

        internal Transaction(RealmFile file)
        {
            Monitor.Enter(file.Tables);
            this.file = file;
        }

        /// <summary>Writes the store to its file.</summary>
        public void Commit()
        {
            file?.Save();
            Dispose();
        }

        /// <summary>
        /// Disposing without Commit undoes nothing here: the changes stay in the shared tables and
        /// are written by the next Commit, unlike Realm, which rolls an uncommitted transaction
        /// back.
        /// </summary>
        public void Dispose()
        {
            if (file != null) Monitor.Exit(file.Tables);
            file = null;
        }
    }

    /// <summary>
    /// The objects of one realm file, by type. In the file each object is its stored values by name, and a link
    /// to another object is {"$ref": n}, n counting the objects in the file's order.
    /// </summary>
    internal class RealmFile
    {
        private static readonly Dictionary<string, RealmFile> opened = new Dictionary<string, RealmFile>();
        internal readonly Dictionary<Type, List<RealmObjectBase>> Tables = new Dictionary<Type, List<RealmObjectBase>>();
        private readonly string path;

        private RealmFile(string path)
        {
            this.path = path;
        }

        internal static RealmFile Open(string path)
        {
            lock (opened)
            {
                if (!opened.TryGetValue(path, out var file))
                {
                    opened[path] = file = new RealmFile(path);
                    file.Load();
                }
                return file;
            }
        }

        private static IEnumerable<KeyValuePair<string, object>> Values(RealmObjectBase obj) => obj.Row ?? obj.GetType().GetProperties()
            .Where(p => p.GetGetMethod() != null && p.GetSetMethod() != null).ToDictionary(p => p.Name, p => p.GetValue(obj));

        internal void Save()
        {
            var ids = Tables.SelectMany(t => t.Value).Select((o, i) => (o, i)).ToDictionary(p => p.o, p => p.i);
            JToken Link(RealmObjectBase obj)
            {
                if (!ids.TryGetValue(obj, out var id))
                {
                    // An object that another with its primary key replaced is linked to that one.
                    var key = Realm.PrimaryKey(obj.GetType());
                    var stored = key != null && Tables.TryGetValue(obj.GetType(), out var table)
                        ? table.FirstOrDefault(o => Equals(key.GetValue(o), key.GetValue(obj))) : null;
                    if (stored == null || !ids.TryGetValue(stored, out id)) return null;
                }
                return new JObject { ["$ref"] = id };
            }
            JToken Value(object value) => value is RealmObjectBase obj ? Link(obj)
                : value is IEnumerable<RealmObjectBase> list ? new JArray(list.Select(Link).Where(l => l != null))
                : value == null ? JValue.CreateNull() : JToken.FromObject(value);
            var json = new JObject();
            foreach (var table in Tables)
            {
                json[table.Key.AssemblyQualifiedName] = new JArray(table.Value.Select(o => new JObject(Values(o).Select(v => new JProperty(v.Key, Value(v.Value))))));
            }
            File.WriteAllText(path, json.ToString(Formatting.None));
        }

        private void Load()
        {
            if (!File.Exists(path)) return;
            var json = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(path), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
            var realm = new Realm(this);
            var objects = new List<(RealmObjectBase Obj, JObject Values)>();
            foreach (var table in json.Properties())
            {
                var type = Type.GetType(table.Name, true);
                var woven = type.IsDefined(typeof(WovenAttribute));
                Tables[type] = table.Value.Select(values =>
                {
                    var obj = (RealmObjectBase)Activator.CreateInstance(type);
                    obj.Realm = realm;
                    obj.Row = woven ? new Dictionary<string, object>() : null;
                    objects.Add((obj, (JObject)values));
                    return obj;
                }).ToList();
            }
            object Read(JToken token, Type type)
            {
                if (token is JObject link) return objects[(int)link["$ref"]].Obj;
                if (!(token is JArray links)) return token.ToObject(type);
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type.GetGenericArguments()));
                foreach (var l in links) list.Add(Read(l, null));
                return list;
            }
            foreach (var (obj, values) in objects)
            {
                foreach (var value in values.Properties())
                {
                    var property = obj.GetType().GetProperty(value.Name);
                    var read = Read(value.Value, property.PropertyType);
                    if (obj.Row != null) obj.Row[value.Name] = read;
                    else property.SetValue(obj, read);
                }
            }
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

    public class RealmFileAccessErrorException : RealmException
    {
        public RealmFileAccessErrorException(string message) : base(message)
        {
        }
    }

    public class RealmMigrationNeededException : RealmFileAccessErrorException
    {
        public RealmMigrationNeededException(string message) : base(message)
        {
        }
    }
}
