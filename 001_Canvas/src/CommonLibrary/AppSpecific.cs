/*
 * Describes the platform to callers: a fixed Windows device type code taken from AppSettings, and
 * a comma-separated device description built from the app version and the operating system.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;


namespace Canvas.CommonLibrary
{
    public class AppSpecific
    {
        #region Device Type

        public static int DeviceType
        {
            get { return AppSettings.APP_DEVICE_TYPE_WIN; }
        }

        #endregion Device Type

        #region Device Type

        public static String GetDeviceInfo()
        {
            String deviceInfo = "";

            deviceInfo = deviceInfo + "Windows,";
            deviceInfo = deviceInfo + AppSettings.VERSION + ",";
            deviceInfo = deviceInfo + Environment.OSVersion.VersionString + ",";
            deviceInfo = deviceInfo + ",";
            deviceInfo = deviceInfo + ",";
            deviceInfo = deviceInfo + ",";
            deviceInfo = deviceInfo + ",";
            deviceInfo = deviceInfo + Environment.OSVersion.Platform.ToString() + ",";
            return deviceInfo;
        }

        #endregion Device Type


    }
}
