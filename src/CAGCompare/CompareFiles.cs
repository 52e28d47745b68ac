/*
 * Fills the list, when the form loads, with one row per path in SelectedFiles: the path, the size
 * in bytes with digit grouping, the last write time and the file version from the file's version
 * resource. SelectedFiles has to be set before the form is shown, because the Load handler walks
 * it. A path whose lookup throws still gets a row, with the exception message as its only second
 * column.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace ZalsaVel.CAGCompare
{
    /// <summary>
    /// Shows the selected files side by side with what tells the copies apart: size, date and file
    /// version. A file that can't be read is listed with the reason.
    /// </summary>
    public class CompareFiles : System.Windows.Forms.Form
    {
        private ListView lstFiles;

        public CompareFiles()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The full paths of the files to show.
        /// </summary>
        public List<string> SelectedFiles { get; set; }

        private void CompareFiles_Load(object sender, EventArgs e)
        {
            foreach (string file in SelectedFiles)
            {
                ListViewItem lvi = new ListViewItem(file);
                try
                {
                    FileInfo fileInfo = new FileInfo(file);
                    // All three values are computed before AddRange runs, so if any of them
                    // throws, no partial columns are added and the catch adds the message instead.
                    lvi.SubItems.AddRange(new string[] {
                        fileInfo.Length.ToString("N0") + " bytes",
                        fileInfo.LastWriteTime.ToString("yyyy-MM-dd HH:mm:ss"),
                        FileVersionInfo.GetVersionInfo(file).FileVersion });
                }
                catch (Exception ex)
                {
                    lvi.SubItems.Add(ex.Message);
                }
                lstFiles.Items.Add(lvi);
            }
        }

        private void InitializeComponent()
        {
            this.lstFiles = new System.Windows.Forms.ListView();
            this.SuspendLayout();
            // 
            // lstFiles
            // 
            this.lstFiles.Columns.Add("File", 420);
            this.lstFiles.Columns.Add("Size", 100);
            this.lstFiles.Columns.Add("Date", 130);
            this.lstFiles.Columns.Add("File version", 120);
            this.lstFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstFiles.FullRowSelect = true;
            this.lstFiles.Name = "lstFiles";
            this.lstFiles.TabIndex = 0;
            this.lstFiles.View = System.Windows.Forms.View.Details;
            // 
            // CompareFiles
            // 
            this.ClientSize = new System.Drawing.Size(780, 300);
            this.Controls.Add(this.lstFiles);
            this.Name = "CompareFiles";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Compare files";
            this.Load += new System.EventHandler(this.CompareFiles_Load);
            this.ResumeLayout(false);
        }
    }
}
