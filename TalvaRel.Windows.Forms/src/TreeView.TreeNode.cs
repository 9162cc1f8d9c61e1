namespace TalvaRel.Windows.Forms {
    using System.ComponentModel;
    using System.Windows.Forms;

    public partial class TreeView {
        /// <summary>
        /// A tree node with a three-state check box (Unchecked, Checked, Indeterminate). The check
        /// logic lives in the static helpers of <see cref="TreeView"/>; this node forwards to them.
        /// </summary>
        [DesignerCategory("TalvaRel")]
        public class TreeNode : System.Windows.Forms.TreeNode {
            private CheckState _checkState = CheckState.Unchecked;
            private bool _checkBox = true;

            public TreeNode() : base() {
            }

            public TreeNode(string text) : base(text) {
            }

            /// <summary>
            /// The three-state value. Setting it does not touch Checked; the helpers set both.
            /// </summary>
            [Category("Behavior")]
            [DefaultValue(CheckState.Unchecked)]
            public CheckState CheckState {
                get { return _checkState; }
                set {
                    if (_checkState == value) return;
                    _checkState = value;
                    // The owner draws the box from CheckState, so the node is repainted.
                    if (this.TreeView != null && this.TreeView.IsHandleCreated) {
                        this.TreeView.Invalidate(this.Bounds);
                    }
                }
            }

            /// <summary>
            /// Whether the node shows a check box when the tree view shows check boxes.
            /// </summary>
            [Category("Behavior")]
            [DefaultValue(true)]
            public bool CheckBox {
                get { return _checkBox; }
                set {
                    _checkBox = value;
                    if (this.TreeView != null && this.TreeView.IsHandleCreated) {
                        this.TreeView.Invalidate(this.Bounds);
                    }
                }
            }

            /// <summary>
            /// Pushes this node's state down to all its descendants.
            /// </summary>
            public void UpdateCheckedStateOfChildNodes() {
                TalvaRel.Windows.Forms.TreeView.UpdateCheckedStateOfChildNodes(this);
            }

            /// <summary>
            /// Recomputes the parents of this node from their children.
            /// </summary>
            public void UpdateCheckedStateOfParentNode(bool isStartingPoint) {
                TalvaRel.Windows.Forms.TreeView.UpdateCheckedStateOfParentNode(this, isStartingPoint);
            }

            /// <summary>
            /// Combined state of this node and its siblings.
            /// </summary>
            public CheckState GetSiblingsState() {
                return TalvaRel.Windows.Forms.TreeView.GetSiblingsState(this);
            }

            /// <summary>
            /// Moves the state on after a user check. With three-state check boxes on the tree
            /// view it cycles Unchecked, Checked, Indeterminate, Unchecked; otherwise it follows the
            /// check the user just made. Checked follows the new state, and the change is cascaded
            /// to related nodes.
            /// </summary>
            public void ToggleCheckedState() {
                TalvaRel.Windows.Forms.TreeView tv = this.TreeView as TalvaRel.Windows.Forms.TreeView;
                if (tv != null && tv.ThreeStateCheckBoxes) {
                    switch (_checkState) {
                        case CheckState.Unchecked:
                            this.CheckState = CheckState.Checked;
                            break;
                        case CheckState.Checked:
                            this.CheckState = CheckState.Indeterminate;
                            break;
                        default:
                            this.CheckState = CheckState.Unchecked;
                            break;
                    }
                }
                else {
                    this.CheckState = this.Checked ? CheckState.Checked : CheckState.Unchecked;
                }
                // Set from code, so the tree view's AfterCheck sees no user action and does not
                // toggle again.
                bool isChecked = _checkState != CheckState.Unchecked;
                if (this.Checked != isChecked) {
                    this.Checked = isChecked;
                }
                TalvaRel.Windows.Forms.TreeView.UpdateCheckedStateOfRelatedNodes(this);
            }
        }
    }
}
