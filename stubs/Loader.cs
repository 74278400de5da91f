// Stand-in for the BepInEx IL2CPP plug-in loader: the plug-in attribute, the plug-in base class
// and the logging that a mod writes to. A log source added to Logger.Sources writes each line to
// the console with its level and source name.
using System;
using System.Collections.Generic;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }

        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
    }
}

namespace BepInEx.IL2CPP
{
    public abstract class BasePlugin
    {
        public abstract void Load();
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string m_SourceName;

        public ManualLogSource(string sourceName)
        {
            m_SourceName = sourceName;
        }

        public void LogMessage(object data) => Log("Message", data);
        public void LogDebug(object data) => Log("Debug", data);
        public void LogError(object data) => Log("Error", data);

        private void Log(string level, object data)
        {
            if (Logger.Sources.Contains(this))
                Console.WriteLine($"[{level,-7}:{m_SourceName,10}] {data}");
        }
    }

    public static class Logger
    {
        public static readonly List<ManualLogSource> Sources = new List<ManualLogSource>();
    }
}
