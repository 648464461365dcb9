/*
 * Persists and restores the signed-in user's session and app preferences as a key-value Hashtable
 * through VMSettings. The save methods copy fields from AppEnvironment and its User into a new
 * Hashtable under fixed string keys, then hand it to VMSettings.Save. LoadSettings fetches the
 * stored table and copies each recognised key back into AppEnvironment, Common.Common.AppEnv and
 * AppSettings. The key strings written by the savers must match those read by LoadSettings, or the
 * value is not restored on the next load. Passwords go through Helper.Encryption with one key on
 * both the save and load paths. GetValue, SetValue, UpdateConfiguration and ClearSettings give
 * single-key or whole-store access to VMSettings.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows;
using Canvas.BusinessLayer.Model;
using Canvas.Common;
using static Canvas.Common.ApplicationEnums;
using Canvas.FieldFactory.Implementation;
using Canvas.MessageServices;

namespace Canvas.CommonLibrary
{
    /// <summary>
    /// All members are static and each call makes its own VMSettings, so nothing is held here
    /// between calls; the shared state lives in AppEnvironment and Common.Common.AppEnv.
    /// </summary>
    public class AppConfiguration
    {
       
        /// <summary>
        /// Saves the profile fields from the server's response plus the HIPAA, workflow,
        /// login-hours and admin-edit flags. It returns false, after an error log, only if
        /// VMSettings.Save throws; the table is built before the try, so an exception while reading
        /// AppEnvironment reaches the caller.
        /// </summary>
        public static bool SaveServerResponse()
        {
            VMSettings config =  new VMSettings();
            Hashtable settings = new Hashtable();
            // KEY_FIRSTNAME holds "FIRSTNAME", the same key LoadSettings reads back.
            settings.Add(KEY_FIRSTNAME, AppEnvironment.User.FirstName);
            settings.Add("LASTNAME", AppEnvironment.User.LastName);
            settings.Add("COMPANYNAME", AppEnvironment.User.CompanyName);
            settings.Add("HIPAA", AppEnvironment.HIPAA);
            settings.Add("WORKFLOW_ENABLED", AppEnvironment.WorkFlowEnabled);
            settings.Add("LOGIN_HOURS", AppEnvironment.LoginHours);
            settings.Add("USERID", AppEnvironment.User.ID);
            settings.Add("SHOW_WORKFLOW_HISTORY", AppEnvironment.User.IsShowWorkflowHistoryEnable);
            settings.Add("ALLOW_ADMIN_EDIT", AppEnvironment.User.AllowAdminEdit);
            try
            {
                config.Save(settings);
                return true;
            }
            catch (Exception ex)
            {
                Logging.LogMessage("AppConfiguration", "SaveAuthResponse", ex.Message, LOG_LEVEL.ERROR);
                return false;
            }
        }

        /// <summary>
        /// Copies each recognised stored key back into the in-memory environment. A missing key
        /// leaves its target unchanged, except REMEMBER and DEVICE_ID, which have fallbacks. Any
        /// exception inside the try stops the load at that point. Keys already applied stay
        /// applied, later ones go unread, and false is returned after a debug-level log.
        /// </summary>
        public static bool LoadSettings()
        {
            VMSettings config = new VMSettings();
            // Fetch is outside the try, so an exception from it propagates to the caller instead
            // of producing false.
            Hashtable settings = config.Fetch();
            try
            {
                if (settings != null)
                {
                    #region GETTINGHIPAA
                    if (settings["HIPAA"] != null)
                    {
                        // Convert.ToBoolean on text accepts "True" or "False" in any case; other
                        // text throws FormatException and ends the load.
                        AppEnvironment.HIPAA = Convert.ToBoolean(settings["HIPAA"]);

                    }
                     #endregion

                    #region GETTING_USERNAME
                     if (settings["USERNAME"] != null)
                     {
                         // Each name is written both to Common.Common.AppEnv and to
                         // AppEnvironment.User so code reading either sees the same value.
                         Common.Common.AppEnv.UserName = settings["USERNAME"].ToString();
                         AppEnvironment.User.Username = settings["USERNAME"].ToString();
                     }
                     #endregion

                    #region GETTING_COMPANYNAME
                     if (settings["COMPANYNAME"] != null)
                     {
                         Common.Common.AppEnv.CompanyName = settings["COMPANYNAME"].ToString();
                         AppEnvironment.User.CompanyName = settings["COMPANYNAME"].ToString(); //COMPANYNAME
                     }
                     #endregion

                    #region GETTING_FIRSTNAME
                     if (settings["FIRSTNAME"] != null)
                     {
                         Common.Common.AppEnv.FirstName = settings["FIRSTNAME"].ToString();
                         AppEnvironment.User.FirstName = settings["FIRSTNAME"].ToString();
                     }
                     #endregion

                    #region GETTING_LASTNAME
                     if (settings["LASTNAME"] != null)
                     {
                         Common.Common.AppEnv.LastName = settings["LASTNAME"].ToString();
                         AppEnvironment.User.LastName = settings["LASTNAME"].ToString();
                     }
                     #endregion
                    
                    #region GETTING_PASSWORD
                     if (settings["PASSWORD"] != null)
                     {
                         // Decrypted with the same key SaveUserResponse encrypts with; unlike the
                         // proxy password below, a decryption failure here is not caught locally
                         // and ends the load.
                         AppEnvironment.User.Password = Helper.Encryption.Decrypt(settings["PASSWORD"].ToString(), "<password-encryption-key>");
                     }
                     #endregion

                    #region GETTING_REMEMBER
                     // The upper-cased comparison matches "True", which is how a stored bool
                     // prints, as well as "TRUE"; any other non-null text leaves RememberPassword
                     // unchanged.
                     if (settings["REMEMBER"] != null && settings["REMEMBER"].ToString().ToUpper() == "TRUE")
                     {
                         AppEnvironment.User.RememberPassword = true;
                     }
                     else if (settings["REMEMBER"] != null && settings["REMEMBER"].ToString().ToUpper() == "FALSE")
                     {
                         AppEnvironment.User.RememberPassword = false;
                     }
                     // When REMEMBER was never stored, it is LoginRemember, not RememberPassword,
                     // that is set to true.
                     if (settings["REMEMBER"] == null)
                     {
                         AppEnvironment.User.LoginRemember = true;
                     }
                     #endregion

                    #region GETTING_DEVICE 
                     // A missing or empty DEVICE_ID gets a new GUID. It is written only when
                     // SaveUserResponse stores DEVICE_ID, so until then each load produces a
                     // different device id.
                     if (settings["DEVICE_ID"] != null && !String.IsNullOrEmpty(settings["DEVICE_ID"].ToString()))
                     {
                         AppEnvironment.Device = settings["DEVICE_ID"].ToString();
                     }
                     else
                     {
                         AppEnvironment.Device = Guid.NewGuid().ToString();
                     }
                     #endregion
                    
                    #region GETTING_RESTART_APP
                     // Only ever set to true here; a stored "False" or a missing key leaves
                     // ReStartApp as it was.
                     if (settings["RESTART_APP"] != null && settings["RESTART_APP"].ToString().ToUpper() == "TRUE")
                     {
                         AppEnvironment.ReStartApp = true;
                     }
                     #endregion

                    #region WHEN_FORMAT
                     if (settings["WHEN_FORMAT"] != null && settings["WHEN_FORMAT"].ToString() != null)
                     {
                         int format = 0;
                         // TryParse keeps a non-numeric value from ending the load and leaves
                         // WhenFormat at its prior value; a stored "2" sets WhenFormat to 2.
                         if (Int32.TryParse(settings["WHEN_FORMAT"].ToString(), out format))
                         {
                             AppEnvironment.WhenFormat = format;
                         }
                     }
                     #endregion
                    
                    #region GETTING_LOGLEVEL
                     if (settings["LOG_LEVEL"] != null && settings["LOG_LEVEL"].ToString() != null)
                     {
                         // The raw text is kept in LogLevelstr and mapped to a level with
                         // Logging.GetLogLevelText. If the text is empty, it is rebuilt from that
                         // level with GetLogLevelItem. UpdateLogLevel then applies the level to
                         // logging at once.
                         AppEnvironment.LogLevelstr = settings["LOG_LEVEL"].ToString();
                         AppEnvironment.LogLevel = Logging.GetLogLevelText(AppEnvironment.LogLevelstr);
                         if (string.IsNullOrEmpty(AppEnvironment.LogLevelstr))
                         {
                             AppEnvironment.LogLevelstr = Logging.GetLogLevelItem(AppEnvironment.LogLevel.ToString());
                         }

                         Logging.UpdateLogLevel(AppEnvironment.LogLevel);
                         
                     }
                     #endregion

                    #region GETTING_WEBSERVICE_URL
                     if (settings["WEBSERVICE_URL"] != null && settings["WEBSERVICE_URL"].ToString() != null)
                     {
                         // The URL goes to both AppSettings.APP_WEBSERVICE_URL and
                         // AppEnvironment.WebServicesURL; SaveUserResponse writes back only the
                         // latter.
                         AppSettings.APP_WEBSERVICE_URL = settings["WEBSERVICE_URL"].ToString();
                         AppEnvironment.WebServicesURL = settings["WEBSERVICE_URL"].ToString();
                     }
                     #endregion
                    
                    #region GETTING_LASTSYNCTIME
                     if (settings["LASTSYNCTIME"] != null && !String.IsNullOrEmpty(settings["LASTSYNCTIME"].ToString()))
                     {
                         // ParseExact requires exactly two-digit month, two-digit day, four-digit
                         // year and 24-hour time with seconds in the invariant culture; any other
                         // layout throws FormatException and ends the load.
                         AppEnvironment.User.LastSyncTime =  DateTime.ParseExact(settings["LASTSYNCTIME"].ToString(), "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                     }
                     #endregion

                    #region GETTING_LOGIN_HOURS
                     if (settings.Contains("LOGIN_HOURS") && !String.IsNullOrEmpty(settings["LOGIN_HOURS"].ToString()))
                     {
                         // Convert.ToInt32 on non-numeric text throws FormatException, which ends
                         // the load with false.
                         AppEnvironment.LoginHours =  Convert.ToInt32(settings["LOGIN_HOURS"]);
                     }
                     #endregion

                    #region GETTING_IS_CAMERA_ACCESS_ALLOWED
                     if (settings.Contains("IsCameraAccessAllowed") && !String.IsNullOrEmpty(settings["IsCameraAccessAllowed"].ToString()))
                     {
                         // The value is read as a number, then turned into a bool: "1" gives true,
                         // "0" gives false, and any non-zero number gives true. Text such as
                         // "true" fails Convert.ToInt16 and ends the load.
                         AppEnvironment.IsCameraAccessAllowed = Convert.ToBoolean(Convert.ToInt16(settings["IsCameraAccessAllowed"]));
                     }
                     #endregion

                    #region GETTING_APP_FOLDER_VISIBILITY
                     if (settings.Contains("IsHideAppFolder") && !String.IsNullOrEmpty(settings["IsHideAppFolder"].ToString()))
                     {
                         // Kept as an int flag, so a stored "1" gives 1; the Int16 step limits
                         // accepted values to -32768 through 32767.
                         AppEnvironment.User.IsAppFolderHidden = Convert.ToInt32(Convert.ToInt16(settings["IsHideAppFolder"]));
                     }
                     #endregion
                    
                    #region GETTING_COMPLETE_DETAILS
                     if (settings.Contains("COMPLETE_SYNC") && settings["COMPLETE_SYNC"] != null)
                     {
                         // The three completion flags are read independently, and SaveUserResponse
                         // writes all three back.
                         AppEnvironment.SyncOnComplete = Convert.ToBoolean(settings["COMPLETE_SYNC"]);
                     }
                     if (settings.Contains("COMPLETE_RECEIVE_COPY") && settings["COMPLETE_RECEIVE_COPY"] != null)
                     {
                         AppEnvironment.EmailMeOnComplete = Convert.ToBoolean(settings["COMPLETE_RECEIVE_COPY"]);
                     }
                     if (settings.Contains("COMPLETE_SHOW_PDF") && settings["COMPLETE_SHOW_PDF"] != null)
                     {
                         AppEnvironment.PDFOnComplete = Convert.ToBoolean(settings["COMPLETE_SHOW_PDF"]);
                     }
                     #endregion

                    #region GETTING_LOGO_IMAGE_ID
                     if (settings.Contains("LOGO_IMAGE_ID"))
                     {
                         // Only the key's presence is checked, so how a null or non-numeric value
                         // maps is left to Parser.GetInt.
                         AppEnvironment.User.LogoImageID = Parser.GetInt(settings["LOGO_IMAGE_ID"]);
                     }
                     #endregion
                    
                    #region GETTING_WORKFLOW_COMPLETE
                     if (settings.Contains("SHOW_WORKFLOW_HISTORY"))
                     {
                         // False is passed to Parser.GetBool as the fallback; both save methods
                         // write this key.
                         AppEnvironment.User.IsShowWorkflowHistoryEnable = Parser.GetBool(settings["SHOW_WORKFLOW_HISTORY"], false);
                     }
                     #endregion
                    
                    #region GETTING_AUTO_SAVED
                     if (settings["AUTO_SAVED"] != null && settings["AUTO_SAVED"].ToString() != null)
                     {
                         AppEnvironment.AutoSaved = settings["AUTO_SAVED"].ToString();
                     }
                     #endregion
                    
                    #region GETTING_IsProxyEnable
                     // Proxy details are read only when IsProxyEnable is stored. This matches
                     // SaveUserResponse, which writes the five proxy keys only while the proxy is
                     // enabled.
                     if (settings.Contains("IsProxyEnable") && settings["IsProxyEnable"] != null)
                     {
                         AppEnvironment.IsProxyEnabled = Convert.ToBoolean(settings["IsProxyEnable"]);
                         if (settings.Contains("ProxyUserName") && settings["ProxyUserName"] != null)
                         {
                             AppEnvironment.User.ProxyUserName = settings["ProxyUserName"].ToString();
                         }
                         if (settings.Contains("ProxyPassword") && settings["ProxyPassword"] != null)
                         {
                             // Saved encrypted with the PASSWORD key. A value that does not
                             // decrypt (empty, or saved in clear before) is taken as it stands.
                             try
                             {
                                 AppEnvironment.User.ProxyPasword = Helper.Encryption.Decrypt(settings["ProxyPassword"].ToString(), "<password-encryption-key>");
                             }
                             catch (Exception)
                             {
                                 AppEnvironment.User.ProxyPasword = settings["ProxyPassword"].ToString();
                             }
                         }
                         if (settings.Contains("ProxyURL") && settings["ProxyURL"] != null)
                         {
                             AppEnvironment.User.ProxyURL = settings["ProxyURL"].ToString();
                         }
                         if (settings.Contains("ProxyPort") && settings["ProxyPort"] != null)
                         {
                             AppEnvironment.User.ProxyPort = settings["ProxyPort"].ToString();
                         }
                     }
                     #endregion

                    #region GETTING_GALLERY_LOCATION
                     if (settings.Contains("GalleryLocation"))
                     {
                         // GalleryLocation is not written by either save method in this class, so
                         // it reaches the store through SetValue or UpdateConfiguration.
                         Common.Common.AppEnv.CurrentBrowsePathForImage = settings["GalleryLocation"].ToString();
                     }
                     #endregion

                    #region USERID
                     if (settings.Contains("USERID"))
                     {
                         // Both save methods write USERID, and it comes back as the value's string
                         // form.
                         AppEnvironment.User.ID = settings["USERID"].ToString();
                     }
                     #endregion
                    
                    #region GETTING_LAST_LOGIN
                     if (settings.Contains("LAST_LOGIN") && !String.IsNullOrEmpty(settings["LAST_LOGIN"].ToString()))
                     {
                         // When Parser.GetDateTime returns no value for this pattern, the current
                         // time is used instead of ending the load.
                         var lastLogin = Parser.GetDateTime(settings["LAST_LOGIN"].ToString(), "MM/dd/yyyy HH:mm:ss");
                         AppEnvironment.LastLogin =  lastLogin.HasValue ? lastLogin.Value : DateTime.Now;
                     }                                      
                     #endregion

                    #region ALLOW_ADMIN_EDIT
                     if (settings.Contains("ALLOW_ADMIN_EDIT"))
                     {
                         AppEnvironment.User.AllowAdminEdit = Parser.GetBool(settings["ALLOW_ADMIN_EDIT"], false);
                     }
                     #endregion

                }
            }
            catch (Exception ex)
            {
                Logging.LogMessage("AppConfiguration", "LoadSettings", ex.Message, LOG_LEVEL.DEBUG);
                return false;
            }
            // Also reached when Fetch returned null, so true means no exception occurred, not that
            // any settings were found.
            return true;
        }

        /// <summary>
        /// Writes the full local profile: connection, login, preferences and, when enabled, proxy
        /// details. The table is built before the try, so only a throw from VMSettings.Save becomes
        /// false with an error log.
        /// </summary>
        public static bool SaveUserResponse()
        {
            VMSettings config = new VMSettings();
            Hashtable credentials = new Hashtable();
            credentials.Add("WEBSERVICE_URL", AppEnvironment.WebServicesURL);
            credentials.Add("LOG_LEVEL", AppEnvironment.LogLevelstr);

            // DateTime.MinValue marks a login time that was never set, so LAST_LOGIN is omitted
            // rather than stored as that default.
            if (AppEnvironment.User.LastLogin != DateTime.MinValue)
            {
                credentials.Add("LAST_LOGIN", AppEnvironment.User.LastLogin);
            }

            credentials.Add("AUTO_SAVED", AppEnvironment.AutoSaved);
            credentials.Add("HIPAA", AppEnvironment.HIPAA);
            credentials.Add("USERNAME", AppEnvironment.User.Username);
            // An empty password adds no PASSWORD key. The value is trimmed before encryption, so
            // leading and trailing spaces do not survive a save and load.
            if (!string.IsNullOrEmpty(AppEnvironment.User.Password))
            {
                credentials.Add("PASSWORD", Helper.Encryption.Encrypt(AppEnvironment.User.Password.Trim(),"<password-encryption-key>"));
            }

            // Under HIPAA the remember flag is forced off, which changes the in-memory value too
            // and not only what is stored.
            if(AppEnvironment.HIPAA)
                AppEnvironment.User.RememberPassword=false;

            credentials.Add("REMEMBER", AppEnvironment.User.RememberPassword);
            credentials.Add("COMPANYNAME", AppEnvironment.User.CompanyName);
            credentials.Add("FIRSTNAME", AppEnvironment.User.FirstName);
            credentials.Add("LASTNAME", AppEnvironment.User.LastName);
            credentials.Add("PHONE", AppEnvironment.SignUp.PhoneNumber);
            credentials.Add("DISPATCH_ENABLED", AppEnvironment.Dispatch_Enabled);
            credentials.Add("PROMPT_FOR_REVIEW", AppEnvironment.Prompt_Review);
            credentials.Add("WORKFLOW_ENABLED", AppEnvironment.WorkFlowEnabled);
            credentials.Add("DEVICE_ID", AppEnvironment.Device);
            credentials.Add("COMPLETE_SHOW_PDF", AppEnvironment.PDFOnComplete);
            credentials.Add("COMPLETE_RECEIVE_COPY", AppEnvironment.EmailMeOnComplete);
            credentials.Add("COMPLETE_SYNC", AppEnvironment.SyncOnComplete);
            credentials.Add("USERID", AppEnvironment.User.ID);
            credentials.Add("LOGO_IMAGE_ID", AppEnvironment.User.LogoImageID);
            credentials.Add("SHOW_WORKFLOW_HISTORY", AppEnvironment.User.IsShowWorkflowHistoryEnable);

            // While the proxy is off, none of the proxy keys is added, so LoadSettings skips the
            // whole proxy section.
            if (AppEnvironment.IsProxyEnabled)
            {
                credentials.Add("IsProxyEnable", AppEnvironment.IsProxyEnabled);
                credentials.Add("ProxyUserName", AppEnvironment.User.ProxyUserName);
                // Encrypted as the PASSWORD is; an empty one is kept empty.
                credentials.Add("ProxyPassword", string.IsNullOrEmpty(AppEnvironment.User.ProxyPasword) ? AppEnvironment.User.ProxyPasword : Helper.Encryption.Encrypt(AppEnvironment.User.ProxyPasword, "<password-encryption-key>"));
                credentials.Add("ProxyURL", AppEnvironment.User.ProxyURL);
                credentials.Add("ProxyPort", AppEnvironment.User.ProxyPort);


            }
            try
            {
                config.Save(credentials);
                return true;
            }
            catch (Exception ex)
            {
                Logging.LogMessage("AppConfiguration", "SaveUserResponse", ex.Message, LOG_LEVEL.ERROR);
                return false;
            }
        }

        /// <summary>
        /// Hands removal of the stored settings to VMSettings.Delete; this method itself does not
        /// reset any AppEnvironment value.
        /// </summary>
        public static void ClearSettings()
        {
            VMSettings.Delete();
        }

        /// <summary>
        /// Passes the table straight to VMSettings.UpdateConfiguration; its keys must use the names
        /// LoadSettings reads in order to take effect on the next load.
        /// </summary>
        public static void UpdateConfiguration(Hashtable values)
        {            
            VMSettings.UpdateConfiguration(values);
        }

        /// <summary>
        /// Writes one key through a new VMSettings. The value is text, so flags later read by
        /// LoadSettings need text such as "True" or "False".
        /// </summary>
        public static void SetValue(string key, string value)
        {
            var config = new VMSettings();
            config.Update(key, value);
        }

        /// <summary>
        /// Returns the stored text for key, or an empty string when the fetched table lacks it, so
        /// to callers a missing key looks the same as a stored empty value.
        /// </summary>
        public static string GetValue(string key)
        {
            VMSettings config = new VMSettings();
            var settings = config.Fetch(key);
            if (settings.Contains(key))
            {
                return settings[key].ToString();
            }
            else
                return string.Empty;

        }

        /// <summary>
        /// These are public static fields, not constants, so any code can reassign them;
        /// KEY_FIRSTNAME supplies the key used in SaveServerResponse.
        /// </summary>
        public static string KEY_SSO = "SSO";
        public static string KEY_FIRSTNAME = "FIRSTNAME";

    }

    /// <summary>
    /// Holds shared string constants; with no access modifier the class is internal to its
    /// assembly.
    /// </summary>
    class AppConstants
    {
        public const string DEFAULT_LOG_STRING = "Information";
        public const string SHOW_VALIDATION_ERROR = "ShowValidationError";
        public const string HIDE_VALIDATION_ERROR = "HideValidationError";        
        public const string CANVAS_DOWNLOAD_LINK = "https://download.example/m";

    }
}
