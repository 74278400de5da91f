/*
 * Info logs at message level, Debug and Error log at their matching levels, and Verbose discards
 * its argument.
 */
using BepInEx.Logging;
using UnhollowerBaseLib;
using UnityEngine;

namespace GarriNex
{
    /// <summary>
    /// Static logger that registers a single "GarriNex" source with BepInEx when first used.
    /// </summary>
    internal static class L
    {
        private static readonly ManualLogSource _logger;

        /// <summary>
        /// Runs once before first use, so the source is added to BepInEx a single time.
        /// </summary>
        static L()
        {
            _logger = new ManualLogSource("GarriNex");
            BepInEx.Logging.Logger.Sources.Add(_logger);
        }

        private static string Format(object msg)
        {
            // A null argument makes ToString throw NullReferenceException instead of being logged.
            return msg.ToString();
        }

        public static void Info(object data) => _logger.LogMessage(Format(data));

        public static void Verbose(object data)
        {
        }


        public static void Debug(object data)
        {
            _logger.LogDebug(Format(data));
        }

        public static void Error(object data)
        {
            _logger.LogError(Format(data));
        }
    }
}
