/*
 * Checks FileFormatReader against sample RAR and ZIP comics in the Data folder. Extraction into a
 * temporary folder must give three pages sorted by name, with the same bytes as the loose copies
 * of those pages. Format detection must ignore the case of the extension and reject any other
 * extension.
 */
using System;
using System.IO;
using System.Linq;
using WpfDemo;
using Xunit;

public class FileFormatReaderTests
{
    private static readonly string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");

    [Theory]
    [InlineData("sample.cbz")]
    [InlineData("sample.cbr")]
    public void OpeningAComicGivesItsPagesInPageOrderWithTheirBytes(string comic)
    {
        // GetRandomFileName gives a new folder name, so separate runs never share pages.
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        var reader = new FileFormatReader(Path.Combine(data, comic), FileFormatReader.GetComicBookFormat(comic));
        reader.ExtractToFolder(folder);
        // Opening the same comic again overwrites the pages already extracted.
        reader.ExtractToFolder(folder);

        Assert.Equal(new[] { "page01.png", "page02.png", "page03.png" }, reader.ExtractedFiles.Select(Path.GetFileName));
        foreach (string page in reader.ExtractedFiles)
            Assert.Equal(File.ReadAllBytes(Path.Combine(data, Path.GetFileName(page))), File.ReadAllBytes(page));
        // This line runs only when every assertion passes, so a failing run leaves its folder
        // behind.
        Directory.Delete(folder, true);
    }

    [Fact]
    public void TheFormatFollowsTheExtensionInAnyCase()
    {
        Assert.Equal(FileFormatReader.ComicBookFormat.RAR, FileFormatReader.GetComicBookFormat("Comics/Issue1.CBR"));
        Assert.Equal(FileFormatReader.ComicBookFormat.ZIP, FileFormatReader.GetComicBookFormat("Comics/Issue1.Cbz"));
        Assert.Throws<NotSupportedException>(() => FileFormatReader.GetComicBookFormat("Comics/Issue1.pdf"));
    }
}
