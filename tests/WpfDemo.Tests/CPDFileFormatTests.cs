/*
 * Checks that a sample panels file deserializes into the expected values. The file is read as
 * UTF-8 from the Data folder beside the tests and parsed with Newtonsoft.Json. The test covers the
 * author, the comments, the panel count of each page, the panel rectangles and the balloon fields.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using WpfDemo.Serializing;
using Xunit;

public class CPDFileFormatTests
{
    [Fact]
    public void APanelsFileParsesIntoPagesPanelsAndBalloons()
    {
        string json = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "sample.cpd"), Encoding.UTF8);
        var cpd = JsonConvert.DeserializeObject<CPDFileFormat>(json);

        Assert.Equal("Jane Doe", cpd.Author);
        Assert.Equal("Three pages; the second has no panels.", cpd.Comments);
        // The middle page must give an empty list, not null, because PanelCount reads Panels.Count
        // directly.
        Assert.Equal(new[] { 2, 0, 1 }, cpd.PanelDefinitions.Select(page => page.PanelCount));
        Assert.Equal(new RectangleF(0f, 50f, 100f, 50f), cpd.PanelDefinitions[0].Panels[1].RelativePosition);
        Assert.Equal(new RectangleF(25f, 25f, 50f, 50f), cpd.PanelDefinitions[2].Panels[0].RelativePosition);

        var balloons = cpd.PanelDefinitions[0].Panels[0].Balloons;
        Assert.Equal(new[] { 1, 2 }, balloons.Select(balloon => balloon.Priority));
        Assert.Equal(new RectangleF(60f, 5f, 35f, 25f), balloons[1].RelativePosition);
        Assert.True(balloons[1].IsRectangle);
        Assert.Equal(Color.FromArgb(250, 240, 200), balloons[1].Background.ToColor());
    }
}
