using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Canvas.BusinessLayer.Model;
using Canvas.Common;
using Canvas.Common.Enumeration;
using Canvas.CommonLibrary;
using Canvas.Services;
using Canvas.Views;
using CanvasDAL;
using CanvasDAL.DataBase;
using static Canvas.Common.ApplicationEnums;

namespace Canvas
{
    /// <summary>
    /// Helpers shared by the client screens: login and local data, settings, images, links and
    /// the PDF of a submission.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Layout of the date-times kept in the settings; AppConfiguration.LoadSettings reads them in it.
        /// </summary>
        private const string SETTING_DATE_FORMAT = "MM/dd/yyyy HH:mm:ss";

        /// <summary>
        /// The PDF fetched last by ShowPDFSubmissions; empty when that fetch failed.
        /// </summary>
        private static string _pdfFilePath = string.Empty;

        /// <summary>
        /// Symmetric encryption of short texts such as the saved password. The text is encrypted
        /// with AES under a key derived from the given key string and a random salt; salt and IV
        /// travel in front of the cipher text, so the same key string decrypts it at any later start.
        /// </summary>
        public static class Encryption
        {
            private const int SALT_SIZE = 16;
            private const int ITERATIONS = 10000;

            public static string Encrypt(string text, string key)
            {
                byte[] salt = new byte[SALT_SIZE];
                using (RandomNumberGenerator random = RandomNumberGenerator.Create())
                {
                    random.GetBytes(salt);
                }
                using (Aes aes = CreateAes(key, salt))
                using (MemoryStream output = new MemoryStream())
                {
                    aes.GenerateIV();
                    output.Write(salt, 0, salt.Length);
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (CryptoStream crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        byte[] plain = Encoding.UTF8.GetBytes(text);
                        crypto.Write(plain, 0, plain.Length);
                    }
                    return Convert.ToBase64String(output.ToArray());
                }
            }

            public static string Decrypt(string cipherText, string key)
            {
                byte[] data = Convert.FromBase64String(cipherText);
                byte[] salt = data.Take(SALT_SIZE).ToArray();
                using (Aes aes = CreateAes(key, salt))
                {
                    int offset = SALT_SIZE + aes.BlockSize / 8;
                    aes.IV = data.Skip(SALT_SIZE).Take(aes.BlockSize / 8).ToArray();
                    using (ICryptoTransform decryptor = aes.CreateDecryptor())
                    {
                        byte[] plain = decryptor.TransformFinalBlock(data, offset, data.Length - offset);
                        return Encoding.UTF8.GetString(plain);
                    }
                }
            }

            private static Aes CreateAes(string key, byte[] salt)
            {
                Aes aes = Aes.Create();
                using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(key, salt, ITERATIONS))
                {
                    aes.Key = derive.GetBytes(32);
                }
                return aes;
            }
        }

        #region Login and local data

        /// <summary>
        /// The login rule of the login screen: a valid e-mail address and a password of at least
        /// six characters.
        /// </summary>
        public static bool IsUserLoginValid(string email, string password)
        {
            return Validations.EmailAddressCheck(email) && password != null && password.Length > 5;
        }

        /// <summary>
        /// Removes the local data: every table but Settings, and the files the client keeps in the
        /// user directory (sync requests and results, temporary sync file and images, PDFs).
        /// </summary>
        public static void ClearData()
        {
            DBHelper.ClearDatabase();
            foreach (string directory in new[] { AppEnvironment.RequestsDirectory, AppEnvironment.ResultsDirectory, AppEnvironment.TemporaryImageFile })
            {
                if (Directory.Exists(directory))
                {
                    Directory.Delete(directory, true);
                }
            }
            if (File.Exists(AppEnvironment.TemporaryFile))
            {
                File.Delete(AppEnvironment.TemporaryFile);
            }
            if (Directory.Exists(AppEnvironment.UserDirectory))
            {
                foreach (string pdf in Directory.GetFiles(AppEnvironment.UserDirectory, "*.pdf"))
                {
                    File.Delete(pdf);
                }
            }
        }

        /// <summary>
        /// Whether a submission of the history is being edited (not used as the start of a new one).
        /// </summary>
        public static bool IsEditSubmission()
        {
            return AppEnvironment.SubmissionType == SubmissionTypes.Edit;
        }

        /// <summary>
        /// Whether an admin edits a submission of another user (opened in All Users mode).
        /// </summary>
        public static bool IsAdminEdit()
        {
            return IsEditSubmission() && AppEnvironment.IsAdminEditSubmission;
        }

        /// <summary>
        /// Whether the app list holds any folder.
        /// </summary>
        public static bool IsFoldersConfigured()
        {
            return AppEnvironment.AllForms != null && AppEnvironment.AllForms.Values.Any(x => x.ItemType == ItemType.FOLDER);
        }

        /// <summary>
        /// Lists the dispatched submissions that have not been reported to the server yet in
        /// AppEnvironment.SubmissionsReceived, which the sync screen shows once it has finished.
        /// </summary>
        public static void CheckNewForDispatches()
        {
            DataTable dispatches = TblResponse.Fetch(RESPONSE_STATUS.DISPATCH);
            if (dispatches.Rows.Count > 0)
            {
                StringBuilder received = new StringBuilder();
                received.AppendLine("The following submissions have been received:").AppendLine();
                foreach (DataRow row in dispatches.Rows)
                {
                    received.AppendLine(Convert.ToString(row["ResponseName"])).AppendLine();
                }
                AppEnvironment.SubmissionsReceived = received;
            }
        }

        #endregion

        #region Settings

        /// <summary>
        /// A settings table with one key, as VMSettings.Save takes it.
        /// </summary>
        public static Hashtable GetSettingHash(string key, object value)
        {
            Hashtable setting = new Hashtable();
            setting.Add(key, value);
            return setting;
        }

        /// <summary>
        /// Keeps the time of the last sync in memory and in the settings (LASTSYNCTIME).
        /// </summary>
        public static void UpdateLastSyncTime(DateTime syncTime)
        {
            AppEnvironment.User.LastSyncTime = syncTime;
            new VMSettings().Save(GetSettingHash("LASTSYNCTIME", syncTime.ToString(SETTING_DATE_FORMAT, CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// The current time as the LAST_LOGIN setting keeps it.
        /// </summary>
        public static string GetLastLoginTime()
        {
            return DateTime.Now.ToString(SETTING_DATE_FORMAT, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Forgets the proxy: its stored settings and the user's proxy details.
        /// </summary>
        public static void RemoveProxyDetails()
        {
            foreach (string key in new[] { "IsProxyEnable", "ProxyUserName", "ProxyPassword", "ProxyURL", "ProxyPort" })
            {
                TblSettings.DeletebyID(key);
            }
            AppEnvironment.User.ProxyUserName = string.Empty;
            AppEnvironment.User.ProxyPasword = string.Empty;
            AppEnvironment.User.ProxyURL = string.Empty;
            AppEnvironment.User.ProxyPort = string.Empty;
        }

        /// <summary>
        /// The line the sync screen shows for a request.
        /// </summary>
        public static string GetRequestHeading(REQUEST_TYPE requestType)
        {
            switch (requestType)
            {
                case REQUEST_TYPE.VERIFY_USERID: return "Verifying user";
                case REQUEST_TYPE.VERIFY_SSO: return "Verifying single sign on";
                case REQUEST_TYPE.GET_FORM_LIST: return "Downloading apps";
                case REQUEST_TYPE.GET_SINGLE_FORM: return "Downloading app";
                case REQUEST_TYPE.DOWNLOAD_IMAGE:
                case REQUEST_TYPE.DOWNLOAD_TEMP_IMAGE: return "Downloading images";
                case REQUEST_TYPE.GET_DISPATCH_ITEM: return "Downloading dispatches";
                case REQUEST_TYPE.GET_WORK_FLOW:
                case REQUEST_TYPE.WORKFLOW_ITEMS: return "Downloading workflows";
                case REQUEST_TYPE.DOWNLOAD_REF_LIST:
                case REQUEST_TYPE.DOWNLOAD_REF_LIST_COL: return "Downloading lists";
                case REQUEST_TYPE.UPLOAD_RESPONSE:
                case REQUEST_TYPE.EDIT_UPLOAD_RESPONSE: return "Uploading submissions";
                case REQUEST_TYPE.UPLOAD_CONTENT: return "Uploading images";
                case REQUEST_TYPE.UPDATE_DISPATCH_STATUS: return "Updating dispatches";
                case REQUEST_TYPE.REQUEST_CONTACT_SUPPORT: return "Sending files";
                default:
                    // e.g. SUBMISSION_HISTORY gives "Submission history".
                    string heading = requestType.ToString().Replace('_', ' ').ToLowerInvariant();
                    return char.ToUpperInvariant(heading[0]) + heading.Substring(1);
            }
        }

        #endregion

        #region Images

        /// <summary>
        /// The image of a form (or folder), or null when it has none.
        /// </summary>
        public static ImageSource GetAppImage(long formID)
        {
            DataTable form = TblForm.Fetch(formID);
            return form.Rows.Count == 0 ? null : GetImageSource(Convert.ToInt64(form.Rows[0]["ImageID"]));
        }

        /// <summary>
        /// An image of the Images table, or null when it is not stored or cannot be read.
        /// </summary>
        public static ImageSource GetImageSource(long imageID)
        {
            DataTable image = TblImages.Fetch(imageID);
            if (image.Rows.Count == 0 || string.IsNullOrEmpty(Convert.ToString(image.Rows[0]["ImageString"])))
            {
                return null;
            }
            try
            {
                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.StreamSource = new MemoryStream(Convert.FromBase64String(image.Rows[0]["ImageString"].ToString()));
                bitmap.EndInit();
                // Frozen, so the image can be built by a worker and shown by the UI thread.
                bitmap.Freeze();
                return bitmap;
            }
            catch (Exception ex)
            {
                Logging.LogMessage("Helper", "GetImageSource", ex.Message, LOG_LEVEL.ERROR);
                return null;
            }
        }

        public static string GetSuccessImage()
        {
            return "pack://application:,,,/Canvas;component/Images/sync-success.png";
        }

        public static string GetFailedImage()
        {
            return "pack://application:,,,/Canvas;component/Images/sync-failed.png";
        }

        public static string GetLoaderImage()
        {
            return "pack://application:,,,/Canvas;component/Images/sync-loader.png";
        }

        public static string GetCloudAnimation()
        {
            return "pack://application:,,,/Canvas;component/Images/sync-cloud.png";
        }

        /// <summary>
        /// A brush of a colour written as "#RRGGBB" or "#AARRGGBB".
        /// </summary>
        public static SolidColorBrush GetBrushColorByHexCode(string hexCode)
        {
            return new SolidColorBrush((Color)ColorConverter.ConvertFromString(hexCode));
        }

        /// <summary>
        /// A borderless, half transparent dark window over the main window, shown behind a popup.
        /// </summary>
        public static Window GetGrayedWindowForBackground()
        {
            Window window = new Window
            {
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                Background = new SolidColorBrush(Color.FromArgb(128, 0, 0, 0)),
                ShowInTaskbar = false,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.Manual,
                WindowState = WindowState.Maximized
            };
            Window mainWindow = Application.Current == null ? null : Application.Current.MainWindow;
            if (mainWindow != null && mainWindow.IsVisible)
            {
                window.Owner = mainWindow;
                window.WindowState = mainWindow.WindowState;
                window.Left = mainWindow.Left;
                window.Top = mainWindow.Top;
                window.Width = mainWindow.ActualWidth;
                window.Height = mainWindow.ActualHeight;
            }
            return window;
        }

        #endregion

        #region Links and copies

        /// <summary>
        /// Opens an address in the default browser.
        /// </summary>
        public static void OpenWebLink(string url)
        {
            Process.Start(url);
        }

        /// <summary>
        /// A list of copies of the items, so changing an item of one list leaves the other as it is.
        /// </summary>
        public static ObservableCollection<T> DeepCopy<T>(ObservableCollection<T> source) where T : class
        {
            MethodInfo clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
            return new ObservableCollection<T>(source.Select(item => (T)clone.Invoke(item, null)));
        }

        #endregion

        #region PDF

        /// <summary>
        /// Fetches the PDF of the submission AppEnvironment.SubmissionGUID from the sync service
        /// into the user directory. Runs on a worker; OpenPdf shows the file afterwards.
        /// </summary>
        public static void ShowPDFSubmissions()
        {
            _pdfFilePath = string.Empty;
            string guid = AppEnvironment.SubmissionGUID;
            string url = "https://" + AppEnvironment.WebServicesURL + "/sync/pdf?email=" + HttpUtility.UrlEncode(AppEnvironment.User.CurrentUser)
                + "&guid=" + HttpUtility.UrlEncode(guid);
            string path = Path.Combine(AppEnvironment.UserDirectory, guid + ".pdf");
            try
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                if (AppEnvironment.IsProxyEnabled)
                {
                    WebService.ApplyProxySettingToRequest(request);
                }
                request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(
                    Encoding.UTF8.GetBytes(AppEnvironment.User.CurrentUser + ":" + AppEnvironment.User.CurrentPassword));
                using (WebResponse response = request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                using (FileStream file = File.Create(path))
                {
                    stream.CopyTo(file);
                }
                _pdfFilePath = path;
            }
            catch (Exception ex)
            {
                Logging.LogMessage("Helper", "ShowPDFSubmissions", string.Format("PDF of {0} not fetched: {1}", guid, ex.Message), LOG_LEVEL.ERROR);
            }
        }

        /// <summary>
        /// Shows the PDF fetched by ShowPDFSubmissions, or tells that it could not be fetched.
        /// </summary>
        public static void OpenPdf()
        {
            if (string.IsNullOrEmpty(_pdfFilePath) || !File.Exists(_pdfFilePath))
            {
                MessageServices.MessageService.ShowMessage("PDF Unavailable", "The PDF of this submission could not be downloaded. Please try again later.");
                return;
            }
            PDFViewerWindow pdfViewer = new PDFViewerWindow(new Uri(_pdfFilePath).AbsoluteUri);
            pdfViewer.Owner = Application.Current.MainWindow;
            pdfViewer.Show();
        }

        #endregion
    }
}
