/*
 * Starts the Windows Forms application: when the NewVersion setting is set, it carries user
 * settings over from the previous version, then opens the CompareGAC form.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using ZalsaVel.Windows.Controls;
using System.Security.AccessControl;
using System.Security.Principal;

namespace ZalsaVel.CAGCompare
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            if (Properties.Settings.Default.NewVersion)
            {
                Properties.Settings.Default.Upgrade();
                // Clearing and saving the flag means the upgrade runs only on the first start
                // after it is set.
                Properties.Settings.Default.NewVersion = false;
                Properties.Settings.Default.Save();
            }
            Application.EnableVisualStyles();
            // This must run before any window is created, or it throws.
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new CompareGAC());
        }
    }
}
