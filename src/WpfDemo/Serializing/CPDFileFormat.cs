using System.Collections.Generic;

namespace WpfDemo.Serializing
{
    /// <summary>
    /// The contents of a panels file (.cpd), read with Newtonsoft.Json.
    /// </summary>
    public class CPDFileFormat
    {
        public string Author { get; set; }
        public string Comments { get; set; }
        /// <summary>
        /// One entry per page of the comic, in page order.
        /// </summary>
        public List<SerializedComicPage> PanelDefinitions { get; set; }
    }
}
