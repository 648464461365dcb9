/*
 * Switches the application-wide cursor to the wait cursor and back; setting it to null lets each
 * element show its own cursor again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Canvas.CommonLibrary
{
    public class AppUtils
    {

        public static void SpinCursor(bool Spin)
        {
            if (Spin)
            {
                Mouse.OverrideCursor = Cursors.Wait;

            }
            else
            {
                Mouse.OverrideCursor = null;
            }

        }


    }
}
