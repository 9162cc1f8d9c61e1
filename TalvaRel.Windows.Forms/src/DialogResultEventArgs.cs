/*
 * Carries a DialogResult with an event; the value is fixed by the constructor and read-only
 * afterwards.
 */
using System;
using System.Windows.Forms;

namespace TalvaRel.Windows.Forms {

    public class DialogResultEventArgs : EventArgs {

        public DialogResultEventArgs(DialogResult dialogResult) {
            this.DialogResult = dialogResult;
        }

        public DialogResult DialogResult {
            get;
            private set;
        }
    }
}
