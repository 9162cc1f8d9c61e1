/*
 * A WinForms panel that shrinks to its header strip or grows back to a remembered full height,
 * optionally animated in fixed pixel steps on the UI thread. A header child docked at the top
 * paints a gradient bar with text, an optional icon and an arrow, and its clicks, drags and
 * right-click menu drive Collapse, Expand, moving and the menu options. A bottom splitter child
 * handles resizing. OnSizeChanged records fullHeight only while expanded and not dragging, and
 * Collapse and Expand clear the expanded flag while they animate, so intermediate heights are not
 * recorded. Registered sibling controls are repositioned, and bottom-anchored ones resized, so
 * they keep their gap below the panel.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Drawing.Design;
using TalvaRel.Windows.Forms;
using TalvaRel.Windows.Forms.Design;

namespace TalvaRel.Windows.Forms
{
    /// <summary>
    /// Provides a generic collapsable panel.
    /// </summary>
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(CollapsiblePanel), "TalvaRel.Windows.Forms.CollapsiblePanel.bmp")]
    [DesignerCategory("TalvaRel")]
    public class CollapsiblePanel : Panel
    {
        #region Enum

        /// <summary>
        /// Speed of the Animation when Expanding or Collapsing.
        /// </summary>
        public enum AnimationSpeeds
        {
            /// <summary>
            /// Each value is also the millisecond pause between animation frames, because the
            /// AnimationSpeed setter copies it into animationStepDelay. Disable is 0, which makes
            /// Collapse and Expand jump straight to the final height.
            /// </summary>
            Disable = 0,
            Fast = 5,
            Normal = 10,
            Slow = 15
        }

        /// <summary>
        /// Determines how to draw HotTrack of the Header Panel.
        /// </summary>
        public enum HotTrackingStyles
        {
            /// <summary>
            /// None and BackgroundOnly keep the outline pen at its normal color. Both and
            /// BordersOnly switch the outline to the hot-track color while the mouse is over the
            /// header. Both and BackgroundOnly also brighten the gradient on hover.
            /// </summary>
            None,
            Both,
            BordersOnly,
            BackgroundOnly
        }

        #endregion

        #region Consts

        /// <summary>
        /// Pixels the height changes per animation frame. With fullHeight 200 and headerHeight 20,
        /// Collapse steps 200, 176, 152, 128, 104, 80, 56, 32 and then snaps to 20.
        /// </summary>
        private const int animationStep = 24;

        #endregion

        #region Variables

        /// <summary>
        /// The header strip is docked at the top and carries painting, click-to-toggle, dragging
        /// and the context menu. The splitter is docked at the bottom and is 0 pixels high unless
        /// Resizeable is set.
        /// </summary>
        private DoubleBufferedPanel pnlHeader;
        private DoubleBufferedPanel pnlSplitter;

        private bool enableContextMenu = false;
        private int autoCollapseDelay = 0;
        private bool moveable = false;
        private bool resizeable = false;

        private Image iconNormal = null;
        private Image iconOver = null;

        /// <summary>
        /// collapsing and expanding are true only while Collapse or Expand runs. collapsed is set
        /// only when Collapse finishes, and while it is set OnSizeChanged pins the height to the
        /// header. expanded and collapsed are both false during either animation.
        /// </summary>
        private bool collapsing = false;
        private bool expanding = false;
        private bool collapsed = false;
        private bool mouseOverHeader = false;

        /// <summary>
        /// Height to restore on Expand. OnSizeChanged updates it only in design mode, or while
        /// expanded and outside a splitter drag.
        /// </summary>
        private int fullHeight;
        private System.Windows.Forms.Timer autoCollapseTimer;
        /// <summary>
        /// justMoved is set by a header drag so that the following left MouseUp does not also
        /// toggle the panel. justResized keeps fullHeight fixed during a splitter drag, so
        /// managed-control sizing measures from the height before the drag.
        /// </summary>
        private bool justMoved = false;
        private bool justResized = false;
        /// <summary>
        /// Mouse-down points in the header's and the splitter's own coordinates. Drags measure the
        /// cursor's offset from these points.
        /// </summary>
        private Point pnlHeaderMouseDownLocation = Point.Empty;
        private Point pnlSplitterMouseDownLocation = Point.Empty;
        /// <summary>
        /// Home position used by RestoreDefaultLocation. It is captured in the constructor and
        /// afterwards updated on moves only in design mode.
        /// </summary>
        private Point defaultLocation;

        string headerText = "CollapsiblePanel";
        Font headerFont = Control.DefaultFont;

        AnimationSpeeds animationSpeed = AnimationSpeeds.Normal;
        /// <summary>
        /// Millisecond Thread.Sleep between animation frames. The AnimationSpeed setter copies the
        /// enum value here, and until that setter runs the pause is 5.
        /// </summary>
        int animationStepDelay = 5;
        bool roundedCorners = true;
        bool collapsable = true;
        bool expandable = true;
        HotTrackingStyles hotTrackStyle = HotTrackingStyles.Both;
        bool expanded = true;
        int headerHeight = 20;
        int splitterHeight = 4;

        /// <summary>
        /// Arrow images and drawing objects are built once by CreateBitmaps, CreateData and
        /// CreatePaths. The header paint handler picks among them by state instead of drawing new
        /// arrows on each paint.
        /// </summary>
        Bitmap bmpCollapseNormal;
        Bitmap bmpCollapseOver;
        Bitmap bmpExpandNormal;
        Bitmap bmpExpandOver;
        Font arrowFont;
        GraphicsPath roundedHeaderCollapsed;
        GraphicsPath roundedHeaderExpanded;
        GraphicsPath squaredHeader;
        StringFormat fullCenteredFormat;
        StringFormat verticalCenteredFormat;
        /// <summary>
        /// Scratch state that pnlHeader_Paint reuses between calls: the chosen path, the text
        /// offset, the arrow image, the icon, the pen and the brushes. bmp keeps its last value
        /// when the current state draws no arrow.
        /// </summary>
        GraphicsPath currPath;
        int offset;
        Bitmap bmp;
        Image currIcon;
        Pen headerTextPen;
        Brush headerBorderBrush;
        LinearGradientBrush headerBackBrush;
        /// <summary>
        /// Scratch reference to the managed control being repositioned in the animation and
        /// splitter loops.
        /// </summary>
        Control tempControl;

        /// <summary>
        /// managedControls holds the controls that are moved to stay below the panel's bottom edge
        /// while manageControls is set.
        /// </summary>
        bool manageControls = false;
        System.Collections.ArrayList managedControls;
        ContextMenuStrip contextMenuStrip;
        ToolStripMenuItem itmExpand;
        ToolStripMenuItem itmMoveable;
        ToolStripMenuItem itmResizeable;
        ToolStripMenuItem itmCollapsable;
        ToolStripMenuItem itmExpandable;
        ToolStripMenuItem itmRestoreLocation;
        /// <summary>
        /// Per-control snapshots taken at the start of each collapse, expand or splitter drag: the
        /// gap from the panel's bottom to the control's top, and the control's height. Index i
        /// matches managedControls[i].
        /// </summary>
        Int32[] managedControlMargins;
        Int32[] managedControlHeights;

        #endregion

        #region Constructor

        /// <summary>
        /// Default costructor.
        /// </summary>
        public CollapsiblePanel()
        {
            // Painting goes through the double-buffered path so the many Invalidate and Update
            // calls made during animation do not flicker.
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);

            // setup Header Panel
            pnlHeader = new TalvaRel.Windows.Forms.DoubleBufferedPanel();
            // Dock Top keeps the header full width and at the top of the panel. Its height follows
            // HeaderHeight.
            pnlHeader.Dock = DockStyle.Top;
            pnlHeader.Width = this.Width;
            pnlHeader.Height = headerHeight;
            pnlHeader.BackColor = Color.Transparent;
            this.Controls.Add(pnlHeader);

            // setup Splitter Panel
            pnlSplitter = new TalvaRel.Windows.Forms.DoubleBufferedPanel();
            pnlSplitter.Dock = DockStyle.Bottom;
            pnlSplitter.Width = this.Width;
            // Resizeable is still false at this point, so the splitter starts 0 pixels high and
            // invisible.
            pnlSplitter.Height = resizeable ? splitterHeight : 0;
            pnlSplitter.Cursor = Cursors.HSplit;
            this.Controls.Add(pnlSplitter);

            // setup Panel
            this.MinimumSize = new System.Drawing.Size(0, headerHeight);

            // Order matters: CreateBitmaps draws with arrowFont and fullCenteredFormat, which
            // CreateData creates.
            CreateData();
            CreateBitmaps();
            CreatePaths();

            // The list must exist before any AddManagedControl call. CreateAutoCollapseTimer
            // creates no timer here because the delay is still 0.
            managedControls = new System.Collections.ArrayList();
            CreateAutoCollapseTimer();
            // The location at construction becomes the first home location. Later designer moves
            // overwrite it in OnLocationChanged.
            defaultLocation = this.Location;

            contextMenuStrip = new ContextMenuStrip();
            // Opening refreshes every item from the current properties just before the menu shows.
            // The texts and check marks set below therefore matter only until the first opening.
            contextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(contextMenuStrip_Opening);

            itmExpand = new ToolStripMenuItem(this.Expanded ? "Collapse Panel" : "Expand Panel");
            itmExpand.Click += new EventHandler(contextMenu_ItemClick);

            itmMoveable = new ToolStripMenuItem("Moveable");
            itmMoveable.Click += new EventHandler(contextMenu_ItemClick);
            itmMoveable.Checked = this.Moveable;

            itmResizeable = new ToolStripMenuItem("Resizeable");
            itmResizeable.Click += new EventHandler(contextMenu_ItemClick);
            itmResizeable.Checked = this.Resizeable;

            itmCollapsable = new ToolStripMenuItem("Collapsable");
            itmCollapsable.Click += new EventHandler(contextMenu_ItemClick);
            itmCollapsable.Checked = this.Collapsable;

            itmExpandable = new ToolStripMenuItem("Expandable");
            itmExpandable.Click += new EventHandler(contextMenu_ItemClick);
            itmExpandable.Checked = this.Expandable;

            itmRestoreLocation = new ToolStripMenuItem("Restore Home Location");
            itmRestoreLocation.Click += new EventHandler(contextMenu_ItemClick);

            // The collapse/expand item sits alone above a separator. The remaining items are
            // option toggles plus the restore command.
            contextMenuStrip.Items.Add(itmExpand);
            contextMenuStrip.Items.Add(new ToolStripSeparator());
            contextMenuStrip.Items.Add(itmCollapsable);
            contextMenuStrip.Items.Add(itmExpandable);
            contextMenuStrip.Items.Add(itmMoveable);
            contextMenuStrip.Items.Add(itmResizeable);
            contextMenuStrip.Items.Add(itmRestoreLocation);

            // The header, not the panel body, handles painting and the mouse input for toggling
            // and dragging. The splitter handles resizing.
            pnlHeader.Paint += new PaintEventHandler(pnlHeader_Paint);
            pnlHeader.MouseDown += new MouseEventHandler(pnlHeader_MouseDown);
            pnlHeader.MouseMove += new MouseEventHandler(pnlHeader_MouseMove);
            pnlHeader.MouseUp += new MouseEventHandler(pnlHeader_MouseUp);
            pnlHeader.MouseEnter += new EventHandler(pnlHeader_MouseEnter);
            pnlHeader.MouseLeave += new EventHandler(pnlHeader_MouseLeave);

            pnlSplitter.MouseDown += new MouseEventHandler(pnlSplitter_MouseDown);
            pnlSplitter.MouseMove += new MouseEventHandler(pnlSplitter_MouseMove);
            pnlSplitter.MouseUp += new MouseEventHandler(pnlSplitter_MouseUp);
            
            // The OnControlAdded calls made while the two children were added sent the header to
            // the back. BringToFront moves it to the front of the z-order again.
            pnlHeader.BringToFront();

            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the Image to show on the left of the Header. Null to disable.
        /// </summary>
        [Category("Appearance"), Description("The image shown in the Header in normal status. Height must be less than HeaderHeight - 4 pixels. Null to disable it."), DefaultValue(null)]
        public Image HeaderIconNormal
        {
            get { return iconNormal; }
            set
            {
                // Icons taller than headerHeight - 4 are refused. With the default header of 20
                // the tallest icon allowed is 16 pixels. Null clears the icon and skips the check.
                if (value != null && value.Height > headerHeight - 4)
                {
                    throw new ArgumentException("The HeaderIcon Height must be less than HeaderHeight - 4 pixels.");
                }

                iconNormal = value;
                // Invalidate followed by Update repaints the header immediately rather than at the
                // next idle paint.
                pnlHeader.Invalidate();
                pnlHeader.Update();
            }
        }

        /// <summary>
        /// Gets or sets the Image to show on the left of the Header.
        /// </summary>
        [Category("Appearance"), Description("The image shown in the Header in HotTrack status. Height must be less than HeaderHeight - 4 pixels. Null to disable it."), DefaultValue(null)]
        public Image HeaderIconOver
        {
            get { return iconOver; }
            set
            {
                // Same height limit as HeaderIconNormal. This icon is drawn instead of the normal
                // one while the mouse is over the header.
                if (value != null && value.Height > headerHeight - 4)
                {
                    throw new ArgumentException("The HeaderIcon Height must be less than HeaderHeight - 4 pixels.");
                }

                iconOver = value;
                pnlHeader.Invalidate();
                pnlHeader.Update();
            }
        }

        /// <summary>
        /// Gets or sets the Font to use in the Header Text.
        /// </summary>
        [Category("Appearance"), Description("The Font used in the Header.")]
        public Font HeaderFont
        {
            get { return headerFont; }
            set
            {
                headerFont = value;
                pnlHeader.Invalidate();
                pnlHeader.Update();
            }
        }

        /// <summary>
        /// Gets or sets the Header's Height of the CollapsiblePanel. The min value is 16, the max value is 48.
        /// </summary>
        [Category("Appearance"), Description("The Header's Height of the CollapsiblePanel. The min value is 16, the max value is 48."), DefaultValue(20)]
        public int HeaderHeight
        {
            get { return headerHeight; }
            set
            {
                // Values outside 16..48 throw. The header contents are laid out against this
                // height: the arrow is drawn 12 pixels tall and the text is centred vertically in
                // the full height.
                if (value < 16 || value > 48)
                {
                    throw new ArgumentException("HeaderHeight: min value is 16, max value is 48.");
                }

                headerHeight = value;
                // The header panel's height, the panel's minimum height and the outline paths all
                // derive from headerHeight, so all three are refreshed here.
                pnlHeader.Height = headerHeight;
                this.MinimumSize = new System.Drawing.Size(0, headerHeight);
                CreatePaths();
            }
        }

        /// <summary>
        /// Gets or sets the Status of the CollapsiblePanel.
        /// </summary>
        [Category("Layout"), Description("The status of the CollapsiblePanel."), DefaultValue((bool)true)]
        public bool Expanded
        {
            get { return expanded; }
            set
            {
                // In the designer the height is set directly from fullHeight or headerHeight,
                // without animation or a StatusChanged event, even when the value is unchanged.
                if (this.DesignMode)
                {
                    expanded = value;

                    if (expanded)
                    {
                        this.Height = fullHeight;
                    }
                    else
                    {
                        this.Height = headerHeight;
                    }

                    this.Invalidate();
                    this.Update();
                }
                else if (value != expanded)
                {
                    // expanded is set before Expand or Collapse runs. Both methods also set it
                    // themselves, and both return early without changing the height when the
                    // direction is not allowed or the panel is Fill-docked.
                    expanded = value;

                    if (expanded)
                    {
                        this.Expand();
                        itmExpand.Text = "Collapse Panel";
                    }
                    else
                    {
                        this.Collapse();
                        itmExpand.Text = "Expand Panel";
                    }
                    this.Invalidate();
                    this.Update();
                }
            }
        }

        /// <summary>
        /// Gets or sets if the Header can show its ContextMenu with some options about the Panel by right-clicking on it.
        /// </summary>
        [Category("Behavior"), Description("Indicates if the Header can show its ContextMenu with some options by right-clicking on it."), DefaultValue((bool)false)]
        public bool EnableHeaderMenu
        {
            get { return enableContextMenu; }
            set
            {
                enableContextMenu = value;
            }
        }

        /// <summary>
        /// Gets or sets the Animation Speed when Expanding or Collapsing.
        /// </summary>
        [Category("Behavior"), Description("The Animation Speed when Expanding or Collapsing.")]
        [Editor(typeof(CollapsiblePanelAnimationSpeedEditor), typeof(UITypeEditor))]
        [DefaultValue(typeof(AnimationSpeeds), "Normal")]
        public AnimationSpeeds AnimationSpeed
        {
            get { return animationSpeed; }
            set
            {
                animationSpeed = value;
                // Normal gives a 10 ms pause between 24-pixel frames. Collapsing from 200 to 20
                // therefore takes seven pauses, about 70 ms plus paint time.
                this.animationStepDelay = (Int32)animationSpeed;
            }
        }

        /// <summary>
        /// Gets or sets the style of the hot track for header panel.
        /// </summary>
        [Category("Appearance"), Description("Gets or sets the style of the HotTrack for the Header.")]
        [Editor(typeof(CollapsiblePanelHotTrackStyleEditor), typeof(UITypeEditor))]
        [DefaultValue(typeof(HotTrackingStyles), "Both")]
        public HotTrackingStyles HotTrackingStyle
        {
            get { return hotTrackStyle; }
            set
            {
                // The value is read only while painting, and no repaint is forced here. The change
                // shows at the next header paint.
                hotTrackStyle = value;
            }
        }

        /// <summary>
        /// Gets or sets if the corners of the CollapsiblePanel must be drawn rounded.
        /// </summary>
        [Category("Appearance"), Description("Gets or sets if the corners of the CollapsiblePanel must be drawn rounded."), DefaultValue((bool)true)]
        public bool RoundedCorners
        {
            get { return roundedCorners; }
            set
            {
                // Both the rounded and the square outlines already exist, so painting only has to
                // choose between them.
                roundedCorners = value;
                this.Invalidate();
                this.Update();
            }
        }

        /// <summary>
        /// Gets or sets the Text of the CollapsiblePanel Header.
        /// </summary>
        [Category("Appearance"), Description("Gets or sets the Text of the CollapsiblePanel Header.")]
        public String HeaderText
        {
            get { return headerText; }
            set
            {
                headerText = value;
                pnlHeader.Invalidate();
                pnlHeader.Update();
            }
        }

        /// <summary>
        /// Gets or sets the home Location of the CollapsiblePanel.
        /// </summary>
        [Category("Layout"), Description("The home Location of the CollapsiblePanel, used when its location is restored.")]
        public Point DefaultLocation
        {
            get { return defaultLocation; }
            // Setting this does not move the panel. It only changes where RestoreDefaultLocation
            // sends it.
            set { defaultLocation = value; }
        }

        /// <summary>
        /// Gets or sets the AutoCollapse Delay in milliseconds. Set to negative values to disable this function.
        /// </summary>
        [Category("Behavior"), Description("Gets or sets the AutoCollapse Delay in milliseconds. Use negative values to disable this function."), DefaultValue(0)]
        public Int32 AutoCollapseDelay
        {
            get { return autoCollapseDelay; }
            set
            {
                // With a positive delay, a new timer is created and begins counting at once. Zero
                // or a negative value leaves any existing timer object in place, and
                // StartAutoCollapseTimer and StopAutoCollapseTimer then leave it alone.
                autoCollapseDelay = value;
                CreateAutoCollapseTimer();
            }
        }

        /// <summary>
        /// Gets or sets if the CollapsiblePanel has to manage the specified Controls.
        /// </summary>
        [Category("Behavior"), Description("Gets or sets if the CollapsiblePanel has to manage the specified Controls."), DefaultValue((bool)false)]
        public bool ManageControls
        {
            get
            {
                // Reports false whenever Dock is Fill, even if the flag was set earlier.
                return manageControls && this.Dock != DockStyle.Fill;
            }
            set
            {
                // Assigning while Dock is Fill throws a plain Exception, whether the value is true
                // or false.
                if (this.Dock == DockStyle.Fill)
                {
                    throw new Exception("The CollapsiblePanel can't manage other controls when the control's Dock property is set to Fill.");
                }

                manageControls = value;
            }
        }

        /// <summary>
        /// Gets or sets if the CollapsiblePanel can be moved by dragging its Header.
        /// </summary>
        [Category("Behavior"), Description("Gets or sets if the CollapsiblePanel can be moved by dragging its Header."), DefaultValue((bool)false)]
        public bool Moveable
        {
            get
            {
                // Reading the property clears the stored flag for good once Dock is Fill. Moving
                // Dock away from Fill later does not bring moving back.
                if (moveable)
                {
                    moveable = this.Dock != DockStyle.Fill;
                }
                return moveable;
            }
            set
            {
                // A Fill-docked panel cannot become moveable. The menu check mirrors the value
                // actually stored.
                moveable = value && this.Dock != DockStyle.Fill;
                if (moveable)
                {
                    itmMoveable.Checked = true;
                }
                else
                {
                    itmMoveable.Checked = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets if the CollapsiblePanel can be resized by dragging its Splitter on the bottom.
        /// </summary>
        [Category("Behavior"), Description("Gets or sets if the CollapsiblePanel can be resized by dragging its Splitter on the bottom."), DefaultValue((bool)false)]
        public bool Resizeable
        {
            get
            {
                if (resizeable)
                {
                    resizeable = this.Dock != DockStyle.Fill;
                }
                return resizeable;
            }
            set
            {
                resizeable = value && this.Dock != DockStyle.Fill;
                // The splitter is shown at splitterHeight, 4 pixels, only when resizing is
                // allowed. Otherwise its height is 0, which leaves nothing to grab.
                pnlSplitter.Height = resizeable ? splitterHeight : 0;
                this.Invalidate();
                this.Update();

                if (resizeable)
                {
                    itmResizeable.Checked = true;
                }
                else
                {
                    itmResizeable.Checked = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets if the CollapsiblePanel can be collapsed or expanded.
        /// </summary>
        [Category("Behavior"), Description("Gets or sets if the CollapsiblePanel can be collapsed or expanded."), DefaultValue((bool)true)]
        public bool Collapsable
        {
            get
            {
                if (collapsable)
                {
                    collapsable = this.Dock != DockStyle.Fill;
                }
                return collapsable;
            }
            set
            {
                // Any assignment, true or false, ends with Expanded = true. Changing this option
                // therefore also expands a collapsed panel.
                collapsable = value && this.Dock != DockStyle.Fill;
                if (collapsable)
                {
                    itmCollapsable.Checked = true;
                }
                else
                {
                    itmCollapsable.Checked = false;
                }
                pnlHeader.Invalidate();
                pnlHeader.Update();
                this.Expanded = true;
            }
        }

        /// <summary>
        /// Gets or sets if the CollapsiblePanel can be collapsed or expanded.
        /// </summary>
        [Category("Behavior"), Description("Gets or sets if the CollapsiblePanel can be collapsed or expanded."), DefaultValue((bool)true)]
        public bool Expandable
        {
            get
            {
                if (expandable)
                {
                    expandable = this.Dock != DockStyle.Fill;
                }
                return expandable;
            }
            set
            {
                // Any assignment ends with Expanded = false. That collapses the panel if it is
                // currently expanded and collapsable.
                expandable = value && this.Dock != DockStyle.Fill;
                if (expandable)
                {
                    itmExpandable.Checked = true;
                }
                else
                {
                    itmExpandable.Checked = false;
                }
                pnlHeader.Invalidate();
                pnlHeader.Update();
                this.Expanded = false;
            }
        }

        /// <summary>
        /// Gets if the CollapsiblePanel is actually collapsing.
        /// </summary>
        [Browsable(false)]
        public Boolean Collapsing
        {
            get { return collapsing; }
        }

        /// <summary>
        /// Gets if the CollapsiblePanel is actually expanding.
        /// </summary>
        [Browsable(false)]
        public Boolean Expanding
        {
            get { return expanding; }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Initialize some data objects.
        /// </summary>
        private void CreateData()
        {
            // fullCenteredFormat centres the arrow glyph in its bitmap. verticalCenteredFormat
            // left-aligns the header text and centres it vertically.
            fullCenteredFormat = new StringFormat();
            fullCenteredFormat.Alignment = StringAlignment.Center;
            fullCenteredFormat.LineAlignment = StringAlignment.Center;

            verticalCenteredFormat = new StringFormat();
            verticalCenteredFormat.LineAlignment = StringAlignment.Center;
            verticalCenteredFormat.Alignment = StringAlignment.Near;

            // Pixel-sized symbol font used only to draw the arrow glyphs.
            arrowFont = new Font("Webdings", 12, FontStyle.Bold, GraphicsUnit.Pixel);
        }

        /// <summary>
        /// Initialize the 4 Bitmaps associated
        /// </summary>
        private void CreateBitmaps()
        {
            // A single glyph drawn in arrowFont. Each collapse bitmap is that glyph rotated 90
            // degrees, and each expand bitmap is a flipped copy of it.
            String s = "7";

            // create the Collapse Normal Bitmap
            bmpCollapseNormal = new Bitmap(16, 16, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            Graphics g = Graphics.FromImage(bmpCollapseNormal);
            // The normal and hover bitmaps use the same glyph and color. They differ only in
            // smoothing: Default here, AntiAlias for the hover version.
            g.SmoothingMode = SmoothingMode.Default;
            g.Clear(System.Drawing.Color.Transparent);
            g.DrawString(s, arrowFont, SystemBrushes.ControlDarkDark, new RectangleF(0.5f, 0.5f, bmpCollapseNormal.Width - 1, bmpCollapseNormal.Height - 1), fullCenteredFormat);
            g.Dispose();
            bmpCollapseNormal.RotateFlip(RotateFlipType.Rotate90FlipNone);

            // create the Expand Normal Bitmap (it's based on the Collapse Normal Bitmap Rotation)
            bmpExpandNormal = (Bitmap)bmpCollapseNormal.Clone();
            // Rotate180FlipX is the same as a vertical flip, so the expand arrow mirrors the
            // collapse arrow top to bottom.
            bmpExpandNormal.RotateFlip(RotateFlipType.Rotate180FlipX);

            // create the Collapse Over Bitmap
            bmpCollapseOver = new Bitmap(16, 16, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            g = Graphics.FromImage(bmpCollapseOver);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.Clear(System.Drawing.Color.Transparent);
            g.DrawString(s, arrowFont, SystemBrushes.ControlDarkDark, new RectangleF(0.5f, 0.5f, bmpCollapseOver.Width - 1, bmpCollapseOver.Height - 1), fullCenteredFormat);
            g.Dispose();
            bmpCollapseOver.RotateFlip(RotateFlipType.Rotate90FlipNone);

            // create the Expand Over Bitmap (it's based on the Collapse Over Bitmap Rotation)
            bmpExpandOver = (Bitmap)bmpCollapseOver.Clone();
            bmpExpandOver.RotateFlip(RotateFlipType.Rotate180FlipX);
        }

        /// <summary>
        /// Create GraphicsPath for Rounded Borders.
        /// </summary>
        private void CreatePaths()
        {
            // create the RoundedHeaderCollapsed path (for painting the Header when the panel is collapsed)
            roundedHeaderCollapsed = new GraphicsPath();
            // Outline of a collapsed header: all four corners rounded with 10x10 arcs of radius 5,
            // inset by 1 on the right and bottom so the stroke stays inside Width x headerHeight.
            // It is built from this.Width, so OnSizeChanged rebuilds it on every size change.
            roundedHeaderCollapsed.AddLine(5, 0, this.Width - 5 - 1, 0);
            roundedHeaderCollapsed.AddArc(this.Width - 5 - 1 - 5, 0, 10, 10, -90, 90);
            roundedHeaderCollapsed.AddLine(this.Width - 1, 5, this.Width - 1, headerHeight - 5 - 1);
            roundedHeaderCollapsed.AddArc(this.Width - 5 - 1 - 5, headerHeight - 5 - 1 - 5, 10, 10, 0, 90);
            roundedHeaderCollapsed.AddLine(this.Width - 5 - 1, headerHeight - 1, 5, headerHeight - 1);
            roundedHeaderCollapsed.AddArc(0, headerHeight - 5 - 1 - 5, 10, 10, 90, 90);
            roundedHeaderCollapsed.AddLine(0, headerHeight - 5 - 1, 0, 5);
            roundedHeaderCollapsed.AddArc(0, 0, 10, 10, 180, 90);

            // create the RoundedHeaderExpanded path (for painting the Header when the panel is expanded)
            roundedHeaderExpanded = new GraphicsPath();
            // Outline of an expanded header: only the top corners are rounded, and the bottom edge
            // is straight so it meets the body border that OnPaint draws.
            roundedHeaderExpanded.AddLine(5, 0, this.Width - 5 - 1, 0);
            roundedHeaderExpanded.AddArc(this.Width - 5 - 1 - 5, 0, 10, 10, -90, 90);
            roundedHeaderExpanded.AddLine(this.Width - 1, 5, this.Width - 1, headerHeight - 1);
            roundedHeaderExpanded.AddLine(this.Width - 1, headerHeight - 1, 0, headerHeight - 1);
            roundedHeaderExpanded.AddLine(this.Width - 1, headerHeight - 1, 0, headerHeight - 1);
            roundedHeaderExpanded.AddArc(0, 0, 10, 10, 180, 90);

            // create the Squared Header path (for painting the Header when the panel is expanded or collapsed, and RoundedCorners = false)
            squaredHeader = new GraphicsPath();
            // Plain rectangle used whenever RoundedCorners is false, in both expanded and
            // collapsed states.
            squaredHeader.AddLine(0, 0, this.Width - 1, 0);
            squaredHeader.AddLine(this.Width - 1, 0, this.Width - 1, headerHeight - 1);
            squaredHeader.AddLine(this.Width - 1, headerHeight - 1, 0, headerHeight - 1);
            squaredHeader.AddLine(0, headerHeight - 1, 0, 0);
        }

        /// <summary>
        /// Called from the constructor and from AutoCollapseDelay. A new timer begins counting
        /// immediately, so an expanded panel collapses after the delay even if the pointer never
        /// entered it.
        /// </summary>
        private void CreateAutoCollapseTimer()
        {
            // The timer is only created for a positive delay outside the designer; zero or
            // negative values leave autoCollapseTimer null or unchanged, so Start and Stop do
            // nothing. Each call with a positive delay disposes any previous timer and makes a
            // new one.
            if (!this.DesignMode && autoCollapseDelay > 0)
            {
                if (autoCollapseTimer != null)
                {
                    autoCollapseTimer.Dispose();
                }
                autoCollapseTimer = new System.Windows.Forms.Timer();
                autoCollapseTimer.Tick += new EventHandler(autoCollapseTimer_Tick);
                autoCollapseTimer.Interval = autoCollapseDelay;
                autoCollapseTimer.Enabled = true;
                autoCollapseTimer.Start();
            }
        }

        /// <summary>
        /// Called when the pointer leaves the panel or the header, so the countdown runs only once
        /// the pointer is gone.
        /// </summary>
        private void StartAutoCollapseTimer()
        {
            if (autoCollapseDelay > 0 && autoCollapseTimer != null)
            {
                autoCollapseTimer.Start();
            }
        }

        /// <summary>
        /// Called when the pointer enters the panel or the header, so the panel does not collapse
        /// while the pointer is over it.
        /// </summary>
        private void StopAutoCollapseTimer()
        {
            if (autoCollapseDelay > 0 && autoCollapseTimer != null)
            {
                autoCollapseTimer.Stop();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Collapses the CollapsiblePanel.
        /// </summary>
        public void Collapse()
        {
            // Guards: a non-collapsable or Fill-docked panel keeps its height, and its flags, menu
            // text and StatusChanged event are left untouched.
            if (!collapsable)
            {
                return;
            }

            if (this.Dock == DockStyle.Fill)
            {
                return;
            }

            // expanded is cleared before any height change so OnSizeChanged does not record the
            // shrinking heights in fullHeight. collapsed stays false so the heights are not
            // clamped to headerHeight mid-animation.
            expanding = false;
            expanded = false;
            collapsing = true;
            collapsed = false;
            itmExpand.Text = "Expand Panel";

            if (manageControls)
            {
                // Each managed control's gap below the panel and its height are captured before
                // anything moves. Example: a panel at Y 10 with Height 200 and a control at Y 220
                // gives a margin of 10. The lookup goes through Parent.Controls, so each control
                // is expected to be a sibling of this panel.
                managedControlMargins = new Int32[managedControls.Count];
                managedControlHeights = new Int32[managedControls.Count];
                Control c;
                for (Int32 i = 0; i < managedControls.Count; i++)
                {
                    c = this.Parent.Controls[this.Parent.Controls.IndexOf((Control)managedControls[i])];
                    managedControlMargins[i] = c.Location.Y - this.Location.Y - this.Height;
                    managedControlHeights[i] = c.Height;
                }
                c = null;
            }

            // The animation runs on the UI thread with Thread.Sleep. Invalidate followed by Update
            // forces each frame to paint synchronously, because no other messages are processed
            // until the loop ends. In design mode the loop is skipped.
            if (animationSpeed != AnimationSpeeds.Disable && !this.DesignMode)
            {
                // The loop stops once the height is within one step of the header, so no frame
                // undershoots. From 200 it ends at 32, and the assignment after the loop sets the
                // final 20.
                while (this.Height > headerHeight + animationStep)
                {
                    this.Height -= animationStep;
                    this.Invalidate();
                    this.Update();

                    if (manageControls && !this.DesignMode)
                    {
                        for (Int32 i = 0; i < managedControls.Count; i++)
                        {
                            tempControl = (Control)managedControls[i];
                            // Each control's new top is the panel bottom plus its stored margin,
                            // so the gap is kept. Bottom-anchored controls also grow by the height
                            // the panel has lost, for example by 180 when a 200-high panel reaches
                            // a 20-high header.
                            tempControl.Location = new Point(tempControl.Location.X, this.Location.Y + this.Height + managedControlMargins[i]);
                            if ((tempControl.Anchor & AnchorStyles.Bottom) == AnchorStyles.Bottom)
                            {
                                tempControl.Height = managedControlHeights[i] + (fullHeight - this.Height);
                            }
                        }
                    }

                    System.Threading.Thread.Sleep(animationStepDelay);
                }
            }

            // Final snap to exactly the header height. When animation is disabled this is the only
            // height change.
            this.Height = headerHeight;

            // The loop stops before the final height, so the placement is repeated once for it.
            if (manageControls)
            {
                for (Int32 i = 0; i < managedControls.Count; i++)
                {
                    tempControl = (Control)managedControls[i];
                    tempControl.Location = new Point(tempControl.Location.X, this.Location.Y + this.Height + managedControlMargins[i]);
                    if ((tempControl.Anchor & AnchorStyles.Bottom) == AnchorStyles.Bottom)
                    {
                        tempControl.Height = managedControlHeights[i] + (fullHeight - this.Height);
                    }
                }
            }

            // With collapsed now true, later size changes snap back to the header height in
            // OnSizeChanged.
            collapsing = false;
            collapsed = true;
            expanded = false;
            pnlHeader.Invalidate();
            this.Invalidate();
            this.Update();

            // courtesy call to garbage collector
            GC.Collect();

            // StatusChanged fires only after the layout is final, with expanded false.
            OnStatusChanged(new CollapsiblePanelEventArgs(expanded));
        }

        /// <summary>
        /// Expands the CollapsiblePanel.
        /// </summary>
        public void Expand()
        {
            // Same guards as Collapse, checked against expandable instead.
            if (!expandable)
            {
                return;
            }

            if (this.Dock == DockStyle.Fill)
            {
                return;
            }

            // expanded stays false during the animation so OnSizeChanged leaves fullHeight at the
            // target. Clearing collapsed lets the height grow instead of being snapped back to the
            // header.
            collapsing = false;
            collapsed = false;
            expanding = true;
            expanded = false;
            itmExpand.Text = "Collapse Panel";

            if (manageControls)
            {
                // The snapshot is taken while the panel is collapsed, so the stored heights belong
                // to the header-height layout. Bottom-anchored controls then shrink by the amount
                // the panel grows.
                managedControlMargins = new Int32[managedControls.Count];
                managedControlHeights = new Int32[managedControls.Count];
                Control c;
                for (Int32 i = 0; i < managedControls.Count; i++)
                {
                    c = this.Parent.Controls[this.Parent.Controls.IndexOf((Control)managedControls[i])];
                    managedControlMargins[i] = c.Location.Y - this.Location.Y - this.Height;
                    managedControlHeights[i] = c.Height;
                }
                c = null;
            }

            if (animationSpeed != AnimationSpeeds.Disable && !this.DesignMode)
            {
                // The loop grows the panel while it is at least one full step below the target.
                // With a header of 20 and fullHeight 200 the frames are 44, 68, 92, 116, 140, 164,
                // 188, and the assignment below sets 200.
                while (this.Height < fullHeight - animationStep)
                {
                    this.Height += animationStep;
                    this.Invalidate();
                    this.Update();

                    if (manageControls && !this.DesignMode)
                    {
                        for (Int32 i = 0; i < managedControls.Count; i++)
                        {
                            tempControl = (Control)managedControls[i];
                            tempControl.Location = new Point(tempControl.Location.X, this.Location.Y + this.Height + managedControlMargins[i]);
                            if ((tempControl.Anchor & AnchorStyles.Bottom) == AnchorStyles.Bottom)
                            {
                                // The shrink equals the current height minus the header height,
                                // for example 168 when the panel reaches 188 with a header of 20.
                                tempControl.Height = managedControlHeights[i] - (this.Height - headerHeight);
                            }
                        }
                    }

                    System.Threading.Thread.Sleep(animationStepDelay);
                }
            }
            this.Height = fullHeight;

            if (manageControls)
            {
                for (Int32 i = 0; i < managedControls.Count; i++)
                {
                    tempControl = (Control)managedControls[i];
                    tempControl.Location = new Point(tempControl.Location.X, this.Location.Y + this.Height + managedControlMargins[i]);
                    if ((tempControl.Anchor & AnchorStyles.Bottom) == AnchorStyles.Bottom)
                    {
                        tempControl.Height = managedControlHeights[i] - (this.Height - headerHeight);
                    }
                }
            }

            expanding = false;
            expanded = true;
            collapsed = false;
            pnlHeader.Invalidate();
            this.Invalidate();
            this.Update();

            // courtesy call to garbage collector
            GC.Collect();

            // StatusChanged fires with expanded true once the final layout is in place.
            OnStatusChanged(new CollapsiblePanelEventArgs(expanded));
        }

        /// <summary>
        /// Switches the panel status between Collapsed and Expanded.
        /// </summary>
        public void SwitchStatus()
        {
            // The decision rests on expanded alone. If Expand returned early, expanded is still
            // false, so the next call tries Expand again.
            if (expanded)
            {
                Collapse();
            }
            else
            {
                Expand();
            }
        }

        /// <summary>
        /// Restores default CollapsiblePanel's location.
        /// </summary>
        public void RestoreDefaultLocation()
        {
            // Moves only the panel. Managed controls are not repositioned here.
            this.Location = defaultLocation;
        }

        /// <summary>
        /// Adds the specified Control to the ManagedControls list.
        /// </summary>
        /// <param name="c">The Control to add.</param>
        public void AddManagedControl(Control c)
        {
            // Comparison by reference keeps the list free of duplicates, so adding a control that
            // is already present does nothing. The control should share this panel's parent, since
            // Collapse, Expand and splitter drags look it up in Parent.Controls.
            for (Int32 i = 0; i < managedControls.Count; i++)
            {
                if ((Control)managedControls[i] == c)
                {
                    return;
                }
            }
            managedControls.Add(c);
        }

        /// <summary>
        /// Removes the specified Control from the ManagedControls list.
        /// </summary>
        /// <param name="c">The Control to remove.</param>
        public void RemoveManagedControl(Control c)
        {
            // Removes the first reference match. There can be no other match, because
            // AddManagedControl rejects duplicates. A control that is not in the list is ignored.
            for (Int32 i = 0; i < managedControls.Count; i++)
            {
                if ((Control)managedControls[i] == c)
                {
                    managedControls.RemoveAt(i);
                    return;
                }
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the Collapsed Status Changes.
        /// </summary>
        [Category("Behavior"), Description("Occurs when the Collapsed Status Changes.")]
        public event CollapsiblePanelEventHandler StatusChanged;

        /// <summary>
        /// Describes the StatusChanged Event.
        /// </summary>
        public delegate void CollapsiblePanelEventHandler(object sender, CollapsiblePanelEventArgs e);

        #endregion

        #region Eventhandler

        /// <summary>
        /// Paints the Header Panel.
        /// </summary>
        private void pnlHeader_Paint(object sender, PaintEventArgs e)
        {
            // The gradient bounds come from the header's location and size within the panel, which
            // is the area at the top where the header is docked.
            RectangleF rect = new RectangleF(pnlHeader.Location, pnlHeader.Size);

            // no hot track and hot track background only
            if (hotTrackStyle == HotTrackingStyles.None || hotTrackStyle == HotTrackingStyles.BackgroundOnly)
            {
                // Chooses the outline pen, the text brush and the arrow image. The arrow is
                // assigned only when its direction is allowed, and in the other cases bmp keeps
                // its previous image but is not drawn.
                headerTextPen = new Pen(SystemBrushes.ControlDarkDark);
                headerBorderBrush = new SolidBrush(this.ForeColor);

                if (expanded)
                {
                    if (collapsable)
                    {
                        bmp = bmpCollapseNormal;
                    }
                }
                else
                {
                    if (expandable)
                    {
                        bmp = bmpExpandNormal;
                    }
                }
            }

            //hot track both and hot tract border only
            else if (hotTrackStyle == HotTrackingStyles.Both || hotTrackStyle == HotTrackingStyles.BordersOnly)
            {
                // Hovering switches the outline to the hot-track color and the arrow to its
                // antialiased version. The text brush is the panel's ForeColor either way.
                if (mouseOverHeader)
                {
                    headerTextPen = new Pen(SystemBrushes.HotTrack);
                    headerBorderBrush = new SolidBrush(this.ForeColor);

                    if (expanded)
                    {
                        if (collapsable)
                        {
                            bmp = bmpCollapseOver;
                        }
                    }
                    else
                    {
                        if (expandable)
                        {
                            bmp = bmpExpandOver;
                        }
                    }
                }
                else
                {
                    headerTextPen = new Pen(SystemBrushes.ControlDarkDark);
                    headerBorderBrush = new SolidBrush(this.ForeColor);

                    if (expanded)
                    {
                        if (collapsable)
                        {
                            bmp = bmpCollapseNormal;
                        }
                    }
                    else
                    {
                        if (expandable)
                        {
                            bmp = bmpExpandNormal;
                        }
                    }
                }
            }

            // Rounded mode uses the four-corner outline when collapsed and the straight-bottom
            // outline when expanded, so the header joins the body border.
            if (roundedCorners)
            {
                if (expanded)
                {
                    currPath = roundedHeaderExpanded;
                }
                else
                {
                    currPath = roundedHeaderCollapsed;
                }
            }
            else
            {
                currPath = squaredHeader;
            }

            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // Only Both and BackgroundOnly brighten the gradient on hover, ending in Window
            // instead of Control.
            if (mouseOverHeader && (hotTrackStyle == HotTrackingStyles.Both || hotTrackStyle == HotTrackingStyles.BackgroundOnly))
            {
                headerBackBrush = new LinearGradientBrush(rect, SystemColors.ControlLightLight, SystemColors.Window, LinearGradientMode.Vertical);
                e.Graphics.FillPath(headerBackBrush, currPath);
            }

            else
            {
                headerBackBrush = new LinearGradientBrush(rect, SystemColors.ControlLightLight, SystemColors.Control, LinearGradientMode.Vertical);
                e.Graphics.FillPath(headerBackBrush, currPath);
            }
            e.Graphics.DrawPath(headerTextPen, currPath);

            if (expanded)
            {
                if (collapsable)
                {
                    // The arrow is scaled to 12x12 and placed 18 pixels from the right edge. With
                    // a header of 20 its top is at 3 when expanded and at 5 when collapsed.
                    e.Graphics.DrawImage(bmp, pnlHeader.Width - 12 - 6, headerHeight / 2 - 7, 12, 12);
                }
            }
            else
            {
                if (expandable)
                {
                    e.Graphics.DrawImage(bmp, pnlHeader.Width - 12 - 6, headerHeight / 2 - 5, 12, 12);
                }
            }

            // HeaderIconOver is used whenever the pointer is over the header. If only
            // HeaderIconNormal is set, no icon is drawn on hover.
            offset = 0;
            currIcon = null;
            if (mouseOverHeader)
            {
                currIcon = this.iconOver;
            }
            else
            {
                currIcon = this.iconNormal;
            }

            if (currIcon != null)
            {
                // The text shifts right by the icon width plus 4. A 16x16 icon in a header of 20
                // is drawn at (6, 2), and the text then starts at 26.
                offset = currIcon.Width + 4;
                e.Graphics.DrawImage(currIcon, new Rectangle(6, headerHeight / 2 - currIcon.Height / 2, currIcon.Width, currIcon.Height));
            }

            // The text box is the header width minus 24 wide, so the text stays left of the arrow
            // area.
            e.Graphics.DrawString(this.headerText, headerFont, headerBorderBrush,
                new RectangleF(6 + offset, 0, pnlHeader.Width - 12 - 6 - 6, headerHeight - 1), verticalCenteredFormat);

            e.Graphics.SmoothingMode = SmoothingMode.Default;
        }

        /// <summary>
        /// Manages the dragging action of the Header Panel.
        /// </summary>
        private void pnlHeader_MouseDown(object sender, MouseEventArgs e)
        {
            // Only a left-button press point is stored. It is in header coordinates, and those
            // move with the panel.
            if (moveable && e.Button == MouseButtons.Left)
            {
                pnlHeaderMouseDownLocation = e.Location;
            }
        }

        /// <summary>
        /// Manages the dragging action of the Header Panel.
        /// </summary>
        private void pnlHeader_MouseMove(object sender, MouseEventArgs e)
        {
            if (moveable && e.Button == MouseButtons.Left)
            {
                // The header moves with the panel, so the cursor's offset from the press point is
                // exactly how far to move, and afterwards the press point lies under the cursor
                // again. Example: a press at (30, 8) followed by a move to (35, 10) shifts the
                // panel 5 right and 2 down.
                this.Location = new Point(this.Location.X + e.X - pnlHeaderMouseDownLocation.X, this.Location.Y + e.Y - pnlHeaderMouseDownLocation.Y);
                // Marks a drag so the coming MouseUp does not toggle the panel.
                justMoved = true;
            }
        }

        /// <summary>
        /// Manages the dragging action of the Header Panel.
        /// </summary>
        private void pnlHeader_MouseUp(object sender, MouseEventArgs e)
        {
            // A left click without a drag toggles the panel. This also happens when Moveable is
            // false, because justMoved is then never set.
            if (e.Button == MouseButtons.Left && !justMoved)
            {
                SwitchStatus();
            }

            // Right-click opens the menu only when EnableHeaderMenu is set. Opening refreshes the
            // items first.
            if (e.Button == MouseButtons.Right && this.enableContextMenu)
            {
                contextMenuStrip.Show(pnlHeader, new Point(e.X - pnlHeader.Location.X, e.Y - pnlHeader.Location.Y));
            }

            // justMoved is cleared after the toggle check so the next plain click toggles again.
            if (moveable && e.Button == MouseButtons.Left)
            {
                justMoved = false;
            }
        }

        /// <summary>
        /// Updates the Panel state.
        /// </summary>
        private void pnlHeader_MouseEnter(object sender, EventArgs e)
        {
            // The pointer on the header halts auto-collapse. Moving from the body into the header
            // raises the panel's MouseLeave first, which starts the timer, so this stop is needed
            // as well.
            StopAutoCollapseTimer();
            mouseOverHeader = true;
            // Refresh repaints at once so the hover colors and icon follow the pointer.
            pnlHeader.Refresh();
        }


        /// <summary>
        /// Updates the Panel state.
        /// </summary>
        private void pnlHeader_MouseLeave(object sender, EventArgs e)
        {
            StartAutoCollapseTimer();
            mouseOverHeader = false;
            pnlHeader.Refresh();
        }

        /// <summary>
        /// Manages the AutoCollapse functionality.
        /// </summary>
        private void autoCollapseTimer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped on each tick and is restarted only by a later mouse leave.
            autoCollapseTimer.Stop();

            // A collapsed panel is left as it is.
            if (expanded)
            {
                SwitchStatus();
            }
        }

        /// <summary>
        /// Updates the ContextMenu.
        /// </summary>
        private void contextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Reading the properties applies their Fill-dock rules, so the menu shows what is
            // actually allowed.
            this.itmExpand.Text = (this.Expanded ? "Collapse Panel" : "Expand Panel");

            this.itmMoveable.Checked = this.Moveable;

            this.itmResizeable.Checked = this.Resizeable;

            this.itmCollapsable.Checked = this.Collapsable;

            this.itmExpandable.Checked = this.Expandable;

            // Restore is offered only while the panel is away from its home location.
            this.itmRestoreLocation.Visible = this.Location != defaultLocation;
        }

        /// <summary>
        /// Manages Context Menu clicking.
        /// </summary>
        private void contextMenu_ItemClick(object sender, EventArgs e)
        {
            // All items share this handler, and each one is matched by reference.
            ToolStripMenuItem itm = (ToolStripMenuItem)sender;
            if (itm == itmExpand)
            {
                this.SwitchStatus();
            }
            else if (itm == itmCollapsable)
            {
                // Each toggle goes through the property and then reads it back into the check
                // mark, because the setter can refuse true under Fill docking. The Collapsable
                // setter also expands the panel, and the Expandable setter also collapses it.
                if (this.Collapsable)
                {
                    this.Collapsable = false;
                    itmCollapsable.Checked = this.Collapsable;
                }
                else
                {
                    this.Collapsable = true;
                    itmCollapsable.Checked = this.Collapsable;
                }
            }
            else if (itm == itmExpandable)
            {
                if (this.Expandable)
                {
                    this.Expandable = false;
                    itmExpandable.Checked = this.Expandable;
                }
                else
                {
                    this.Expandable = true;
                    itmExpandable.Checked = this.Expandable;
                }
            }
            else if (itm == itmMoveable)
            {
                if (this.Moveable)
                {
                    this.Moveable = false;
                    itmMoveable.Checked = this.Moveable;
                }
                else
                {
                    this.Moveable = true;
                    itmMoveable.Checked = this.Moveable;
                }
            }
            else if (itm == itmResizeable)
            {
                if (this.Resizeable)
                {
                    this.Resizeable = false;
                    itmResizeable.Checked = this.Resizeable;
                }
                else
                {
                    this.Resizeable = true;
                    itmResizeable.Checked = this.Resizeable;
                }
            }
            else if (itm == itmRestoreLocation)
            {
                RestoreDefaultLocation();
            }
        }

        /// <summary>
        /// Enables the resizeable function of the panel.
        /// </summary>
        private void pnlSplitter_MouseDown(object sender, MouseEventArgs e)
        {
            if (resizeable && e.Button == MouseButtons.Left)
            {
                // Records where the drag started in splitter coordinates. The splitter moves with
                // the panel's bottom edge.
                pnlSplitterMouseDownLocation = e.Location;

                if (manageControls)
                {
                    // Same snapshot as in Collapse, taken at the height before the drag starts.
                    managedControlMargins = new Int32[managedControls.Count];
                    managedControlHeights = new Int32[managedControls.Count];
                    Control c;
                    for (Int32 i = 0; i < managedControls.Count; i++)
                    {
                        c = this.Parent.Controls[this.Parent.Controls.IndexOf((Control)managedControls[i])];
                        managedControlMargins[i] = c.Location.Y - this.Location.Y - this.Height;
                        managedControlHeights[i] = c.Height;
                    }
                    c = null;
                }
            }
        }

        /// <summary>
        /// Enables the resizeable function of the panel.
        /// </summary>
        private void pnlSplitter_MouseMove(object sender, MouseEventArgs e)
        {
            if (resizeable && e.Button == MouseButtons.Left)
            {
                // Set before the height changes so that OnSizeChanged leaves fullHeight alone
                // during the drag.
                justResized = true;
                // The splitter travels with the bottom edge, so each move adds the cursor's
                // current offset from the press point to the height.
                this.Height = this.Height + e.Y - pnlSplitterMouseDownLocation.Y;

                if (manageControls && !this.DesignMode)
                {
                    for (Int32 i = 0; i < managedControls.Count; i++)
                    {
                        tempControl = (Control)managedControls[i];
                        tempControl.Location = new Point(tempControl.Location.X, this.Location.Y + this.Height + managedControlMargins[i]);
                        if ((tempControl.Anchor & AnchorStyles.Bottom) == AnchorStyles.Bottom)
                        {
                            // fullHeight still holds the height at drag start, so a
                            // bottom-anchored control shrinks by what the panel gained. Dragging
                            // from 200 to 230 turns a 100-high control into one 70 high.
                            tempControl.Height = managedControlHeights[i] + (fullHeight - this.Height);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Enables the resizeable function of the panel.
        /// </summary>
        private void pnlSplitter_MouseUp(object sender, MouseEventArgs e)
        {
            if (resizeable && e.Button == MouseButtons.Left)
            {
                // Clearing justResized before raising OnSizeChanged records the new height as
                // fullHeight, so Expand later returns to it.
                this.justResized = false;
                this.OnSizeChanged(EventArgs.Empty);

                // courtesy call to garbage collector
                GC.Collect();
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Called when the Panel status Changes.
        /// </summary>
        protected virtual void OnStatusChanged(CollapsiblePanelEventArgs e)
        {
            // Handlers run synchronously on the calling thread, after the state flags and the
            // layout are final.
            if (StatusChanged != null)
            {
                StatusChanged(this, e);
            }
        }

        /// <summary>
        /// Draws the border of the panel body below the Header.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // draw second Panel's Border
            if (expanded && this.Height >= headerHeight * 2)
            {
                // The body border is drawn only when the panel is expanded and at least twice the
                // header height. A short panel gets no border below its header.
                Pen p = new Pen(SystemBrushes.ControlDark);

                // The rectangle runs from the header's bottom to 5 pixels above the splitter. For
                // Height 200, a header of 20 and a hidden splitter, its top is 20 and its bottom
                // is 195.
                Rectangle rect = new Rectangle(pnlHeader.Left, pnlHeader.Bottom - 0, pnlHeader.Width - 1, pnlSplitter.Top - pnlHeader.Bottom - 5);
                if (roundedCorners)
                {
                    e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                    // Draws the sides, the bottom corners as 10x10 arcs and the bottom line. The
                    // top is left open, where the header's outline closes it.
                    e.Graphics.DrawLine(p, rect.Left, rect.Top, rect.Left, rect.Bottom - 5);
                    e.Graphics.DrawArc(p, rect.Left, rect.Bottom - 5 - 5, 10, 10, 90, 90);
                    e.Graphics.DrawLine(p, rect.Left + 5, rect.Bottom, rect.Right - 5, rect.Bottom);
                    e.Graphics.DrawArc(p, rect.Width - 5 - 5, rect.Bottom - 5 - 5, 10, 10, 0, 90);
                    e.Graphics.DrawLine(p, rect.Right, rect.Top, rect.Right, rect.Bottom - 5);
                    e.Graphics.SmoothingMode = SmoothingMode.Default;
                }
                else
                {
                    e.Graphics.DrawLine(p, rect.Left, rect.Top, rect.Left, rect.Bottom);
                    e.Graphics.DrawLine(p, rect.Left, rect.Bottom, rect.Right, rect.Bottom);
                    e.Graphics.DrawLine(p, rect.Right, rect.Bottom, rect.Right, rect.Top);
                }
            }

            base.OnPaint(e);
        }

        /// <summary>
        /// Actualize the fullHeight variable of the Panel.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            // A collapsed panel is pinned to the header height, whatever size layout or the user
            // asks for.
            if (collapsed)
            {
                this.Height = headerHeight;
            }

            // fullHeight follows the real height only when that height is a true expanded size:
            // always in the designer, otherwise only while expanded and outside a splitter drag.
            if (this.DesignMode || (expanded && !justResized))
            {
                fullHeight = this.Height;
            }

            base.OnSizeChanged(e);

            // The outline paths depend on Width, so they are rebuilt on every size change.
            CreatePaths();
            this.Invalidate();
            this.Update();
        }

        /// <summary>
        /// Updates DefaultLocation.
        /// </summary>
        protected override void OnLocationChanged(EventArgs e)
        {
            // Only designer moves update the home location. Runtime drags and
            // RestoreDefaultLocation leave it unchanged.
            if (this.DesignMode)
            {
                defaultLocation = this.Location;
            }

            base.OnLocationChanged(e);
        }

        /// <summary>
        /// Manages the MouseEnter/MouseLeave AutoCollapse functionality.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            // The pointer over the panel body pauses auto-collapse as well as the pointer over the
            // header.
            StopAutoCollapseTimer();
            base.OnMouseEnter(e);
        }

        /// <summary>
        /// Manages the MouseEnter/MouseLeave AutoCollapse functionality.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            StartAutoCollapseTimer();
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Enforces the Header and SplitterPanels to be the top and bottom controls.
        /// </summary>
        protected override void OnControlAdded(ControlEventArgs e)
        {
            // Controls at the back of the z-order are docked first. Sending the header and then
            // the splitter to the back after each addition keeps them on the outer top and bottom
            // edges, and added docked controls fill the space between them.
            base.OnControlAdded(e);
            if (pnlHeader != null)
            {
                pnlHeader.SendToBack();
            }

            if (pnlSplitter != null)
            {
                pnlSplitter.SendToBack();
            }
        }

        #endregion
    }
}
