/*
 * Lets the user pick machines from a checked list. The caller adds names with AddSelectedMachine
 * before showing the dialog, so they come first and checked. Load then appends, unchecked, each
 * remembered name from PreviousMachineList that is not listed yet, and Add appends typed names
 * checked. OK rewrites PreviousMachineList with every listed name in list order and fills
 * SelectedMachines with the checked ones. Cancel runs no code of its own, so both keep their old
 * contents.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ZalsaVel.CAGCompare
{
    /// <summary>
    /// Picks the machines to compare: the names passed in come checked, the machines used before
    /// (PreviousMachineList) unchecked, and more names can be added.
    /// </summary>
    public class EditMachineNames : System.Windows.Forms.Form
    {
        private CheckedListBox clbMachines;
        private TextBox txtMachineName;
        private Button cmdAdd;
        private Button cmdOK;
        private Button cmdCancel;

        /// <summary>
        /// The same list object is kept and refilled on OK, so a reference taken before the dialog
        /// is shown sees the result.
        /// </summary>
        private List<string> selectedMachines = new List<string>();

        public EditMachineNames()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The checked machines in list order, set when the dialog is closed with OK.
        /// </summary>
        public List<string> SelectedMachines
        {
            get { return selectedMachines; }
        }

        /// <summary>
        /// Lists a machine as checked.
        /// </summary>
        public void AddSelectedMachine(string machineName)
        {
            // A name that is already listed, such as one restored from the settings, is checked in
            // place rather than listed twice.
            int index = clbMachines.Items.IndexOf(machineName);
            if (index < 0)
                index = clbMachines.Items.Add(machineName);
            clbMachines.SetItemChecked(index, true);
        }

        private void EditMachineNames_Load(object sender, EventArgs e)
        {
            foreach (string machine in Properties.Settings.Default.PreviousMachineList)
            {
                if (!clbMachines.Items.Contains(machine))
                    clbMachines.Items.Add(machine, false);
            }
        }

        private void cmdAdd_Click(object sender, EventArgs e)
        {
            // A blank or all-space entry is ignored, but the box is cleared either way; the
            // trimmed name is what is looked up and stored.
            if (txtMachineName.Text.Trim().Length > 0)
                AddSelectedMachine(txtMachineName.Text.Trim());
            txtMachineName.Text = "";
        }

        private void cmdOK_Click(object sender, EventArgs e)
        {
            // The machines listed are remembered; the main window saves the settings when it closes.
            Properties.Settings.Default.PreviousMachineList.Clear();
            selectedMachines.Clear();
            for (int index = 0; index < clbMachines.Items.Count; index++)
            {
                // Unchecked names are remembered too, so the next dialog offers them again.
                Properties.Settings.Default.PreviousMachineList.Add((string)clbMachines.Items[index]);
                if (clbMachines.GetItemChecked(index))
                    selectedMachines.Add((string)clbMachines.Items[index]);
            }
        }

        private void InitializeComponent()
        {
            this.clbMachines = new System.Windows.Forms.CheckedListBox();
            this.txtMachineName = new System.Windows.Forms.TextBox();
            this.cmdAdd = new System.Windows.Forms.Button();
            this.cmdOK = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // clbMachines
            // 
            this.clbMachines.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.clbMachines.CheckOnClick = true;
            this.clbMachines.Location = new System.Drawing.Point(12, 12);
            this.clbMachines.Name = "clbMachines";
            this.clbMachines.Size = new System.Drawing.Size(260, 184);
            this.clbMachines.TabIndex = 0;
            // 
            // txtMachineName
            // 
            this.txtMachineName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtMachineName.Location = new System.Drawing.Point(12, 205);
            this.txtMachineName.Name = "txtMachineName";
            this.txtMachineName.Size = new System.Drawing.Size(179, 20);
            this.txtMachineName.TabIndex = 1;
            // 
            // cmdAdd
            // 
            this.cmdAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdAdd.Location = new System.Drawing.Point(197, 203);
            this.cmdAdd.Name = "cmdAdd";
            this.cmdAdd.Size = new System.Drawing.Size(75, 23);
            this.cmdAdd.TabIndex = 2;
            this.cmdAdd.Text = "Add";
            this.cmdAdd.Click += new System.EventHandler(this.cmdAdd_Click);
            // 
            // cmdOK
            // 
            this.cmdOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.cmdOK.Location = new System.Drawing.Point(116, 237);
            this.cmdOK.Name = "cmdOK";
            this.cmdOK.Size = new System.Drawing.Size(75, 23);
            this.cmdOK.TabIndex = 3;
            this.cmdOK.Text = "OK";
            this.cmdOK.Click += new System.EventHandler(this.cmdOK_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(197, 237);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 4;
            this.cmdCancel.Text = "Cancel";
            // 
            // EditMachineNames
            // 
            this.AcceptButton = this.cmdOK;
            this.CancelButton = this.cmdCancel;
            this.ClientSize = new System.Drawing.Size(284, 272);
            this.Controls.Add(this.clbMachines);
            this.Controls.Add(this.txtMachineName);
            this.Controls.Add(this.cmdAdd);
            this.Controls.Add(this.cmdOK);
            this.Controls.Add(this.cmdCancel);
            this.MinimizeBox = false;
            this.Name = "EditMachineNames";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Computers";
            this.Load += new System.EventHandler(this.EditMachineNames_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
