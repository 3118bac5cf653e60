// Stand-in for the maker's comm library (Zenvitor.CommUtilities): product and app info,
// a local update check and shell helpers.
using System;
using System.Diagnostics;

namespace Zenvitor.CommUtilities
{
    public static class CommProduct
    {
        public enum enumProductID
        {
            Universal_Casttingo
        }

        public class CommProductInfo
        {
            public string Name { get; set; }
            public string CopyRight { get; set; }
            public string HomeUrl { get; set; }
            public string ForumUrl { get; set; }
            public string SupportUrl { get; set; }
            public string StoreUrl { get; set; }
            public string ProductUrl { get; set; }
            public string FAQUrl { get; set; }
        }

        /// <summary>
        /// Root of every product address: ZENNEVEX_WEB_ROOT, else this machine.
        /// </summary>
        private static string WebRoot
        {
            get
            {
                string root = Environment.GetEnvironmentVariable("ZENNEVEX_WEB_ROOT");
                if (string.IsNullOrEmpty(root))
                {
                    return "http://localhost/";
                }
                return root.EndsWith("/") ? root : root + "/";
            }
        }

        public static CommProductInfo GetProductInfo(enumProductID id, string language, string appType)
        {
            // language and appType are not used by the stand-in.
            string identify = GetProductIdentify(id);
            string root = WebRoot;
            return new CommProductInfo
            {
                Name = identify.Substring(identify.LastIndexOf('_') + 1),
                CopyRight = "Copyright © 2021 Zenvitor",
                HomeUrl = root + "home",
                ForumUrl = root + "forum",
                SupportUrl = root + "support",
                StoreUrl = root + "store",
                ProductUrl = root + "product",
                FAQUrl = root + "faq"
            };
        }

        public static string GetProductIdentify(enumProductID id)
        {
            return id.ToString();
        }
    }

    public enum enumAppActivateType
    {
        ProActivate
    }

    public class CommWindowInfo
    {
        public System.Drawing.Icon Icon { get; set; }
    }

    public class CommAppInfo
    {
        public string Version { get; set; }
        public string Language { get; set; }
        public enumAppActivateType ActivateType { get; set; }
        public CommProduct.enumProductID AppID { get; set; }
        public string GUID { get; } = Guid.NewGuid().ToString();
    }

    public class CommUrlInfo
    {
        public string Home { get; set; }
        public string Forum { get; set; }
        public string Support { get; set; }
        public string Order { get; set; }
        public string Renew { get; set; }
    }

    public static class CommInfo
    {
        public static CommAppInfo AppInfo { get; private set; }
        public static CommUrlInfo UrlInfo { get; set; }
        public static CommWindowInfo WindowInfo { get; private set; }

        public static void Init(CommWindowInfo windowInfo, CommAppInfo appInfo, CommUrlInfo urlInfo)
        {
            WindowInfo = windowInfo;
            AppInfo = appInfo;
            UrlInfo = urlInfo;
        }

        public static void Dispose()
        {
            WindowInfo = null;
            AppInfo = null;
            UrlInfo = null;
        }
    }

    public static class Updater
    {
        /// <summary>
        /// Stand-in for the update service: there is no update source, so only says so.
        /// </summary>
        public static void Check()
        {
            string version = CommInfo.AppInfo == null ? "" : CommInfo.AppInfo.Version;
            System.Windows.MessageBox.Show(
                "There is no update source here.\nYou are running version " + version + ".",
                "Check for updates");
        }
    }

    public static class FileManager
    {
        public static void OpenUrl(string url)
        {
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
    }

    public static class Urls
    {
        public static string FAQ
        {
            get
            {
                CommAppInfo app = CommInfo.AppInfo;
                return CommProduct.GetProductInfo(app.AppID, app.Language, "").FAQUrl;
            }
        }
    }
}
