/*
 * Describes one border edge as a pixel width and a colour, keeping a solid brush built from the
 * colour for the list view to fill the edge with.
 */
using System.Drawing;

namespace TalvaRel.Windows.Forms {

    public class FormattedListViewBorder {

        #region Fields (2)

        private Color color;
        private Brush brush;

        #endregion Fields

        #region Constructors (2)

        public FormattedListViewBorder() {

        }

        public FormattedListViewBorder(int width, Color color) {
            this.Width = width;
            this.Color = color;
        }

        #endregion Constructors

        #region Properties (3)

        /// <summary>
        /// Null until Color is assigned; the width-and-colour constructor assigns it, but the
        /// parameterless one does not.
        /// </summary>
        internal Brush Brush {
            get { return this.brush; }
        }

        public int Width {
            get;
            set;
        }

        public Color Color {
            get { return this.color; }
            set {
                this.color = value;
                this.brush = new SolidBrush(this.color);
            }
        }

        #endregion Properties

    }

}
