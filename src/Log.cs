/*
 * Routes messages through one BepInEx log source named KratosMod, created once when the class is
 * first used, with one method per log level.
 */
using BepInEx.Logging;

namespace KratosMod
{
    public static class Log
    {
        private static readonly ManualLogSource _source = BepInEx.Logging.Logger.CreateLogSource("KratosMod");

        public static void Info(object data) => _source.LogInfo(data);
        public static void Warn(object data) => _source.LogWarning(data);
        public static void Error(object data) => _source.LogError(data);
        public static void Fatal(object data) => _source.LogFatal(data);
    }
}
