/*
 * A prompt for one line of text: the caller sets Caption, PromptString and InputString, shows it
 * as a dialog, and reads InputString back. OK and Cancel close it through their DialogResult
 * values, and Enter and Escape press them as AcceptButton and CancelButton.
 */
using System.Windows.Forms;

namespace ZalsaVel.Windows.Controls
{
	/// <summary>
	/// A small dialog that asks for one line of text.
	/// </summary>
	public class InputBox : Form
	{
		private Label lblPrompt;
		private TextBox txtInput;
		private Button cmdOK;
		private Button cmdCancel;

		public InputBox()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The title of the dialog.
		/// </summary>
		public string Caption
		{
			get { return Text; }
			set { Text = value; }
		}

		/// <summary>
		/// The text above the input box.
		/// </summary>
		public string PromptString
		{
			get { return lblPrompt.Text; }
			set { lblPrompt.Text = value; }
		}

		/// <summary>
		/// The text in the input box.
		/// </summary>
		public string InputString
		{
			get { return txtInput.Text; }
			set { txtInput.Text = value; }
		}

		private void InitializeComponent()
		{
			this.lblPrompt = new System.Windows.Forms.Label();
			this.txtInput = new System.Windows.Forms.TextBox();
			this.cmdOK = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblPrompt
			// 
			this.lblPrompt.AutoSize = true;
			this.lblPrompt.Location = new System.Drawing.Point(9, 9);
			this.lblPrompt.Name = "lblPrompt";
			this.lblPrompt.TabIndex = 0;
			// 
			// txtInput
			// 
			this.txtInput.Location = new System.Drawing.Point(12, 28);
			this.txtInput.Name = "txtInput";
			this.txtInput.Size = new System.Drawing.Size(300, 20);
			this.txtInput.TabIndex = 1;
			// 
			// cmdOK
			// 
			this.cmdOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.cmdOK.Location = new System.Drawing.Point(156, 58);
			this.cmdOK.Name = "cmdOK";
			this.cmdOK.Size = new System.Drawing.Size(75, 23);
			this.cmdOK.TabIndex = 2;
			this.cmdOK.Text = "OK";
			// 
			// cmdCancel
			// 
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(237, 58);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(75, 23);
			this.cmdCancel.TabIndex = 3;
			this.cmdCancel.Text = "Cancel";
			// 
			// InputBox
			// 
			this.AcceptButton = this.cmdOK;
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(324, 93);
			this.Controls.Add(this.lblPrompt);
			this.Controls.Add(this.txtInput);
			this.Controls.Add(this.cmdOK);
			this.Controls.Add(this.cmdCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InputBox";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
