#region Using Directives
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using TalvaRel;
using TalvaRel.Windows.Forms;
#endregion

namespace TalvaRel.Windows.Forms
{
    /// <summary>
    /// The ToolStripProgressDisc control hosts the inherited ProgressDisc control within a ToolStrip.
    /// </summary>
    [DesignerCategory("TalvaRel")]
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(ProgressBar))]
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip | ToolStripItemDesignerAvailability.StatusStrip)]
    public class ToolStripProgressDisc : ToolStripControlHost
    {
        #region Helper Methods

        /// <summary>
        /// Static because it runs in the base constructor call; the 20 by 20 size matches
        /// DefaultSize.
        /// </summary>
        private static Control CreateControlInstance()
        {
            return new ProgressDisc() { Size = new System.Drawing.Size(20, 20) };
        }

        #endregion



        #region Construction/Destruction

        /// <summary>
        /// Creates a new instance of the ToolStripProgressDisc class.
        /// </summary>
        public ToolStripProgressDisc()
            : base(ToolStripProgressDisc.CreateControlInstance())
        {
        }

        /// <summary>
        /// Creates a new instance of the ToolStripProgressDisc class using a name.
        /// </summary>
        /// <param name="name">The name by which to create the control.</param>
        public ToolStripProgressDisc(string name)
            : base(ToolStripProgressDisc.CreateControlInstance(), name)
        {
        }

        #endregion

        #region Instance Properties

        /// <summary>
        /// Gets a reference to the hosted ProgressDisc control.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ProgressDisc ProgressDisc
        {
            get
            {
                // Returns null when the hosted control is not a ProgressDisc, and the forwarding
                // properties then throw.
                return Control as ProgressDisc;
            }
        }

        /// <summary>
        /// Gets or sets the value assigned to the ProgressDisc control.
        /// </summary>
        [Bindable(true)]
        [Category("Behavior")]
        [DefaultValue(0)]
        public int Value
        {
            get
            {
                return ProgressDisc.Value;
            }

            set
            {
                ProgressDisc.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the max value for the ProgressDisc control.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(100)]
        public int Maximum
        {
            get
            {
                return ProgressDisc.Maximum;
            }
            set
            {
                ProgressDisc.Maximum = value;
            }
        }

        /// <summary>
        /// Gets or sets the min value for the ProgressDisc control.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(0)]
        public int Minimum
        {
            get
            {
                return ProgressDisc.Minimum;
            }
            set
            {
                ProgressDisc.Minimum = value;
            }
        }

        /// <summary>
        /// Gets or sets the marquee animation speed (in miliseconds).
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(100)]
        public int MarqueeAnimationSpeed
        {
            get
            {
                return ProgressDisc.MarqueeAnimationSpeed;
            }
            set
            {
                ProgressDisc.MarqueeAnimationSpeed = value;
            }
        }

        /// <summary>
        /// Gets or sets the display style.
        /// </summary>
        [Category("Appearance")]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Browsable(true)]
        [DefaultValue(ProgressDiscStyle.Blocks)]
        public ProgressDiscStyle Style
        {
            get
            {
                return ProgressDisc.Style;
            }
            set
            {
                ProgressDisc.Style = value;
            }
        }

        /// <summary>
        /// Gets or sets the normal disc color.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(typeof(Color), "218, 218, 218")]
        public Color ProgressDiscColor
        {
            get
            {
                return ProgressDisc.ProgressDiscColor;
            }
            set
            {
                ProgressDisc.ProgressDiscColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the step disc color.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(typeof(Color), "129, 242, 121")]
        public Color ProgressStepColor
        {
            get
            {
                return ProgressDisc.ProgressStepColor;
            }
            set
            {
                ProgressDisc.ProgressStepColor = value;
            }
        }

        /// <summary>
        /// Gets or sets the color of the blocks representing amount completed.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(typeof(Color), "35, 146, 33")]
        public Color ProgressBlockColor
        {
            get
            {
                return ProgressDisc.ProgressBlockColor;
            }
            set
            {
                ProgressDisc.ProgressBlockColor = value;
            }
        }

        #endregion



        #region Instance Methods

        /// <summary>
        /// Resets the progress disc to the minimum value.
        /// </summary>
        public void Reset()
        {
            ProgressDisc.Reset();
        }

        /// <summary>
        /// Advances the current value of the progress disc by calling its Step method.
        /// </summary>
        public void PerformStep()
        {
            ProgressDisc.PerformStep();
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Gets the default size of the control.
        /// </summary>
        protected override System.Drawing.Size DefaultSize
        {
            // Kept equal to the size given to the hosted disc so the strip lays out a square 20 by
            // 20 item.
            get { return new Size(20,20); }
        }

        #endregion
    }
}
