using System;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WpfDemo
{
    /// <summary>
    /// Holds the current page's bitmap and works out the zoom that fits a panel to the canvas.
    /// </summary>
    public class ImageLoader
    {
        /// <summary>
        /// Space kept round a panel on screen, except on a small screen.
        /// </summary>
        private const double PanelMargin = 20.0;

        private BitmapImage original;

        /// <summary>
        /// The whole file is read into memory, so the page file is not left locked.
        /// </summary>
        public void Load(string file)
        {
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.StreamSource = new MemoryStream(File.ReadAllBytes(file));
            bitmap.EndInit();
            bitmap.Freeze();
            original = bitmap;
        }

        public ImageSource GetOriginalBitmap()
        {
            return original;
        }

        /// <summary>
        /// The page scaled to fit width by height with its aspect kept, times factor.
        /// </summary>
        public ImageSource GetBitmapWithOptimalScale(double width, double height, double factor)
        {
            double scale = Math.Min(width / original.Width, height / original.Height) * factor;
            return new TransformedBitmap(original, new ScaleTransform(scale, scale));
        }

        /// <summary>
        /// panel is in percent of source. ratioX is the zoom of source at which the panel fits the
        /// canvas with its aspect kept, and absWidth and absHeight are the panel's size on screen at
        /// that zoom.
        /// </summary>
        public void GetPanelScale(ImageSource source, bool isSmallScreen, double canvasWidth, double canvasHeight, Rect panel, out double ratioX, out double absWidth, out double absHeight)
        {
            double margin = isSmallScreen ? 0.0 : PanelMargin;
            double panelWidth = source.Width * panel.Width / 100.0;
            double panelHeight = source.Height * panel.Height / 100.0;

            ratioX = Math.Min((canvasWidth - 2 * margin) / panelWidth, (canvasHeight - 2 * margin) / panelHeight);
            absWidth = panelWidth * ratioX;
            absHeight = panelHeight * ratioX;
        }
    }
}
