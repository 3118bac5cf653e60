// Stand-in for the maker's native comm library (Zenvitor.CommUtilities.Native):
// keeps what it is given.
using System;

namespace Zenvitor.CommUtilities.Native
{
    public class CommAppInfo
    {
        public int AppID { get; set; }
        public string Name { get; set; }
        public string LocalizedName { get; set; }
        public string AppType { get; set; }
        public string AppVersion { get; set; }
        public string Language { get; set; }
        public string CommGuid { get; set; }
        public bool UseMutilLogin { get; set; }
    }

    public class CommProductInfo
    {
        public string HomeUrl { get; set; }
        public string ProductUrl { get; set; }
        public string ForumUrl { get; set; }
        public string FAQUrl { get; set; }
        public string SupportUrl { get; set; }
        public string StoreUrl { get; set; }
    }

    public class CommWindowInfo
    {
        public System.Drawing.Icon Icon { get; set; }
        public bool Topmost { get; set; }
    }

    public static class CommNative
    {
        public static CommAppInfo AppInfo { get; private set; }
        public static CommProductInfo ProductInfo { get; private set; }
        public static CommWindowInfo WindowInfo { get; private set; }

        public static void Init(CommAppInfo appInfo, CommProductInfo productInfo, CommWindowInfo windowInfo, object reserved)
        {
            AppInfo = appInfo;
            ProductInfo = productInfo;
            WindowInfo = windowInfo;
        }

        public static void UpdateProductInfo(CommProductInfo productInfo, string language, string name)
        {
            ProductInfo = productInfo;
            if (AppInfo != null)
            {
                AppInfo.Language = language;
                AppInfo.LocalizedName = name;
            }
        }

        public static void Dispose()
        {
            AppInfo = null;
            ProductInfo = null;
            WindowInfo = null;
        }
    }
}
