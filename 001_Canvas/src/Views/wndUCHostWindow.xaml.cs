using System.Windows;

namespace Canvas.Views
{
    /// <summary>
    /// A modal window that hosts a user control placed in its grdMain by the caller, such as the
    /// filter controls of the submission and workflow histories.
    /// </summary>
    public partial class wndUCHostWindow : Window
    {
        public wndUCHostWindow()
        {
            InitializeComponent();
        }
    }
}
