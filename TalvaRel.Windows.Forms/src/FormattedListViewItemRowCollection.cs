/*
 * Typed list of an item's rows over CollectionBase; the view draws them top to bottom in insertion
 * order.
 */
using System.Collections;

namespace TalvaRel.Windows.Forms {

    public class FormattedListViewItemRowCollection : CollectionBase {

        public FormattedListViewItemRow this[int index] {
            get { return this.List[index] as FormattedListViewItemRow; }
        }

        public void Add(FormattedListViewItemRow item) {
            this.List.Add(item);
        }
    }
}
