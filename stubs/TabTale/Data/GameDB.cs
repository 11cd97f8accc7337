// Stand-in for the publisher framework's data layer: config rows (IConfigData) read from JSON
// tables in the build output's Data/ folder, config models over them, and state models saved as
// JSON in the save folder (Application.persistentDataPath).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LitJson;
using UnityEngine;

namespace TabTale
{
    public interface IConfigData
    {
        string GetTableName();
        string GetId();
        IConfigData Clone();
    }

    public interface IGameDB
    {
        IEnumerable<T> LoadConfig<T>() where T : class, IConfigData, new();
    }

    /// <summary>Reads a table's rows from Data/&lt;table&gt;.json (one JSON array); a missing file has no rows.</summary>
    public class GameDB : IGameDB
    {
        public static string Folder = Path.Combine(AppContext.BaseDirectory, "Data");

        /// <summary>The tables are plain files in Folder: there is no database to open.</summary>
        public void InitLocalDB() { }

        public IEnumerable<T> LoadConfig<T>() where T : class, IConfigData, new()
        {
            string path = Path.Combine(Folder, new T().GetTableName() + ".json");
            return File.Exists(path) ? Json.Read<List<T>>(File.ReadAllText(path)) : new List<T>();
        }
    }

    /// <summary>LitJson with the conversions the rows and saves need: numbers to float/long/double,
    /// enums from their names, DateTime as ISO text. Vectors map from {"x":..,"y":..,"z":..}.</summary>
    public static class Json
    {
        static readonly HashSet<Type> prepared = new HashSet<Type>();

        static Json()
        {
            JsonMapper.RegisterImporter<double, float>(d => (float)d);
            JsonMapper.RegisterImporter<int, float>(i => i);
            JsonMapper.RegisterImporter<int, long>(i => i);
            JsonMapper.RegisterImporter<int, double>(i => i);
            JsonMapper.RegisterImporter<string, DateTime>(s => DateTime.Parse(s, null, System.Globalization.DateTimeStyles.RoundtripKind));
            JsonMapper.RegisterExporter<float>((f, w) => w.Write((double)f));
            JsonMapper.RegisterExporter<DateTime>((d, w) => w.Write(d.ToString("o")));
            Fields<Vector2>();
            Fields<Vector3>();
            Fields<Quaternion>();
            Fields<Color>();
        }

        // Writes an engine value type as its float fields only (its properties would recurse).
        static void Fields<T>()
        {
            JsonMapper.RegisterExporter<T>((v, w) =>
            {
                w.WriteObjectStart();
                foreach (var f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    w.WritePropertyName(f.Name);
                    w.Write((double)(float)f.GetValue(v));
                }
                w.WriteObjectEnd();
            });
        }

        public static T Read<T>(string json)
        {
            Prepare(typeof(T));
            return JsonMapper.ToObject<T>(json);
        }

        public static string Write(object value) { return JsonMapper.ToJson(value); }

        // Registers a name importer for every enum reachable from the type's members.
        static void Prepare(Type t)
        {
            if (!prepared.Add(t) || t.IsPrimitive || t == typeof(string))
            {
                return;
            }
            if (t.IsEnum)
            {
                typeof(Json).GetMethod("EnumByName", BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(t).Invoke(null, null);
                return;
            }
            if (t.IsArray)
            {
                Prepare(t.GetElementType());
            }
            foreach (var a in t.GetGenericArguments())
            {
                Prepare(a);
            }
            foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                Prepare(f.FieldType);
            }
            foreach (var p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanWrite))
            {
                Prepare(p.PropertyType);
            }
        }

        static void EnumByName<E>() where E : struct
        {
            JsonMapper.RegisterImporter<string, E>(s => (E)Enum.Parse(typeof(E), s));
        }
    }

    public class ConfigModel<T> where T : class, IConfigData, new()
    {
        public IGameDB gameDB { get; set; }
        List<T> _rows;

        /// <summary>The table's rows, read from the GameDB at first use.</summary>
        protected IEnumerable<T> _configs
        {
            get { return _rows ?? (_rows = (gameDB ?? (gameDB = new GameDB())).LoadConfig<T>().ToList()); }
        }

        public IEnumerable<T> GetAllConfigs() { return _configs; }

        public T GetConfig(string id) { return _configs.FirstOrDefault(c => c.GetId() == id); }
    }

    /// <summary>Saves and loads state data as &lt;name&gt;.json in the save folder.</summary>
    public static class StateStore
    {
        static string PathOf(string name) { return Path.Combine(Application.persistentDataPath, name + ".json"); }

        public static T Load<T>(string name) where T : class, new()
        {
            string path = PathOf(name);
            return File.Exists(path) ? Json.Read<T>(File.ReadAllText(path)) : null;
        }

        public static void Save(string name, object state) { File.WriteAllText(PathOf(name), Json.Write(state)); }
    }

    /// <summary>A state model: its data T is loaded from the save folder at first use (else
    /// Initial()) and written back by Save().</summary>
    public class StateModel<T> where T : class, new()
    {
        protected T _state;

        protected virtual string StateName { get { return typeof(T).Name; } }

        protected virtual T Initial() { return new T(); }

        protected T State { get { return _state ?? (_state = StateStore.Load<T>(StateName) ?? Initial()); } }

        public T GetState() { return State; }

        public void Save() { StateStore.Save(StateName, State); }
    }
}

namespace TabTale.Data
{
    /// <summary>A node of a JSON document (configuration sections, server answers): keys, nested
    /// nodes and string values.</summary>
    public class DataElement
    {
        readonly JsonData _data;

        public DataElement(JsonData data) { _data = data; }

        /// <summary>The document's root; null when the text is not JSON.</summary>
        public static DataElement Parse(string json)
        {
            try
            {
                return new DataElement(JsonMapper.ToObject(json));
            }
            catch (JsonException)
            {
                return null;
            }
        }

        public bool ContainsKey(string key) { return _data.IsObject && _data.ContainsKey(key); }

        /// <summary>The nested node; null when the key is missing.</summary>
        public DataElement this[string key] { get { return ContainsKey(key) ? new DataElement(_data[key]) : null; } }

        public static explicit operator string(DataElement e)
        {
            return e == null || e._data == null ? null : e._data.IsString ? (string)e._data : e._data.ToJson();
        }
    }
}
