/*
 * Groups the four edges of a border, with All as a shortcut that assigns one edge object to every
 * side.
 */
using System.Drawing;

namespace TalvaRel.Windows.Forms {

    public class FormattedListViewBorders {

        #region Fields (1)

        private FormattedListViewBorder all;

        #endregion Fields

        #region Constructors (2)

        public FormattedListViewBorders() {
        }

        public FormattedListViewBorders(int width, Color color) {
            this.All = new FormattedListViewBorder() {
                Width = width,
                Color = color
            };
        }

        #endregion Constructors

        #region Properties (5)

        /// <summary>
        /// All reads back only while every side still holds the instance it last assigned; once any
        /// side differs, the field is cleared and stays null until All is set again. Example: All =
        /// b, then Left = c, then Left = b again still yields null.
        /// </summary>
        public FormattedListViewBorder All {
            get {
                if (this.all != this.Left || this.all != this.Top || this.all != this.Right || this.all != this.Bottom) {
                    this.all = null;
                }
                return this.all;
            }
            set {
                // All four sides share one instance, so a later change to its Width or Color
                // affects every side.
                this.all = value;
                this.Left = this.all;
                this.Top = this.all;
                this.Right = this.all;
                this.Bottom = this.all;
            }
        }

        public FormattedListViewBorder Left {
            get;
            set;
        }

        public FormattedListViewBorder Top {
            get;
            set;
        }

        public FormattedListViewBorder Right {
            get;
            set;
        }

        public FormattedListViewBorder Bottom {
            get;
            set;
        }

        #endregion Properties
    
    }
}
