/*
 * Captures a handwritten signature on an ink canvas and stores it in the response as a base64 PNG
 * string. Each finished stroke renders the whole canvas, including any saved image painted as its
 * background, and writes that PNG through WriteValue. Clear removes the strokes, writes an empty
 * value and refreshes, which returns the background to white. RefreshControl paints the stored
 * image behind the canvas only while it holds no strokes, so new strokes are drawn over the
 * earlier signature.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Canvas.BusinessLayer.Model;

namespace Canvas.FieldFactory.Implementation
{
    /// <summary>
    /// A signature entry drawn with mouse, pen or finger on an InkCanvas; the value is the drawing
    /// as a base64 PNG, shown again behind the canvas. Clear empties it.
    /// </summary>
    public class SignatureField : CanvasFieldBase
    {
        private readonly InkCanvas ink = new InkCanvas { Height = 150, Background = Brushes.White };

        public SignatureField(VMEntry entry, ResponseDataViewModel response, bool isEditable)
            : base(entry, response, isEditable)
        {
            // The PNG includes the background image, so a new stroke adds to the saved signature
            // instead of replacing it.
            ink.StrokeCollected += (s, e) => WriteValue(ToPng());
            Button clear = new Button { Content = "Clear", HorizontalAlignment = HorizontalAlignment.Left };
            clear.Click += (s, e) =>
            {
                ink.Strokes.Clear();
                WriteValue(string.Empty);
                RefreshControl();
            };
            clear.IsEnabled = IsEditable;
            StackPanel view = new StackPanel();
            ContentControl host = new ContentControl { Content = new Border { BorderBrush = Brushes.Gray, BorderThickness = new Thickness(1), Child = ink } };
            view.Children.Add(host);
            view.Children.Add(clear);
            SetFieldControl(host, view);
            RefreshControl();
        }

        /// <summary>
        /// The canvas (saved signature and new strokes) as a base64 PNG.
        /// </summary>
        private string ToPng()
        {
            // Before the canvas is laid out its actual size can be 0, so each side is kept at
            // least 1 pixel for the bitmap.
            Size size = new Size(Math.Max(1, ink.ActualWidth), Math.Max(1, ink.ActualHeight));
            ink.Measure(size);
            ink.Arrange(new Rect(size));
            // At 96 DPI one pixel matches one device-independent unit, so a 300 by 150 canvas
            // gives a 300 by 150 PNG.
            RenderTargetBitmap bitmap = new RenderTargetBitmap((int)size.Width, (int)size.Height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(ink);
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (MemoryStream stream = new MemoryStream())
            {
                encoder.Save(stream);
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        public override void RefreshControl()
        {
            // With strokes present the stored image is not read again and the current background
            // is left as it is.
            BitmapImage saved = ResponseData != null && !string.IsNullOrEmpty(ResponseData.RespDataValue) && ink.Strokes.Count == 0
                ? FileField.ToImage(ResponseData.RespDataValue) : null;
            if (saved != null)
                ink.Background = new ImageBrush(saved) { Stretch = Stretch.None, AlignmentX = AlignmentX.Left, AlignmentY = AlignmentY.Top };
            else if (ink.Strokes.Count == 0)
                ink.Background = Brushes.White;
        }
    }
}
