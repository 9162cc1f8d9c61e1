#region Using Directives
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Drawing;
#endregion

namespace TalvaRel.Windows.Forms
{
    /// <summary>
    /// The ToolStripTreeView control hosts a TreeView within a ToolStrip drop-down, optionally with
    /// OK and Cancel buttons below it that close the drop-down.
    /// </summary>
    [DesignerCategory("TalvaRel")]
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(System.Windows.Forms.TreeView))]
    [DefaultProperty("Nodes")]
    [DefaultEvent("AfterCheck")]
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ContextMenuStrip | ToolStripItemDesignerAvailability.MenuStrip)]
    public class ToolStripTreeView : ToolStripControlHost
    {
        #region Fields

        private System.Windows.Forms.TreeView treeView;
        private Panel panelButtons;
        private bool showOkCancelButtons = true;

        #endregion



        #region Event Delegates

        /// <summary>
        /// Occurs before a tree node check box is checked.
        /// </summary>
        [Category("Behavior")]
        public event TreeViewCancelEventHandler BeforeCheck;

        /// <summary>
        /// Occurs after a tree node check box is checked.
        /// </summary>
        [Category("Behavior")]
        public event TreeViewEventHandler AfterCheck;

        #endregion



        #region Constructor

        public ToolStripTreeView()
            : base(CreateControlInstance())
        {
            Panel panel = (Panel)this.Control;

            this.treeView = (System.Windows.Forms.TreeView)panel.Controls[0];
            this.panelButtons = (Panel)panel.Controls[1];
            this.AutoSize = false;
            this.treeView.BeforeCheck += this.treeView_BeforeCheck;
            this.treeView.AfterCheck += this.treeView_AfterCheck;

            foreach (Control button in this.panelButtons.Controls)
            {
                button.Click += this.button_Click;
            }
        }

        #endregion



        #region Properties

        [Category("Behavior")]
        public TreeNodeCollection Nodes
        {
            get
            {
                return this.treeView.Nodes;
            }
        }

        [Category("Appearance")]
        [DefaultValue(false)]
        public bool CheckBoxes
        {
            get
            {
                return this.treeView.CheckBoxes;
            }

            set
            {
                this.treeView.CheckBoxes = value;
            }
        }

        [Category("Appearance")]
        [DefaultValue(true)]
        public bool ShowOkCancelButtons
        {
            get
            {
                return this.showOkCancelButtons;
            }

            set
            {
                this.showOkCancelButtons = value;
                this.panelButtons.Visible = value;
            }
        }

        #endregion



        #region Methods

        /// <summary>
        /// Mono lays a drop-down's items out by their preferred size even with AutoSize off, and
        /// the panel prefers no size; there the host keeps its own Size.
        /// </summary>
        public override Size GetPreferredSize(Size constrainingSize)
        {
            if (!this.AutoSize && Type.GetType("Mono.Runtime") != null)
            {
                return this.Size;
            }

            return base.GetPreferredSize(constrainingSize);
        }

        public void BeginUpdate()
        {
            this.treeView.BeginUpdate();
        }

        public void EndUpdate()
        {
            this.treeView.EndUpdate();
        }

        #endregion



        #region Events

        /// <summary>
        /// Re-raises the hosted tree's event with this host as sender.
        /// </summary>
        private void treeView_BeforeCheck(object sender, TreeViewCancelEventArgs e)
        {
            if (BeforeCheck != null)
            {
                BeforeCheck(this, e);
            }
        }

        private void treeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (AfterCheck != null)
            {
                AfterCheck(this, e);
            }
        }

        /// <summary>
        /// Both buttons close the drop-down that holds the tree.
        /// </summary>
        private void button_Click(object sender, EventArgs e)
        {
            ToolStripDropDown dropDown = this.Owner as ToolStripDropDown;

            if (dropDown != null)
            {
                dropDown.Close(ToolStripDropDownCloseReason.ItemClicked);
            }
        }

        #endregion



        #region Helper Methods

        /// <summary>
        /// Static because it must run before the base constructor takes the control. The tree fills
        /// a panel whose bottom strip holds the OK and Cancel buttons.
        /// </summary>
        private static Control CreateControlInstance()
        {
            Panel panel = new Panel();
            System.Windows.Forms.TreeView treeView = new System.Windows.Forms.TreeView();
            Panel panelButtons = new Panel();
            Button buttonOk = new Button();
            Button buttonCancel = new Button();

            buttonOk.Text = "OK";
            buttonOk.DialogResult = DialogResult.OK;
            buttonOk.Size = new Size(60, 23);
            buttonOk.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            buttonCancel.Text = "Cancel";
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Size = new Size(60, 23);
            buttonCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;

            panelButtons.Dock = DockStyle.Bottom;
            panelButtons.Height = 29;
            panelButtons.Controls.Add(buttonOk);
            panelButtons.Controls.Add(buttonCancel);
            buttonOk.Location = new Point(panelButtons.Width - 130, 3);
            buttonCancel.Location = new Point(panelButtons.Width - 65, 3);

            treeView.Dock = DockStyle.Fill;
            treeView.BorderStyle = BorderStyle.None;

            panel.Size = new Size(160, 160);
            panel.Controls.Add(treeView);
            panel.Controls.Add(panelButtons);

            return panel;
        }

        #endregion
    }
}
