/*
 * Displays a PDF by pointing the wbPDFViewer control at a URL; the URL constructor stores the
 * address and waits for the Loaded event to navigate.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Canvas.Views
{
    /// <summary>
    /// Interaction logic for PDFViewerWindow.xaml
    /// </summary>
    public partial class PDFViewerWindow : Window
    {
        private string pdfUrl = "";

        public PDFViewerWindow()
        {
            InitializeComponent();
        }

        public PDFViewerWindow(string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                InitializeComponent();

                pdfUrl = url;
                this.Loaded += new RoutedEventHandler(PDFViewerWindow_Loaded);
            }
        }

        void PDFViewerWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // pdfUrl must be an absolute URI string, because new Uri throws on a relative or
            // malformed one.
            wbPDFViewer.Source = new Uri(pdfUrl);
        }


    }
}
