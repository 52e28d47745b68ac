using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalsaVel.CAGCompare.Tests
{
    /// <summary>
    /// Lays out two stand-in machines, /CAGTESTA/c$ and /CAGTESTB/c$, in the Windows cache layout
    /// (read as \\CAGTESTA\c$\... under MONO_IOMAP=all) for each test, and removes them afterwards.
    /// </summary>
    public abstract class OnTwoMachines : IDisposable
    {
        protected const string Token = "0123456789abcdef";
        protected static readonly string Small = typeof(ZalsaVel.Windows.Controls.InputBox).Assembly.Location;
        protected static readonly string Large = typeof(CompareGAC).Assembly.Location;

        protected OnTwoMachines()
        {
            Dispose();
            Lay("CAGTESTA", "assembly/GAC_MSIL", "Alpha", "1.0.0.0__" + Token, Small);
            Lay("CAGTESTB", "assembly/GAC_MSIL", "Alpha", "1.0.0.0__" + Token, Small);
            Lay("CAGTESTA", "Microsoft.NET/assembly/GAC_MSIL", "Beta", "v4.0_4.0.0.0_de-DE_" + Token, Large);
            Lay("CAGTESTB", "Microsoft.NET/assembly/GAC_MSIL", "Beta", "v4.0_4.0.0.0_de-DE_" + Token, Small);
            Lay("CAGTESTA", "assembly/GAC_MSIL", "Delta", "1.0.0.0__" + Token, Small);
            Lay("CAGTESTB", "assembly/GAC_MSIL", "Delta", "2.0.0.0__" + Token, Small);
            Lay("CAGTESTA", "assembly/GAC_32", "Gamma", "2.0.0.0__" + Token, Small);
            Directory.CreateDirectory("/CAGTESTB/c$/Windows/assembly/GAC_32/Gamma/2.0.0.0__" + Token);
        }

        public void Dispose()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                form.Dispose();
            foreach (string machine in new[] { "/CAGTESTA", "/CAGTESTB" })
                if (Directory.Exists(machine))
                    Directory.Delete(machine, true);
        }

        protected static string Share(string machine, string folder, string name, string version)
        {
            return "/" + machine + "/c$/Windows/" + folder + "/" + name + "/" + version + "/" + name + ".dll";
        }

        private static void Lay(string machine, string folder, string name, string version, string content)
        {
            string file = Share(machine, folder, name, version);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.Copy(content, file);
        }

        protected static long KB(string file)
        {
            return new FileInfo(file).Length / 1024;
        }

        /// <summary>
        /// Opens the main window, fills in the compare fields and clicks Compare.
        /// </summary>
        protected static CompareGAC Compare(string machines, string filter, bool fileSize, bool autoHighlight = false)
        {
            CompareGAC window = new CompareGAC();
            window.Show();
            Find<TextBox>(window, "txtMachines").Text = machines;
            Find<TextBox>(window, "txtFilter").Text = filter;
            Find<CheckBox>(window, "chkCompareFileSize").Checked = fileSize;
            ((ToolStripMenuItem)Menu(window, "autoShowDifferencesToolStripMenuItem")).Checked = autoHighlight;
            Find<Button>(window, "cmdCompare").PerformClick();
            return window;
        }

        protected static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true).Single();
        }

        protected static ListView Grid(CompareGAC window)
        {
            return Find<ListView>(window, "lstGAC");
        }

        protected static ToolStripItem Menu(CompareGAC window, string name)
        {
            return Grid(window).ContextMenuStrip.Items[name];
        }

        protected static ListViewItem Row(CompareGAC window, string startsWith)
        {
            return Grid(window).Items.Cast<ListViewItem>().Single(item => item.Text.StartsWith(startsWith));
        }

        /// <summary>
        /// The text of each row: the assembly and the mark of each machine.
        /// </summary>
        protected static string[] Rows(CompareGAC window)
        {
            return Grid(window).Items.Cast<ListViewItem>()
                .Select(item => string.Join("|", item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(cell => cell.Text)))
                .ToArray();
        }

        protected static string Status(CompareGAC window, string name)
        {
            return Find<StatusStrip>(window, "statusStrip1").Items[name].Text;
        }

        /// <summary>
        /// Raises a protected event method of a control, as a key press or a header click would.
        /// </summary>
        protected static void Raise(Control control, string method, EventArgs e)
        {
            control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
        }

        /// <summary>
        /// Runs the action on the next modal dialog while it is shown; the action must close it.
        /// </summary>
        protected static void WhenDialogShows(Action<Form> action)
        {
            Timer timer = new Timer() { Interval = 50 };
            timer.Tick += delegate
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.Modal);
                if (dialog == null)
                    return;
                timer.Dispose();
                action(dialog);
            };
            timer.Start();
        }

        /// <summary>
        /// The file or folder dialog behind a modal dialog form.
        /// </summary>
        protected static T CommonDialogOf<T>(Form dialog) where T : CommonDialog
        {
            return Field<T>(dialog, "owner");
        }

        /// <summary>
        /// A private field of a dialog of the Windows Forms library, such as a message box's text.
        /// </summary>
        protected static T Field<T>(object owner, string name)
        {
            Type type = owner.GetType();
            while (type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance) == null)
                type = type.BaseType;
            return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }
    }
}
