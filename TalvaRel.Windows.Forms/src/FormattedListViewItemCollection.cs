/*
 * Typed list of FormattedListViewItem over ViewModelCollectionBase; the list view watches its
 * ListChanged event to repaint.
 */
namespace TalvaRel.Windows.Forms {
    using TalvaRel.ComponentModel;

    public class FormattedListViewItemCollection : ViewModelCollectionBase {

        public FormattedListViewItem this[int index] {
            // The as cast yields null for an element of another type.
            get { return this.List[index] as FormattedListViewItem; }
        }

        public void Add(FormattedListViewItem item) {
            base.Add(item);
        }

        public void AddRange(FormattedListViewItemCollection items) {
            foreach (FormattedListViewItem item in items) {
                base.Add(item);
            }
        }
    }

}
