/*
 * Holds the application's settings as public static fields: path and file name fragments, service
 * host names, policy links, the version string, the device type code and fixed message text. Other
 * classes read these fields directly; for example, AppSpecific reads the version and the device
 * type.
 */
using System;

namespace Canvas.CommonLibrary
{
    public class AppSettings
    {
        /// <summary>
        /// These path fragments, and the ones below, begin with a backslash so they can be appended
        /// to a base directory path.
        /// </summary>
        public static String APP_FOLDER_NAME = @"\Canvas";
        public static String APP_LOG_DIRECTORY = @"\Logs";
        /// <summary>
        /// These are host names only, with no scheme; the second one is an alternate host.
        /// </summary>
        public static String APP_WEBSERVICE_URL = "services.formsvendor.example";
        public static String APP_WEBSERVICE_URL_ALTERNATE = "servicesau.formsvendor.example";
        public static String APP_LOG_FILE_PREFIX = "Canvas_";
        public static String APP_TEMP_IMAGE = @"\Temp\";
        public static String USER_PWD_VERIFICATION = "VERI";
        public static String USER_PWD_RESET = "RESET";
        public static int AUTO_LOGOUT_MINUTES = 10;
        public static string APP_TERMS_OF_SERVICE_URL = "https://www.formsvendor.example/terms_of_use";
        public static string APP_PRIVACY_POLICY_URL = "https://www.formsvendor.example/privacy_policy";
        public static string VERSION = "9.29.5.1";
        public static string APP_TEMPORARY_FILE = @"\sync.tmp";
        /// <summary>
        /// AppSpecific.DeviceType returns this value.
        /// </summary>
        public static short APP_DEVICE_TYPE_WIN = 2;
        public static String APP_CONFIG_IMAGEPROMPT_DEFAULT = "Ask";
        public static String APP_CONFIG_IMAGEPROMPT_DELETE = "Delete";
        public static string APP_VALIDATION_MESSAGE = "There are required fields that are missing values.";
        public static string APP_VALIDATION_MESSAGE_TITLE = "Validation";


    }
}
