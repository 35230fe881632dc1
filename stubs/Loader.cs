// Stand-in for the plug-in loader (namespace BepInEx): it creates a plug-in's class on a new
// GameObject, with a config file at <config folder>/<plugin GUID>.cfg.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }

        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency = 1 }

        public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency) { }
    }

    public static class Paths
    {
        public static string ConfigPath = "config";
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        public ConfigFile Config { get; }

        protected BaseUnityPlugin()
        {
            BepInPlugin info = GetType().GetCustomAttribute<BepInPlugin>();
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"));
        }
    }

    public static class Chainloader
    {
        // Creates the plug-in on its own GameObject; AddComponent runs its Awake.
        public static BaseUnityPlugin LoadPlugin(Type pluginType, string configFolder)
        {
            Paths.ConfigPath = configFolder;
            GameObject manager = new GameObject(pluginType.GetCustomAttribute<BepInPlugin>().Name);
            return (BaseUnityPlugin)manager.AddComponent(pluginType);
        }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigDefinition
    {
        public string Section { get; }
        public string Key { get; }

        public ConfigDefinition(string section, string key)
        {
            Section = section;
            Key = key;
        }
    }

    public class ConfigDescription
    {
        public string Description { get; }

        public ConfigDescription(string description) { Description = description; }
    }

    public class ConfigEntry<T>
    {
        public T Value { get; set; }
    }

    public class ConfigFile
    {
        private readonly Dictionary<string, string> saved = new Dictionary<string, string>();
        private readonly List<string[]> bound = new List<string[]>();

        public string ConfigFilePath { get; }

        public ConfigFile(string configPath)
        {
            ConfigFilePath = configPath;
            if (!File.Exists(configPath)) return;
            string section = "";
            foreach (string raw in File.ReadAllLines(configPath))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2).Trim();
                else if (!line.StartsWith("#") && line.Contains("="))
                {
                    int eq = line.IndexOf('=');
                    saved[section + "\n" + line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            }
        }

        // Reads the saved value, or the default when the key is missing or does not parse, and
        // writes every bound entry back so that a user can find and edit it.
        public ConfigEntry<T> Bind<T>(ConfigDefinition configDefinition, T defaultValue, ConfigDescription configDescription = null)
        {
            ConfigEntry<T> entry = new ConfigEntry<T> { Value = defaultValue };
            if (saved.TryGetValue(configDefinition.Section + "\n" + configDefinition.Key, out string text))
            {
                try { entry.Value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture); }
                catch (FormatException) { }
            }
            bound.Add(new[] { configDefinition.Section, configDefinition.Key, Format(entry.Value), configDescription?.Description ?? "", Format(defaultValue) });
            Save();
            return entry;
        }

        private static string Format(object value) { return Convert.ToString(value, CultureInfo.InvariantCulture); }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(ConfigFilePath)));
            List<string> lines = new List<string>();
            foreach (IGrouping<string, string[]> section in bound.GroupBy(entry => entry[0]))
            {
                lines.Add("[" + section.Key + "]");
                foreach (string[] entry in section)
                {
                    lines.Add("");
                    lines.Add("## " + entry[3]);
                    lines.Add("# Default value: " + entry[4]);
                    lines.Add(entry[1] + " = " + entry[2]);
                }
                lines.Add("");
            }
            File.WriteAllLines(ConfigFilePath, lines);
        }
    }
}
