/*
 * Turns start-with-Windows on and off through one value under the current user's Run key that
 * holds the running executable's quoted path. IsAutoRun reads the value back, and SetAutoRun
 * writes or deletes it.
 */
using System;
using Microsoft.Win32;

namespace Zenvitor.ZenneVex
{
    /// <summary>
    /// Starting with Windows: a value under the current user's Run key that points at the program.
    /// </summary>
    public static class AutoRunHelper
    {
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private const string ValueName = "Zenvitor.ZenneVex";

        private static string Command
        {
            get { return "\"" + Environment.ProcessPath + "\""; }
        }

        public static bool IsAutoRun()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RunKey))
            {
                // A missing Run key or a non-string value gives null, which reads as off. A value
                // that points at an executable in another place also reads as off.
                return string.Equals(key?.GetValue(ValueName) as string, Command, StringComparison.OrdinalIgnoreCase);
            }
        }

        public static void SetAutoRun(bool autoRun)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(RunKey))
            {
                if (autoRun)
                {
                    key.SetValue(ValueName, Command);
                }
                else
                {
                    // With false, deleting a value that is not there raises no error.
                    key.DeleteValue(ValueName, false);
                }
            }
        }
    }
}
