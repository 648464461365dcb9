using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using Canvas.Common;
using Canvas.Common.Common;
using Canvas.CommonLibrary;
using CanvasDAL.DataBase;

namespace Canvas
{
    /// <summary>
    /// Interaction logic for App.xaml. Prepares the user directory, the database and the stored
    /// settings, in that order, and then opens the main window.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Every path of the client is built on the user directory, so it is set first.
            AppEnvironment.UserDirectory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + AppSettings.APP_FOLDER_NAME;
            Directory.CreateDirectory(AppEnvironment.UserDirectory);
            AppEnv.DBFilePath = AppEnvironment.UserDirectory + @"\Canvas.db";
            Logging.LogDirectory = AppEnvironment.LogDirectory;

            // Creates the tables of a new database, then brings it up to date.
            DBHelper.UpdateDatabase();
            AppConfiguration.LoadSettings();

            AppEnvironment.AppDefaultIconSource = (ImageSource)Resources["AppDefaultIcon"];
            AppEnvironment.FolderDefaultIconSource = (ImageSource)Resources["FolderDefaultIcon"];

            MainWindow = new CanvasWindow();
            MainWindow.Show();
        }
    }
}
