/*
 * One list entry: rows of cells plus item-level styling read by the list view, namely a left
 * margin colour, an optional border and a bottom gap. The constructor turns its cells into the
 * first row, and further rows go through Rows.
 */
namespace TalvaRel.Windows.Forms {

    public class FormattedListViewItem {

        #region Fields (8)

        private object tag;
        private readonly FormattedListViewItemRowCollection rows;
        private readonly FormattedListViewItemData[] data;
        private System.Drawing.Brush marginBrush;
        private System.Drawing.Pen marginPen;
        private int paddingBottom = 2;
        private System.Drawing.Color marginColor = System.Drawing.Color.Empty;
        private FormattedListViewBorders border;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// When a caller passes an array, that array itself becomes the first row and the data
        /// field, not a copy.
        /// </summary>
        public FormattedListViewItem(params FormattedListViewItemData[] data) {
            this.rows = new FormattedListViewItemRowCollection();
            this.rows.Add(new FormattedListViewItemRow(data));
            this.data = data;
        }

        #endregion Constructors

        #region Properties (8)

        internal System.Drawing.Brush MarginBrush {
            get { return this.marginBrush; }
        }

        internal System.Drawing.Pen MarginPen {
            get { return this.marginPen; }
        }

        internal bool HasBorder {
            get { return this.border != null; }
        }

        public FormattedListViewItemRowCollection Rows {
            get { return this.rows; }
        }

        /// <summary>
        /// Until this is set, MarginBrush is null and the view draws no margin bar.
        /// </summary>
        public System.Drawing.Color MarginColor {
            get { return this.marginColor; }
            set {
                this.marginColor = value;
                this.marginBrush = new System.Drawing.SolidBrush(this.marginColor);
                this.marginPen = new System.Drawing.Pen(this.marginBrush);
            }
        }

        /// <summary>
        /// Reading Border creates it, which makes HasBorder true; the view then calls DrawBorders,
        /// which draws nothing if no side was set.
        /// </summary>
        public FormattedListViewBorders Border {
            get {
                if (this.border == null) {
                    this.border = new FormattedListViewBorders();
                }
                return this.border;
            }
        }

        /// <summary>
        /// Pixels added below the item, 2 by default.
        /// </summary>
        public int PaddingBottom {
            get { return this.paddingBottom; }
            set { this.paddingBottom = value; }
        }

        public object Tag {
            get { return this.tag; }
            set { this.tag = value; }
        }

        #endregion Properties

    }

}
