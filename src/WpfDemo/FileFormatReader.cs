using SharpCompress.Archives;
using SharpCompress.Archives.Rar;
using SharpCompress.Archives.Zip;
using SharpCompress.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WpfDemo
{
    /// <summary>
    /// Extracts the pages of a comic book archive: .cbr is RAR and .cbz is ZIP.
    /// </summary>
    public class FileFormatReader
    {
        public enum ComicBookFormat
        {
            RAR,
            ZIP
        }

        private string fileName;
        private ComicBookFormat format;

        /// <summary>
        /// Paths of the pages written by ExtractToFolder, in page order, which is the order of
        /// their entry names.
        /// </summary>
        public List<string> ExtractedFiles { get; private set; }

        public FileFormatReader(string fileName, ComicBookFormat format)
        {
            this.fileName = fileName;
            this.format = format;
            ExtractedFiles = new List<string>();
        }

        public static ComicBookFormat GetComicBookFormat(string fileName)
        {
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".cbr": return ComicBookFormat.RAR;
                case ".cbz": return ComicBookFormat.ZIP;
                default: throw new NotSupportedException("Not a comic book archive: " + fileName);
            }
        }

        /// <summary>
        /// Creates the folder if needed and overwrites pages left there by an earlier comic.
        /// </summary>
        public void ExtractToFolder(string folder)
        {
            Directory.CreateDirectory(folder);
            using (IArchive archive = format == ComicBookFormat.RAR ? (IArchive)RarArchive.Open(fileName) : ZipArchive.Open(fileName))
            {
                var options = new ExtractionOptions { ExtractFullPath = true, Overwrite = true };
                var pages = archive.Entries.Where(e => !e.IsDirectory).OrderBy(e => e.Key).ToList();
                foreach (var page in pages)
                    page.WriteToDirectory(folder, options);
                ExtractedFiles = pages.Select(e => Path.Combine(folder, e.Key)).ToList();
            }
        }
    }
}
