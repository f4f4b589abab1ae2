using System;
using System.IO;

namespace RallaLix.Model.utils
{
    /// <summary>
    /// Writes a crash report of an unhandled exception to the temp folder, then passes the
    /// exception on to UnhandledException.
    /// </summary>
    public static class MiniDump
    {
        public static event UnhandledExceptionEventHandler UnhandledException;

        public static void SetUnhandledExceptionFilter()
        {
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
        }

        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            File.WriteAllText(Path.Combine(Path.GetTempPath(), string.Format("{0}_{1:yyyyMMdd_HHmmss}.dmp.txt", Configuration.AppName, DateTime.Now)),
                Convert.ToString(e.ExceptionObject));
            if (UnhandledException != null)
                UnhandledException(sender, e);
        }
    }
}
