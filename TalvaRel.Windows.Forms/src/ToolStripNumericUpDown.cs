#region Using Directives
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Drawing;
using TalvaRel;
using TalvaRel.Windows.Forms;
#endregion

namespace TalvaRel.Windows.Forms
{
    /// <summary>
    /// The ToolStripNumericUpDown control hosts the inherited NumericUpDown control within a ToolStrip.
    /// </summary>
    [DesignerCategory("TalvaRel")]
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(NumericUpDown))]
    [DefaultProperty("Name")]
    [DefaultEvent("ValueChanged")]
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip | ToolStripItemDesignerAvailability.StatusStrip)]
    public class ToolStripNumericUpDown : ToolStripControlHost
    {
        #region Event Delegates

        /// <summary>
        /// Occurs when the <see cref="NumericUpDown.Value"/> property changes.
        /// </summary>
        [Category("Action")]
        [Description("Occurs when the NumericUpDown.Value property changes.")]
        public event EventHandler ValueChanged;

        #endregion



        #region Events

        /// <summary>
        /// Re-raises the hosted control's event with this host as sender.
        /// </summary>
        private void numericUpDown_ValueChanged(object sender, EventArgs e)
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, e);
            }
        }

        #endregion



        #region Helper Methods

        /// <summary>
        /// Static because it must run before the base constructor takes the control.
        /// </summary>
        private static Control CreateControlInstance()
        {
            return new NumericUpDown();
        }

        #endregion



        #region Construction/Destruction

        /// <summary>
        /// Creates a new instance of the ToolStripNumericUpDown class.
        /// </summary>
        public ToolStripNumericUpDown()
            : base(ToolStripNumericUpDown.CreateControlInstance())
        {
            ((NumericUpDown)Control).ValueChanged += new EventHandler(numericUpDown_ValueChanged);
        }

        /// <summary>
        /// Creates a new instance of the ToolStripNumericUpDown class using a name.
        /// </summary>
        /// <param name="name">The name by which to create the control.</param>
        public ToolStripNumericUpDown(string name)
            : base(ToolStripNumericUpDown.CreateControlInstance(), name)
        {
            ((NumericUpDown)Control).ValueChanged += new EventHandler(numericUpDown_ValueChanged);
        }

        #endregion

        #region Instance Properties

        /// <summary>
        /// Gets a reference to the hosted NumericUpDown control.
        /// </summary>
        [DefaultValue(null)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ImmutableObject(true)]
        public NumericUpDown NumericUpDown
        {
            get
            {
                return Control as NumericUpDown;
            }
        }

        /// <summary>
        /// Gets or sets the value assigned to the control.
        /// </summary>
        [Bindable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Behavior")]
        [Description("The NumericUpDown value assigned to the control.")]
        public decimal Value
        {
            get
            {
                return this.NumericUpDown.Value;
            }

            set
            {
                // Out-of-range values are clamped to Minimum or Maximum instead of throwing, for
                // example 150 with Maximum 100 sets 100.
                if (value < this.NumericUpDown.Minimum)
                {
                    this.NumericUpDown.Value = this.NumericUpDown.Minimum;
                }
                else if (value > this.NumericUpDown.Maximum)
                {
                    this.NumericUpDown.Value = this.NumericUpDown.Maximum;
                }
                else
                {
                    this.NumericUpDown.Value = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of decimal places to display.
        /// </summary>
        [Category("Data")]
        [Description("Indicates the number of decimal places to display.")]
        [DefaultValue(0)]
        public int DecimalPlaces
        {
            get
            {
                return this.NumericUpDown.DecimalPlaces;
            }
            set
            {
                this.NumericUpDown.DecimalPlaces = value;
            }
        }

        /// <summary>
        /// Gets or sets the amount to increment or decrement on each button click.
        /// </summary>
        [Category("Data")]
        [Description("Indicates the amount to increment or decrement on each button click.")]
        public decimal Increment
        {
            get
            {
                return this.NumericUpDown.Increment;
            }
            set
            {
                this.NumericUpDown.Increment = value;
            }
        }

        /// <summary>
        /// Gets or sets the maximum value for the numeric up-down control.
        /// </summary>
        [Category("Data")]
        [Description("The maximum value that can be selected in the control.")]
        public decimal Maximum
        {
            get
            {
                return this.NumericUpDown.Maximum;
            }
            set
            {
                // Lowering Maximum below the current value lets NumericUpDown adjust that value
                // itself.
                this.NumericUpDown.Maximum = value;
            }
        }

        /// <summary>
        /// Gets or sets the minimum value for the numeric up-down control.
        /// </summary>
        [Category("Data")]
        [Description("The minimum value that can be selected in the control.")]
        public decimal Minimum
        {
            get
            {
                return this.NumericUpDown.Minimum;
            }
            set
            {
                this.NumericUpDown.Minimum = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the thousands separator will be 
        /// inserted between every three decimal digits.
        /// </summary>
        [Category("Data")]
        [DefaultValue(false)]
        [Description("Indicates whether the thousands separator will be " +
                     " inserted between every three decimal digits.")]
        public bool ThousandsSeparator
        {
            get
            {
                return this.NumericUpDown.ThousandsSeparator;
            }
            set
            {
                this.NumericUpDown.ThousandsSeparator = value;
            }
        }

        #endregion
    }
}
