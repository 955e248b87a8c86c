// Stand-in for the BepInEx plug-in loader's plug-in base class and its configuration, written from
// what the plug-in calls: entries are bound and kept in memory. BepInEx itself can't be had here.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;

namespace BepInEx {
    using BepInEx.Configuration;

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin : Attribute {
        public BepInPlugin(string guid, string name, string version) { }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour {
        public ConfigFile Config { get; } = new ConfigFile();
    }
}

namespace BepInEx.Configuration {
    public abstract class ConfigEntryBase {
        /// <summary>Sets the value from its text form, as a line of the config file does.</summary>
        public abstract void SetSerializedValue(string value);
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase {
        public T Value { get; set; }
        internal ConfigEntry(T value) { Value = value; }
        public override void SetSerializedValue(string value) => Value = (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(value);
    }

    public sealed class ConfigFile {
        readonly Dictionary<string, ConfigEntryBase> entries = new Dictionary<string, ConfigEntryBase>(StringComparer.OrdinalIgnoreCase);
        /// <summary>The entry bound under this key, in any section; null when none is.</summary>
        public ConfigEntryBase this[string key] => entries.TryGetValue(key, out var e) ? e : null;
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) {
            if (entries.TryGetValue(key, out var e)) return (ConfigEntry<T>)e;
            var entry = new ConfigEntry<T>(defaultValue);
            entries[key] = entry;
            return entry;
        }
    }
}
