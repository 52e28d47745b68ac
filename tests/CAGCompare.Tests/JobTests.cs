using System;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;
using ZalsaVel.CAGCompare.Properties;

namespace ZalsaVel.CAGCompare.Tests
{
    /// <summary>
    /// Each job of the main window, run on two stand-in machines.
    /// </summary>
    public class JobTests : OnTwoMachines
    {
        /// <summary>
        /// Each setting the window restores gets a distinct value before the window is created, so
        /// every control can be checked against it.
        /// </summary>
        [Fact]
        public void StartRestoresTheSettingsAndClosingSavesThem()
        {
            // Program.Main has run the first start's settings upgrade before the window opens.
            Settings.Default.NewVersion = false;
            Settings.Default.PreviousMachines = "cagtesta";
            Settings.Default.PreviousFilter = "Al";
            Settings.Default.AutoHighlightDiff = true;
            Settings.Default.AssemblyColumnSize = 222;
            Settings.Default.CompareMatrixSize = new Size(700, 500);
            CompareGAC window = new CompareGAC();
            window.Show();

            Assert.Equal("Global Assembly Cache Comparer - 1.0.0", window.Text);
            Assert.Equal("cagtesta", Find<TextBox>(window, "txtMachines").Text);
            Assert.Equal("Al", Find<TextBox>(window, "txtFilter").Text);
            Assert.True(((ToolStripMenuItem)Menu(window, "autoShowDifferencesToolStripMenuItem")).Checked);
            Assert.Equal(222, Grid(window).Columns[0].Width);
            Assert.Equal(new Size(700, 500), window.Size);

            // Clearing the machine box disables Compare straight away, without a compare having
            // run.
            Find<TextBox>(window, "txtMachines").Text = "";
            Assert.False(Find<Button>(window, "cmdCompare").Enabled);
            Find<TextBox>(window, "txtFilter").Text = "Be";
            Grid(window).Columns[0].Width = 333;
            window.Close();
            // Reload drops the in-memory values and reads back what was stored, so the checks
            // below pass only if closing the window saved them.
            Settings.Default.Reload();

            // An empty machine box is saved as an empty string, not skipped.
            Assert.Equal("", Settings.Default.PreviousMachines);
            Assert.Equal("Be", Settings.Default.PreviousFilter);
            Assert.Equal(333, Settings.Default.AssemblyColumnSize);
        }

        [Fact]
        public void PickMachinesOffersThoseUsedBeforeAndWritesTheCheckedOnes()
        {
            // A remembered name that is not in the machine box, so the dialog should offer it
            // unchecked.
            Settings.Default.PreviousMachineList = new StringCollection() { "OLDBOX" };
            CompareGAC window = Compare("cagtesta", "", false);
            string[] listed = null;
            WhenDialogShows(dialog =>
            {
                CheckedListBox machines = Find<CheckedListBox>(dialog, "clbMachines");
                // Records each listed name with + for checked or - for unchecked, in list order.
                listed = machines.Items.Cast<string>().Select(name => name + (machines.GetItemChecked(machines.Items.IndexOf(name)) ? "+" : "-")).ToArray();
                Find<Button>(dialog, "cmdAdd").PerformClick();
                Find<TextBox>(dialog, "txtMachineName").Text = "cagtestb";
                // A typed name is added checked, after the first Add with an empty box listed
                // nothing.
                Find<Button>(dialog, "cmdAdd").PerformClick();
                Find<Button>(dialog, "cmdOK").PerformClick();
            });
            // The trailing comma and space leave an empty name, which the dialog does not offer
            // and the rewritten text drops.
            Find<TextBox>(window, "txtMachines").Text = "cagtesta, ";
            Find<Button>(window, "cmdSelectMachines").PerformClick();

            // Names from the machine box come first and checked, remembered ones after them and
            // unchecked.
            Assert.Equal(new[] { "cagtesta+", "OLDBOX-" }, listed);
            Assert.Equal("cagtesta,cagtestb", Find<TextBox>(window, "txtMachines").Text);
            Assert.True(Find<Button>(window, "cmdCompare").Enabled);
            // Every listed name is remembered in list order, with the unchecked OLDBOX included
            // and the added name last.
            Assert.Equal(new[] { "cagtesta", "OLDBOX", "cagtestb" }, Settings.Default.PreviousMachineList.Cast<string>());
        }

        [Fact]
        public void CompareShowsARowPerAssemblyWithTheMachinesThatHaveIt()
        {
            // The name with a space gets no column, as the headings below show; the other two are
            // shown in capitals.
            CompareGAC window = Compare("cagtesta, bad name, cagtestb", "", true, autoHighlight: true);

            // Here each row text carries the file size in KB, so Beta, whose files differ in size,
            // gets one row per machine.
            long small = KB(Small), large = KB(Large);
            string[] expected =
            {
                "Alpha (1.0.0.0, neutral, " + Token + ", " + small + " KB, GAC_MSIL)|X|X",
                "Beta (4.0.0.0, de-DE, " + Token + ", " + large + " KB, GAC4_MSIL)|X| ",
                "Beta (4.0.0.0, de-DE, " + Token + ", " + small + " KB, GAC4_MSIL)| |X",
                "Delta (1.0.0.0, neutral, " + Token + ", " + small + " KB, GAC_MSIL)|X| ",
                "Delta (2.0.0.0, neutral, " + Token + ", " + small + " KB, GAC_MSIL)| |X",
                "Gamma (2.0.0.0, neutral, " + Token + ", " + small + " KB, GAC_32)|X| ",
            };
            // Both sides are sorted, so this checks only which rows exist; the order is checked on
            // the next line.
            Assert.Equal(expected.OrderBy(row => row), Rows(window).OrderBy(row => row));
            // The grid comes up sorted by the assembly text in current-culture order.
            Assert.Equal(Rows(window).OrderBy(row => row, StringComparer.CurrentCulture), Rows(window));
            Assert.Equal(new[] { "Assembly", "CAGTESTA", "CAGTESTB" }, Grid(window).Columns.Cast<ColumnHeader>().Select(column => column.Text));
            // Six rows, of which only Alpha is present on both machines: 6 - 1 = 5 differences.
            Assert.Equal("6 entries found,5 differences", Status(window, "toolStripStatusLabelItemCount"));
            // With automatic highlighting on, a differing row such as Gamma is coloured
            // LightSalmon after the compare, and a row present on both machines is not.
            Assert.Equal(Color.LightSalmon, Row(window, "Gamma").BackColor);
            Assert.NotEqual(Color.LightSalmon, Row(window, "Alpha").BackColor);

            // A new compare with the filter Be and without file sizes: the two Beta rows become
            // one row, present on both, with no KB in its text, so there are 0 differences.
            Find<TextBox>(window, "txtFilter").Text = "Be";
            Find<CheckBox>(window, "chkCompareFileSize").Checked = false;
            Find<Button>(window, "cmdCompare").PerformClick();

            Assert.Equal(new[] { "Beta (4.0.0.0, de-DE, " + Token + ", GAC4_MSIL)|X|X" }, Rows(window));
            Assert.Equal("1 entries found,0 differences", Status(window, "toolStripStatusLabelItemCount"));
        }

        [Fact]
        public void AColumnClickSortsByThatColumnAndASecondOneReverses()
        {
            // Without KB in the texts, Beta is one row and the grid has five rows.
            CompareGAC window = Compare("cagtesta,cagtestb", "", false);

            // Raises a click on column 2, the CAGTESTB header; ascending text order puts the blank
            // cells, which are rows missing on CAGTESTB, before the X cells.
            Raise(Grid(window), "OnColumnClick", new ColumnClickEventArgs(2));
            Assert.Equal(new[] { " ", " ", "X", "X", "X" }, Grid(window).Items.Cast<ListViewItem>().Select(item => item.SubItems[2].Text));
            Assert.StartsWith("Delta (1.0.0.0", Grid(window).Items[0].Text);

            // A second click on the same column flips the order to descending.
            Raise(Grid(window), "OnColumnClick", new ColumnClickEventArgs(2));
            Assert.Equal(new[] { "X", "X", "X", " ", " " }, Grid(window).Items.Cast<ListViewItem>().Select(item => item.SubItems[2].Text));

            // A click on another column sorts ascending again, here by the assembly text.
            Raise(Grid(window), "OnColumnClick", new ColumnClickEventArgs(0));
            Assert.Equal(Rows(window).OrderBy(row => row, StringComparer.CurrentCulture), Rows(window));
        }

        [Fact]
        public void HighlightsColourTheRowsTheyAreFor()
        {
            CompareGAC window = Compare("cagtesta,cagtestb", "", false);
            ListView grid = Grid(window);

            // Both highlights are applied together: differing rows turn LightSalmon and rows on
            // both machines turn LightGreen.
            Menu(window, "highlightDifferencesToolStripMenuItem").PerformClick();
            Menu(window, "highlightSimilarToolStripMenuItem").PerformClick();
            Assert.Equal(Color.LightSalmon, Row(window, "Gamma").BackColor);
            Assert.Equal(Color.LightGreen, Row(window, "Alpha").BackColor);

            // Ctrl+A selects all five rows and the status bar counts them.
            Raise(grid, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.A));
            Assert.Equal(5, grid.SelectedItems.Count);
            Assert.Equal("5 item(s) selected", Status(window, "toolStripStatusLabelSelectedItems"));
            // Clear puts every row back to the window colour.
            Menu(window, "clearToolStripMenuItem").PerformClick();
            Assert.All(grid.Items.Cast<ListViewItem>(), item => Assert.Equal(SystemColors.Window, item.BackColor));

            grid.SelectedItems.Clear();
            Row(window, "Gamma").Selected = true;
            // Only the selected row, Gamma, turns LightBlue.
            Menu(window, "highlightSelectedToolStripMenuItem").PerformClick();
            Assert.Equal(Color.LightBlue, Row(window, "Gamma").BackColor);
            // Space toggles the highlight of the selected row: off here, and on again below.
            Raise(grid, "OnKeyDown", new KeyEventArgs(Keys.Space));
            Assert.Equal(SystemColors.Window, Row(window, "Gamma").BackColor);
            Raise(grid, "OnKeyDown", new KeyEventArgs(Keys.Space));
            Assert.Equal(Color.LightBlue, Row(window, "Gamma").BackColor);

            string offered = null;
            // The first search enters DELTA; the second only records the text its dialog opens
            // with and then cancels.
            WhenDialogShows(dialog =>
            {
                Find<TextBox>(dialog, "txtInput").Text = "DELTA";
                Find<Button>(dialog, "cmdOK").PerformClick();
            });
            Menu(window, "highlightBySearchToolStripMenuItem").PerformClick();
            WhenDialogShows(dialog =>
            {
                offered = Find<TextBox>(dialog, "txtInput").Text;
                Find<Button>(dialog, "cmdCancel").PerformClick();
            });
            Menu(window, "highlightBySearchToolStripMenuItem").PerformClick();

            Assert.Equal("DELTA", offered);
            // The row texts are not in capitals but match DELTA, so the search ignores case; the
            // two Delta rows are the only LightBlue ones.
            Assert.Equal(new[] { "Delta (1", "Delta (2" }, grid.Items.Cast<ListViewItem>().Where(item => item.BackColor == Color.LightBlue).Select(item => item.Text.Substring(0, 8)));
            // Gamma's earlier LightBlue does not survive the searches.
            Assert.Equal(SystemColors.Window, Row(window, "Gamma").BackColor);
        }

        [Fact]
        public void HtmlReportIsWrittenAndHandedToTheDesktop()
        {
            // The report goes to a fixed name under the application data folder, and the copy made
            // when it is opened goes to the temp folder.
            string report = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "GACReport.htm");
            string opened = Path.Combine(Path.GetTempPath(), "cagcompare-opened.htm");
            // Both files are deleted first, so files left from an earlier run can't satisfy the
            // checks.
            File.Delete(report);
            File.Delete(opened);
            // xdg-open hands a file to the program named in BROWSER when the desktop names none.
            Environment.SetEnvironmentVariable("BROWSER", "cp %s " + opened);
            CompareGAC window = Compare("cagtesta,cagtestb", "", false);

            Menu(window, "viewAsHTMLReportToolStripMenuItem").PerformClick();
            // Opening the report runs the cp command in another process, so the test polls up to
            // 100 times at 100 ms, ten seconds in all, for the copy to appear.
            for (int wait = 0; wait < 100 && !File.Exists(opened); wait++)
                System.Threading.Thread.Sleep(100);

            string html = File.ReadAllText(opened);
            // The file handed to the desktop is the written report itself.
            Assert.Equal(File.ReadAllText(report), html);
            Assert.Contains(".diff {background-color:lightsalmon}", html);
            Assert.Contains("<h1>GAC compare report</h1>", html);
            Assert.Contains("<tr><th>Assembly</th><th>CAGTESTA</th><th>CAGTESTB</th></tr>", html);
            // Row classes follow the comparison: same for rows on both machines and diff for the
            // others, which the diff style colours lightsalmon.
            Assert.Contains("<tr class=\"same\"><td>Alpha (1.0.0.0, neutral, " + Token + ", GAC_MSIL)</td><td>X</td><td>X</td></tr>", html);
            Assert.Contains("<tr class=\"diff\"><td>Gamma (2.0.0.0, neutral, " + Token + ", GAC_32)</td><td>X</td><td> </td></tr>", html);
            Assert.Contains("<tr class=\"total\"><td>Totals - 5 item(s), 3 differences</td><td>4</td><td>3</td></tr>", html);
            Assert.Contains("<p class=\"footer\">Report date: " + DateTime.Now.ToString("yyyy-MM-dd"), html);
        }

        [Fact]
        public void ExportAsXmlWritesTheHeadingsAndARowPerGridRow()
        {
            string file = Path.Combine(Path.GetTempPath(), "cagcompare-export.xml");
            File.Delete(file);
            // A third name starts with a digit, and the filter Gam leaves only the Gamma row.
            CompareGAC window = Compare("cagtesta,cagtestb,9cagtest", "Gam", false);
            WhenDialogShows(dialog =>
            {
                // The save dialog is filled in through its private file-name box and Save button,
                // which are looked up by field name.
                SaveFileDialog save = CommonDialogOf<SaveFileDialog>(dialog);
                Field<ComboBox>(save, "fileNameComboBox").Text = file;
                Field<Button>(save, "openSaveButton").PerformClick();
            });
            Menu(window, "exportAsXMLToolStripMenuItem").PerformClick();

            XElement root = XDocument.Load(file, LoadOptions.PreserveWhitespace).Root;
            Assert.Equal("cagcompare", root.Name.LocalName);
            Assert.Equal(new[] { "Assembly", "CAGTESTA", "CAGTESTB", "9CAGTEST" }, root.Element("headings").Elements("heading").Select(heading => heading.Value));
            XElement row = root.Element("data").Elements("row").Single();
            Assert.Equal("Gamma (2.0.0.0, neutral, " + Token + ", GAC_32)", row.Element("Assembly").Value);
            Assert.Equal("X", row.Element("CAGTESTA").Value);
            Assert.Equal(" ", row.Element("CAGTESTB").Value);
            // An XML element name can't start with a digit, so the leading 9 is written as
            // _x0039_, as XmlConvert.EncodeName does; the cell is blank, like CAGTESTB's.
            Assert.Equal(" ", row.Element("_x0039_CAGTEST").Value);
        }

        [Fact]
        public void ExportAssemblysetCopiesEachSelectedFileFromEachMachine()
        {
            string folder = Path.Combine(Path.GetTempPath(), "cagcompare-set");
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            CompareGAC window = Compare("cagtesta,cagtestb", "", false);
            Row(window, "Alpha").Selected = true;
            Row(window, "Beta").Selected = true;
            // Removing Alpha's file from CAGTESTB makes one of the four copies fail.
            File.Delete(Share("CAGTESTB", "assembly/GAC_MSIL", "Alpha", "1.0.0.0__" + Token));

            string message = null;
            WhenDialogShows(dialog =>
            {
                // The folder dialog is answered with the target folder and OK; the nested action
                // then reads and closes the message box that reports the result.
                CommonDialogOf<FolderBrowserDialog>(dialog).SelectedPath = folder;
                dialog.DialogResult = DialogResult.OK;
                WhenDialogShows(box =>
                {
                    message = Field<string>(box, "msgbox_text");
                    box.Close();
                });
            });
            Menu(window, "exportAssemblysetToToolStripMenuItem").PerformClick();

            // Four copies are tried, Alpha and Beta from each machine; CAGTESTB's Alpha is gone,
            // so 3 are copied.
            Assert.StartsWith("Export done with errors. 3 file(s) copied.", message);
            Assert.Contains("Alpha.dll", message);
            // Copies land under target, machine, GAC folder, assembly, version folder and then
            // file name.
            Assert.True(File.Exists(Path.Combine(folder, "CAGTESTA/GAC_MSIL/Alpha/1.0.0.0__" + Token + "/Alpha.dll")));
            // Each machine's own Beta file is copied: the large one from CAGTESTA and the small
            // one from CAGTESTB.
            Assert.Equal(File.ReadAllBytes(Large), File.ReadAllBytes(Path.Combine(folder, "CAGTESTA/GAC_MSIL/Beta/v4.0_4.0.0.0_de-DE_" + Token + "/Beta.dll")));
            Assert.Equal(File.ReadAllBytes(Small), File.ReadAllBytes(Path.Combine(folder, "CAGTESTB/GAC_MSIL/Beta/v4.0_4.0.0.0_de-DE_" + Token + "/Beta.dll")));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void VisuallyCompareFilesShowsTheCopiesSideBySide()
        {
            CompareGAC window = Compare("cagtesta,cagtestb", "", false);
            Row(window, "Alpha").Selected = true;
            Row(window, "Beta").Selected = true;
            // CAGTESTB's Alpha file is removed, so one listed path can't be read.
            File.Delete(Share("CAGTESTB", "assembly/GAC_MSIL", "Alpha", "1.0.0.0__" + Token));

            Menu(window, "exploreAssemblysetToolStripMenuItem").PerformClick();

            CompareFiles compare = Application.OpenForms.OfType<CompareFiles>().Single();
            ListViewItem[] files = Find<ListView>(compare, "lstFiles").Items.Cast<ListViewItem>().ToArray();
            // Two selected rows times two machines gives four paths, the missing file included.
            Assert.Equal(4, files.Length);
            ListViewItem betaA = files.Single(file => file.Text.Contains("CAGTESTA") && file.Text.EndsWith("Beta.dll"));
            ListViewItem betaB = files.Single(file => file.Text.Contains("CAGTESTB") && file.Text.EndsWith("Beta.dll"));
            Assert.Equal(new FileInfo(Large).Length.ToString("N0") + " bytes", betaA.SubItems[1].Text);
            Assert.Equal(new FileInfo(Small).Length.ToString("N0") + " bytes", betaB.SubItems[1].Text);
            Assert.Equal("1.0.0.0", betaA.SubItems[3].Text);
            ListViewItem missing = files.Single(file => file.Text.Contains("CAGTESTB") && file.Text.EndsWith("Alpha.dll"));
            // The unreadable path gets only the path and the error message, which names the file.
            Assert.Equal(2, missing.SubItems.Count);
            Assert.Contains("Alpha.dll", missing.SubItems[1].Text);
        }

        [Fact]
        public void GetUniqueAndGetUniqueVersionCompareOneMachineWithAnother()
        {
            GACList a = new GACList(), b = new GACList();
            a.LoadList("CAGTESTA", "*");
            b.LoadList("CAGTESTB", "*");

            // GetUnique keeps the entries of the first list that have no equal in the second; Beta
            // is not unique even though its files differ, because GACEntry equality leaves out
            // FileSize.
            Assert.Equal(new[] { "Delta 1.0.0.0", "Gamma 2.0.0.0" }, a.GetUnique(b.Assemblies).Select(entry => entry.AssemblyName + " " + entry.AssemblyVersion).OrderBy(name => name));
            Assert.Equal(new[] { "Delta 2.0.0.0" }, b.GetUnique(a.Assemblies).Select(entry => entry.AssemblyName + " " + entry.AssemblyVersion));
            Assert.Equal(new[] { "Delta 1.0.0.0" }, a.GetUniqueVersion(b.Assemblies).Select(entry => entry.AssemblyName + " " + entry.AssemblyVersion));
        }
    }
}
