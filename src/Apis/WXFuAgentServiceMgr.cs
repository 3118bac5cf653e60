/*
 * Wraps the native calls of WXFuAgentLib in static methods that log each call and catch any
 * managed exception, so failures reach the log instead of the caller. Init passes a config whose
 * log name points at a file under the user's app data folder. Frames go to native code marked as
 * BGRA, together with one shared callback delegate. That delegate forwards each buffer the native
 * side reports to whatever ProcessDelegateHandle subscribers are set.
 */
using System;

namespace Zenvitor.ZenneVex.Apis
{
    public static class WXFuAgentServiceMgr
    {
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(WXFuAgentServiceMgr));
        private static string logPath = System.IO.Path.Combine(AppSettings.UserAppDataPath, "log\\Zenvitor.ZenneVex.log");
        /// <summary>
        /// The delegate is held in a static field, so the same instance lives as long as the class
        /// and cannot be garbage collected while native code may still call it.
        /// </summary>
        private static OnProcessCallback callBack = new OnProcessCallback(OnProcessCallbackHandle);
        public static ProcessDelegate ProcessDelegateHandle;

        public delegate void ProcessDelegate(IntPtr intPtr, int width, int height);

        public static Int32 WXFUAgentInit()
        {
            // A caught exception leaves this at 0, which is also the value returned when the
            // native call itself returns 0.
            Int32 retValue = 0;
            try
            {
                WXFUAgentConfig config = new WXFUAgentConfig();
                config.logName = logPath;
                retValue = WXFuAgentLib.WXFUAgentInit(ref config);

                log.InfoFormat("WXFUAgentInit Complated");

            }
            catch (Exception ce)
            {
                log.InfoFormat("WXFUAgentInit Exception Message:{0}", ce.Message);
            }

            return retValue;
        }

        public static void WXFUAgentUnInit()
        {
            try
            {
                WXFuAgentLib.WXFUAgentUninit();
                log.InfoFormat("WXFUAgentUnInit Complated");
            }
            catch (Exception ce)
            {
                log.InfoFormat("WXFUAgentUnInit Exception Message:{0}", ce.Message);
            }

        }

        public static void WXFUAgentProcess(IntPtr buf, int width, int height)
        {
            try
            {
                // The format is fixed, so buf must already hold BGRA pixels.
                BufferFormat fmt = BufferFormat.FU_FORMAT_BGRA_BUFFER;
                WXFuAgentLib.WXFUAgentProcess(buf, fmt, width, height, callBack);
            }
            catch (Exception ce)
            {
                log.InfoFormat("WXFUAgentProcess Exception Message:{0}", ce.Message);
            }
        }

        public static void WXFUAgentSetBeautyValue(FUBeautyType type, Int32 value)
        {
            try
            {
                WXFuAgentLib.WXFUAgentSetBeauty(type, value);

                log.InfoFormat("WXFUAgentSetBeauty type={0}  value={1} Call  Complated", type, value);
            }
            catch (Exception ce)
            {
                log.InfoFormat("WXFUAgentSetBeauty Exception Message:{0}", ce.Message);
            }
        }

        public static void WXFUAgentSetFilterValue(FUFilterType type, int value)
        {
            try
            {
                WXFuAgentLib.WXFUAgentSetFilterType(type);
                WXFuAgentLib.WXFUAgentSetFilterValue(value);
                log.InfoFormat("WXFUAgentSetFilterType type={0}  value={1} Call Complated",type, value);
            }
            catch (Exception ce)
            {
                log.InfoFormat("WXFUAgentSetBeauty Exception Message:{0}", ce.Message);
            }
        }

        private static void OnProcessCallbackHandle(IntPtr buff, int widht, int height)
        {
            // With no subscriber the callback returns and the buffer is not handed on.
            if (ProcessDelegateHandle != null)
            {
                ProcessDelegateHandle(buff, widht, height);
            }
        }
    }
}
