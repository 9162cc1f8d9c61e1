/*
 * One line of an item: its cells, laid out left to right by the list view, with null entries
 * skipped.
 */
namespace TalvaRel.Windows.Forms {

    public class FormattedListViewItemRow {
        #region Fields (1)

        private readonly FormattedListViewItemData[] data;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Stores the array as passed, so a caller's array is shared rather than copied.
        /// </summary>
        public FormattedListViewItemRow(params FormattedListViewItemData[] data) {
            this.data = data;
        }

        #endregion Constructors

        #region Properties (1)

        public FormattedListViewItemData[] Data { 
            get { return this.data; } 
        }

        #endregion Properties

    }

}
