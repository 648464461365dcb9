/*
 * Shows a breadcrumb trail bound to a list of BreadCrumbModel items and turns clicks on its
 * entries into navigation in the main window's app list. CreateBreadCrumbFromList stores and binds
 * the list, and the two click handlers later read that stored list and the clicked entry. An entry
 * with ID 0 leads back to the main window, and any other entry that is not the last refreshes the
 * folder view. Before navigating, the view held in ParentView is usually collapsed and cleared.
 */
using Canvas.CommonLibrary;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Canvas.UserControls
{
    /// <summary>
    /// Interaction logic for ucBreadcrumb.xaml
    /// </summary>
    public partial class ucBreadcrumb : UserControl
    {
        private List<BreadCrumbModel> listOfBreadCrumbs;
        /// <summary>
        /// The view currently shown under the breadcrumb. The handlers cast it to UserControl to
        /// collapse it and then null it, so it has to be set again for each new view.
        /// </summary>
        public object ParentView { get; set; }
        public ucBreadcrumb()
        {
            InitializeComponent();
        }

       

        public void CreateNewItem(BreadCrumbModel model)
        {
           
        }

        public List<BreadCrumbModel> GetBreadCrumbList()
        {
            return listOfBreadCrumbs;
        }

        /// <summary>
        /// Stores the caller's list object itself, so the handlers see whatever that list holds at
        /// click time. DataContext and ItemsSource both point at it.
        /// </summary>
        public void CreateBreadCrumbFromList(List<BreadCrumbModel> items)
        {
            listOfBreadCrumbs = items;
            lstBreadCrumb.DataContext = listOfBreadCrumbs;
            lstBreadCrumb.ItemsSource = listOfBreadCrumbs;
        }

        private void Hyperlink_Click_1(object sender, RoutedEventArgs e)
        {
            // With one crumb or none there is no earlier level to go back to, so the click does
            // nothing.
            if (listOfBreadCrumbs != null && listOfBreadCrumbs.Count > 1)
            {
                BreadCrumbModel clickedCrumb = ((sender as System.Windows.Documents.Hyperlink).DataContext as BreadCrumbModel);
                // A click on the last crumb, the current location, is only marked handled.
                if (!clickedCrumb.IsLastItem)
                {
                    if (clickedCrumb != null && clickedCrumb.ID == 0)
                    {
                        if (ParentView != null)
                        {
                            // An app list view stays visible because BackToMainWindow is then
                            // called on the main window's app list.
                            if (!ParentView.GetType().Equals(typeof(ucAppList)))
                            {
                                ((UserControl)ParentView).Visibility = Visibility.Collapsed;
                                ParentView = null;
                            }
                        }
                        AppEnvironment.GetMainWindow.txtSearch.Focus();
                        AppEnvironment.GetMainWindow.ucAppList.BackToMainWindow();
                    }
                    else
                    {
                        if (ParentView != null)
                        {
                            ((UserControl)ParentView).Visibility = Visibility.Collapsed;
                            ParentView = null;
                        }
                        AppEnvironment.GetMainWindow.ucAppList.RefreshFolderView();
                    }
                }
                else
                    e.Handled = true;
            }
        }

        private void ItemClicked(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only clicks that land on a text Run count as crumb clicks. Clicks elsewhere in the
            // item are marked handled and ignored.
            if (e.OriginalSource.GetType() == typeof(System.Windows.Documents.Run))
            {
                if (listOfBreadCrumbs != null && listOfBreadCrumbs.Count > 1)
                {
                    BreadCrumbModel clickedCrumb = ((sender as FrameworkElement).DataContext as BreadCrumbModel);
                    if (!clickedCrumb.IsLastItem)
                    {
                        // Branches the same way as the hyperlink handler, but here ParentView is
                        // collapsed whatever its type and the search box is not focused.
                        if (clickedCrumb != null && clickedCrumb.ID == 0)
                        {
                            if (ParentView != null)
                                ((UserControl)ParentView).Visibility = Visibility.Collapsed;
                            AppEnvironment.GetMainWindow.ucAppList.BackToMainWindow();
                            ParentView = null;
                            return;
                        }
                        else
                        {
                            if (ParentView != null)
                                ((UserControl)ParentView).Visibility = Visibility.Collapsed;
                            ParentView = null;
                            AppEnvironment.GetMainWindow.ucAppList.RefreshFolderView();
                            return;
                        }
                    }
                    else
                    {
                        e.Handled = true;
                        return;
                    }
                }
            }
            else
            {
                e.Handled = true;
            }
        }
    }
}
