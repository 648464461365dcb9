using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.IO;

namespace Canvas.Views
{
    /// <summary>
    /// Interaction logic for wndImageViewer.xaml
    /// </summary>
    public partial class wndImageViewer : Window
    {
        string path;
        Window backgroundWindow = null;

        public wndImageViewer(string path)
        {
            InitializeComponent();
            this.path = path;
            // OnLoad reads the whole file now and IgnoreImageCache skips any cached copy, so the
            // file is not held open and can be deleted on close. A file that cannot be read throws
            // here, before the background window is shown.
            imgView.Source = BitmapFrame.Create(new Uri(path), BitmapCreateOptions.IgnoreImageCache, BitmapCacheOption.OnLoad);

            // The grayed background window is shown for the lifetime of this viewer and closed
            // with it.
            backgroundWindow = Helper.GetGrayedWindowForBackground();
            backgroundWindow.Show();
            Topmost = true;

            this.Closing += new System.ComponentModel.CancelEventHandler(wndImageViewer_Closing);
        }

        void wndImageViewer_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The image file at path is deleted when the viewer closes, so callers must pass a
            // copy they no longer need.
            if(File.Exists(path))
                File.Delete(path);
            if (backgroundWindow != null)
                backgroundWindow.Close();
        }
    }// end class
}// end namespace
