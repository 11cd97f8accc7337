// Stand-in for the publisher framework's data layer: config rows (IConfigData) read from JSON
// tables in the build output's Data/ folder, config models over them, and state models saved as
// JSON in the save folder (Application.persistentDataPath).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;

namespace TabTale
{
    public interface IConfigData
    {
        string GetTableName();
        string GetId();
        IConfigData Clone();
        bool IsBlob();
        string ToLogString();
    }

    public interface IGameDB
    {
        IEnumerable<T> LoadConfig<T>() where T : class, IConfigData, new();
    }

    /// <summary>Reads a table's rows from Data/&lt;table&gt;.json (one JSON array); a missing file has no rows.</summary>
    public class GameDB : IGameDB
    {
        public static string Folder = Path.Combine(AppContext.BaseDirectory, "Data");

        public IEnumerable<T> LoadConfig<T>() where T : class, IConfigData, new()
        {
            string path = Path.Combine(Folder, new T().GetTableName() + ".json");
            return File.Exists(path) ? Json.Read<List<T>>(File.ReadAllText(path)) : new List<T>();
        }
    }

    /// <summary>LitJson with the number and vector conversions the rows and saves need.</summary>
    public static class Json
    {
        static Json()
        {
            JsonMapper.RegisterImporter<double, float>(d => (float)d);
            JsonMapper.RegisterImporter<int, float>(i => i);
            JsonMapper.RegisterImporter<int, long>(i => i);
            JsonMapper.RegisterImporter<int, double>(i => i);
            JsonMapper.RegisterImporter<string, DateTime>(s => DateTime.Parse(s, null, System.Globalization.DateTimeStyles.RoundtripKind));
            JsonMapper.RegisterExporter<float>((f, w) => w.Write((double)f));
            JsonMapper.RegisterExporter<DateTime>((d, w) => w.Write(d.ToString("o")));
        }

        public static T Read<T>(string json) { return JsonMapper.ToObject<T>(json); }
        public static string Write(object value) { return JsonMapper.ToJson(value); }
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

        /// <summary>Drops the rows read so far; the next use reads the table again.</summary>
        public void Reload() { _rows = null; }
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

        /// <summary>Drops the state in memory; the next use loads it from the save folder again.</summary>
        public void Reload() { _state = null; }
    }
}

namespace TabTale.Data
{
    /// <summary>A configuration section: named values.</summary>
    public class DataElement : Dictionary<string, object>
    {
    }
}
