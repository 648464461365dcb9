using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace AdornedControl
{
    /// <summary>
    /// A content control that lays an overlay (a dimmed layer with a "Please wait..." text) over its
    /// content while IsAdornerVisible is true. The overlay sits in
    /// the adorner layer, so it covers the content and takes its mouse input.
    /// </summary>
    public class AdornedControl : ContentControl
    {
        public static readonly DependencyProperty IsAdornerVisibleProperty =
            DependencyProperty.Register("IsAdornerVisible", typeof(bool), typeof(AdornedControl),
                new FrameworkPropertyMetadata(false, IsAdornerVisible_PropertyChanged));

        private OverlayAdorner adorner;

        public AdornedControl()
        {
            this.Loaded += (s, e) => UpdateAdorner();
            this.Unloaded += (s, e) => RemoveAdorner();
        }

        /// <summary>
        /// True while the overlay shows over the content.
        /// </summary>
        public bool IsAdornerVisible
        {
            get { return (bool)GetValue(IsAdornerVisibleProperty); }
            set { SetValue(IsAdornerVisibleProperty, value); }
        }

        private static void IsAdornerVisible_PropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            ((AdornedControl)o).UpdateAdorner();
        }

        /// <summary>
        /// Adds the overlay to the adorner layer when it must show, removes it otherwise. Before the
        /// control is loaded there is no adorner layer; Loaded calls this again.
        /// </summary>
        private void UpdateAdorner()
        {
            if (!IsAdornerVisible)
            {
                RemoveAdorner();
                return;
            }
            if (adorner != null)
                return;
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (layer == null)
                return;
            adorner = new OverlayAdorner(this, CreateOverlay());
            layer.Add(adorner);
        }

        private void RemoveAdorner()
        {
            if (adorner == null)
                return;
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (layer != null)
                layer.Remove(adorner);
            adorner.DisconnectChild();
            adorner = null;
        }

        private static FrameworkElement CreateOverlay()
        {
            return new Border
            {
                Background = new SolidColorBrush(Color.FromArgb(0x80, 0xFF, 0xFF, 0xFF)),
                Child = new TextBlock
                {
                    Text = "Please wait...",
                    FontSize = 16,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center
                }
            };
        }

        /// <summary>
        /// The adorner that hosts the overlay element and sizes it to the adorned control.
        /// </summary>
        private class OverlayAdorner : Adorner
        {
            private FrameworkElement child;

            public OverlayAdorner(UIElement adornedElement, FrameworkElement child)
                : base(adornedElement)
            {
                this.child = child;
                AddLogicalChild(child);
                AddVisualChild(child);
            }

            public void DisconnectChild()
            {
                RemoveLogicalChild(child);
                RemoveVisualChild(child);
            }

            protected override int VisualChildrenCount
            {
                get { return 1; }
            }

            protected override Visual GetVisualChild(int index)
            {
                return child;
            }

            protected override Size MeasureOverride(Size constraint)
            {
                child.Measure(AdornedElement.RenderSize);
                return AdornedElement.RenderSize;
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                child.Arrange(new Rect(AdornedElement.RenderSize));
                return finalSize;
            }
        }
    }
}
