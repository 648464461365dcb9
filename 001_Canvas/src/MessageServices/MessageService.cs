using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Canvas.MessageServices
{
    /// <summary>
    /// The buttons a message box shows. Several names stand for the same set of buttons.
    /// </summary>
    public enum ExMsgStyling
    {
        /// <summary>
        /// One OK button.
        /// </summary>
        Default,
        OK = Default,
        BtnOk = Default,
        MB_OK = Default,
        OKOnly = Default,

        /// <summary>
        /// A Yes and a No button; the captions may be replaced, e.g. "Delete" and "Cancel".
        /// </summary>
        YES_NO,
        BtnYesNo = YES_NO,
        Style1 = YES_NO,
        ExMsgBtnsCloseAndController = YES_NO,

        /// <summary>
        /// An OK and a Cancel button.
        /// </summary>
        AddCancel,

        /// <summary>
        /// No button; the box is closed from its title bar.
        /// </summary>
        NoButtons
    }

    /// <summary>
    /// The width of a message box in pixels.
    /// </summary>
    public enum MessageBoxSize
    {
        Mini = 300,
        Small = 360,
        SIZE_SMALL = Small,
        EXECUTION = Small,
        Medium = 440,
        Large = 560
    }

    /// <summary>
    /// Shows modal message boxes with a title, a text and a set of buttons.
    /// </summary>
    public class MessageService
    {
        /// <summary>
        /// Shows a message and waits until it is closed. The first button answers OK or Yes, the
        /// second No or Cancel; closing the box without a button answers None.
        /// </summary>
        /// <param name="title">Title of the box.</param>
        /// <param name="message">Text of the box.</param>
        /// <param name="style">Buttons to show.</param>
        /// <param name="buttonCaptions">Captions replacing the default ones, in button order.</param>
        /// <param name="size">Width of the box.</param>
        /// <param name="owner">Window the box is centred on; the main window when null.</param>
        public static MessageBoxResult ShowMessage(string title, string message, ExMsgStyling style = ExMsgStyling.Default,
            List<string> buttonCaptions = null, MessageBoxSize size = MessageBoxSize.Medium, Window owner = null)
        {
            Application app = Application.Current;
            // Sync and background workers call this too; the box is always shown on the UI thread.
            if (app != null && !app.Dispatcher.CheckAccess())
            {
                return (MessageBoxResult)app.Dispatcher.Invoke(new Func<MessageBoxResult>(
                    () => ShowMessage(title, message, style, buttonCaptions, size, owner)));
            }

            MessageBoxResult result = MessageBoxResult.None;
            Window window = new Window
            {
                Title = title,
                Width = (double)size,
                SizeToContent = SizeToContent.Height,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            if (owner == null && app != null)
            {
                owner = app.MainWindow;
            }
            if (owner != null && owner.IsVisible)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            StackPanel panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 12) });
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            MessageBoxResult[] results = GetResults(style);
            for (int i = 0; i < results.Length; i++)
            {
                MessageBoxResult buttonResult = results[i];
                Button button = new Button
                {
                    Content = buttonCaptions != null && i < buttonCaptions.Count ? buttonCaptions[i] : buttonResult.ToString(),
                    MinWidth = 80,
                    Margin = new Thickness(8, 0, 0, 0),
                    IsDefault = i == 0,
                    IsCancel = i == results.Length - 1
                };
                button.Click += (sender, e) => { result = buttonResult; window.Close(); };
                buttons.Children.Add(button);
            }
            panel.Children.Add(buttons);
            window.Content = panel;
            window.ShowDialog();
            return result;
        }

        /// <summary>
        /// The answer of each button of a style, in button order.
        /// </summary>
        private static MessageBoxResult[] GetResults(ExMsgStyling style)
        {
            switch (style)
            {
                case ExMsgStyling.YES_NO:
                    return new[] { MessageBoxResult.Yes, MessageBoxResult.No };
                case ExMsgStyling.AddCancel:
                    return new[] { MessageBoxResult.OK, MessageBoxResult.Cancel };
                case ExMsgStyling.NoButtons:
                    return new MessageBoxResult[0];
                default:
                    return new[] { MessageBoxResult.OK };
            }
        }
    }
}
