/*
 * Appends timestamped lines to a log file next to the mod's assembly. IsEnabled gates both
 * methods, and any failure to write is swallowed.
 */
namespace MG_Liquidator
{
    using System;
    using System.Diagnostics;
    using GTA;
    using GTA.Native;

    public static class MG_Log
    {
        /// <summary>
        /// The log sits beside the mod's own file, in the scripts folder.
        /// </summary>
        private static string LogFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(MG_Log).Assembly.Location), "MG_Liquidator.log");

        /// <summary>
        /// Defaults to true, so logging stays on until it is turned off.
        /// </summary>
        public static bool IsEnabled { get; set; } = true;

        public static void Write(string message)
        {
            if (!IsEnabled) return;
            try
            {
                string timestamp = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                // Each call opens, appends to and closes the file, and creates it if it does not
                // exist.
                System.IO.File.AppendAllText(LogFile, $"[{timestamp}] {message}" + Environment.NewLine);
            }
            catch { /* Ignore log errors */ }
        }

        public static void Error(string message, Exception ex)
        {
            if (!IsEnabled) return;
            // The stack trace goes on the line after the message.
            Write($"ERROR: {message} | Exception: {ex.Message}" + Environment.NewLine + ex.StackTrace);
        }
    }
}
