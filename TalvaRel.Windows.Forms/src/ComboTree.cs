/*
 * Builds a combo-style control whose drop-down is a TreeView shown in a separate borderless Form
 * placed just under the control. The control itself holds only a bordered panel containing a text
 * box and a drop-down button. Clicking the button toggles the popup, and the Layout handler sizes
 * both the visible parts and the popup from the text box height and the control width. The chosen
 * node reaches the text box through UpdateSelectedText, which runs when the tree loses focus, when
 * a node is double-clicked and after a check box changes. An optional grip in the popup's
 * bottom-right corner resizes the popup: MouseDown records the cursor's offset from that corner,
 * and MouseMove then keeps it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace TalvaRel.Windows.Forms
{
	#region ComboTreeView

	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(ComboBox))]
	[DesignerCategory("TalvaRel")]
	[DefaultProperty("Nodes")] 
	public class ComboTree : Control
	{       
		#region Designer Code
		/// <summary>
		/// Turns on leaf-only selection to match the DefaultValue(true) on
		/// AbsoluteChildrenSelectableOnly, and hooks ControlLayout so every layout pass recomputes
		/// the child geometry.
		/// </summary>
		private void InitializeComponent()
		{
			Name = "ComboBoxTree";
			absoluteChildrenSelectableOnly = true;
			Layout += new LayoutEventHandler(ControlLayout);
		}
		#endregion

		#region Designer Components
		private Panel pnlBack;
		private Panel pnlTree;
		private TextBox txtSelectedValue;
		private Form frmTreeView;
		private TreeView tvTreeView;
		private DropDownButton btnSelect;
		private SizeGrip lblSizingGrip;
		#endregion

		/// <summary>
		/// A Label that paints the standard size-grip glyph across its whole area, with user
		/// painting and double buffering turned on.
		/// </summary>
		private class SizeGrip : Label
		{
			public SizeGrip()
			{
				SetStyle(ControlStyles.UserPaint,true);
				SetStyle(ControlStyles.DoubleBuffer,true);
				SetStyle(ControlStyles.AllPaintingInWmPaint,true);
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				base.OnPaint (e);
				ControlPaint.DrawSizeGrip(e.Graphics,Color.Black,1,0,base.Size.Width,base.Size.Height);
			}

		}

		/// <summary>
		/// Keeps two parallel state fields, one for the classic renderer and one for the themed
		/// renderer. The mouse and enabled-state overrides update them, and OnPaint reads them.
		/// </summary>
		private class DropDownButton:Button
		{
			private ButtonState	btnState;
			private System.Windows.Forms.VisualStyles.ComboBoxState cboState;

			public DropDownButton()
			{
				this.SetStyle(ControlStyles.UserPaint,true);
				this.SetStyle(ControlStyles.DoubleBuffer,true);
				this.SetStyle(ControlStyles.AllPaintingInWmPaint,true);
			}
            
			protected override void OnEnabledChanged(EventArgs e)
			{
				btnState = ButtonState.Inactive;
				cboState = System.Windows.Forms.VisualStyles.ComboBoxState.Disabled;
				base.OnEnabledChanged (e);
			}

			protected override void OnMouseEnter(EventArgs e)
			{
				btnState = ButtonState.Normal;
				cboState = System.Windows.Forms.VisualStyles.ComboBoxState.Hot;
				base.OnMouseEnter (e);
			}

			protected override void OnMouseLeave(EventArgs e)
			{
				btnState = ButtonState.Normal;
				cboState = System.Windows.Forms.VisualStyles.ComboBoxState.Normal;
				base.OnMouseLeave (e);
			}

			protected override void OnMouseDown(MouseEventArgs e)
			{
				btnState = ButtonState.Pushed;
				cboState = System.Windows.Forms.VisualStyles.ComboBoxState.Pressed;
				base.OnMouseDown (e);
			}

			protected override void OnMouseUp(MouseEventArgs e)
			{
				btnState = ButtonState.Normal;
				cboState = System.Windows.Forms.VisualStyles.ComboBoxState.Normal;
				base.OnMouseUp (e);
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				base.OnPaint (e);
				// A disabled button is drawn inactive whatever the last mouse event set.
				if(!this.Enabled)
				{
					btnState = ButtonState.Inactive;
					cboState = System.Windows.Forms.VisualStyles.ComboBoxState.Disabled;
				}

				// Falls back to the classic combo button when visual styles are off or not supported
				// (as under Mono), since the themed renderer needs them.
				if(System.Windows.Forms.Application.VisualStyleState == System.Windows.Forms.VisualStyles.VisualStyleState.NoneEnabled
					|| !System.Windows.Forms.VisualStyles.VisualStyleRenderer.IsSupported)
					ControlPaint.DrawComboButton(e.Graphics,0,0,this.Width,this.Height,btnState);
				else
					System.Windows.Forms.ComboBoxRenderer.DrawDropDownButton(e.Graphics,new Rectangle(0,0,this.Width,this.Height),cboState);
			}

		}

		#region Constructor
		/// <summary>
		/// Builds two groups of controls. The bordered back panel holds the button and the text box
		/// and is the control's only child. The borderless popup Form holds a white panel with the
		/// grip and the tree.
		/// </summary>
		public ComboTree() 
		{
			InitializeComponent();

			pnlBack = new Panel();
			pnlBack.BorderStyle = BorderStyle.Fixed3D;
			pnlBack.BackColor = Color.White;
			pnlBack.AutoScroll = false;

			txtSelectedValue = new TextBox();
			txtSelectedValue.BorderStyle = BorderStyle.None;

			btnSelect = new DropDownButton();
			btnSelect.Click += new EventHandler(ToggleTreeView);
			btnSelect.FlatStyle = FlatStyle.Flat;

			lblSizingGrip = new SizeGrip();
			lblSizingGrip.Size = new Size(9,9); 
			lblSizingGrip.BackColor = Color.Transparent;
			lblSizingGrip.Cursor = Cursors.SizeNWSE;
			// sizingGrip is still false at this point, so the grip starts hidden until SizingGrip
			// is set to true.
			lblSizingGrip.Visible = sizingGrip;
			lblSizingGrip.MouseMove += new MouseEventHandler(SizingGripMouseMove);
			lblSizingGrip.MouseDown += new MouseEventHandler(SizingGripMouseDown);

			tvTreeView = new TreeView();
			tvTreeView.Location = new Point(0, 0);
			tvTreeView.BorderStyle = BorderStyle.None;
			// A double-click commits a node and closes the popup, while a single click only moves
			// the tree's selection.
			tvTreeView.DoubleClick += new EventHandler(TreeViewNodeSelect);
			tvTreeView.LostFocus += new EventHandler(TreeViewLostFocus);
			tvTreeView.AfterCheck += new TreeViewEventHandler(TreeViewAfterCheck);

			// Because the popup is a top-level Form, its parent does not clip it. Manual start
			// position lets ToggleTreeView place it in screen coordinates.
			frmTreeView = new Form();
			frmTreeView.ShowInTaskbar = false;
			frmTreeView.FormBorderStyle = FormBorderStyle.None;
			frmTreeView.StartPosition = FormStartPosition.Manual;
			frmTreeView.BackColor = SystemColors.Control;

			pnlTree = new Panel();
			pnlTree.BackColor = Color.White;
			pnlTree.BorderStyle = BorderStyle.FixedSingle;

			SetStyle(ControlStyles.DoubleBuffer,true);
			SetStyle(ControlStyles.ResizeRedraw,true);

			// The grip is added before the tree, so it sits in front of the tree in the panel's
			// z-order and stays clickable over it.
			pnlTree.Controls.Add(lblSizingGrip);
			pnlTree.Controls.Add(tvTreeView);
			frmTreeView.Controls.Add(pnlTree);
			pnlBack.Controls.AddRange(new Control[] {btnSelect, txtSelectedValue});
			Controls.Add(pnlBack);
		}
		#endregion
		
		#region Shown Properties
		[Browsable(true), DefaultValue(null),
		Category("TreeView"), 
		Description("The TreeView Nodes collection.")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		[Editor(typeof(TreeNodeCollection),typeof(TreeNodeCollection))]
		public TreeNodeCollection Nodes
		{
			get { return tvTreeView.Nodes; }
		}

		[Browsable(true), DefaultValue(null),
		Category("TreeView"), 
		Description("The TreeView's Selected Node.")]
		public TreeNode SelectedNode
		{
			// Write-only. It only moves the tree's selection; the text box does not change until
			// UpdateSelectedText runs on a later focus loss, double-click or check change.
			set { ((System.Windows.Forms.TreeView)tvTreeView).SelectedNode = value; }
		}

		[Browsable(true), DefaultValue(null),
		Category("TreeView"), 
		Description("The TreeView's Selected Node.")]
		public ImageList Imagelist
		{
			get { return tvTreeView.ImageList;}
			set { this.tvTreeView.ImageList = value;}
		}

		[Browsable(true), DefaultValue(null),
		Category("Appearance"), 
		Description("The text in the ComboBoxTree control.")]
		public override string Text
		{
			// Reads and writes the text box directly, so assigned or typed text need not match any
			// node; ValidateText checks it against the tree.
			get { return txtSelectedValue.Text; }
			set { txtSelectedValue.Text = value; }
		}

		[Browsable(true), DefaultValue(@"\"),
		Category("Appearance"), 
		Description("The delimiter string that the tree node path uses.")]
		public string PathSeparator
		{
			get { return tvTreeView.PathSeparator; }
			set { tvTreeView.PathSeparator = value; }
		}

		private bool absoluteChildrenSelectableOnly;
		[Browsable(true), DefaultValue(true),
		Category("Behavior"), 
		Description("The separator for the selected node's value.")]
		public bool AbsoluteChildrenSelectableOnly
		{
			get { return absoluteChildrenSelectableOnly; }
			set { absoluteChildrenSelectableOnly = value; }
		}
		#endregion
		
		#region Helper Method
		/// <summary>
		/// Puts the 9x9 grip one pixel inside the popup's bottom-right corner. For a 200x150 popup
		/// it lands at Left 190, Top 140. It measures against the form, whose size pnlTree copies
		/// wherever either is set.
		/// </summary>
		private void RelocateGrip() 
		{
			lblSizingGrip.Top = frmTreeView.Height - lblSizingGrip.Height - 1;
			lblSizingGrip.Left = frmTreeView.Width - lblSizingGrip.Width - 1;
		}

		private void UpdateSelectedText()
		{
			try
			{
				SuspendLayout();
				// In check-box mode only root-level nodes are examined. The full paths of checked
				// roots are joined with "; ", so checking roots A and C gives "A; C", and checking
				// none clears the text.
				if(CheckBoxes)
				{
					String checkedNodes = "";
					for(int i = 0; i < tvTreeView.Nodes.Count; i++)
						if(tvTreeView.Nodes[i].Checked)
							checkedNodes += (checkedNodes == "" ? "" : "; ") + tvTreeView.Nodes[i].FullPath;	

					txtSelectedValue.Text = checkedNodes;
				}
				else
				{
					// When only leaves are selectable, picking a node that has children leaves the
					// previous text untouched. With no node selected the text is left untouched too.
					if(tvTreeView.SelectedNode == null)
						return;
					if(AbsoluteChildrenSelectableOnly)
					{
						if(tvTreeView.SelectedNode.Nodes.Count == 0)
							txtSelectedValue.Text = tvTreeView.SelectedNode.FullPath;
					}
					else
						txtSelectedValue.Text = tvTreeView.SelectedNode.FullPath;
				}
			}
			finally
			{
				// The finally block resumes layout even when the early return for no selection is
				// taken.
				ResumeLayout();
			}
		}

		/// <summary>
		/// Walks down the tree one level per segment of Text, split on the first character of
		/// PathSeparator. With "\" as the separator, "Fruit\Apple" is valid only if a root named
		/// Fruit has a child named Apple. Each level takes the first node with exactly equal text.
		/// A path that stops at an inner node, such as "Fruit", is still valid. An empty
		/// PathSeparator makes the character indexing throw.
		/// </summary>
		public bool ValidateText()
		{
			String[] nodes = Text.Split(tvTreeView.PathSeparator.ToCharArray()[0]);
			TreeNodeCollection treeNodeCollection = tvTreeView.Nodes;
			for(int i=0;i<nodes.Length;++i)
			{
				bool valid = false;
				for(int j=0;j<treeNodeCollection.Count;++j)
				{
					if(treeNodeCollection[j].Text == nodes[i])
					{
						valid = true;
						treeNodeCollection = treeNodeCollection[j].Nodes;
						break;
					}
				}
				if(valid == false) return false;
			}
			return true;
		}

		/// <summary>
		/// Passes through to the tree so many node changes repaint once; each call should be paired
		/// with EndUpdate.
		/// </summary>
		public void BeginUpdate()
		{
			tvTreeView.BeginUpdate();
		}

		public void EndUpdate()
		{
			tvTreeView.EndUpdate();
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Forces the height from the text box. For example, a 20-pixel text box gives a 28-pixel
		/// control, a back panel Width x 26, and a 16x22 button at x = Width - 20. The text box
		/// sits at (2,2) with width Width - 20. The popup's width follows the control, and its
		/// height comes from the tree's current height. The tree is inset by 2 inside the
		/// single-pixel border of pnlTree.
		/// </summary>
		private void ControlLayout(object sender, LayoutEventArgs e)
		{
			this.Height = txtSelectedValue.Height + 8;
			this.pnlBack.Size = new Size(this.Width, this.Height - 2);
			this.btnSelect.Size = new Size(16, this.Height - 6);
			this.btnSelect.Location = new Point(this.Width - this.btnSelect.Width - 4, 0);
			this.txtSelectedValue.Location = new Point(2, 2);
			this.txtSelectedValue.Width = this.Width - this.btnSelect.Width - 4;
			this.frmTreeView.Size = new Size(this.Width, this.tvTreeView.Height);
			this.pnlTree.Size = this.frmTreeView.Size;
			this.tvTreeView.Size = new Size(this.frmTreeView.Size.Width - 2, this.frmTreeView.Size.Height - 2);
			this.RelocateGrip();
		}

		/// <summary>
		/// When opening, converts the client area to screen coordinates and puts the popup's
		/// top-left corner directly beneath the back panel. The double-click handler also calls
		/// this method, with the popup visible, to close it.
		/// </summary>
		private void ToggleTreeView(object sender, EventArgs e)
		{
			if(!frmTreeView.Visible)
			{
				Rectangle rect = this.RectangleToScreen(ClientRectangle);
				frmTreeView.Location = new Point(rect.X, rect.Y + pnlBack.Height);
				frmTreeView.Show();
				frmTreeView.BringToFront();
				RelocateGrip();
			}
			else
			{
				frmTreeView.Hide();
			}
		}

		/// <summary>
		/// dragOffset holds the cursor's distance from the popup's bottom-right corner, captured on
		/// MouseDown.
		/// </summary>
		private bool sizingGrip;
		private Point dragOffset;

		[Browsable(true), DefaultValue(false),
		Category("Behavior"),
		Description("Determines whether the ComboBoxTreeView has a sizing grip."),
		RefreshProperties( RefreshProperties.Repaint )]
		public bool SizingGrip
		{
			get { return sizingGrip; }
			set
			{
				sizingGrip = value;
				lblSizingGrip.Visible = sizingGrip;
			}
		}

		/// <summary>
		/// Only a left-button drag resizes. For example, with the popup at screen X 100, the cursor
		/// at 290 and an offset of 5, the new width is 195. Height is computed the same way, and
		/// the panel, tree and grip then follow the form.
		/// </summary>
		private void SizingGripMouseMove(object sender, MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left)
			{
				int width = Cursor.Position.X - frmTreeView.Location.X;
				width += dragOffset.X;
				int height = Cursor.Position.Y - frmTreeView.Location.Y;
				height += dragOffset.Y;

				// Neither dimension goes below 50 pixels, however far the grip is dragged up or
				// left.
				if(width < 50)
					width = 50;
				if(height < 50)
					height = 50;

				frmTreeView.Size = new Size(width, height);
				pnlTree.Size = frmTreeView.Size;
				tvTreeView.Size = new Size(frmTreeView.Size.Width - 2, frmTreeView.Size.Height - 2);
				RelocateGrip();
			}
		}

		/// <summary>
		/// Records the distances as absolute values from the cursor to the right and bottom edges
		/// of the popup's client area in screen coordinates. MouseMove adds them back so the corner
		/// does not jump to the cursor.
		/// </summary>
		private void SizingGripMouseDown(object sender, MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left)
			{
				int width = Math.Abs(Cursor.Position.X - frmTreeView.RectangleToScreen(frmTreeView.ClientRectangle).Right);
				int height = Math.Abs(Cursor.Position.Y - frmTreeView.RectangleToScreen(frmTreeView.ClientRectangle).Bottom);
				dragOffset = new Point(width, height);
			}
		}

		[Browsable(true), DefaultValue(false),
		Category("Behavior"), 
		Description("Whether check boxes are displayed next to the tree nodes in the tree view control.")]
		public bool CheckBoxes
		{
			get { return tvTreeView.CheckBoxes; }
			set { tvTreeView.CheckBoxes = value;}
		}

		[Browsable(true), DefaultValue(true),
		Category("Behavior"), 
		Description("Whether lines are drawn between the tree nodes that are at the root of the tree view.")]
		public bool ShowRootLines
		{
			get { return tvTreeView.ShowRootLines; }
			set { tvTreeView.ShowRootLines = value;}
		}

		[Browsable(true), DefaultValue(true),
		Category("Behavior"), 
		Description("Whether lines are drawn between tree nodes in the tree view control.")]
		public bool ShowLines
		{
			get { return tvTreeView.ShowLines; }
			set { tvTreeView.ShowLines = value;}
		}

		/// <summary>
		/// The text is updated before the popup may hide. The popup is left open when the cursor is
		/// over the drop-down button; that button's Click then toggles it closed instead of
		/// reopening it straight after this handler hides it.
		/// </summary>
		private void TreeViewLostFocus(object sender, EventArgs e)
		{
			UpdateSelectedText();

			if(!(btnSelect.RectangleToScreen(btnSelect.ClientRectangle).Contains(Cursor.Position)))
				frmTreeView.Hide();
		}

		/// <summary>
		/// In leaf-only mode, double-clicking a node that has children neither updates the text nor
		/// closes the popup. Any other double-click commits the selection and closes the popup.
		/// </summary>
		private void TreeViewNodeSelect(object sender, EventArgs e)
		{
			if(AbsoluteChildrenSelectableOnly)
			{
				if(tvTreeView.SelectedNode != null && tvTreeView.SelectedNode.Nodes.Count == 0) 
				{
					UpdateSelectedText();
					ToggleTreeView(sender, null);
				}
			}
			else
			{
				UpdateSelectedText();
				ToggleTreeView(sender, null);
			}
		}

		/// <summary>
		/// Refreshes the text after every check change, so in check-box mode the box follows the
		/// checks while the popup is open.
		/// </summary>
		private void TreeViewAfterCheck(object sender, TreeViewEventArgs e)
		{
			UpdateSelectedText();
		}
		#endregion
	}
	#endregion
}
