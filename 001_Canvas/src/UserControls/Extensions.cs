/*
 * Scrolls an ItemsControl so that the container at a given item index comes into view;
 * ucSynchronizeProgress calls it for the row of the request being sent.
 */
using System.Windows;
using System.Windows.Controls;
using System.CodeDom.Compiler;
using System.Windows.Controls.Primitives;

using System.Windows.Threading;
using Canvas.CommonLibrary;
using Canvas.Common.Model;
using Canvas.Common.Enumeration;

using Canvas.ViewModel;
using Canvas.BusinessLayer.Model;
using Canvas.MessageServices;
using System.Xml.Serialization;
using Canvas.BusinessLayer.Services;
using Canvas.Common;

namespace Canvas.UserControls
{
    public static class Extensions
    {
        public static void ScrollIntoView(this ItemsControl control, int itemIndex)
        {
            var element = control.ItemContainerGenerator.ContainerFromIndex(itemIndex) as FrameworkElement;

            // When no container has been generated yet, such as a virtualized row, nothing
            // scrolls.
            if (element != null)
                element.BringIntoView();
        }
    }
}
