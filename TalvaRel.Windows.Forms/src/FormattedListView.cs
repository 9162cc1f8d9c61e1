/*
 * Displays a scrollable list of owner-drawn items, each made of rows of text cells with their own
 * font, colour, padding, alignment and optional borders. Item changes invalidate the control,
 * OnInvalidated passes that on to the child panel, and panel_Paint lays out and draws every item
 * in one pass. That pass also records the content extent and resizes the panel to it, so
 * AutoScroll on this control scrolls content larger than the view.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace TalvaRel.Windows.Forms {
    public class FormattedListView : Panel {

        #region Fields (5)

        /// <summary>
        /// Child surface the items are painted on; its size follows the content so this control can
        /// scroll it.
        /// </summary>
        private System.Windows.Forms.Panel panel;
        private FormattedListViewItemCollection items;
        /// <summary>
        /// Fills both this control and the panel; rebuilt from BackColor on each invalidation.
        /// </summary>
        private System.Drawing.Brush backGroundBrush;
        /// <summary>
        /// Starts each paint at the visible client area and only grows to the content extent.
        /// </summary>
        private Rectangle clientRectangle;
        private IContainer components;

        #endregion Fields

        #region Constructors (1)

        public FormattedListView() {

            this.InitializeComponent();

            // Opaque suppresses background erasing, so OnPaint fills the background itself; the
            // double-buffer styles keep that from flickering.
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.Selectable, true);
            this.SetStyle(ControlStyles.ContainerControl, false);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.SetStyle(ControlStyles.Opaque, true);
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.SetStyle(ControlStyles.UserMouse, false);

            this.backGroundBrush = new System.Drawing.SolidBrush(this.BackColor);

            this.items = new FormattedListViewItemCollection();
            // List changes invalidate the control, which OnInvalidated forwards to the panel, so
            // adding items needs no explicit refresh.
            this.items.ListChanged += this.items_ListChanged;

            this.panel = new System.Windows.Forms.Panel();
            this.panel.Size = this.ClientSize;
            this.panel.Paint += this.panel_Paint;
            this.panel.MouseEnter += this.panel_MouseEnter;
            this.Controls.Add(this.panel);

            // AutoScroll derives the scrollable area from child bounds, so growing the panel is
            // what brings up scrollbars.
            this.AutoScroll = true;
            this.AutoScrollMinSize = this.Size;
        }

        #endregion Constructors

        #region Properties (1)

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue((string)null)]
        [ImmutableObject(true)]
        public FormattedListViewItemCollection Items {
            get { return this.items; }
        }

        #endregion Properties

        #region Methods (12)

        /// <summary>
        /// Returns the tallest single-line height among all non-null cell texts, each measured in
        /// its own font, or 0 when no cell has text.
        /// </summary>
        private float GetMaxItemHeight() {
            float height = 0;
            using (Graphics g = this.CreateGraphics()) {
                Point item = new Point(this.Padding.Left, this.Padding.Right);
                for (int a = 0; a < this.items.Count; a++) {
                    for (int b = 0; b < this.items[a].Rows.Count; b++) {
                        for (int c = 0; c < this.items[a].Rows[b].Data.Length; c++) {
                            if (this.items[a].Rows[b].Data[c] != null && this.items[a].Rows[b].Data[c].Text != null) {
                                float height2 = g.MeasureString(this.items[a].Rows[b].Data[c].Text, this.items[a].Rows[b].Data[c].Font).Height;
                                if (height2 > height) {
                                    height = height2;
                                }
                            }
                        }
                    }
                }
            }
            return height;
        }
        /// <summary>
        /// Draws the four item edges and reports offsetX and offsetY as the left and top widths,
        /// and inflateWidth and inflateHeight as the left+right and top+bottom totals; null sides
        /// add 0. Example: widths 2,1,2,1 around r = (4,10,300,40) put the right strip at x 4+300+2
        /// = 306 and the bottom strip at y 10+40+1 = 51, giving 2, 1, 4, 2 and true.
        /// </summary>
        private bool DrawBorders(Graphics g, FormattedListViewBorders borders, Rectangle r, out int offsetX, out int offsetY, out int inflateWidth, out int inflateHeight) {
            offsetX = 0;
            offsetY = 0;
            inflateWidth = 0;
            inflateHeight = 0;

            inflateWidth = inflateWidth + this.DrawBorder(g, borders.Left, new Rectangle(r.X, r.Y, 0, r.Height));
            if (inflateWidth > 0) {
                offsetX = borders.Left.Width;
            }

            inflateHeight = inflateHeight + this.DrawBorder(g, borders.Top, new Rectangle(r.X, r.Y, r.Width, 0));
            if (inflateHeight > 0) {
                offsetY = borders.Top.Width;
            }

            inflateWidth = inflateWidth + this.DrawBorder(g, borders.Right, new Rectangle(r.X + r.Width + inflateWidth, r.Y, 0, r.Height));
            inflateHeight = inflateHeight + this.DrawBorder(g, borders.Bottom, new Rectangle(r.X, r.Y + r.Height + inflateHeight, r.Width, 0));

            return inflateHeight > 0 || inflateWidth > 0;
        }

        /// <summary>
        /// A zero width marks a vertical edge and a zero height marks a horizontal one; that side
        /// becomes the border width. Returns the width drawn, or 0 for a null border.
        /// </summary>
        private int DrawBorder(Graphics g, FormattedListViewBorder border, Rectangle r) {
            if (border != null) {
                if (r.Width == 0) {
                    r.Width = border.Width;
                } else if (r.Height == 0) {
                    r.Height = border.Width;
                }

                g.FillRectangle(border.Brush, r);

                return border.Width;
            }

            return 0;
        }

        /// <summary>
        /// Draws a cell's left bar at (x, y), border.Width wide and width − 2 tall; the returned
        /// rectangle is widened by a pixel on each side, so the caller advances border.Width + 2.
        /// </summary>
        private bool DrawBorder(Graphics g, FormattedListViewBorder border, int x, int y, int width, out Rectangle r) {
            r = Rectangle.Empty;
            if (border != null) {
                r.X = x;
                r.Y = y;
                r.Width = border.Width;
                r.Height = width - 2;
                g.FillRectangle(border.Brush, r);
                r.Inflate(1, 0);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Rebuilding the brush here picks up BackColor changes; the panel must be invalidated too,
        /// since items are drawn only there.
        /// </summary>
        protected override void OnInvalidated(InvalidateEventArgs e) {
            base.OnInvalidated(e);
            this.backGroundBrush = new System.Drawing.SolidBrush(this.BackColor);
            this.panel.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            e.Graphics.FillRectangle(this.backGroundBrush, e.ClipRectangle);
        }
        /// <summary>
        /// Keeps the view still when a child such as the panel takes focus, instead of scrolling
        /// that child into view.
        /// </summary>
        protected override Point ScrollToControl(Control activeControl) {
            return this.AutoScrollPosition;
        }
        private void items_ListChanged(object sender, ListChangedEventArgs e) {
            this.Invalidate();
        }

        /// <summary>
        /// Layout depends on measured text, so it is recomputed on every paint rather than cached.
        /// </summary>
        private void panel_Paint(object sender, PaintEventArgs e) {

            this.clientRectangle = this.ClientRectangle;

            Graphics g = e.Graphics;
            g.CompositingMode = CompositingMode.SourceOver;
            g.CompositingQuality = CompositingQuality.HighQuality;
            g.InterpolationMode = InterpolationMode.HighQualityBilinear;
            g.PixelOffsetMode = PixelOffsetMode.HighQuality;
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;

            g.FillRectangle(this.backGroundBrush, e.ClipRectangle);

            float height = 0;
            SizeF size = SizeF.Empty;
            // offset is the drawing position, r the current cell's rectangle and m the current
            // item's extent; m.Height sums row heights and m.Width is raised to the furthest x
            // reached.
            Point offset = new Point(this.Padding.Left, this.Padding.Top);
            Rectangle r = new Rectangle(offset, Size.Empty);
            Rectangle m = new Rectangle(offset, Size.Empty);
            Rectangle b;

            StringFormat f = new StringFormat() {
                Alignment = StringAlignment.Near,
                LineAlignment = StringAlignment.Center,
                Trimming = StringTrimming.Character,
                FormatFlags = StringFormatFlags.NoWrap,
            };

            // loop through all the itmes
            for (int a = 0; a < this.items.Count; a++) {
                r.Location = offset;
                m.X = this.Padding.Left;
                m.Y = offset.Y;
                m.Height = 0;

                // Starting item width: the client width less padding and a fixed 25 pixels; cells
                // can only raise it.
                m.Width = this.ClientSize.Width - r.Left - this.Padding.Left - this.Padding.Right - 25;

                // loop through all the rows of the item
                for (int y = 0; y < this.items[a].Rows.Count; y++) {
                    height = 0;

                    // m.Bottom is where this row starts, since m.Height already holds the earlier
                    // rows.
                    offset = new Point(m.Left, m.Bottom);
                    r.Location = offset;
                    r.Size = new Size(this.ClientSize.Width - r.Left - this.Padding.Left - this.Padding.Right - 25, 0);

                    // loop through all the data of the row
                    for (int x = 0; x < this.items[a].Rows[y].Data.Length; x++) {
                        if (this.items[a].Rows[y].Data[x] != null) {
                            // if the data has text, draw it

                            if (this.items[a].Rows[y].Data[x].Text != null) {
                                size = g.MeasureString(this.items[a].Rows[y].Data[x].Text, this.items[a].Rows[y].Data[x].Font, this.ClientSize.Width - this.Padding.Left - this.Padding.Right - 25, f);

                                if (size.Height > height) {
                                    height = size.Height;
                                }

                                r.X += -2;
                                // Width and height get 4 and 2 extra pixels so the background fill
                                // covers the text with a small margin.
                                r.Width = (int)size.Width + 4;
                                r.Y += -1;
                                r.Height = (int)size.Height + 2;

                            }

                            // When the row has no height yet, one line in the cell's font,
                            // measured from a sample string, supplies it with zero width, so a
                            // cell with null text still keeps its row from collapsing.
                            if (height == 0) {
                                size = g.MeasureString("0123456789_ABCDEFGHIJKLMNOPQRSTUVWXYZ", this.items[a].Rows[y].Data[x].Font);
                                size.Width = 0;

                                if (size.Height > height) {
                                    height = size.Height;
                                }

                                r.Y += -1;
                                r.Height = (int)size.Height + 2;
                            }

                            // Right-aligned cells are pinned to the right edge: with a 300-wide
                            // client, Padding.Right 3 and an 84-pixel cell rectangle, x = 300 − 84
                            // − 1 − 3 = 212.
                            if (this.items[a].Rows[y].Data[x].Alignment == FormattedListViewItemDataAlignment.Right) {
                                b = this.ClientRectangle;
                                offset = new Point((b.Right - r.Width) - 1 - this.Padding.Right, r.Y);
                                r.Location = offset;

                                if (m.Width < offset.X) {
                                    m.Width = offset.X;
                                }
                            } else {
                                offset.Offset(this.items[a].Rows[y].Data[x].PaddingLeft, 0);
                                r.Location = offset;

                                if (m.Width < offset.X) {
                                    m.Width = offset.X;
                                }
                            }

                            // Only the cell's Left border is drawn, starting one pixel below the
                            // item's top, and the text then moves past it.
                            if (this.items[a].Rows[y].Data[x].HasBorder && this.DrawBorder(g, this.items[a].Rows[y].Data[x].Border.Left, offset.X, m.Y + 1, (int)height, out b)) {
                                offset.Offset(b.Width, 0);
                                r.Location = offset;

                                if (m.Width < offset.X) {
                                    m.Width = offset.X;
                                }
                            }

                            if (this.items[a].Rows[y].Data[x].Text != null) {
                                g.FillRectangle(this.backGroundBrush, r);
                                g.DrawString(this.items[a].Rows[y].Data[x].Text, this.items[a].Rows[y].Data[x].Font, this.items[a].Rows[y].Data[x].Brush, r, f);
                            }

                            // Advances past the text and PaddingRight; after the zero-width
                            // fallback, only the padding is added.
                            offset.Offset((int)(size.Width + this.items[a].Rows[y].Data[x].PaddingRight), 0);
                            r.Location = offset;

                            if (m.Width < offset.X) {
                                m.Width = offset.X;
                            }
                        }
                    }

                    offset.Offset(0, (int)height);

                    r.Location = offset;
                    m.Height += (int)height;
                }

                // draw border margin rectangle
                if (this.items[a].MarginBrush != null) {
                    // A 4-pixel bar down the item's left side, drawn only once MarginColor has
                    // been set.
                    g.FillRectangle(this.items[a].MarginBrush, m.X, m.Y, 4, m.Height);
                }

                int offsetX;
                int offsetY;
                int inflateWidth;
                int inflateHeight;

                // Borders span the current content width. Their left width and total height shift
                // the next position and their total adds to the item's size.
                if (this.items[a].HasBorder && this.DrawBorders(g, this.items[a].Border, new Rectangle(m.X, m.Y, this.clientRectangle.Width, m.Height), out offsetX, out offsetY, out inflateWidth, out inflateHeight)) {
                    // Only the vertical shift carries over, because the next item's rows restart
                    // at the left padding.
                    offset.Offset(offsetX, inflateHeight);
                    r.Location = offset;
                    m.Width += inflateWidth;
                    m.Height += inflateHeight;
                }

                // PaddingBottom, 2 by default, leaves a gap before the next item.
                if (this.items[a].PaddingBottom != 0) {
                    offset.Offset(0, this.items[a].PaddingBottom);
                    r.Location = offset;
                    m.Height += this.items[a].PaddingBottom;
                }

                if (this.clientRectangle.Width < m.X + m.Width) {
                    this.clientRectangle.Width = m.X + m.Width;
                }

                if (this.clientRectangle.Height < m.Y + m.Height) {
                    this.clientRectangle.Height = m.Y + m.Height;
                }
            }

            // Example: a 200-pixel client with Padding.Bottom 3 gives a 203-pixel panel if content
            // ends at 150, or 503 if it ends at 500.
            this.clientRectangle.Height += this.Padding.Bottom;

            // Resizing only on change stops the repaint from looping: the invalidated pass
            // computes the same size and leaves it.
            if (this.panel.Size != this.clientRectangle.Size) {
                this.panel.Size = this.clientRectangle.Size;
                this.panel.Invalidate();
            }
        }

        /// <summary>
        /// The ScrollToControl override stops this focus change from moving the scroll position.
        /// </summary>
        private void panel_MouseEnter(object sender, System.EventArgs e) {
            this.panel.Focus();
        }
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent() {
            this.components = new Container();
        }

        #endregion Methods

    }

}
