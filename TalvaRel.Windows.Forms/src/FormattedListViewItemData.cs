/*
 * A single cell: text with its font, colour, padding, alignment and an optional border, read by
 * the list view while laying out a row. Its brush is derived from the colour, and an ordinal lets
 * cells be sorted through CompareTo. Dispose releases the font and brush and clears the text.
 */
using System;
using System.Drawing;

namespace TalvaRel.Windows.Forms {

    public class FormattedListViewItemData : IDisposable, IComparable<FormattedListViewItemData> {

        #region Fields (9)

        private int ordinal;
        private object objct;
        private string text;
        private Color color;
        private Font font;
        private Brush brush;
        private int paddingRight;
        private int paddingLeft = 4;
        private FormattedListViewBorders border;

        #endregion Fields

        #region Constructors (2)

        public FormattedListViewItemData(object objct, Color color, Font font) {
            this.objct = objct;
            // Text is captured from ToString once, so later changes to the object do not show;
            // objct must not be null.
            this.text = objct.ToString();
            this.color = color;
            this.font = font;
        }

        /// <summary>
        /// The cast picks the object overload; without it the call would resolve to this same
        /// constructor.
        /// </summary>
        public FormattedListViewItemData(string text, Color color, Font font)
            : this((object)text, color, font) {
        }

        #endregion Constructors

        #region Properties (10)

        internal bool HasBorder {
            get { return this.border != null; }
        }

        /// <summary>
        /// Built lazily from the colour; the Color setter replaces it.
        /// </summary>
        internal Brush Brush {
            get {
                if (this.brush == null) {
                    this.brush = new SolidBrush(this.color);
                }
                return this.brush;
            }
        }

        public int Ordinal {
            get { return this.ordinal; }
            set { this.ordinal = value; }
        }

        public string Text {
            get { return this.text; }
            set { this.text = value; }
        }

        public Font Font {
            get { return this.font; }
            set { this.font = value; }
        }

        public Color Color {
            get { return this.color; }
            set {
                this.color = value;
                this.brush = new SolidBrush(this.color);
            }
        }

        /// <summary>
        /// Pixel gap the view inserts before the cell when it is left-aligned; 4 by default.
        /// </summary>
        public int PaddingLeft {
            get { return this.paddingLeft; }
            set { this.paddingLeft = value; }
        }

        public int PaddingRight {
            get { return this.paddingRight; }
            set { this.paddingRight = value; }
        }

        public FormattedListViewItemDataAlignment Alignment {
            get;
            set;
        }

        /// <summary>
        /// Reading Border creates it and so sets HasBorder; the view draws only its Left side.
        /// </summary>
        public FormattedListViewBorders Border {
            get {
                if (this.border == null) {
                    this.border = new FormattedListViewBorders();
                }
                return this.border;
            }
        }

        #endregion Properties

        #region Methods (2)

        /// <summary>
        /// Orders by Ordinal alone; other must not be null.
        /// </summary>
        public int CompareTo(FormattedListViewItemData other) {
            return this.ordinal.CompareTo(other.ordinal);
        }

        /// <summary>
        /// Also disposes the Font given to the constructor, so a Font shared with other cells
        /// becomes unusable for them; the null Text afterwards makes the view skip drawing text.
        /// </summary>
        public void Dispose() {
            this.color = Color.Empty;
            if (this.font != null) {
                this.font.Dispose();
                this.font = null;
            }

            if (this.brush != null) {
                this.brush.Dispose();
                this.brush = null;
            }

            if (this.text != null) {
                this.text = null;
            }
        }

        #endregion Methods
    }

}
