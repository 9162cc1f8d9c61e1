/*
 * Shows a live list of tasks with a status icon, description, status and message per row, plus a
 * summary panel with the current task and counts per outcome. Rows are built from the Tasks
 * collection and kept in step through its ListChanged event; changes raised on another thread are
 * re-run on the UI thread. Each StatusImages entry is copied into the list's image list under its
 * status name, and rows pick their icon by that name. While any task's status value is 3 or less,
 * closing is cancelled and the user is asked whether to cancel; TaskListCancelled is raised on
 * Yes.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

#endregion

namespace TalvaRel.Windows.Forms
{
	public class ProcessTaskListForm : Form
	{
		#region Fields

		/// <summary>
		/// Entries added here reach imageList1 through progressImages_ListChanged, keyed by the
		/// status name.
		/// </summary>
		private StatusImages images;
		/// <summary>
		/// Source of every row; may be null after the Tasks setter receives null.
		/// </summary>
		private Tasks tasks;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private ListView listView1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Label labelAction;
		private ProgressDisc progressDisc1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button buttonClose;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.Label labelStatWarn;
		private System.Windows.Forms.Label labelStatFailed;
		private System.Windows.Forms.Label labelStatSuccess;
		private System.Windows.Forms.Label labelStatTotal;
		private System.Windows.Forms.Label labelMessage;

		#endregion

		#region Constructors

		/// <summary>
		/// <see cref="ProcessTaskListForm"/>
		/// </summary>
		public ProcessTaskListForm() : base()
		{
			InitializeComponent();

			// Keeps the form from shrinking below its designed size, which the manual layout in
			// ProcessTaskListForm_ClientSizeChanged works from.
			this.MinimumSize = this.Size;

			images = new StatusImages();
			// Subscribed before the Add calls, otherwise these six images would never be copied
			// into imageList1.
			images.ListChanged += new ListChangedEventHandler(progressImages_ListChanged);
			images.Add(TaskStatus.Awaiting, Properties.Resources.Awaiting);
			images.Add(TaskStatus.Processing, Properties.Resources.Processing);
			images.Add(TaskStatus.Aborting, Properties.Resources.Aborting);
			images.Add(TaskStatus.Warning, Properties.Resources.Warning);
			images.Add(TaskStatus.Success, Properties.Resources.Success);
			images.Add(TaskStatus.Failure, Properties.Resources.Failure);

			tasks = new Tasks();
			// Starts with an empty collection so Tasks is not null until a caller replaces it.
			tasks.ListChanged += new ListChangedEventHandler(tasks_ListChanged);
		}

		#endregion

		#region Properties

		[Description("Header Title."),
		Category("Customization"),
		DefaultValue("The Header Title"),
		RefreshProperties(RefreshProperties.Repaint)]
		public string HeaderTitle
		{
			get { return this.label3.Text; }
			set { this.label3.Text = value; }
		}

		[Description("Header Text."),
		Category("Customization"),
		DefaultValue("The Header Text."),
		RefreshProperties(RefreshProperties.Repaint)]
		public string HeaderText
		{
			get { return this.label4.Text; }
			set { this.label4.Text = value; }
		}

		[Description("Header Image."),
		Category("Customization"),
		DefaultValue(null),
		RefreshProperties(RefreshProperties.Repaint)]
		public Image HeadeImage
		{
			get { return this.pictureBox1.Image; }
			set { this.pictureBox1.Image = value; }
		}

		[Description("Task Status Images."),
		Category("Customization"),
		DefaultValue(null),
		RefreshProperties(RefreshProperties.None)]
		public StatusImages Images
		{
			// There is no setter; callers add to this same instance, and each ItemAdded is
			// mirrored into imageList1.
			get { return this.images; }
		}

		[Description("Tasks."),
		Category("Customization"),
		DefaultValue(null),
		RefreshProperties(RefreshProperties.None)]
		public Tasks Tasks
		{
			get { return this.tasks; }
			set 
			{ 
				#region Get Rid of Old
				// Detaches from the old collection, leaving its items untouched, and empties the list.
				if (this.tasks != null)
				{
					this.tasks.ListChanged -= new ListChangedEventHandler(tasks_ListChanged);
					this.listView1.Items.Clear();
					this.tasks = null;
				}
				#endregion

				// Any New
				if (value == null) return;
				// Assigned before subscribing and binding because BindActions reads the field.
				this.tasks = value;

				// Add Listeners to New Collection!
				tasks.ListChanged += new ListChangedEventHandler(tasks_ListChanged);

				// Bind all List Items
				BindActions();
			}
		}
		#endregion

		#region Private Methods

		/// <summary>
		/// Rebuilds every row in collection order, so row index equals task index. Requires tasks
		/// to be non-null. The finally block ensures EndUpdate runs even if building a row throws,
		/// so the list is not left suspended.
		/// </summary>
		private void BindActions()
		{
			try
			{
				this.listView1.BeginUpdate();
				this.listView1.Items.Clear();

				for (int cnt = 0; cnt < this.tasks.Count; cnt++)
				{
					this.listView1.Items.Add(CreateListItem(this.tasks[cnt]));
				}
			}
			finally
			{
				this.listView1.EndUpdate();
				this.listView1.Update();
			}
		}

		/// <summary>
		/// The item text is empty; the status name is the image key, e.g. Processing selects the
		/// icon added under "Processing". SubItems 1 to 3 hold description, status and message,
		/// matching columns 2 to 4. Tag holds the ID that UpdateListItem matches on.
		/// </summary>
		private ListViewItem CreateListItem(Task task)
		{
			return new ListViewItem("", task.Status.ToString())
					{
						SubItems =
							{	
								task.ActionDescription,
								task.Status.ToString(),
								task.Message
							},
						Tag = task.ID
					};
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

		/// <summary>
		/// Matches rows by the Tag ID rather than by index. It scans every row without stopping, so
		/// all rows with that ID are updated; subitem 2 is status and 3 is message.
		/// </summary>
		private void UpdateListItem(Task action)
		{
			ListViewItem lv = null;
			for (int cnt = 0; cnt < this.listView1.Items.Count; cnt++)
			{
				if (this.listView1.Items[cnt].Tag != null && this.listView1.Items[cnt].Tag is int)
				{
					lv = this.listView1.Items[cnt];
					
					if (action.ID == (int)lv.Tag)
					{
						lv.EnsureVisible();
						lv.ImageKey = action.Status.ToString();
						lv.SubItems[2].Text = action.Status.ToString();
						lv.SubItems[3].Text = action.Message;
					}
				}
			}
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Sizes the Message column once before the form is first shown.
		/// </summary>
		private void ProcessTaskListForm_Load(object sender, EventArgs e)
		{
			listView1_ClientSizeChanged(sender, e);
		}

		/// <summary>
		/// With the designed sizes: panel2 is 584 - 16 = 568 wide at left 8, top 73 + 8 = 81,
		/// height 412 - 8 - 81 = 323; listView1 starts at label1's bottom (74) plus 4, i.e. 78.
		/// </summary>
		private void ProcessTaskListForm_ClientSizeChanged(object sender, EventArgs e)
		{
			int spacing = 8;
			this.panel2.Left = spacing;
			this.panel2.Width = this.ClientSize.Width - (spacing * 2);
			this.panel2.Top = this.panel1.Bottom + spacing;
			this.panel2.Height = this.buttonClose.Top - spacing - this.panel2.Top;

			this.listView1.Left = 0;
			this.listView1.Width = this.panel2.ClientSize.Width;
			this.listView1.Top = this.label1.Bottom + spacing / 2;
			this.listView1.Height = this.panel2.ClientSize.Height - (this.label1.Bottom + spacing / 2);
		}

		/// <summary>
		/// Invoke from the UI thread runs the prompt synchronously, so abort is already set when
		/// the loop continues. Only the first task at status value 3 or less prompts, because
		/// e.Cancel stays true afterwards. On Yes, that task and later matching ones become
		/// Aborting. The close stays cancelled either way.
		/// </summary>
		private void ProcessTaskListForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// If Not Listening -> Get Out
			if (this.TaskListCancelled == null) return;

			// If Tasks is null -> Get Out
			if (this.tasks == null) return;

			bool abort = false;
			Task task = null;

			for (int cnt = 0; cnt < this.tasks.Count; cnt++)
			{
				task = this.tasks[cnt];

				if ((int)task.Status <= 3)
				{
					if (abort) task.Status = TaskStatus.Aborting;

					// Only Sent it Once!
					if (e.Cancel == false)
					{
						e.Cancel = true;

						this.Invoke(new System.Windows.Forms.MethodInvoker(() =>
						{
							if (DialogResult.Yes == System.Windows.Forms.MessageBox.Show(this,
								string.Format("The process is still busy with task '{0}', would you like to cancel the process?",
									task.ActionDescription), this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
							{
								abort = true;

								if ((int)task.Status <= 3)
								{
									task.Status = TaskStatus.Aborting;
								}

								// Ask Concerned Parties
								if (this.TaskListCancelled != null)
								{
									this.TaskListCancelled(this, new System.ComponentModel.CancelEventArgs(true));
								}
							}
						}));
					}
				}
			}
		}

		/// <summary>
		/// The Message column takes the remaining width, e.g. 550 - 24 - 200 - 73 - 5 = 248. Any
		/// exception is ignored.
		/// </summary>
		private void listView1_ClientSizeChanged(object sender, EventArgs e)
		{
			if (this.Disposing) return;

			try
			{
				// Calculate
				int width = this.listView1.ClientSize.Width - columnHeader1.Width - columnHeader2.Width - columnHeader3.Width - 5;

				// Not the same -> Adjust
				if (this.columnHeader4.Width != width)
				{
					this.columnHeader4.Width = width;
				}
			}
			catch (Exception) {}
		}

		private void buttonClose_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Only additions are copied; removals or replacements leave imageList1 unchanged.
		/// </summary>
		private void progressImages_ListChanged(object sender, ListChangedEventArgs e)
		{
			if (e.ListChangedType == ListChangedType.ItemAdded)
			{
				this.imageList1.Images.Add(
					this.images[e.NewIndex].Status.ToString(),
					this.images[e.NewIndex].Image);
			}
		}

		/// <summary>
		/// Returns once the form is disposing or disposed. A call from another thread re-enters
		/// itself through Invoke and stops there; an Invoke failure is swallowed.
		/// </summary>
		private void tasks_ListChanged(object sender, ListChangedEventArgs e)
		{
			if (this.IsDisposed || this.Disposing)
			{
				return;
			}

			if (this.InvokeRequired)
			{
				try
				{
					this.Invoke(new System.Windows.Forms.MethodInvoker(() =>
					{
						tasks_ListChanged(sender, e);
					}));
				}
				catch (Exception) { }
				return;
			}

			try
			{
				switch (e.ListChangedType)
				{
					// Item has been added to the collection
					case ListChangedType.ItemAdded:
						this.listView1.Items.Add(CreateListItem(this.tasks[e.NewIndex]));
						break;

					// Item has been removed from the collection.
					case ListChangedType.ItemDeleted:
						// Removes the row at the same index, which depends on rows and tasks
						// staying in the same order.
						this.listView1.Items.RemoveAt(e.NewIndex);
						break;

					// Elements in the collection are renewed.
					case ListChangedType.Reset:
						BindActions();
						break;

					// Element index has been changed.
					case ListChangedType.ItemChanged:
						this.labelAction.Text = this.tasks[e.NewIndex].ActionDescription;
						this.labelMessage.Text = this.tasks[e.NewIndex].Message;

						// With panel3 at 58 and labels at 13: no message gives top (58 - 13) / 2 =
						// 22; with a message, (58 - 26) / 2 = 16 and the message sits at 29.
						if (string.IsNullOrEmpty(this.labelMessage.Text))
						{
							this.labelAction.Top = (this.panel3.Height - this.labelAction.Height) / 2;
							this.labelMessage.Top = this.labelAction.Top;
							this.labelMessage.SendToBack();
						}
						else
						{
							this.labelAction.Top = (this.panel3.Height - (this.labelAction.Height + this.labelMessage.Height)) / 2;
							this.labelMessage.Top = this.labelAction.Bottom;
						}

						// Change the List Item
						UpdateListItem(this.tasks[e.NewIndex]);
						break;
				}

				// Refreshed after every change type. The counts are the fields Tasks recomputes in
				// its own ListChanged handler.
				this.labelStatTotal.Text = string.Format("{0} Tasks", this.tasks.Count);
				this.labelStatSuccess.Text = string.Format("{0} Success", this.tasks.CountSuccess);
				this.labelStatFailed.Text = string.Format("{0} Failed", this.tasks.CountFailure);
				this.labelStatWarn.Text = string.Format("{0} Warning", this.tasks.CountWarning);
			}
			catch (System.Exception ex)
			{
				// Errors from row or label updates are shown to the user instead of propagating to
				// whoever raised the event.
				System.Windows.Forms.MessageBox.Show(this, ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		#endregion

		#region Events & Delegates

		/// <summary>
		/// Having no subscriber also turns off the busy check in ProcessTaskListForm_FormClosing,
		/// so the form closes freely.
		/// </summary>
		[Description("Fires when a task list is being cancelled."),
		Category("Action"),
		RefreshProperties(RefreshProperties.None)]
		public event CancelEventHandler TaskListCancelled;

		#endregion

		#region Windows Form Designer generated code

		/// <summary>
		/// Besides building the controls, this wires Load, ClientSizeChanged, FormClosing, the
		/// list's ClientSizeChanged and the Close button to the handlers above.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.panel1 = new System.Windows.Forms.Panel();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.panel2 = new System.Windows.Forms.Panel();
			this.listView1 = new ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.label1 = new System.Windows.Forms.Label();
			this.panel3 = new System.Windows.Forms.Panel();
			this.labelMessage = new System.Windows.Forms.Label();
			this.labelStatWarn = new System.Windows.Forms.Label();
			this.labelStatFailed = new System.Windows.Forms.Label();
			this.labelStatSuccess = new System.Windows.Forms.Label();
			this.labelStatTotal = new System.Windows.Forms.Label();
			this.labelAction = new System.Windows.Forms.Label();
			this.progressDisc1 = new ProgressDisc();
			this.buttonClose = new System.Windows.Forms.Button();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.panel2.SuspendLayout();
			this.panel3.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.BackColor = SystemColors.Window;
			this.panel1.BackgroundImageLayout = ImageLayout.None;
			this.panel1.Controls.Add(this.label4);
			this.panel1.Controls.Add(this.label3);
			this.panel1.Controls.Add(this.pictureBox1);
			this.panel1.Dock = DockStyle.Top;
			this.panel1.ForeColor = SystemColors.WindowText;
			this.panel1.Location = new Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new Size(584, 73);
			this.panel1.TabIndex = 0;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.label4.ForeColor = SystemColors.WindowFrame;
			this.label4.Location = new Point(23, 36);
			this.label4.Name = "label4";
			this.label4.Size = new Size(113, 16);
			this.label4.TabIndex = 3;
			this.label4.Text = "The Header Text.";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.label3.ForeColor = SystemColors.WindowFrame;
			this.label3.Location = new Point(16, 11);
			this.label3.Name = "label3";
			this.label3.Size = new Size(126, 16);
			this.label3.TabIndex = 1;
			this.label3.Text = "The Header Title";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.pictureBox1.Location = new Point(253, 13);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new Size(321, 45);
			this.pictureBox1.SizeMode = PictureBoxSizeMode.AutoSize;
			this.pictureBox1.TabIndex = 2;
			this.pictureBox1.TabStop = false;
			// 
			// panel2
			// 
			this.panel2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.panel2.Controls.Add(this.listView1);
			this.panel2.Controls.Add(this.label1);
			this.panel2.Controls.Add(this.panel3);
			this.panel2.Location = new Point(12, 85);
			this.panel2.Name = "panel2";
			this.panel2.Size = new Size(560, 319);
			this.panel2.TabIndex = 1;
			// 
			// listView1
			// 
			this.listView1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.columnHeader1,
				this.columnHeader2,
				this.columnHeader3,
				this.columnHeader4});
			this.listView1.Location = new Point(3, 77);
			this.listView1.Name = "listView1";
			this.listView1.Size = new Size(554, 239);
			this.listView1.SmallImageList = this.imageList1;
			this.listView1.TabIndex = 0;
			this.listView1.UseCompatibleStateImageBehavior = false;
			this.listView1.View = View.Details;
			this.listView1.ClientSizeChanged += new EventHandler(this.listView1_ClientSizeChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "";
			this.columnHeader1.Width = 24;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Action";
			this.columnHeader2.Width = 200;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Status";
			this.columnHeader3.Width = 73;
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "Message";
			this.columnHeader4.Width = 253;
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = ColorDepth.Depth32Bit;
			this.imageList1.ImageSize = new Size(16, 16);
			this.imageList1.TransparentColor = Color.Transparent;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new Point(3, 61);
			this.label1.Name = "label1";
			this.label1.Size = new Size(39, 13);
			this.label1.TabIndex = 2;
			this.label1.Text = "Details";
			// 
			// panel3
			// 
			this.panel3.BackColor = SystemColors.Window;
			this.panel3.BorderStyle = BorderStyle.Fixed3D;
			this.panel3.Controls.Add(this.labelMessage);
			this.panel3.Controls.Add(this.labelStatWarn);
			this.panel3.Controls.Add(this.labelStatFailed);
			this.panel3.Controls.Add(this.labelStatSuccess);
			this.panel3.Controls.Add(this.labelStatTotal);
			this.panel3.Controls.Add(this.labelAction);
			this.panel3.Controls.Add(this.progressDisc1);
			this.panel3.Dock = DockStyle.Top;
			this.panel3.ForeColor = SystemColors.WindowText;
			this.panel3.Location = new Point(0, 0);
			this.panel3.Name = "panel3";
			this.panel3.Size = new Size(560, 58);
			this.panel3.TabIndex = 1;
			// 
			// labelMessage
			// 
			this.labelMessage.AutoSize = true;
			this.labelMessage.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
			this.labelMessage.Location = new Point(52, 29);
			this.labelMessage.Name = "labelMessage";
			this.labelMessage.Size = new Size(70, 13);
			this.labelMessage.TabIndex = 6;
			this.labelMessage.Text = "Please wait...";
			// 
			// labelStatWarn
			// 
			this.labelStatWarn.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.labelStatWarn.AutoSize = true;
			this.labelStatWarn.Location = new Point(490, 29);
			this.labelStatWarn.Name = "labelStatWarn";
			this.labelStatWarn.Size = new Size(56, 13);
			this.labelStatWarn.TabIndex = 5;
			this.labelStatWarn.Text = "0 Warning";
			// 
			// labelStatFailed
			// 
			this.labelStatFailed.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.labelStatFailed.AutoSize = true;
			this.labelStatFailed.Location = new Point(490, 12);
			this.labelStatFailed.Name = "labelStatFailed";
			this.labelStatFailed.Size = new Size(44, 13);
			this.labelStatFailed.TabIndex = 4;
			this.labelStatFailed.Text = "0 Failed";
			// 
			// labelStatSuccess
			// 
			this.labelStatSuccess.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.labelStatSuccess.AutoSize = true;
			this.labelStatSuccess.Location = new Point(396, 29);
			this.labelStatSuccess.Name = "labelStatSuccess";
			this.labelStatSuccess.Size = new Size(57, 13);
			this.labelStatSuccess.TabIndex = 3;
			this.labelStatSuccess.Text = "0 Success";
			// 
			// labelStatTotal
			// 
			this.labelStatTotal.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.labelStatTotal.AutoSize = true;
			this.labelStatTotal.Location = new Point(396, 12);
			this.labelStatTotal.Name = "labelStatTotal";
			this.labelStatTotal.Size = new Size(40, 13);
			this.labelStatTotal.TabIndex = 2;
			this.labelStatTotal.Text = "0 Total";
			// 
			// labelAction
			// 
			this.labelAction.AutoSize = true;
			this.labelAction.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
			this.labelAction.Location = new Point(52, 12);
			this.labelAction.Name = "labelAction";
			this.labelAction.Size = new Size(64, 13);
			this.labelAction.TabIndex = 0;
			this.labelAction.Text = "Initializing";
			// 
			// progressDisc1
			// 
			this.progressDisc1.BackColor = Color.Transparent;
			this.progressDisc1.Location = new Point(12, 12);
			this.progressDisc1.Name = "progressDisc1";
			this.progressDisc1.Size = new Size(30, 30);
			this.progressDisc1.Style = ProgressDiscStyle.Marquee;
			this.progressDisc1.TabIndex = 1;
			// 
			// buttonClose
			// 
			this.buttonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonClose.Location = new Point(494, 412);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Size = new Size(75, 23);
			this.buttonClose.TabIndex = 0;
			this.buttonClose.Text = "Close";
			this.buttonClose.UseVisualStyleBackColor = true;
			this.buttonClose.Click += new EventHandler(this.buttonClose_Click);
			// 
			// ProcessTaskListForm
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(584, 447);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.Name = "ProcessTaskListForm";
			this.Text = "Process Task List";
			this.FormClosing += new FormClosingEventHandler(this.ProcessTaskListForm_FormClosing);
			this.Load += new EventHandler(this.ProcessTaskListForm_Load);
			this.ClientSizeChanged += new EventHandler(this.ProcessTaskListForm_ClientSizeChanged);
			this.Controls.SetChildIndex(this.panel1, 0);
			this.Controls.SetChildIndex(this.panel2, 0);
			this.Controls.SetChildIndex(this.buttonClose, 0);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			this.panel3.ResumeLayout(false);
			this.panel3.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
