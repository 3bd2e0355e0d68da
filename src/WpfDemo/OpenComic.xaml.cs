/*
 * Lets the user pick a .cbr or .cbz comic and one of the panel-definition (.cpd) files in the same
 * folder, shows the chosen file's author and comments, and hands back both full paths. Picking a
 * comic fills the list through getCpds, which stores names without the extension; confirming
 * rebuilds the .cpd path from the comic's folder and that name.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace WpfDemo
{
    /// <summary>
    /// Interaction logic for OpenComic.xaml
    /// </summary>
    public partial class OpenComic : Window
    {
        public string ResultComicFile { get; set; }
        public string ResultCPDFile { get; set; }

        public OpenComic()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Lists the .cpd files in the comic's folder that parse as panel definitions. Files that
        /// fail to read or parse, or that are empty or a JSON null, are silently left out.
        /// </summary>
        private void getCpds(string filename)
        {
            //get cpds in the same folder
            string folder = System.IO.Path.GetDirectoryName(filename);
            var files = Directory.GetFiles(folder, "*.cpd");

            cpdSelect.Items.Clear();
            foreach (var file in files)
            {
                //is it valid?
                try
                {
                    string txt = System.IO.File.ReadAllText(file, System.Text.Encoding.UTF8);
                    if (Newtonsoft.Json.JsonConvert.DeserializeObject<Serializing.CPDFileFormat>(txt) == null) continue;
                    cpdSelect.Items.Add(System.IO.Path.GetFileNameWithoutExtension(file));
                }catch(Exception)
                { }
                
            }

            // Preselecting the first entry raises SelectionChanged, which fills in the author and
            // description.
            if (cpdSelect.Items.Count > 0) cpdSelect.SelectedIndex = 0;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Title = "Open Comic File";
            dlg.Filter = "All supported files (*.cbr;*.cbz)|*.cbr;*.cbz|CBR files (*.cbr)|*.cbr|CBZ files (*.cbz)|*.cbz";
            if (dlg.ShowDialog() == true)
            {
                tbFilename.Text = dlg.FileName;
                getCpds(dlg.FileName);
            }
        }

        /// <summary>
        /// Confirms only when a file name and a .cpd entry are both present; otherwise the dialog
        /// stays open. Setting DialogResult to true closes the dialog and makes ShowDialog return
        /// true.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if(tbFilename.Text.Trim().Length == 0)
            {
                return;
            }
            if (cpdSelect.SelectedItem == null) return;
            this.ResultComicFile = tbFilename.Text.Trim();
            // Adds back the extension that getCpds stripped, so an entry named issue1 becomes
            // issue1.cpd in the comic's folder.
            this.ResultCPDFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(this.ResultComicFile), cpdSelect.SelectedItem.ToString() + ".cpd");
            
            this.DialogResult = true;
        }

        /// <summary>
        /// Re-reads the selected .cpd from the folder of the path in the text box to show its
        /// Author and Comments fields.
        /// </summary>
        private void cpdSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cpdSelect.SelectedItem == null) return;

            //read info from cpd:
            string folder = System.IO.Path.GetDirectoryName(tbFilename.Text.Trim());
            string cpdfile = cpdSelect.SelectedItem.ToString() + ".cpd";
            string path = System.IO.Path.Combine(folder, cpdfile);
            string json = System.IO.File.ReadAllText(path, System.Text.Encoding.UTF8);
            var panels = Newtonsoft.Json.JsonConvert.DeserializeObject<WpfDemo.Serializing.CPDFileFormat>(json);
            tbAuthor.Text = panels.Author;
            tbDescription.Text = panels.Comments;
        }
    }
}
