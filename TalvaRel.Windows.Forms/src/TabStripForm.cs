using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace TalvaRel.Windows.Forms
{
	public class TabStripForm : System.Windows.Forms.Form
	{

		/// <summary>
		/// Fires before a TabStrip Form is closed.
		/// </summary>
		[Description("Fires before a TabStrip Form is closed.")]
		[Category("Behavior")]
		public event FormClosingEventHandler TabStripFormClosing;

		/// <summary>
		/// Fires before a TabStrip Item is closed.
		/// </summary>
		[Description("Fires before a TabStrip Item is closed.")]
		[Category("Behavior")]
		public event TabStripItemCloseEventHandler TabStripItemClosing;

		#region call methods for events
		protected virtual void OnTabStripFormClosing(FormClosingEventArgs e)
		{
			if (TabStripFormClosing != null)
				TabStripFormClosing(this, e);
		}

		protected virtual void OnTabStripItemClosing(TabStripItemCloseEventArgs e)
		{
			if (TabStripItemClosing != null)
				TabStripItemClosing(this, e);
		}
		#endregion


		public ToolStrip tsMain;
		private System.ComponentModel.IContainer components;
		public TabStripControl tscMain;

		public TabStripForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		#region Public member methods

		/// <summary>
		/// Open Form in a new Tabstrip item using defaults
		/// </summary>
		/// <param name="tabStripForm">Form to show in the Tabstrip item</param>
		public void OpenTabStrip(Form tabStripForm)
		{
			this.OpenTabStrip(tabStripForm, true);
		}

		/// <summary>
		/// Open Form in a new Tabstrip item
		/// </summary>
		/// <param name="tabStripForm">Form to show in the Tabstrip item</param>
		/// <param name="allowClose">Whether the Tabstrip item can be closed</param>
		public void OpenTabStrip(Form tabStripForm, bool allowClose)
		{
			TabStripItem tsi;

			//Check to see if Tabstrip is already open
			foreach (TabStripItem ts in tscMain.TabStrips)
			{
				// Duplicates are matched by the form's Name, not by reference, so a new instance
				// with the same Name is never added; only the first control of each item is
				// checked.
				if (ts.Controls[0] is Form)
				{
					if (((Form)ts.Controls[0]).Name == tabStripForm.Name)
					{
						tscMain.SelectedTabStrip = ts;
						// Pending window messages are pumped here, so other handlers may run
						// before this method returns.
						Application.DoEvents();
						return;
					}
				}
			}

			tabStripForm.FormBorderStyle = FormBorderStyle.None;
			tabStripForm.Dock = DockStyle.Fill;
			tabStripForm.AutoScroll = true;
			// An embedded form must stop being top-level before it can be added as a child
			// control; this also means Show below draws it inside the tab.
			tabStripForm.TopLevel = false;

			tsi = new TabStripItem(tabStripForm.Text, tabStripForm);
			tsi.Image = tabStripForm.Icon.ToBitmap();
			tsi.AllowClose = allowClose;

			tscMain.TabStrips.Add(tsi);
			tscMain.SelectedTabStrip = tsi;

			// Handlers are attached only for newly added forms, so reopening by name never
			// subscribes twice.
			tabStripForm.FormClosing += new FormClosingEventHandler(tabStripForm_FormClosing);
			tabStripForm.FormClosed += new FormClosedEventHandler(tabStripForm_FormClosed);

			// Show is skipped when the form was disposed while being added or selected.
			if (!tabStripForm.IsDisposed)
			{
				tabStripForm.Show();
				tabStripForm.Dock = DockStyle.Fill;
			}
			Application.DoEvents();
		}

		/// <summary>
		/// Close Form in the Tabstrip item
		/// </summary>
		/// <param name="tabStripForm">Form shown in the Tabstrip item</param>
		public void CloseTabStrip(Form tabStripForm)
		{
			if (tabStripForm != null)
			{
				tabStripForm.Dispose();
				tabStripForm = null;
			}
		}
		#endregion

		#region events and methods
		/// <summary>
		/// The owner sees the event first; the form is disposed only when no handler cancelled.
		/// </summary>
		private void tabStripForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			OnTabStripFormClosing(e);

			if (!e.Cancel)
			{
				foreach (TabStripItem ts in tscMain.TabStrips)
				{
					if (ts.Controls.Count > 0 && ts.Controls[0] == sender)
					{
						tscMain.TabStrips.Remove(ts);
						break;
					}
				}
				CloseTabStrip(sender as Form);
			}
		}

		private void tabStripForm_FormClosed(object sender, FormClosedEventArgs e)
		{

		}

		private void tscMain_TabStripItemClosing(object sender, TabStripItemCloseEventArgs e)
		{
			OnTabStripItemClosing(e);

			if (!e.Cancel)
			{
				// This cast throws if an item's first control is not a Form.
				CloseTabStrip((Form)e.TabStripItem.Controls[0]);
			}
		}
		#endregion


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tscMain = new TalvaRel.Windows.Forms.TabStripControl();
			this.tsMain = new System.Windows.Forms.ToolStrip();
			((System.ComponentModel.ISupportInitialize)(this.tscMain)).BeginInit();
			this.SuspendLayout();
			// 
			// tscMain
			// 
			this.tscMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tscMain.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.tscMain.Location = new System.Drawing.Point(0, 25);
			this.tscMain.Name = "tscMain";
			this.tscMain.SelectedIndex = 0;
			this.tscMain.Size = new System.Drawing.Size(392, 318);
			this.tscMain.TabIndex = 2;
			this.tscMain.TabStripItemClosing += new TabStripItemCloseEventHandler(this.tscMain_TabStripItemClosing);
			// 
			// tsMain
			// 
			this.tsMain.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.tsMain.Location = new System.Drawing.Point(0, 0);
			this.tsMain.Name = "tsMain";
			this.tsMain.Size = new System.Drawing.Size(392, 25);
			this.tsMain.TabIndex = 3;
			// 
			// TabStripForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(392, 343);
			this.Controls.Add(this.tscMain);
			this.Controls.Add(this.tsMain);
			this.Name = "TabStripForm";
			this.Text = "TabStripForm";
			this.Controls.SetChildIndex(this.tsMain, 0);
			this.Controls.SetChildIndex(this.tscMain, 0);
			((System.ComponentModel.ISupportInitialize)(this.tscMain)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

	}
}
