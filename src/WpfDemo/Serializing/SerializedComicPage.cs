using System.Collections.Generic;

namespace WpfDemo.Serializing
{
    public class SerializedComicPage
    {
        /// <summary>
        /// The panels in reading order.
        /// </summary>
        public List<SerializedComicPanel> Panels { get; set; }

        public int PanelCount
        {
            get { return Panels.Count; }
        }
    }
}
