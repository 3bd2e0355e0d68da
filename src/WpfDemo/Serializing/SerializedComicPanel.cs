using System.Collections.Generic;
using System.Drawing;

namespace WpfDemo.Serializing
{
    public class SerializedComicPanel
    {
        /// <summary>
        /// True for the whole-page panels that the viewer inserts on entering and leaving a page.
        /// </summary>
        public bool IsWholePage { get; set; }
        /// <summary>
        /// In percent of the page.
        /// </summary>
        public RectangleF RelativePosition { get; set; }
        public int PageIndex { get; set; }
        public int PanelNum { get; set; }
        public List<PanelBalloon> Balloons { get; set; }

        public SerializedComicPanel()
        {
        }

        public SerializedComicPanel(bool isWholePage, RectangleF relativePosition, int pageIndex, int panelNum, List<PanelBalloon> balloons)
        {
            IsWholePage = isWholePage; RelativePosition = relativePosition; PageIndex = pageIndex; PanelNum = panelNum; Balloons = balloons;
        }
    }
}
