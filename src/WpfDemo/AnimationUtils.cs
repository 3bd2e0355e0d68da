using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace WpfDemo
{
    public static class AnimationUtils
    {
        private static readonly Duration panelMoveTime = new Duration(TimeSpan.FromSeconds(0.5));

        /// <summary>
        /// Zooms img by ratioX and moves it so that the panel, at panelLeft and panelTop in the
        /// zoomed image, stands centred in the canvas, and cuts the panel out of the overlay. The
        /// out values are the panel's left and top on the canvas.
        /// </summary>
        public static void AnimatePanel(out double panelCanvasLeft, out double panelCanvasTop, Image img, Canvas canvas, Rectangle overlay, double ratioX, double absWidth, double absHeight, double panelLeft, double panelTop)
        {
            panelCanvasLeft = (canvas.ActualWidth - absWidth) / 2.0;
            panelCanvasTop = (canvas.ActualHeight - absHeight) / 2.0;

            ScaleTransform zoom = img.RenderTransform as ScaleTransform;
            if (zoom == null)
            {
                zoom = new ScaleTransform();
                img.RenderTransform = zoom;
            }
            zoom.BeginAnimation(ScaleTransform.ScaleXProperty, new DoubleAnimation(ratioX, panelMoveTime));
            zoom.BeginAnimation(ScaleTransform.ScaleYProperty, new DoubleAnimation(ratioX, panelMoveTime));
            img.BeginAnimation(Canvas.LeftProperty, new DoubleAnimation(panelCanvasLeft - panelLeft, panelMoveTime));
            img.BeginAnimation(Canvas.TopProperty, new DoubleAnimation(panelCanvasTop - panelTop, panelMoveTime));

            Rect page = new Rect(0, 0, canvas.ActualWidth, canvas.ActualHeight);
            Rect panel = new Rect(panelCanvasLeft, panelCanvasTop, absWidth, absHeight);
            overlay.Clip = new CombinedGeometry(GeometryCombineMode.Exclude, new RectangleGeometry(page), new RectangleGeometry(panel));
        }

        /// <summary>
        /// Fades the image out, sets the new source, calls onSourceChanged and fades the image in.
        /// </summary>
        public static void ChangeSource(this Image image, ImageSource source, TimeSpan fadeOutTime, TimeSpan fadeInTime, Action onSourceChanged)
        {
            DoubleAnimation fadeOut = new DoubleAnimation(0, new Duration(fadeOutTime));
            fadeOut.Completed += (sender, e) =>
            {
                image.Source = source;
                onSourceChanged();
                image.BeginAnimation(UIElement.OpacityProperty, new DoubleAnimation(1, new Duration(fadeInTime)));
            };
            image.BeginAnimation(UIElement.OpacityProperty, fadeOut);
        }
    }
}
