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
    /// The ToolStripCheckBox control hosts a CheckBox control within a ToolStrip.
    /// </summary>
    [DesignerCategory("TalvaRel")]
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(CheckBox))]
    [DefaultProperty("Checked")]
    [DefaultEvent("CheckedChanged")]
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip | ToolStripItemDesignerAvailability.StatusStrip)]
    public class ToolStripCheckBox : ToolStripControlHost
    {
        #region Event Delegates

        /// <summary>
        /// Occurs when the <see cref="CheckBox.Checked"/> property changes.
        /// </summary>
        [Category("Action")]
        [Description("Occurs when the CheckBox.Checked property changes.")]
        public event EventHandler CheckedChanged;

        #endregion



        #region Events

        /// <summary>
        /// Re-raises the hosted control's event with this host as sender.
        /// </summary>
        private void checkBox_CheckedChanged(object sender, EventArgs e)
        {
            if (CheckedChanged != null)
            {
                CheckedChanged(this, e);
            }
        }

        #endregion



        #region Helper Methods

        /// <summary>
        /// Static because it must run before the base constructor takes the control.
        /// </summary>
        private static Control CreateControlInstance()
        {
            return new CheckBox() { BackColor = Color.Transparent };
        }

        #endregion



        #region Construction/Destruction

        /// <summary>
        /// Creates a new instance of the ToolStripCheckBox class.
        /// </summary>
        public ToolStripCheckBox()
            : base(ToolStripCheckBox.CreateControlInstance())
        {
            ((CheckBox)Control).CheckedChanged += new EventHandler(checkBox_CheckedChanged);
        }

        #endregion

        #region Instance Properties

        /// <summary>
        /// Gets a reference to the hosted CheckBox control.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CheckBox CheckBox
        {
            get
            {
                return Control as CheckBox;
            }
        }

        /// <summary>
        /// Gets or sets whether the check box is checked.
        /// </summary>
        [Bindable(true)]
        [Category("Appearance")]
        [DefaultValue(false)]
        [Description("Indicates whether the check box is checked.")]
        public bool Checked
        {
            get
            {
                return this.CheckBox.Checked;
            }
            set
            {
                this.CheckBox.Checked = value;
            }
        }

        #endregion
    }
}
