/*
 * Lets queued WPF dispatcher work run partway through an operation.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Canvas.Common;
using Canvas.Common.Enumeration;
using Canvas.CommonLibrary;
using static Canvas.CommonLibrary.AppFunctions;
using Canvas.UserControls;

namespace Canvas.Extensions
{
    public static class BackGroundWorker
    {
        public static void DoEvents()
        {
            // The empty Background-priority delegate returns only after pending higher-priority
            // items, such as rendering, have run.
            Application.Current.Dispatcher.Invoke(
                DispatcherPriority.Background,new Action(delegate { }));
        }

    }
}
