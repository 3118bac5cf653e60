/*
 * Runs the application's startup and shutdown. The constructor registers handlers that log
 * unhandled dispatcher, AppDomain and unobserved task exceptions. OnStartup loads settings,
 * configures logging, stops if another instance is detected, then builds the main window and
 * passes info objects made by the Get* helpers to CommInfo and CommNative before showing the
 * window. A LanguageChanged handler rebuilds the language-dependent parts of that info, and OnExit
 * uninitializes the agent service, saves settings and disposes both components.
 */
using Zenvitor.ZenneVex.Apis;
using Zenvitor.CommUtilities;
using Zenvitor.CommUtilities.Native;
using Zenvitor.CommUtilities.Native.Passport;
using Zenvitor.Utils.Record;
using Zenvitor.WinAPI;
using log4net;
using log4net.Config;
using System;
using System.Globalization;
using System.IO;
using System.Windows;

namespace Zenvitor.ZenneVex
{
    public partial class App : Application
    {
        /// <summary>
        /// Starts as the logger named after App and is replaced by the "AppLog" logger in
        /// InitalizeLog, so anything logged before that call goes to the type-named logger.
        /// </summary>
        private static ILog log = LogManager.GetLogger(typeof(App));

        public static CommProduct.CommProductInfo ProductInfo { get { return CommProduct.GetProductInfo(CommProduct.enumProductID.Universal_Casttingo, AppSettings.Language, AppSettings.AppType); } }
        public static string Name { get { return ProductInfo.Name; } }
        public static string Version { get { return "V1.0.0.1 (Build 07/30/2021)"; } }
        public static string ShortVersion { get { return "100"; } }
        public static string StartupPath { get { return AppDomain.CurrentDomain.BaseDirectory; } }
        public static string MyLibraryPath
        {
            get
            {
                string path = AppSettings.UserAppDataPath + @"\MyLibrary\";
                // The folder is created and marked hidden only when missing; an existing folder's
                // attributes are left as they are, and the returned path always ends with a
                // backslash.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                    File.SetAttributes(path, FileAttributes.Hidden);
                }
                return path;
            }
        }

        public static string CommonName { get { return CommProduct.GetProductIdentify(CommProduct.enumProductID.Universal_Casttingo); } }
        public static string Copyright { get { return ProductInfo.CopyRight; } }
        public static bool StartedByUnlimited { get; private set; }

        public App()
        {
            // The handlers only log; Handled is not set here, so the dispatcher's default handling
            // of the exception still applies.
            Current.Dispatcher.UnhandledException += (o, e) => 
            {
                log.InfoFormat("Application Exception: " + e.Exception.ToString());
            };
            AppDomain.CurrentDomain.UnhandledException += (o, e) =>
            {
                log.InfoFormat("Domain Exception: " + e.ExceptionObject.ToString());
            };

            System.Threading.Tasks.TaskScheduler.UnobservedTaskException += (o, e) =>
            {
                log.InfoFormat(e.Exception.ToString());
                // Marks the faulted task's exception as observed once it has been logged.
                e.SetObserved();
            };
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            Rec.Init(false, false, true);
            WXFuAgentServiceMgr.WXFUAgentInit();
            // Settings must load first because UserAppDataPath, used for the environment variable
            // and the library path, comes from them.
            AppSettings.LoadConfig();

            // Set before XmlConfigurator.Configure so the variable already exists when log4net
            // reads its configuration.
            Environment.SetEnvironmentVariable("Casttingo", AppSettings.UserAppDataPath);

            XmlConfigurator.Configure();
            InitalizeLog();
            // Runs before any window is created, so a second instance exits without showing UI.
            CheckProgramUnique();

            Localization.Instance.Initialize();
            LiveSchemeHelper.Initialize();

            // The window must exist before Passport.UIInit, which takes its handle; its view model
            // is loaded and it is shown only after Account.Initialize.
            MainWindow window = new MainWindow();
            Account.DescribeMessageAvaliable();

            CommInfo.Init(GetCommWindowInfo(), GetCommAppInfo(), GetCommUrlInfo());
            // CommInfo.Init must run first: GetCommAppNativeInfo reads CommInfo.AppInfo.GUID,
            // which this call evaluates.
            CommNative.Init(GetCommAppNativeInfo(), GetCommProductNativeInfo(), GetCommWindowNativeInfo(), null);
            Passport.UIInit(WindowExt.GetHandle(window), false);
            // ProductInfo depends on the language, so URL and product info are rebuilt here rather
            // than reused from startup.
            Localization.LanguageChanged += () =>
            {
                CommInfo.AppInfo.Language = AppSettings.Language;
                CommInfo.UrlInfo = GetCommUrlInfo();
                CommNative.UpdateProductInfo(GetCommProductNativeInfo(), AppSettings.Language, Name);
            };

            Account.Initialize();

            window.LoadViewModel();
            window.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            log.Info("App exited.");
            WXFuAgentServiceMgr.WXFUAgentUnInit();

            AppSettings.SaveConfig();
            CommInfo.Dispose();
            CommNative.Dispose();

            base.OnExit(e);
        }

        private static void InitalizeLog()
        {
            log = LogManager.GetLogger("AppLog");
            log.Info("\n");
            // Writes a separator line of 50 '=' characters to mark each new session in the log.
            log.Info(string.Empty.PadLeft(50, '='));
            log.Info("App starting...");
            log.InfoFormat("System: {0} {1}, {2}.", Environment.OSVersion.ToString(), Environment.Is64BitOperatingSystem ? "64bit" : "32bit",
                CultureInfo.InstalledUICulture.Name);
            log.InfoFormat("App: {0}, {1}.", CommonName, Version);
            log.InfoFormat("CommandLine: {0}.", Environment.CommandLine);
        }

        private static void CheckProgramUnique()
        {
            try
            {
                // When CreateMutex returns false, the stored main-window handle is read and sent
                // "SHOW_MAIN_WINDOW"; a zero handle skips the send. The process exits with code 1
                // whether or not the notification succeeds.
                if (!SingleInstance.CreateMutex())
                {
                    int handleInt = AppSettings.GetMainWindowHandle();
                    if (handleInt == 0 || !Win32.SendArgs((IntPtr)handleInt, "SHOW_MAIN_WINDOW"))
                    {
                        log.InfoFormat("Failed to notify main window, {0}.", handleInt.ToString());
                    }
                    Environment.Exit(1);
                }
            }
            catch { }
        }

        private static Zenvitor.CommUtilities.CommWindowInfo GetCommWindowInfo()
        {
            return new Zenvitor.CommUtilities.CommWindowInfo()
            {
                Icon = Zenvitor.ZenneVex.Properties.Resources.ico_casttingo,
            };
        }

        private static Zenvitor.CommUtilities.CommAppInfo GetCommAppInfo()
        {
            return new Zenvitor.CommUtilities.CommAppInfo()
            {
                Version = Version,
                Language = AppSettings.Language,
                ActivateType = enumAppActivateType.ProActivate,
                AppID = CommProduct.enumProductID.Universal_Casttingo,
            };
        }

        /// <summary>
        /// Order and Renew both point to the store URL.
        /// </summary>
        private static CommUrlInfo GetCommUrlInfo()
        {
            return new CommUrlInfo()
            {
                Home = ProductInfo.HomeUrl,
                Forum = ProductInfo.ForumUrl,
                Support = ProductInfo.SupportUrl,
                Order = ProductInfo.StoreUrl,
                Renew = ProductInfo.StoreUrl,
            };
        }

        private static Zenvitor.CommUtilities.Native.CommAppInfo GetCommAppNativeInfo()
        {
            try
            {
                // LocalizedName looks up product info with an empty app type, unlike ProductInfo,
                // which passes AppSettings.AppType.
                return new Zenvitor.CommUtilities.Native.CommAppInfo()
                {
                    AppID = (int)CommProduct.enumProductID.Universal_Casttingo,
                    Name = CommProduct.GetProductIdentify(CommProduct.enumProductID.Universal_Casttingo),
                    LocalizedName = CommProduct.GetProductInfo(CommProduct.enumProductID.Universal_Casttingo, AppSettings.Language, "").Name,
                    AppType = AppSettings.AppType,
                    AppVersion = Version,
                    Language = AppSettings.Language,
                    CommGuid = CommInfo.AppInfo.GUID,
                    UseMutilLogin = false,
                };
            }
            catch 
            {
                // On any failure CommNative.Init receives null for the app info.
                return null;
            }
        }

        private static Zenvitor.CommUtilities.Native.CommProductInfo GetCommProductNativeInfo()
        {
            try
            {
                return new Zenvitor.CommUtilities.Native.CommProductInfo()
                {
                    HomeUrl = ProductInfo.HomeUrl,
                    ProductUrl = ProductInfo.ProductUrl,
                    ForumUrl = ProductInfo.ForumUrl,
                    FAQUrl = ProductInfo.FAQUrl,
                    SupportUrl = ProductInfo.SupportUrl,
                    StoreUrl = ProductInfo.StoreUrl,
                };
            }
            catch (Exception)
            {
                // Also called from the LanguageChanged handler, where null is passed to
                // UpdateProductInfo on failure.
                return null;
            }
        }

        private static Zenvitor.CommUtilities.Native.CommWindowInfo GetCommWindowNativeInfo()
        {
            try
            {
                return new Zenvitor.CommUtilities.Native.CommWindowInfo()
                {
                    Icon = Zenvitor.ZenneVex.Properties.Resources.ico_casttingo,
                    Topmost = true,
                };
            }
            catch
            {
                return null;
            }
        }
    }
}
