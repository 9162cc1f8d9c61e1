#region Using Directives
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Drawing;
using TalvaRel;
#endregion

namespace TalvaRel.Windows.Forms
{
    /// <summary>
    /// The ToolStripMruItem class imlements a ToolStripMenuItem for use with the ToolStripMruList control.
    /// See ToolStripMruList for more details.
    /// </summary>
    [ToolboxItem(true)]
    [DesignerCategory("TalvaRel")]
    [ToolboxBitmap(typeof(MainMenu))]
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.None)]
    public class ToolStripMruItem : ToolStripMenuItem
    {
        #region Instance Fields

        private KeyValuePair<string, string> keyValuePair;

        #endregion



        #region Construction/Destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolStripMruItem"/> class.
        /// </summary>
        public ToolStripMruItem()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolStripMruItem"/> class.
        /// </summary>
        /// <param name="text">The text display on the item.</param>
        /// <param name="keyValuePair">The key-value pair to use for the item.</param>
        /// <param name="onClick">The delegate to register to the <see cref="ToolStripItem.Click"/> event.</param>
        public ToolStripMruItem(string text, KeyValuePair<string, string> keyValuePair, EventHandler onClick)
            : base(text, null, onClick)
        {
            this.keyValuePair = keyValuePair;
        }

        #endregion



        #region Instance Properties

        /// <summary>
        /// Gets or sets the key-value pair used for the item.
        /// </summary>
        public KeyValuePair<string, string> KeyValuePair
        {
            get
            {
                return keyValuePair;
            }

            set
            {
                keyValuePair = value;
            }
        }

        #endregion
    }
}
