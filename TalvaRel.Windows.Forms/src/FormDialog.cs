using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TalvaRel.Windows.Forms
{
	/// <summary>
	/// Base of OK/Cancel dialogs. Derived dialogs put their controls on panelContent. OK raises
	/// DataCommitting; unless a handler cancels, the dialog closes with DialogResult.OK.
	/// </summary>
	[DesignerCategory("Form")]
	public class FormDialog : Form
	{
		#region Fields

		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// The area for the derived dialog's controls.
		/// </summary>
		protected System.Windows.Forms.Panel panelContent;
		private System.Windows.Forms.Panel panelButtons;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;

		#endregion

		#region Constructors

		public FormDialog()
			: base()
		{
			InitializeComponent();
		}

		#endregion

		#region Properties

		/// <summary>
		/// The caption of the dialog, shown as the title of the form's header.
		/// </summary>
		[Category("Customization")]
		[Description("The caption of the dialog, shown as the title of the header.")]
		public string Caption
		{
			get { return this.HeaderTitle; }
			set { this.HeaderTitle = value; }
		}

		#endregion

		#region Events

		/// <summary>
		/// Fires when OK is pressed, before the dialog closes; set Cancel to keep it open.
		/// </summary>
		[Category("Action")]
		[Description("Fires when OK is pressed, before the dialog closes; set Cancel to keep it open.")]
		public event CancelEventHandler DataCommitting;

		protected virtual void OnDataCommitting(CancelEventArgs e)
		{
			if (DataCommitting != null)
				DataCommitting(this, e);
		}

		#endregion

		#region Event Handlers

		private void buttonOK_Click(object sender, EventArgs e)
		{
			CancelEventArgs args = new CancelEventArgs(false);
			OnDataCommitting(args);
			if (!args.Cancel)
			{
				// A modal dialog closes when DialogResult is set; a modeless one is closed here.
				this.DialogResult = DialogResult.OK;
				if (!this.Modal) this.Close();
			}
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			if (!this.Modal) this.Close();
		}

		#endregion

		#region Protected Overriden

		/// <summary>
		/// Cleans up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.panelContent = new System.Windows.Forms.Panel();
			this.panelButtons = new System.Windows.Forms.Panel();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.panelButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelContent
			// 
			this.panelContent.Dock = DockStyle.Fill;
			this.panelContent.Location = new Point(6, 6);
			this.panelContent.Name = "panelContent";
			this.panelContent.Size = new Size(319, 132);
			this.panelContent.TabIndex = 0;
			// 
			// panelButtons
			// 
			this.panelButtons.Controls.Add(this.buttonOK);
			this.panelButtons.Controls.Add(this.buttonCancel);
			this.panelButtons.Dock = DockStyle.Bottom;
			this.panelButtons.Location = new Point(6, 138);
			this.panelButtons.Name = "panelButtons";
			this.panelButtons.Size = new Size(319, 35);
			this.panelButtons.TabIndex = 1;
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.buttonOK.Location = new Point(163, 6);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.TabIndex = 0;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(244, 6);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.TabIndex = 1;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
			// 
			// FormDialog
			// 
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(331, 173);
			this.Controls.Add(this.panelContent);
			this.Controls.Add(this.panelButtons);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormDialog";
			this.Padding = new Padding(6, 6, 6, 0);
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "FormDialog";
			// The fill panel is laid out last, after the header and the button bar took their
			// edges.
			this.Controls.SetChildIndex(this.panelContent, 0);
			this.panelButtons.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
