/*
 * Holds one speech balloon of a comic panel: its reveal priority, fill colour, placement rectangle
 * (read by the viewer as percentages of the panel's size), and whether it is drawn as a rectangle
 * or an ellipse.
 */
using System.Drawing;

public class PanelBalloon
{
    public int Priority { get; set; }
    public int BalloonNum { get; set; }
    public RGB Background { get; set; }
    public RectangleF RelativePosition { get; set; }
    public bool IsRectangle { get; set; }

    public class RGB
    {
        public int R { get; set; }
        public int G { get; set; }
        public int B { get; set; }

        public RGB()
        {
        }

        public RGB(int r, int g, int b)
        {
            R = r; G = g; B = b;
        }

        public static RGB FromColor(System.Drawing.Color color)
        {
            return new RGB(color.R, color.G, color.B);
        }

        public override string ToString()
        {
            // Yields text such as "255,0,128", with no spaces.
            return string.Format("{0},{1},{2}", R, G, B);
        }

        public System.Drawing.Color ToColor()
        {
            return System.Drawing.Color.FromArgb(R, G, B);
        }

    }
}
