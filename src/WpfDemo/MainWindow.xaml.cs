/*
 * Drives a WPF comic reader that steps through each page panel by panel. StartReadComic parses the
 * panel-definition JSON and extracts the archive's pages, DisplayNextPage loads a page and builds
 * Rects from its panel rectangles (adding whole-page panels once per page), and DisplayPanel zooms
 * to one rectangle and places that panel's balloons on the canvas. MoveLeftRight, called from
 * arrow keys, space and clicks on the outer thirds of the window, walks CurrentPanelIndex and
 * CurrentPageIndex, first fading balloons one priority level at a time before leaving a panel.
 * Balloons are found again on the canvas only by their "dyn-balloon|priority" tag.
 */
using H.NotifyIcon;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace WpfDemo
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Panel rectangles of the current page in percent of the page size (0 to 100);
        /// CurrentPanelIndex indexes into it, and -1 means no panel has been shown yet.
        /// </summary>
        private List<System.Windows.Rect> Rects = new List<System.Windows.Rect>();
        private int CurrentPanelIndex = -1;
        /// <summary>
        /// Paths of the extracted page images in the order the reader listed them; CurrentPageIndex
        /// indexes into it.
        /// </summary>
        private List<string> ComicPages = new List<string>();
        /// <summary>
        /// When true, pages are rendered at a scale fitted to the canvas and windows under 600
        /// pixels count as small; when false the original bitmap is used.
        /// </summary>
        private bool useOptimalImageSize = true;
        private ImageLoader imgLoader;
        private int CurrentPageIndex;

        /// <summary>
        /// Highest balloon priority already faded out in the current panel; reset to 0 whenever the
        /// panel changes.
        /// </summary>
        private int CurrentBalloonPriority;
        /// <summary>
        /// Parsed .cpd data; DisplayNextPage inserts whole-page panels into its panel lists, so
        /// PanelsInfoJson is kept to re-parse an unmodified copy when options change.
        /// </summary>
        private Serializing.CPDFileFormat PanelsInfo;
        private string PanelsInfoJson;
        /// <summary>
        /// Page indexes whose panel lists already received the whole-page panels, so revisiting a
        /// page does not insert them a second time.
        /// </summary>
        private List<int> createdForPages;

        // fade animation time:
        private TimeSpan fadeOutTime = TimeSpan.FromSeconds(0.01);
        private TimeSpan fadeInTime = TimeSpan.FromSeconds(0.3);

        public bool WholePageOnEnter { get; set; }
        public bool WholePageOnExit { get; set; }

        public bool DarkBackground { get; set; }
        public int BackgroundOpacity { get; set; }

        public bool DisplayBalloons { get; set; }

        /// <summary>
        /// True when either window dimension is below 600 pixels, e.g. 800×500; always false when
        /// optimal sizing is off.
        /// </summary>
        public bool IsSmallScreen
        {
            get
            {
                if (!useOptimalImageSize) return false;
                return this.ActualWidth < 600 || this.ActualHeight < 600;
            }
        }

        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Re-renders the page bitmap for the current canvas size, then, in the callback given to
        /// ChangeSource, re-zooms to the current panel so its position matches the new bitmap
        /// scale.
        /// </summary>
        private void FormResized(bool isSmallScreen)
        {
            System.Windows.Media.ImageSource imgSource;
            if(useOptimalImageSize)
                imgSource = imgLoader.GetBitmapWithOptimalScale(canvas.ActualWidth, canvas.ActualHeight, 1.0);
            else
                imgSource = imgLoader.GetOriginalBitmap();

            img.ChangeSource(imgSource, fadeOutTime, fadeInTime, () =>
            {
                if (CurrentPanelIndex > -1)
                    DisplayPanel(Rects[CurrentPanelIndex], isSmallScreen);
            });
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // These defaults must be set before SetOverlayColor, which reads DarkBackground and
            // BackgroundOpacity.
            WholePageOnEnter = true;
            WholePageOnExit = true;
            DarkBackground = true;
            BackgroundOpacity = 95;
            DisplayBalloons = true;

            SetOverlayColor();

            // set high quality scaling for the comic panels
            System.Windows.Media.RenderOptions.SetBitmapScalingMode(img, System.Windows.Media.BitmapScalingMode.HighQuality);

            // startup visuals:
            startImage.Source = new BitmapImage(new Uri("bkgnd.png", UriKind.Relative));

            // Fades the start image from its current opacity up to 1 over three seconds.
            DoubleAnimation anim = new DoubleAnimation(1, new Duration(TimeSpan.FromSeconds(3)));
            startImage.BeginAnimation(OpacityProperty, anim);
        }

        /// <summary>
        /// Converts the percentage opacity to an alpha byte over black or white: the default 95
        /// gives 95 × 255 / 100 = 242.25, rounded to 242.
        /// </summary>
        private void SetOverlayColor()
        {
            // set the overlay color:
            byte b = (byte)Math.Round(BackgroundOpacity * 255.0 / 100.0);
            Color c = DarkBackground ? Colors.Black : Colors.White;
            overlay.Fill = new SolidColorBrush(Color.FromArgb(b, c.R, c.G, c.B));
        }

        /// <summary>
        /// Backward always leaves the current panel without replaying balloons; forward first fades
        /// the next balloon priority while any tagged balloon is still visible, and only then
        /// advances the panel. Crossing a page edge loads the neighbouring page.
        /// </summary>
        private void MoveLeftRight(bool moveLeft)
        {
            if (imgLoader == null) return;

            if (moveLeft)
            {
                this.CurrentPanelIndex--;
                CurrentBalloonPriority = 0;
                if (CurrentPanelIndex < 0)
                {
                    //previous page:
                    this.CurrentPageIndex--;
                    // Taken before the clamp: stepping back from page 0 gives -1, so
                    // hasPreviousPage is false and page 0 reopens at its first panel instead of
                    // its last.
                    bool hasPreviousPage = CurrentPageIndex >= 0;
                    if (CurrentPageIndex < 0) CurrentPageIndex = 0;
                    DisplayNextPage(hasPreviousPage);
                }
                else
                    DisplayPanel(Rects[CurrentPanelIndex], this.IsSmallScreen);
            }
            else
            {
                //balloons?
                if (this.hasActiveBalloons())
                {
                    CurrentBalloonPriority++;
                    DisplayNextBalloon();
                }
                else
                {
                    this.CurrentPanelIndex++;
                    CurrentBalloonPriority = 0;
                    if (CurrentPanelIndex > Rects.Count - 1)
                    {
                        //next page:
                        this.CurrentPageIndex++;
                        // Clamped so the index stays valid; past the end of the last page this
                        // reloads that same page at its first panel.
                        if (CurrentPageIndex > ComicPages.Count - 1) CurrentPageIndex = ComicPages.Count - 1;
                        DisplayNextPage(false);
                    }
                    else
                        DisplayPanel(Rects[CurrentPanelIndex], this.IsSmallScreen);
                }
            }
        }

        /// <summary>
        /// GetPanelScale supplies the zoom ratio and the panel's absolute size. Panel coordinates
        /// are percentages of the page: with X = 25 and a scaled page width of 800, the panel's
        /// left edge lies 200 pixels into the image.
        /// </summary>
        private void DisplayPanel(System.Windows.Rect currentPanel, bool isSmallScreen)
        {
            double ratioX, absWidth, absHeight;
            imgLoader.GetPanelScale(img.Source, isSmallScreen, canvas.ActualWidth, canvas.ActualHeight, currentPanel, out ratioX, out absWidth, out absHeight);
            double finalWidth = img.Source.Width * ratioX;
            double finalHeight = img.Source.Height * ratioX;

            // real location of panel on image:
            double panelLeft = (currentPanel.X * finalWidth) / 100.0;
            double panelTop = (currentPanel.Y * finalHeight) / 100.0;

            double panelCanvasLeft, panelCanvasTop;
            AnimationUtils.AnimatePanel(out panelCanvasLeft, out panelCanvasTop, img, canvas, overlay, ratioX, absWidth, absHeight, panelLeft, panelTop);
            // Balloons are offset from the canvas position AnimatePanel returns through its out
            // parameters, so they line up with the zoomed panel.
            CreatePanelBalloons(absWidth, absHeight, panelCanvasLeft, panelCanvasTop);
        }

        /// <summary>
        /// Each balloon is sized and offset in percent of the panel's absolute size: Left = 10 with
        /// absWidth = 400 puts it 40 pixels right of panelLeft. Nothing is drawn or removed while
        /// DisplayBalloons is off.
        /// </summary>
        private void CreatePanelBalloons(double absWidth, double absHeight, double panelLeft, double panelTop)
        {
            if (!DisplayBalloons) return;

            //remove previous balloons:
            deletePreviousBalloons();

            // PanelCount is checked before Panels is indexed by CurrentPanelIndex; the inserted
            // whole-page panels carry empty balloon lists, so they draw nothing.
            if (PanelsInfo.PanelDefinitions[CurrentPageIndex].PanelCount > 0 && PanelsInfo.PanelDefinitions[CurrentPageIndex].Panels[CurrentPanelIndex].Balloons.Count > 0)
            {
                var balloons = PanelsInfo.PanelDefinitions[CurrentPageIndex].Panels[CurrentPanelIndex].Balloons;
                foreach(var balloon in balloons)
                {
                    Shape balloonShape;
                    if (balloon.IsRectangle)
                        balloonShape = new System.Windows.Shapes.Rectangle();
                    else
                        balloonShape = new System.Windows.Shapes.Ellipse();

                    var c = balloon.Background;

                    double pLeft = (balloon.RelativePosition.Left * absWidth) / 100.0;
                    double pTop = (balloon.RelativePosition.Top * absHeight) / 100.0;
                    double width = (balloon.RelativePosition.Width * absWidth) / 100.0;
                    double height = (balloon.RelativePosition.Height * absHeight) / 100.0;

                    balloonShape.Width = width;
                    balloonShape.Height = height;
                    // Drawn fully opaque so the balloon hides what lies beneath it until
                    // DisplayNextBalloon fades it out.
                    balloonShape.Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, (byte)c.R, (byte)c.G, (byte)c.B));
                    Canvas.SetLeft(balloonShape, pLeft + panelLeft);
                    Canvas.SetTop(balloonShape, pTop + panelTop);

                    // The tag is the only link back to the balloon: deletePreviousBalloons and
                    // hasActiveBalloons match its prefix, and DisplayNextBalloon matches the exact
                    // priority suffix.
                    balloonShape.Tag = "dyn-balloon|" + balloon.Priority.ToString();
                    canvas.Children.Add(balloonShape);
                }
            }

        }

        private void deletePreviousBalloons()
        {
            //remove all dynamically created balloons:
            List<FrameworkElement> el = new List<FrameworkElement>();
            foreach (FrameworkElement c in canvas.Children)
            {
                // Only tagged Ellipse and Rectangle shapes qualify; every other canvas child,
                // including untagged shapes, stays in place.
                if (c.GetType() == typeof(System.Windows.Shapes.Ellipse) || c.GetType() == typeof(System.Windows.Shapes.Rectangle))
                {
                    if (c.Tag != null)
                    {
                        string tag = c.Tag.ToString();
                        if (tag.StartsWith("dyn-balloon")) el.Add(c);
                    }
                }
            }
            // Removal happens after the loop because changing canvas.Children while enumerating it
            // would invalidate the enumerator.
            for (int i = 0; i < el.Count; i++) canvas.Children.Remove(el[i]);
        }

        /// <summary>
        /// Fades to zero, over half a second, every balloon whose priority lies between 1 and
        /// CurrentBalloonPriority; at level 2, balloons tagged 1 and 2 both get the animation,
        /// those at 1 already being at 0.
        /// </summary>
        private void DisplayNextBalloon()
        {
            //show/animate only balloons with Tag == "dyn-balloon|x" where x is the priority
            List<FrameworkElement> el = new List<FrameworkElement>();
            foreach (FrameworkElement c in canvas.Children)
            {
                if(c.GetType() == typeof(System.Windows.Shapes.Ellipse) || c.GetType() == typeof(System.Windows.Shapes.Rectangle))
                {
                    for (int priority = 1; priority <= CurrentBalloonPriority; priority++)
                    {
                        if (c.Tag != null && c.Tag.ToString() == "dyn-balloon|" + priority.ToString())
                        {
                            el.Add(c);
                        }
                    }
                }
            }

            DoubleAnimation anim = new DoubleAnimation(0, new Duration(TimeSpan.FromSeconds(0.5)));
            for (int i = 0; i < el.Count; i++) el[i].BeginAnimation(OpacityProperty, anim);
        }

        /// <summary>
        /// A balloon counts as active while its opacity is above zero, which includes the time its
        /// fade-out is still running.
        /// </summary>
        private bool hasActiveBalloons()
        {
            foreach (FrameworkElement c in canvas.Children)
            {
                if (c.GetType() == typeof(System.Windows.Shapes.Ellipse) || c.GetType() == typeof(System.Windows.Shapes.Rectangle))
                {
                    if (c.Tag != null)
                    {
                        string tag = c.Tag.ToString();
                        if (tag.StartsWith("dyn-balloon") && c.Opacity > 0.0)
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Keeps the overlay and start image covering the whole window, then, once a comic is
        /// loaded, re-renders using the same under-600-pixel rule as IsSmallScreen but with the new
        /// size from the event.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            overlay.Width = this.ActualWidth;
            overlay.Height = this.ActualHeight;
            startImage.Width = this.ActualWidth;
            startImage.Height = this.ActualHeight;

            if (imgLoader == null) return;
            bool isSmallScreen = e.NewSize.Width < 600 || e.NewSize.Height < 600;
            if (!useOptimalImageSize) isSmallScreen = false;
            FormResized(isSmallScreen);
        }

        /// <summary>
        /// The JSON is read on the UI thread, while parsing and extracting the pages into the Temp
        /// folder run on a worker task; the first page is displayed only after both finish, and the
        /// start image then fades out.
        /// </summary>
        private async void StartReadComic(string comicFileName, string cpdFile)
        {
            this.Cursor = Cursors.Wait;

            //read CPD file:
            string json = System.IO.File.ReadAllText(cpdFile, System.Text.Encoding.UTF8);

            //open comic in background, because it can take some time:
            if (ComicPages == null) ComicPages = new List<string>();
            // No navigation until the new pages are listed; the loader is made again below.
            imgLoader = null;
            ComicPages.Clear();
            // A freshly parsed PanelsInfo has no inserted whole-page panels yet, so the record of
            // processed pages starts empty.
            createdForPages = new List<int>();
            this.CurrentPageIndex = 0;
            this.CurrentPanelIndex = 0;

            await Task.Run(() =>
            {
                PanelsInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<Serializing.CPDFileFormat>(json);
                PanelsInfoJson = json;

                FileFormatReader.ComicBookFormat cmt = FileFormatReader.GetComicBookFormat(comicFileName);
                FileFormatReader f = new FileFormatReader(comicFileName, cmt);
                f.ExtractToFolder("Temp");
                foreach (string file in f.ExtractedFiles)
                    ComicPages.Add(file);
            });


            this.Cursor = Cursors.Arrow;

            // Creating the loader re-enables navigation, which returns early while imgLoader is
            // null.
            imgLoader = new ImageLoader();
            CurrentPageIndex = 0;
            DisplayNextPage(false);

            // fade out startImage
            DoubleAnimation anim = new DoubleAnimation(0, new Duration(TimeSpan.FromSeconds(0.3)));
            startImage.BeginAnimation(OpacityProperty, anim);
        }

        /// <summary>
        /// movedLeft chooses whether reading starts at the page's last panel (when stepping back)
        /// or its first.
        /// </summary>
        private void DisplayNextPage(bool movedLeft)
        {
            if (imgLoader == null) return;

            if (createdForPages == null) createdForPages = new List<int>();

            imgLoader.Load(ComicPages[CurrentPageIndex]);
            Rects.Clear();

            // if this page has not been added any special panels, insert them here:
            if (!createdForPages.Contains(this.CurrentPageIndex))
            {
                //let's start with the "first panel" of the page:
                if(WholePageOnEnter)
                    PanelsInfo.PanelDefinitions[CurrentPageIndex].Panels.Insert(0, new Serializing.SerializedComicPanel(true, new System.Drawing.RectangleF(0f, 0f, 100f, 100f), CurrentPageIndex, 0, new List<PanelBalloon>()));

                //then the last panel of the page
                if(WholePageOnExit)
                {
                    // A page whose only panel is the whole-page one just inserted does not get a
                    // second identical one: a page with no defined panels ends up with one
                    // whole-page panel, not two.
                    if(!WholePageOnEnter || PanelsInfo.PanelDefinitions[CurrentPageIndex].Panels.Count != 1)
                        PanelsInfo.PanelDefinitions[CurrentPageIndex].Panels.Add(new Serializing.SerializedComicPanel(true, new System.Drawing.RectangleF(0f, 0f, 100f, 100f), CurrentPageIndex, 0, new List<PanelBalloon>()));
                }
                // Recorded so these insertions, which change PanelsInfo itself, happen once per
                // page.
                createdForPages.Add(this.CurrentPageIndex);
            }

            foreach (var panel in PanelsInfo.PanelDefinitions[CurrentPageIndex].Panels)
            {
                // Rectangles stay in percent of the page; DisplayPanel converts them to pixels.
                var rect = new System.Windows.Rect(panel.RelativePosition.Left, panel.RelativePosition.Top, panel.RelativePosition.Width, panel.RelativePosition.Height);
                Rects.Add(rect);
            }

            //special case of one panel per page without atomatic whole-page panels:
            if(Rects.Count == 0) Rects.Add(new System.Windows.Rect(0.0, 0.0, 100.0, 100.0));

            if (movedLeft)
            {
                //go to last panel:
                CurrentPanelIndex = Rects.Count - 1;
            }
            else
            {
                //go to first panel:
                CurrentPanelIndex = 0;
            }
            // Rendering the bitmap for the current size also displays the chosen panel through
            // FormResized's callback.
            FormResized(this.IsSmallScreen);
        }

        private void OpenComicFileClick(object sender, RoutedEventArgs e)
        {
            OpenComic dlg = new OpenComic();

            if (dlg.ShowDialog() == true)
            {
                // StartReadComic is async void, so this returns as soon as loading starts.
                this.StartReadComic(dlg.ResultComicFile, dlg.ResultCPDFile);
            }
        }

        private bool fullScreen = false;

        /// <summary>
        /// Full screen means a maximised, borderless, non-resizable window hidden from the taskbar;
        /// toggling again restores the normal bordered window.
        /// </summary>
        private void ToggleFullScreen(object sender, RoutedEventArgs e)
        {
            fullScreen = !fullScreen;
            if(fullScreen)
            {
                this.WindowState = WindowState.Maximized;
                this.WindowStyle = WindowStyle.None;
                this.ShowInTaskbar = false;
                this.ResizeMode = ResizeMode.NoResize;
            }
            else
            {
                this.WindowState = WindowState.Normal;
                this.WindowStyle = WindowStyle.SingleBorderWindow;
                this.ShowInTaskbar = true;
                this.ResizeMode = ResizeMode.CanResize;
            }
        }

        /// <summary>
        /// Seeds the dialog with the current settings and applies them only when it returns true.
        /// </summary>
        private void ReadOptionsClick(object sender, RoutedEventArgs e)
        {
            OptionsDialog dlg = new OptionsDialog();
            dlg.DisplayOnEnter = this.WholePageOnEnter;
            dlg.DisplayOnExit = this.WholePageOnExit;
            dlg.BackgroundDark = this.DarkBackground;
            dlg.BackgroundOpacity = this.BackgroundOpacity;
            dlg.DisplayBalloons = DisplayBalloons;
            if (dlg.ShowDialog() == true)
            {
                this.WholePageOnEnter = dlg.DisplayOnEnter;
                this.WholePageOnExit = dlg.DisplayOnExit;
                
                this.DarkBackground = dlg.BackgroundDark;
                this.BackgroundOpacity = dlg.BackgroundOpacity;

                this.DisplayBalloons = dlg.DisplayBalloons;

                SetOverlayColor();

                if (PanelsInfoJson == null) return;

                //if the comic is already loaded, re-create panels:
                if (createdForPages == null) createdForPages = new List<int>();
                // Re-parsing the saved JSON drops the whole-page panels inserted under the old
                // options; clearing createdForPages lets DisplayNextPage insert them under the new
                // ones, restarting the current page at its first panel.
                PanelsInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<Serializing.CPDFileFormat>(PanelsInfoJson);
                createdForPages.Clear();
                // Removed here because CreatePanelBalloons returns before deleting anything when
                // balloons have just been switched off.
                deletePreviousBalloons();
                DisplayNextPage(false);

            }
        }

        /// <summary>
        /// Left steps back, Right and Space step forward, Return opens the comic dialog, and Escape
        /// hides the window behind the tray icon.
        /// </summary>
        private void Window_KeyUp(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Left)
            {
                MoveLeftRight(true);
            }
            if(e.Key == Key.Right || e.Key == Key.Space)
            {
                MoveLeftRight(false);
            }
            if(e.Key == Key.Return)
            {
                OpenComicFileClick(null, null);
            }
            if(e.Key == Key.Escape)
            {
                ShitBossHere(null, null);
            }
        }


        private void img_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A double-click opens the element's context menu; the start image and overlay handle
            // it the same way.
            if (e.ClickCount == 2)
                this.img.ContextMenu.IsOpen = true;
        }

        private void startImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
                this.startImage.ContextMenu.IsOpen = true;
        }

        private void overlay_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
                this.overlay.ContextMenu.IsOpen = true;
        }

        private void AboutClick(object sender, RoutedEventArgs e)
        {
            About about = new About();
            about.ShowDialog();
        }

        /// <summary>
        /// Hides the main window and shows the tray icon; ActivateMainWindow reverses both.
        /// </summary>
        private void ShitBossHere(object sender, RoutedEventArgs e)
        {
            this.taskbarIcon.Visibility = Visibility.Visible;
            this.Hide();
        }

        private void ActivateMainWindow(object sender, RoutedEventArgs e)
        {
            this.taskbarIcon.Visibility = Visibility.Hidden;
            this.Show();
        }

        /// <summary>
        /// Maps a left-button click to navigation by horizontal position: the left third steps
        /// back, the right third steps forward, the middle does nothing. For example, x = 250 in a
        /// 900-pixel-wide window gives 27.8 percent, a backward step.
        /// </summary>
        private void Window_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (imgLoader == null) return;
            if (e.ChangedButton != MouseButton.Left) return;

            double x = e.GetPosition(this).X;
            double width = this.ActualWidth;

            double percentX = (x * 100.0) / width;
            if(percentX < 33.0)
            {
                MoveLeftRight(true);
            }
            else
            {
                if(percentX > 66.0)
                {
                    MoveLeftRight(false);
                }
            }

        }
    }

}
