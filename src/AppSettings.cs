using System;
using System.Globalization;
using System.IO;

namespace Zenvitor.ZenneVex
{
    /// <summary>
    /// The user's settings. They live in an INI file in the per-user data folder and are read and
    /// written through Ini.
    /// </summary>
    public static class AppSettings
    {
        private const string Section = "App";

        /// <summary>
        /// The per-user data folder, created on first use. It has no trailing separator.
        /// </summary>
        public static string UserAppDataPath
        {
            get
            {
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Zenvitor.ZenneVex");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// A language name such as "en-US"; it picks the file in the Languages folder.
        /// </summary>
        public static string Language { get; set; } = CultureInfo.CurrentUICulture.Name;

        /// <summary>
        /// The edition of the program, handed to the product and comm services.
        /// </summary>
        public static string AppType { get; private set; } = "";

        private static Ini ConfigIni
        {
            get { return new Ini(Path.Combine(UserAppDataPath, "Config.ini")); }
        }

        public static void LoadConfig()
        {
            Language = ConfigIni.Get(Section, "Language", Language);
            AppType = ConfigIni.Get(Section, "AppType", AppType);
        }

        public static void SaveConfig()
        {
            ConfigIni.Write(Section, "Language", Language);
        }

        /// <summary>
        /// The main window handle of the copy that runs, or 0 when none was recorded.
        /// </summary>
        public static int GetMainWindowHandle()
        {
            return ConfigIni.Get(Section, "MainWindowHandle", 0);
        }

        /// <summary>
        /// Written at once, so that a second copy started at any time finds the handle.
        /// </summary>
        public static void SetMainWindowHandle(int handle)
        {
            ConfigIni.Write(Section, "MainWindowHandle", handle);
        }
    }
}
