// Stand-in for the BepInEx loader's plugin API, with one log for every log source.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public readonly string GUID, Name;
        public readonly Version Version;

        public BepInPlugin(string GUID, string Name, string Version) => (this.GUID, this.Name, this.Version) = (GUID, Name, new Version(Version));
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency = 1 }

        public readonly string DependencyGUID;
        public readonly DependencyFlags Flags;

        public BepInDependency(string DependencyGUID, DependencyFlags Flags) => (this.DependencyGUID, this.Flags) = (DependencyGUID, Flags);
    }

    public abstract class BaseUnityPlugin : MonoBehaviour { }
}

namespace BepInEx.Logging
{
    public static class Logger
    {
        // Every message so far, as "[Level:Source] message".
        public static readonly List<string> Messages = new List<string>();

        /// <summary>
        /// BepInEx's version also adds the source to Logger.Sources, so its messages reach the
        /// console and log listeners; here they only go to Messages.
        /// </summary>
        public static ManualLogSource CreateLogSource(string sourceName) => new ManualLogSource(sourceName);
    }

    public class ManualLogSource
    {
        private readonly string sourceName;

        public ManualLogSource(string sourceName) => this.sourceName = sourceName;

        public void LogInfo(object data) => Log("Info", data);
        public void LogWarning(object data) => Log("Warning", data);
        public void LogError(object data) => Log("Error", data);
        public void LogFatal(object data) => Log("Fatal", data);

        private void Log(string level, object data) => Logger.Messages.Add($"[{level}:{sourceName}] {data}");
    }
}
