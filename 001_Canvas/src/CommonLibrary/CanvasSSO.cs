/*
 * Reads and writes the single sign-on setting through AppConfiguration under KEY_SSO; SSO_DISABLED
 * and SSO_CANVAS are the string values this class defines for it.
 */
using Canvas.CommonLibrary;
using System;
using System.Windows;

namespace Canvas.CommonLibrary
{
    class CanvasSSO
    {
        public static string SSO_DISABLED = "0";
        public static string SSO_CANVAS ="2";


        public static void SetSSO(string value) {
            AppConfiguration.SetValue(AppConfiguration.KEY_SSO, value);
        }

        public static String GetSSO() {
            return AppConfiguration.GetValue(AppConfiguration.KEY_SSO);
        }
    }
}
