/*
 * A Windows Forms window that compares the global assembly caches of several computers in one
 * grid. The user types or picks a comma-separated list of computers. Compare loads each computer's
 * cache list with the name filter used as a prefix, then merges the entries into one matrix keyed
 * by entry name. It shows one row per entry and one column per computer, with an X where the entry
 * is present, and stores each row's matrix entry in its Tag for the export and file-compare
 * actions. Context menu actions recolour rows, write an HTML report or an XML file, or copy and
 * open the underlying files. Window placement, column width, inputs and the auto-highlight option
 * are restored on Load and saved on closing.
 */
using System;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Data;
using System.Xml;
using System.Text;

using ZalsaVel.Windows.Controls;

namespace ZalsaVel.CAGCompare
{
	public class CompareGAC : System.Windows.Forms.Form
	{
        private System.ComponentModel.IContainer components;
        private Label label1;
        private TextBox txtMachines;
        private Button cmdSelectMachines;
        private TextBox txtFilter;
        private Label label3;
        private Button cmdCompare;
        private ListView lstGAC;
        private ColumnHeader columnHeaderAssembly;
        private StatusStrip statusStrip1;
        private ToolStripStatusLabel toolStripStatusLabelItemCount;
        private CheckBox chkCompareFileSize;
        private ToolStripStatusLabel toolStripStatusLabelSelectedItems;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem viewAsHTMLReportToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem highlightDifferencesToolStripMenuItem;
        private ToolStripMenuItem highlightSimilarToolStripMenuItem;
        private ToolStripMenuItem highlightSelectedToolStripMenuItem;
        private ToolStripMenuItem clearToolStripMenuItem;
        /// <summary>
        /// Created in the Load handler rather than in InitializeComponent, so it is null until the
        /// form has loaded; Compare disables and re-enables it around each rebuild of the grid.
        /// </summary>
        private ZalsaVel.Windows.Controls.ListViewColumnSorter lvwSorter;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem autoShowDifferencesToolStripMenuItem;
        private ToolStripMenuItem highlightBySearchToolStripMenuItem;
        private ToolStripMenuItem exportAsXMLToolStripMenuItem;
        private SaveFileDialog saveFileDialogXMLExport;
        private ToolStripSeparator toolStripMenuItem3;
        private ToolStripMenuItem exportAssemblysetToToolStripMenuItem;
        private ToolStripMenuItem exploreAssemblysetToolStripMenuItem;

		/// <summary>
		/// Number of rows missing from at least one computer, counted by the last Compare; the HTML
		/// report reads it rather than recounting.
		/// </summary>
		private int differenceCount = 0;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CompareGAC));
            this.label1 = new System.Windows.Forms.Label();
            this.txtMachines = new System.Windows.Forms.TextBox();
            this.cmdSelectMachines = new System.Windows.Forms.Button();
            this.txtFilter = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.cmdCompare = new System.Windows.Forms.Button();
            this.lstGAC = new System.Windows.Forms.ListView();
            this.columnHeaderAssembly = new System.Windows.Forms.ColumnHeader();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.viewAsHTMLReportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportAsXMLToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.exportAssemblysetToToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exploreAssemblysetToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.highlightDifferencesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.highlightSimilarToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.highlightSelectedToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.highlightBySearchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clearToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.autoShowDifferencesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabelItemCount = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelSelectedItems = new System.Windows.Forms.ToolStripStatusLabel();
            this.chkCompareFileSize = new System.Windows.Forms.CheckBox();
            this.saveFileDialogXMLExport = new System.Windows.Forms.SaveFileDialog();
            this.contextMenuStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(9, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(57, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Computers";
            // 
            // txtMachines
            // 
            this.txtMachines.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtMachines.Location = new System.Drawing.Point(79, 12);
            this.txtMachines.Name = "txtMachines";
            this.txtMachines.Size = new System.Drawing.Size(493, 20);
            this.txtMachines.TabIndex = 1;
            this.txtMachines.TextChanged += new System.EventHandler(this.txtMachines_TextChanged);
            // 
            // cmdSelectMachines
            // 
            this.cmdSelectMachines.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdSelectMachines.Location = new System.Drawing.Point(578, 10);
            this.cmdSelectMachines.Name = "cmdSelectMachines";
            this.cmdSelectMachines.Size = new System.Drawing.Size(38, 23);
            this.cmdSelectMachines.TabIndex = 2;
            this.cmdSelectMachines.Text = "- - -";
            this.cmdSelectMachines.UseVisualStyleBackColor = true;
            this.cmdSelectMachines.Click += new System.EventHandler(this.cmdSelectMachines_Click);
            // 
            // txtFilter
            // 
            this.txtFilter.Location = new System.Drawing.Point(79, 44);
            this.txtFilter.Name = "txtFilter";
            this.txtFilter.Size = new System.Drawing.Size(215, 20);
            this.txtFilter.TabIndex = 4;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(9, 47);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(57, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "Name filter";
            // 
            // cmdCompare
            // 
            this.cmdCompare.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCompare.Enabled = false;
            this.cmdCompare.Location = new System.Drawing.Point(541, 39);
            this.cmdCompare.Name = "cmdCompare";
            this.cmdCompare.Size = new System.Drawing.Size(75, 29);
            this.cmdCompare.TabIndex = 6;
            this.cmdCompare.Text = "Compare";
            this.cmdCompare.UseVisualStyleBackColor = true;
            this.cmdCompare.Click += new System.EventHandler(this.cmdCompare_Click);
            // 
            // lstGAC
            // 
            this.lstGAC.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstGAC.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderAssembly});
            this.lstGAC.ContextMenuStrip = this.contextMenuStrip1;
            this.lstGAC.FullRowSelect = true;
            this.lstGAC.Location = new System.Drawing.Point(0, 74);
            this.lstGAC.Name = "lstGAC";
            this.lstGAC.Size = new System.Drawing.Size(628, 308);
            this.lstGAC.TabIndex = 7;
            this.lstGAC.UseCompatibleStateImageBehavior = false;
            this.lstGAC.View = System.Windows.Forms.View.Details;
            this.lstGAC.SelectedIndexChanged += new System.EventHandler(this.lstGAC_SelectedIndexChanged);
            this.lstGAC.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lstGAC_KeyDown);
            // 
            // columnHeaderAssembly
            // 
            this.columnHeaderAssembly.Text = "Assembly";
            this.columnHeaderAssembly.Width = 340;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.viewAsHTMLReportToolStripMenuItem,
            this.exportAsXMLToolStripMenuItem,
            this.toolStripMenuItem3,
            this.exportAssemblysetToToolStripMenuItem,
            this.exploreAssemblysetToolStripMenuItem,
            this.toolStripMenuItem1,
            this.highlightDifferencesToolStripMenuItem,
            this.highlightSimilarToolStripMenuItem,
            this.highlightSelectedToolStripMenuItem,
            this.highlightBySearchToolStripMenuItem,
            this.clearToolStripMenuItem,
            this.toolStripMenuItem2,
            this.autoShowDifferencesToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(238, 284);
            // 
            // viewAsHTMLReportToolStripMenuItem
            // 
            this.viewAsHTMLReportToolStripMenuItem.Enabled = false;
            this.viewAsHTMLReportToolStripMenuItem.Name = "viewAsHTMLReportToolStripMenuItem";
            this.viewAsHTMLReportToolStripMenuItem.Size = new System.Drawing.Size(237, 24);
            this.viewAsHTMLReportToolStripMenuItem.Text = "View as HTML Report";
            this.viewAsHTMLReportToolStripMenuItem.Click += new System.EventHandler(this.viewAsHTMLReportToolStripMenuItem_Click);
            // 
            // exportAsXMLToolStripMenuItem
            // 
            this.exportAsXMLToolStripMenuItem.Enabled = false;
            this.exportAsXMLToolStripMenuItem.Name = "exportAsXMLToolStripMenuItem";
            this.exportAsXMLToolStripMenuItem.Size = new System.Drawing.Size(237, 24);
            this.exportAsXMLToolStripMenuItem.Text = "Export as XML";
            this.exportAsXMLToolStripMenuItem.Click += new System.EventHandler(this.exportAsXMLToolStripMenuItem_Click);
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(234, 6);
            // 
            // exportAssemblysetToToolStripMenuItem
            // 
            this.exportAssemblysetToToolStripMenuItem.Enabled = false;
            this.exportAssemblysetToToolStripMenuItem.Name = "exportAssemblysetToToolStripMenuItem";
            this.exportAssemblysetToToolStripMenuItem.Size = new System.Drawing.Size(237, 24);
            this.exportAssemblysetToToolStripMenuItem.Text = "Export assemblyset to";
            this.exportAssemblysetToToolStripMenuItem.Click += new System.EventHandler(this.exportAssemblysetToToolStripMenuItem_Click);
            // 
            // exploreAssemblysetToolStripMenuItem
            // 
            this.exploreAssemblysetToolStripMenuItem.Enabled = false;
            this.exploreAssemblysetToolStripMenuItem.Name = "exploreAssemblysetToolStripMenuItem";
            this.exploreAssemblysetToolStripMenuItem.Size = new System.Drawing.Size(237, 24);
            this.exploreAssemblysetToolStripMenuItem.Text = "Visually compare files";
            this.exploreAssemblysetToolStripMenuItem.Click += new System.EventHandler(this.exploreAssemblysetToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(234, 6);
            // 
            // highlightDifferencesToolStripMenuItem
            // 
            this.highlightDifferencesToolStripMenuItem.Name = "highlightDifferencesToolStripMenuItem";
            this.highlightDifferencesToolStripMenuItem.Size = new System.Drawing.Size(237, 24);
            this.highlightDifferencesToolStripMenuItem.Text = "Highlight Differences";
            this.highlightDifferencesToolStripMenuItem.Click += new System.EventHandler(this.highlightDifferencesToolStripMenuItem_Click);
            // 
            // highlightSimilarToolStripMenuItem
            // 
            this.highlightSimilarToolStripMenuItem.Name = "highlightSimilarToolStripMenuItem";
            this.highlightSimilarToolStripMenuItem.Size = new System.Drawing.Size(237, 24);
            this.highlightSimilarToolStripMenuItem.Text = "Highlight Similar";
            this.highlightSimilarToolStripMenuItem.Click += new System.EventHandler(this.highlightSimilarToolStripMenuItem_Click);
            // 
            // highlightSelectedToolStripMenuItem
            // 
            this.highlightSelectedToolStripMenuItem.Name = "highlightSelectedToolStripMenuItem";
            this.highlightSelectedToolStripMenuItem.Size = new System.Drawing.Size(237, 24);
            this.highlightSelectedToolStripMenuItem.Text = "Highlight Selected";
            this.highlightSelectedToolStripMenuItem.Click += new System.EventHandler(this.highlightSelectedToolStripMenuItem_Click);
            // 
            // highlightBySearchToolStripMenuItem
            // 
            this.highlightBySearchToolStripMenuItem.Name = "highlightBySearchToolStripMenuItem";
            this.highlightBySearchToolStripMenuItem.Size = new System.Drawing.Size(237, 24);
            this.highlightBySearchToolStripMenuItem.Text = "Highlight by search";
            this.highlightBySearchToolStripMenuItem.Click += new System.EventHandler(this.highlightBySearchToolStripMenuItem_Click);
            // 
            // clearToolStripMenuItem
            // 
            this.clearToolStripMenuItem.Name = "clearToolStripMenuItem";
            this.clearToolStripMenuItem.Size = new System.Drawing.Size(237, 24);
            this.clearToolStripMenuItem.Text = "Clear All Highlights";
            this.clearToolStripMenuItem.Click += new System.EventHandler(this.clearToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(234, 6);
            // 
            // autoShowDifferencesToolStripMenuItem
            // 
            this.autoShowDifferencesToolStripMenuItem.CheckOnClick = true;
            this.autoShowDifferencesToolStripMenuItem.Name = "autoShowDifferencesToolStripMenuItem";
            this.autoShowDifferencesToolStripMenuItem.Size = new System.Drawing.Size(237, 24);
            this.autoShowDifferencesToolStripMenuItem.Text = "Auto highlight Differences";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabelItemCount,
            this.toolStripStatusLabelSelectedItems});
            this.statusStrip1.Location = new System.Drawing.Point(0, 385);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(628, 22);
            this.statusStrip1.TabIndex = 8;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabelItemCount
            // 
            this.toolStripStatusLabelItemCount.AutoSize = false;
            this.toolStripStatusLabelItemCount.Name = "toolStripStatusLabelItemCount";
            this.toolStripStatusLabelItemCount.Size = new System.Drawing.Size(250, 17);
            this.toolStripStatusLabelItemCount.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // toolStripStatusLabelSelectedItems
            // 
            this.toolStripStatusLabelSelectedItems.Name = "toolStripStatusLabelSelectedItems";
            this.toolStripStatusLabelSelectedItems.Size = new System.Drawing.Size(363, 17);
            this.toolStripStatusLabelSelectedItems.Spring = true;
            this.toolStripStatusLabelSelectedItems.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // chkCompareFileSize
            // 
            this.chkCompareFileSize.AutoSize = true;
            this.chkCompareFileSize.Checked = true;
            this.chkCompareFileSize.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkCompareFileSize.Location = new System.Drawing.Point(300, 46);
            this.chkCompareFileSize.Name = "chkCompareFileSize";
            this.chkCompareFileSize.Size = new System.Drawing.Size(110, 17);
            this.chkCompareFileSize.TabIndex = 5;
            this.chkCompareFileSize.Text = "Compare File Size";
            this.chkCompareFileSize.UseVisualStyleBackColor = true;
            // 
            // saveFileDialogXMLExport
            // 
            this.saveFileDialogXMLExport.DefaultExt = "xml";
            this.saveFileDialogXMLExport.Filter = "XML Files|*.xml";
            this.saveFileDialogXMLExport.Title = "Export to XML";
            // 
            // CompareGAC
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(628, 407);
            this.Controls.Add(this.chkCompareFileSize);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.lstGAC);
            this.Controls.Add(this.txtFilter);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cmdCompare);
            this.Controls.Add(this.cmdSelectMachines);
            this.Controls.Add(this.txtMachines);
            this.Controls.Add(this.label1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(517, 300);
            this.Name = "CompareGAC";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Global Assembly Cache Comparer";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.CompareMatrix_FormClosing);
            this.Load += new System.EventHandler(this.CompareMatrix_Load);
            this.contextMenuStrip1.ResumeLayout(false);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

		public CompareGAC()
		{
			InitializeComponent();
		}

		private void CompareMatrix_Load(object sender, System.EventArgs e)
		{
            // Appends the running product version to the designer's title.
            Text = "Global Assembly Cache Comparer - " + Application.ProductVersion;
			
            // When the settings are flagged as new, Upgrade pulls values saved by an earlier
            // installed version; the flag is then cleared and saved so this happens only once.
            if (Properties.Settings.Default.NewVersion) 
            {
                Properties.Settings.Default.Upgrade();
                Properties.Settings.Default.NewVersion = false;
                Properties.Settings.Default.Save();
            }
            // Guarantees a non-null collection so later code can add to it without a null check.
            if (Properties.Settings.Default.PreviousMachineList == null) 
            {
                Properties.Settings.Default.PreviousMachineList = new StringCollection();
            }
            // A zero size means no geometry has been saved yet, so the designer's centred default
            // placement is kept.
            if (Properties.Settings.Default.CompareMatrixSize != new Size(0, 0))
            {
                this.Location = Properties.Settings.Default.CompareMatrixLocation;
                this.Size = Properties.Settings.Default.CompareMatrixSize;
            }
            
            if (Properties.Settings.Default.AssemblyColumnSize > 0 && lstGAC.Columns.Count > 0)
                lstGAC.Columns[0].Width = Properties.Settings.Default.AssemblyColumnSize;

            // The sorter is built after the saved column width is applied and is given three
            // string sort types.
            lvwSorter = new ListViewColumnSorter(lstGAC, true, SortColumnType.StringType, SortColumnType.StringType, SortColumnType.StringType);
            
            if (Properties.Settings.Default.PreviousMachines != null) 
            {
                txtMachines.Text = Properties.Settings.Default.PreviousMachines;
            }
            // Restores the filter unconditionally, unlike the machine list above, which is
            // restored only when it is not null.
            txtFilter.Text = Properties.Settings.Default.PreviousFilter;
            autoShowDifferencesToolStripMenuItem.Checked = Properties.Settings.Default.AutoHighlightDiff;
		}

		/// <summary>
		/// Writes every restorable setting back in one Save, mirroring what the Load handler reads.
		/// </summary>
		private void CompareMatrix_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
            //save settings
            if (WindowState == FormWindowState.Normal)
            {
                // Bounds are stored only in the Normal state, so a maximized or minimized window
                // does not overwrite the last normal placement.
                Properties.Settings.Default.CompareMatrixLocation = this.Location;
                Properties.Settings.Default.CompareMatrixSize = this.Size;
            }

            Properties.Settings.Default.AutoHighlightDiff = autoShowDifferencesToolStripMenuItem.Checked;
            Properties.Settings.Default.PreviousFilter = txtFilter.Text;
            // Column 0 is the Assembly column, which Compare never removes, so it always exists
            // here.
            Properties.Settings.Default.AssemblyColumnSize = lstGAC.Columns[0].Width;
            Properties.Settings.Default.PreviousMachines = txtMachines.Text;
            Properties.Settings.Default.Save();
		}

        /// <summary>
        /// Rebuilds the grid from scratch. Each valid computer's cache is loaded in turn and merged
        /// by entry name. The machine columns are then recreated and one row is added per merged
        /// entry. Any exception is shown in full in a message box, and the grid can then be left
        /// partly built.
        /// </summary>
        private void cmdCompare_Click(object sender, System.EventArgs e)
        {
            try
            {
                // With an empty machine list the click does nothing, and the previous grid stays
                // on screen.
                if (txtMachines.Text.Length > 0)
                {
                    // The report and XML export stay disabled until a compare finishes, so they
                    // never read a half-built grid.
                    viewAsHTMLReportToolStripMenuItem.Enabled = false;
                    exportAsXMLToolStripMenuItem.Enabled = false;
                    differenceCount = 0;
                    lvwSorter.Disable();
                    lstGAC.Items.Clear();
                    // Lets the cleared list repaint before the long loading loop blocks the UI
                    // thread.
                    Application.DoEvents();
                    Cursor.Current = Cursors.WaitCursor;

                    bool same;
                    // Spaces around names are allowed because each part is trimmed before
                    // validation. Empty parts from doubled commas are passed to the validator as
                    // empty strings.
                    string[] machines = txtMachines.Text.Split(',');
                    GACMatrix matrix = new GACMatrix();
                    matrix.Machines = new List<string>();

                    foreach (string machine in machines)
                    {
                        if (NetTools.IsValidMachineName(machine.Trim()))
                        {
                            // Names are stored trimmed and upper-cased because the grid columns
                            // are named from this list, and the grid rows below match membership by
                            // exact column text. Names that fail validation are dropped without any
                            // message.
                            matrix.Machines.Add(machine.Trim().ToUpper()); // create machine list
                        }
                    }
                    
                    for (int machine = 0; machine < matrix.Machines.Count; machine++)
                    {
                        GACList gl = new GACList();
                        // The filter is used as a prefix pattern. An empty filter becomes "*", and
                        // "System" becomes "System*".
                        gl.LoadList(matrix.Machines[machine], txtFilter.Text + "*"); // load one GAC
                        foreach (GACEntry entry in gl.Assemblies)
                        {
                            GACMatrixEntry gme;
                            // The two constructors differ only in whether the file size is passed.
                            // Rows are merged below by GACEntryName alone.
                            if (chkCompareFileSize.Checked)
                                gme = new GACMatrixEntry(entry.AssemblyName, entry.AssemblyVersion.ToString(), entry.Culture, entry.PublicKeyToken, entry.FileSize, entry.GacType);
                            else
                                gme = new GACMatrixEntry(entry.AssemblyName, entry.AssemblyVersion.ToString(), entry.Culture, entry.PublicKeyToken, entry.GacType);

                            // Cuts the leading \\ plus computer name plus separator from the first
                            // file path. For computer SRV1 (4 characters) that is 3 + 4 = 7
                            // characters, leaving a path that export and file compare later rejoin
                            // after \\SRV1\.
                            gme.EntryPath = entry.AssemblyPath[0].Substring(3 + matrix.Machines[machine].Length);
                            gme.Machines = new List<string>();
                            gme.Machines.Add(matrix.Machines[machine]);

                            bool found = false;
                            // Linear search over the entries merged so far. A match adds only this
                            // computer to the existing entry, so that entry keeps the path of the
                            // first computer that reported it.
                            foreach (GACMatrixEntry fme in matrix.gacMatrixEntries)                       // if entry allready exists, add machine to entry
                            {
                                if (fme.GACEntryName == gme.GACEntryName)
                                {
                                    fme.Machines.Add(matrix.Machines[machine]);
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                            {
                                matrix.gacMatrixEntries.Add(gme);
                            }
                        }
                    }

                    // remove previous machine columns, keep the assembly column
                    for (int column = lstGAC.Columns.Count - 1; column > 0; column--)
                    {
                        // Runs from the last column down to index 1, so removal does not shift the
                        // indexes still to be visited and the Assembly column at index 0 survives.
                        lstGAC.Columns.Remove(lstGAC.Columns[column]);
                    }

                    // add machinenames as columns
                    foreach (string machine in matrix.Machines)
                    {
                        // A computer listed twice in the text box is loaded twice and gets two
                        // columns with the same heading.
                        lstGAC.Columns.Add(machine.Trim(), 100);
                    }

                    // Puts the entries in their own comparison order before insertion. The grid is
                    // sorted again afterwards.
                    matrix.gacMatrixEntries.Sort();

                    // insert entries to grid
                    foreach (GACMatrixEntry gme in matrix.gacMatrixEntries)
                    {
                        same = true;
                        ListViewItem lvi = new ListViewItem(gme.GACEntryName);
                        // Column text equals the stored upper-cased name, so Contains matches
                        // exactly. For three computers where the entry exists on two, the row gets
                        // X, X and a blank and counts as one difference.
                        for (int machine = 1; machine < lstGAC.Columns.Count; machine++)
                        {
                            string ismachine = gme.Machines.Contains(lstGAC.Columns[machine].Text) ? "X" : " ";
                            lvi.SubItems.Add(ismachine);
                            if (ismachine == " ")
                            {
                                same = false;
                            }
                        }
                        lvi.Tag = gme;
                        lstGAC.Items.Add(lvi);
                        if (!same)
                            differenceCount++;
                    }
                    // Sorting is switched back on only after all rows are in, and then an explicit
                    // ascending sort by the list's own comparer orders the finished grid.
                    lvwSorter.Enable();

                    lstGAC.Sorting = SortOrder.Ascending;
                    lstGAC.Sort();

                    Cursor.Current = Cursors.Default;
                    toolStripStatusLabelItemCount.Text = lstGAC.Items.Count.ToString() + " entries found," + differenceCount.ToString() + " differences";
                    viewAsHTMLReportToolStripMenuItem.Enabled = true;
                    exportAsXMLToolStripMenuItem.Enabled = true;
                    // Passing nulls is harmless because the highlight handler uses neither
                    // argument.
                    if (autoShowDifferencesToolStripMenuItem.Checked)
                        highlightDifferencesToolStripMenuItem_Click(null, null);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Seeds the picker with the names already typed, skipping empty parts. On OK it replaces
        /// the text box with the picker's selection joined by commas.
        /// </summary>
        private void cmdSelectMachines_Click(object sender, System.EventArgs e)
        {
            EditMachineNames ems = new EditMachineNames();
            
            string[] prevSelectedMachine = txtMachines.Text.Split(',');
            foreach (string prevSelMach in prevSelectedMachine)
            {
                if (prevSelMach.Trim().Length > 0)
                    ems.AddSelectedMachine(prevSelMach.Trim());
            }
            if (ems.ShowDialog() == DialogResult.OK)
            {
                txtMachines.Text = "";
                foreach (string machine in ems.SelectedMachines)
                    txtMachines.Text += machine + ",";
                
                // Removes the trailing comma left by the join loop. For A and B the loop builds
                // "A,B," and this gives "A,B".
                txtMachines.Text = txtMachines.Text.Trim(',');
                // The text assignments above already raise TextChanged, which sets this button
                // from the text length; this line then enables it again.
                cmdCompare.Enabled = true;
            }
        }

        private void lstGAC_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            toolStripStatusLabelSelectedItems.Text = lstGAC.SelectedItems.Count.ToString() + " item(s) selected";
            // Copying files and visual comparison both need at least one row whose Tag holds a
            // matrix entry, so they follow the selection count.
            exportAssemblysetToToolStripMenuItem.Enabled = (lstGAC.SelectedItems.Count > 0);
            exploreAssemblysetToolStripMenuItem.Enabled = (lstGAC.SelectedItems.Count > 0);
        }

        private void lstGAC_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+A selects every row. Space toggles the light blue marker on each selected row,
            // so rows carrying another highlight colour turn light blue.
            if (e.KeyCode == Keys.A && e.Control == true)
            {
                foreach (ListViewItem lvi in lstGAC.Items)
                    lvi.Selected = true;
            }
            else if (e.KeyCode == Keys.Space)
            {
                foreach (ListViewItem lvi in lstGAC.SelectedItems)
                {
                    if (lvi.BackColor == Color.LightBlue)
                    {
                        lvi.BackColor = SystemColors.Window;
                    }
                    else
                    {
                        lvi.BackColor = Color.LightBlue;
                    }
                }
            }
        }

        private void txtMachines_TextChanged(object sender, EventArgs e)
        {
            cmdCompare.Enabled = (txtMachines.Text.Length > 0);
        }

        /// <summary>
        /// Builds a table mirroring the grid plus a trailing class column, then appends a separator
        /// row and a totals row. It writes the result as an HTML page in the application data
        /// folder and opens it. Errors are shown in a message box, and the cursor is reset in the
        /// finally block.
        /// </summary>
        private void viewAsHTMLReportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DataTable dt = new DataTable();
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                // One counter per machine column. Index 0 of the grid is the Assembly column, so
                // grid column i adds to totals[i - 1].
                int[] totals = new int[lstGAC.Columns.Count - 1];
                // One slot per grid column plus one for the class column. The same array is filled
                // again for every row before it is added.
                string[] row = new string[lstGAC.Columns.Count + 1];

                foreach (ColumnHeader column in lstGAC.Columns)
                {
                    dt.Columns.Add(column.Text);
                }
                // The extra column carries same, diff, total or empty, matching the .diff and
                // .total styles registered below.
                dt.Columns.Add("class");

                bool same;
                foreach (ListViewItem lvi in lstGAC.Items)
                {
                    same = true;
                    for (int i = 0; i < lstGAC.Columns.Count; i++)
                    {
                        row[i] = lvi.SubItems[i].Text;
                        if (i > 0)
                        {
                            totals[i - 1] += (lvi.SubItems[i].Text == "X") ? 1 : 0;
                            // A row is same only when every machine cell is X, the same rule
                            // Compare uses to count differences.
                            if (lvi.SubItems[i].Text != "X")
                            {
                                same = false;
                            }
                        }
                    }
                    row[lstGAC.Columns.Count] = (same) ? "same" : "diff";
                    dt.Rows.Add(row);
                }

                // add totals to datatable
                row[0] = "<hr />";
                for (int column = 1; column < lstGAC.Columns.Count; column++)
                {
                    row[column] = "<hr />";
                }
                row[lstGAC.Columns.Count] = "";
                dt.Rows.Add(row);

                // With two computers and rows X/X, X/blank and blank/X, the totals row reads 2 and
                // 2, and the difference count comes from the last Compare.
                row[0] = "Totals - " + lstGAC.Items.Count.ToString() + " item(s), " + differenceCount.ToString() + " differences";
                for (int tot = 1; tot < lstGAC.Columns.Count; tot++)
                {
                    row[tot] = totals[tot - 1].ToString();
                }
                row[lstGAC.Columns.Count] = "total";
                dt.Rows.Add(row);

                string outputPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GACReport.htm");
                HTMLReportWriter rw = new HTMLReportWriter();
                rw.AddStyle("h1", "color:maroon");
                rw.AddStyle("table", "border-collapse:collapse;border-spacing:1");
                rw.AddStyle("th", "text-align:left;background-color:WhiteSmoke");
                rw.AddStyle(".diff", "background-color:lightsalmon");
                rw.AddStyle(".total", "background-color:WhiteSmoke");
                rw.AddStyle(".footer", "font-style:italic;background-color:WhiteSmoke");
                rw.AddHeading1("GAC compare report");
                rw.AddHorisontalLine();
                rw.AddTableWithClass(dt);
                rw.AddHorisontalLine();
                rw.AddParagraph("Report date: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "footer");
                // A false result leaves the page unopened and shows the writer's LastError
                // instead.
                if (rw.WriteDocument(outputPath) == true)
                {
                    // Mono's shell execute does not hand a document to the desktop, so there
                    // xdg-open is started for it.
                    if (Environment.OSVersion.Platform == PlatformID.Unix)
                        System.Diagnostics.Process.Start("xdg-open", "\"" + outputPath + "\"");
                    else
                        System.Diagnostics.Process.Start(outputPath);
                }
                else
                {
                    MessageBox.Show(rw.LastError, "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                Cursor.Current = Cursors.Default;
            }
        }

        private void exportAsXMLToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (saveFileDialogXMLExport.ShowDialog() == DialogResult.OK)
            {
                ExportToXML(saveFileDialogXMLExport.FileName);
            }
        }

        /// <summary>
        /// Writes the grid as indented UTF-8 XML: a cagcompare root with a headings list of every
        /// column title, then a data element with one row element per grid row. File.Create
        /// replaces any existing file, and errors are not caught here.
        /// </summary>
        private void ExportToXML(string xmlOutputFile)
        {
            FileStream stream = File.Create(xmlOutputFile);
            using (XmlTextWriter xwriter = new XmlTextWriter(stream, Encoding.UTF8)) 
            { 
                xwriter.Formatting = Formatting.Indented;
                // Nested elements are indented by five spaces.
                xwriter.Indentation = 5;
                xwriter.IndentChar = ' ';
                xwriter.WriteStartDocument();

                xwriter.WriteStartElement("cagcompare");
                xwriter.WriteStartElement("headings");
                foreach (ColumnHeader columnHeader in lstGAC.Columns)
                {
                    xwriter.WriteStartElement("heading");
                    xwriter.WriteString(columnHeader.Text);
                    xwriter.WriteEndElement();
                }
                xwriter.WriteEndElement();

                xwriter.WriteStartElement("data");
                foreach (ListViewItem row in lstGAC.Items)
                {
                    xwriter.WriteStartElement("row");
                    for (int column = 0; column < lstGAC.Columns.Count; column++)
                    {
                        // Each cell is written as an element named after its column header, so
                        // machine names and the "Assembly" heading become element names, encoded
                        // where a name is not a valid XML name (9SRV becomes _x0039_SRV).
                        xwriter.WriteStartElement(XmlConvert.EncodeLocalName(lstGAC.Columns[column].Text));
                        xwriter.WriteString(row.SubItems[column].Text);
                        xwriter.WriteEndElement();
                    }
                    xwriter.WriteEndElement();
                }
                xwriter.WriteEndElement();

                xwriter.WriteEndElement();

                xwriter.WriteEndDocument();
                // The stream is closed after the writer's using block has ended.
                xwriter.Flush();
            }
            stream.Close();
        }

        /// <summary>
        /// Copies the file behind each selected row from every computer that holds it into a chosen
        /// folder, one subfolder per computer. Each copy that fails adds a line to the error text,
        /// and the remaining files are still copied. A single message at the end gives the number
        /// of files copied.
        /// </summary>
        private void exportAssemblysetToToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string selectedPath = "";
            string machineRootPath;
            string sourceFileName;
            string outputFullFileName;
            string relativePath;
            int fileCount = 0;
            StringBuilder sbError = new StringBuilder();
            
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            // Cancelling the folder dialog copies nothing and shows no message.
            if (fbd.ShowDialog() == DialogResult.OK)
            {
                Cursor.Current = Cursors.WaitCursor;
                selectedPath = fbd.SelectedPath;

                foreach (ListViewItem lvi in lstGAC.SelectedItems)
                {
                    GACMatrixEntry gme = (GACMatrixEntry)lvi.Tag;

                    foreach (string machine in gme.Machines)
                    {
                        try
                        {
                            machineRootPath = Path.Combine(selectedPath, machine);
                            // Keeps only the part after "assembly\", a marker 9 characters long. A
                            // path ending in assembly\GAC_MSIL\Foo\Foo.dll copied for SRV1 lands
                            // at <folder>\SRV1\GAC_MSIL\Foo\Foo.dll.
                            relativePath = gme.EntryPath.Substring(gme.EntryPath.IndexOf("assembly\\") + 9);
                            outputFullFileName = Path.Combine(machineRootPath, relativePath);
                            // Rebuilds the UNC source from the computer name and the path cut in
                            // Compare, reversing the prefix removal there.
                            sourceFileName = "\\\\" + machine + "\\" + gme.EntryPath;

                            if (!Directory.Exists(Path.GetDirectoryName(outputFullFileName)))
                            {
                                Directory.CreateDirectory(Path.GetDirectoryName(outputFullFileName));
                            }
                            // Overwrites an existing target, so exporting the same selection again
                            // replaces the earlier copies.
                            File.Copy(sourceFileName, outputFullFileName, true);
                            fileCount++;
                        }
                        catch (Exception ex)
                        {
                            sbError.AppendLine("Error exporting " + gme.EntryPath + ":" + ex.Message);
                        }
                    }
                }
                Cursor.Current = Cursors.Default;
                if (sbError.Length > 0)
                {
                    MessageBox.Show("Export done with errors. " + fileCount.ToString() + " file(s) copied.\r\n" + sbError.ToString(), "Export done with errors", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    MessageBox.Show("Export done without errors. " + fileCount.ToString() + " file(s) copied.", "Export", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Collects the UNC path of every selected entry on every computer that holds it and opens
        /// them in a non-modal file comparison window. A path that cannot be built is reported and
        /// skipped.
        /// </summary>
        private void exploreAssemblysetToolStripMenuItem_Click(object sender, EventArgs e)
        {
            List<string> files = new List<string>();
            foreach (ListViewItem lvi in lstGAC.SelectedItems)
            {
                GACMatrixEntry gme = (GACMatrixEntry)lvi.Tag;

                foreach (string machine in gme.Machines)
                {
                    try
                    {
                        // Combining \\ with SRV1 and the stored path gives \\SRV1\<path>, the same
                        // source file that the export copies.
                        files.Add(Path.Combine(@"\\", machine, gme.EntryPath));
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            // The window is shown even when no path was collected.
            new CompareFiles() { SelectedFiles = files }.Show();
        }

        /// <summary>
        /// Colours rows that lack an X in any machine column. Rows present everywhere keep whatever
        /// colour they already had, so earlier highlights remain.
        /// </summary>
        private void highlightDifferencesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int columns = lstGAC.Columns.Count;
            bool sameinall;

            foreach (ListViewItem lvi in lstGAC.Items)
            {
                sameinall = true;
                // The scan stops at the first blank cell. With only the Assembly column present,
                // the loop never runs and no row is coloured.
                for (int column = 1; column < columns; column++)
                {
                    if (lvi.SubItems[column].Text != "X")
                    {
                        sameinall = false;
                        break;
                    }
                }
                if (sameinall == false)
                {
                    lvi.BackColor = Color.LightSalmon;
                }
            }
        }

        /// <summary>
        /// The opposite test: rows with an X in every machine column turn light green, and other
        /// rows keep their colour. With no machine columns, every row qualifies.
        /// </summary>
        private void highlightSimilarToolStripMenuItem_Click(object sender, EventArgs e)
        {
            int columns = lstGAC.Columns.Count;
            bool sameinall;

            foreach (ListViewItem lvi in lstGAC.Items)
            {
                sameinall = true;
                for (int column = 1; column < columns; column++)
                {
                    if (lvi.SubItems[column].Text != "X")
                    {
                        sameinall = false;
                        break;
                    }
                }
                if (sameinall)
                {
                    lvi.BackColor = Color.LightGreen;
                }
            }
        }

        /// <summary>
        /// Adds the marker to the selected rows only; unlike the Space key, it never clears it.
        /// </summary>
        private void highlightSelectedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem lvi in lstGAC.SelectedItems)
                lvi.BackColor = Color.LightBlue;
        }

        /// <summary>
        /// Holds the last search text so the next search dialog opens prefilled with it.
        /// </summary>
        private string lastHighLightSearch = "";
        
        /// <summary>
        /// Case-insensitive substring match on the Assembly column only. Matching rows turn light
        /// blue and all others are reset to the window colour, replacing any earlier highlight.
        /// </summary>
        private void highlightBySearchToolStripMenuItem_Click(object sender, EventArgs e)
        {
            InputBox ib = new InputBox();
            ib.InputString = lastHighLightSearch;
            ib.PromptString = "Search for";
            ib.Caption = "Highlight by search";

            if (ib.ShowDialog() == DialogResult.OK)
            {
                // An empty search leaves every colour unchanged, but it is still remembered as the
                // last search.
                if (ib.InputString.Length > 0)
                {
                    foreach (ListViewItem lvi in lstGAC.Items)
                    {
                        if (lvi.Text.ToUpper().Contains(ib.InputString.ToUpper()))
                            lvi.BackColor = Color.LightBlue;
                        else
                            lvi.BackColor = SystemColors.Window;
                    }
                }
                lastHighLightSearch = ib.InputString;
            }

        }

        /// <summary>
        /// Resets every row to the system window colour, the same value the toggle and search
        /// handlers use as "not highlighted".
        /// </summary>
        private void clearToolStripMenuItem_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem lvi in lstGAC.Items)
                lvi.BackColor = SystemColors.Window;
        }

        /// <summary>
        /// Starts the program named Explore with the given path as its argument.
        /// </summary>
        private void ExploreDir(string path)
        {
            System.Diagnostics.Process.Start("Explore", path);
        }

        /// <summary>
        /// Starts Explorer.exe directly, without the shell. When the path names an existing file,
        /// its containing directory is passed instead.
        /// </summary>
        private void ExplorePath(string path)
        {
            System.Diagnostics.ProcessStartInfo psInfo = new System.Diagnostics.ProcessStartInfo("Explorer.exe");
            psInfo.UseShellExecute = false;
            if (System.IO.File.Exists(path))
                path = Path.GetDirectoryName(path);
            psInfo.Verb = "select";
            psInfo.Arguments = path;
            System.Diagnostics.Process.Start(psInfo);
        }
	}
}
