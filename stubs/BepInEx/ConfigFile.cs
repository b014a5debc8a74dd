// Stand-in for BepInEx.Configuration: the plug-in's settings file, read and written with the
// served ini-parser. A value already in the file is read back (invariant culture, enums by name)
// and clamped by its range; the file is written with every entry, its description as a comment.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using IniParser;
using IniParser.Model;
using UnityEngine;

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly string path;
        private readonly IniData stored;
        private readonly List<ConfigEntryBase> entries = new List<ConfigEntryBase>();
        private readonly FileIniDataParser parser = new FileIniDataParser();

        public ConfigFile(string configPath)
        {
            path = configPath;
            stored = File.Exists(path) ? parser.ReadFile(path) : new IniData();
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            return Bind(section, key, defaultValue, new ConfigDescription(description));
        }

        /// <summary>
        /// BepInEx returns the existing entry when the same section and key are bound again; this
        /// stub adds a second entry each time.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            var entry = new ConfigEntry<T>(this, section, key, configDescription, defaultValue);
            var text = stored.Sections.ContainsSection(section) ? stored[section][key] : null;
            if (text != null)
            {
                try
                {
                    entry.BoxedValue = typeof(T).IsEnum ? Enum.Parse(typeof(T), text.Trim(), true) : Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException)
                {
                    Debug.LogWarning($"Config value of {section}.{key} could not be read, the default is used: {e.Message}");
                }
            }
            entries.Add(entry);
            Save();
            return entry;
        }

        internal void Save()
        {
            var data = new IniData();
            foreach (var entry in entries)
            {
                if (!data.Sections.ContainsSection(entry.Section))
                {
                    data.Sections.AddSection(entry.Section);
                }
                data[entry.Section].AddKey(entry.Key, Convert.ToString(entry.BoxedValue, CultureInfo.InvariantCulture));
                data[entry.Section].GetKeyData(entry.Key).Comments.Add(" " + entry.Description.Description);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            parser.WriteFile(path, data);
        }
    }

    public abstract class ConfigEntryBase
    {
        protected ConfigEntryBase(ConfigFile file, string section, string key, ConfigDescription description)
        {
            File = file;
            Section = section;
            Key = key;
            Description = description;
        }

        internal ConfigFile File { get; }

        public string Section { get; }

        public string Key { get; }

        public ConfigDescription Description { get; }

        public abstract object BoxedValue { get; set; }
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T value;

        internal ConfigEntry(ConfigFile file, string section, string key, ConfigDescription description, T defaultValue)
            : base(file, section, key, description)
        {
            value = Clamp(defaultValue);
        }

        /// <summary>
        /// Setting it clamps the value to its range and saves the file.
        /// </summary>
        public T Value
        {
            get => value;
            set
            {
                this.value = Clamp(value);
                File.Save();
            }
        }

        public override object BoxedValue
        {
            get => value!;
            // In BepInEx this setter goes through Value and so saves the file; here it only
            // clamps.
            set => this.value = Clamp((T)value);
        }

        private T Clamp(T candidate)
        {
            return Description.AcceptableValues != null ? (T)Description.AcceptableValues.Clamp(candidate!) : candidate;
        }
    }

    public class ConfigDescription
    {
        public ConfigDescription(string description, AcceptableValueBase? acceptableValues = null)
        {
            Description = description;
            AcceptableValues = acceptableValues;
        }

        public string Description { get; }

        public AcceptableValueBase? AcceptableValues { get; }
    }

    public abstract class AcceptableValueBase
    {
        internal abstract object Clamp(object value);
    }

    public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        /// <summary>
        /// BepInEx throws ArgumentException when the minimum is not below the maximum; this stub
        /// accepts any pair.
        /// </summary>
        public AcceptableValueRange(T minValue, T maxValue)
        {
            MinValue = minValue;
            MaxValue = maxValue;
        }

        public T MinValue { get; }

        public T MaxValue { get; }

        internal override object Clamp(object value)
        {
            var candidate = (T)value;
            return candidate.CompareTo(MinValue) < 0 ? MinValue : candidate.CompareTo(MaxValue) > 0 ? MaxValue : candidate;
        }
    }
}
