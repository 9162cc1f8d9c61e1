/*
 * Extends the WinForms tree view so that node check boxes can show a third, mixed state, and so
 * that a check change made by mouse or keyboard spreads down to child nodes and up through the
 * ancestors. OnAfterCheck is the entry point. For plain nodes it calls
 * UpdateCheckedStateOfRelatedNodes, which pushes the state down with
 * UpdateCheckedStateOfChildNodes and then climbs with UpdateCheckedStateOfParentNode; that method
 * uses GetSiblingsState to merge a parent's children into one state. Nodes of the TreeNode type in
 * this namespace carry their own CheckState and are passed to their own instance methods at each
 * step. OnDrawNode paints node text and a themed check box chosen from the node's CheckState,
 * using a shared renderer and size that InitializePaintObjects sets up lazily, and falls back to
 * default drawing whenever something fails.
 */
namespace TalvaRel.Windows.Forms {
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Runtime.Remoting;
    using System.Security;
    using System.Security.Permissions;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    using System.Windows.Forms.VisualStyles;

    /// <devdoc>
    ///    <para>Displays a hierarchy of TreeNode TreeNode objects.</para>
    /// </devdoc>
    [DefaultProperty("Nodes"), DefaultEvent("AfterSelect"), Docking(DockingBehavior.Ask),
        ToolboxItem(true),
        ToolboxBitmap(typeof(System.Windows.Forms.TreeView)),
        DesignerCategory("TalvaRel")]
    public partial class TreeView : System.Windows.Forms.TreeView {
        /// <summary>
        /// Read only by OnDrawNode, where it turns on custom check-box painting, as
        /// ReflectChildCheckStates also does.
        /// </summary>
        bool _threeStateCheckBoxes = false;
        /// <summary>
        /// Either this flag or _reflectChildCheckStates enables cascading in OnAfterCheck and
        /// UpdateCheckedStateOfRelatedNodes; the code there treats the two alike.
        /// </summary>
        bool _cascadeCheckStateChanges = false;
        bool _reflectChildCheckStates = false;
        /// <summary>
        /// Created once in the constructor and reused for every node's text.
        /// </summary>
        private StringFormat _nodeTextFormat = null;
        /// <summary>
        /// Measured from the CheckedNormal part in InitializePaintObjects and zero-sized until
        /// then; it places both the drawn check box and the back-colour patch.
        /// </summary>
        private Size _nodeCheckBoxSize;
        /// <summary>
        /// Null until first initialised; afterwards OnDrawNode assigns a new renderer per drawn
        /// check box, so it holds whichever element was drawn last.
        /// </summary>
        private VisualStyleRenderer _nodeCheckBoxRenderer = null;
        /// <summary>
        /// Merges a node's and its siblings' check states into one value: Checked or Unchecked when
        /// all agree, Indeterminate otherwise. For example, siblings Checked, Checked and Unchecked
        /// give Indeterminate.
        /// </summary>
        internal static CheckState GetSiblingsState(System.Windows.Forms.TreeNode node) {
            // A root node or an only child has nothing to compare with, so its own boolean Checked
            // decides; an Indeterminate CheckState on it is not seen here.
            if (node.Parent == null || node.Parent.Nodes.Count == 1) {
                return node.Checked == true ? CheckState.Checked : CheckState.Unchecked;
            }
            else {
                // Null means no sibling has been read yet; the first sibling seeds it.
                CheckState? n = null;
                foreach (System.Windows.Forms.TreeNode t in node.Parent.Nodes) {
                    if (t is TreeNode) {
                        TreeNode s = (t as TreeNode);
                        if (s != null) {
                            if (n == null) n = s.CheckState;
                            // A matching sibling keeps the running state; the first mismatch makes
                            // it Indeterminate, which no later sibling can undo, so the loop
                            // stops.
                            if (s.CheckState == n) continue;
                            n = CheckState.Indeterminate;
                        }
                        if (n == CheckState.Indeterminate) break;
                    }
                    else {
                        // Plain nodes only have a boolean, which is mapped to Checked or
                        // Unchecked; a mismatch marks Indeterminate but does not end the loop.
                        System.Windows.Forms.TreeNode n1 = t as System.Windows.Forms.TreeNode;
                        if (n1 != null) {
                            if (n == null) n = n1.Checked == true ? CheckState.Checked : CheckState.Unchecked;
                            // Compares the boolean with "running state is not Unchecked", so a
                            // checked plain node agrees with an Indeterminate running state.
                            if ((n1.Checked) != !(n == CheckState.Unchecked)) n = CheckState.Indeterminate;
                        }
                    }
                }
                // Fallback to Unchecked when no sibling seeded the running state.
                if (n == null) {
                    return CheckState.Unchecked;
                }
                return (CheckState)n;
            }
        }
        /// <summary>
        /// Recursively copies a parent's check state onto every descendant, depth first.
        /// </summary>
        internal static void UpdateCheckedStateOfChildNodes(System.Windows.Forms.TreeNode parent) {
            TreeNode node;
            foreach (System.Windows.Forms.TreeNode childNode in parent.Nodes) {
                if (childNode is TreeNode) {
                    node = childNode as TreeNode;
                    // An extended parent passes on its full three-way state, so a child under an
                    // Indeterminate parent becomes Indeterminate with Checked true. A plain parent
                    // has only a boolean, so its children become plainly Checked or Unchecked.
                    if (parent is TreeNode) {
                        node.Checked = ((TreeNode)parent).CheckState != CheckState.Unchecked ? true : false;
                        node.CheckState = ((TreeNode)parent).CheckState;
                    }
                    else {
                        node.Checked = parent.Checked;
                        node.CheckState = parent.Checked == true ? CheckState.Checked : CheckState.Unchecked;
                    }

                    // The extended child continues the recursion through its own instance method.
                    node.UpdateCheckedStateOfChildNodes();
                }
                else {
                    // Plain children get only the boolean and recurse through this static method.
                    // Setting Checked in code raises AfterCheck with TreeViewAction.Unknown, which
                    // OnAfterCheck ignores, so this does not restart the cascade.
                    childNode.Checked = parent.Checked;
                    UpdateCheckedStateOfChildNodes(childNode);
                }
            }
        }
        /// <summary>
        /// Recomputes a node's parent from the node and its siblings, and climbs again from the
        /// parent only when the parent changed. Climbing stops at the first ancestor that already
        /// holds the right state, or at the root.
        /// </summary>
        internal static void UpdateCheckedStateOfParentNode(System.Windows.Forms.TreeNode node, bool isStartingPoint) {
            // Two parallel branches: an extended parent stores a three-way CheckState, while a
            // plain parent stores only Checked.
            if (node.Parent is TreeNode) {
                TreeNode parentNode = node.Parent as TreeNode;
                if (parentNode != null) {
                    CheckState newState = CheckState.Unchecked;
                    if (node is TreeNode) {
                        // Above the starting node, an Indeterminate child forces its parent to
                        // Indeterminate without a sibling scan. At the starting node the siblings
                        // are always merged, because that node has just changed.
                        if (!isStartingPoint && ((TreeNode)node).CheckState == CheckState.Indeterminate) {
                            newState = CheckState.Indeterminate;
                        }
                        else {
                            newState = ((TreeNode)node).GetSiblingsState();
                        }
                    }
                    else {
                        // A plain node's merged sibling state is collapsed so that Indeterminate
                        // counts as Checked.
                        newState = GetSiblingsState(node) == CheckState.Unchecked ? CheckState.Unchecked : CheckState.Checked;
                    }

                    // This comparison is what ends the climb. For example, a child becomes Checked
                    // while its one sibling is Unchecked: the parent goes from Unchecked to
                    // Indeterminate with Checked true, and then the grandparent is recomputed with
                    // isStartingPoint false.
                    if (parentNode.CheckState != newState) {
                        parentNode.CheckState = newState;
                        parentNode.Checked = (newState != CheckState.Unchecked ? true : false);
                        parentNode.UpdateCheckedStateOfParentNode(false);
                    }
                }
            }
            else {
                System.Windows.Forms.TreeNode parentNode = node.Parent;
                if (parentNode != null) {
                    CheckState newState = CheckState.Unchecked;
                    if (node is TreeNode) {
                        if (!isStartingPoint && ((TreeNode)node).CheckState == CheckState.Indeterminate) {
                            newState = CheckState.Indeterminate;
                        }
                        else {
                            newState = ((TreeNode)node).GetSiblingsState();
                        }
                    }
                    else {
                        newState = GetSiblingsState(node) == CheckState.Unchecked ? CheckState.Unchecked : CheckState.Checked;
                    }

                    // A plain parent is compared by boolean only, so Checked and Indeterminate
                    // look the same, and a change between them does not climb further.
                    if (parentNode.Checked != (newState != CheckState.Unchecked ? true : false)) {
                        parentNode.Checked = (newState != CheckState.Unchecked ? true : false);
                        UpdateCheckedStateOfParentNode(parentNode, false);
                    }
                }
            }
        }
        /// <summary>
        /// Runs a full cascade for one node, children first and then ancestors, between BeginUpdate
        /// and EndUpdate so the control repaints once. The branches are tried in order by node type
        /// and tree type; a null node or a node in no tree does nothing.
        /// </summary>
        internal static void UpdateCheckedStateOfRelatedNodes(System.Windows.Forms.TreeNode node) {
            if (node is TreeNode && node.TreeView is TreeView) {
                TreeView tv = node.TreeView as TreeView;
                if (tv != null) {
                    // In this control the cascade needs check boxes and either cascade flag; the
                    // last two branches, for trees of another type, need only check boxes.
                    if (tv.CheckBoxes == true && (tv.CascadeCheckStateChanges || tv.ReflectChildCheckStates)) {
                        tv.BeginUpdate();
                        // An Indeterminate node is not pushed down, so its children keep their own
                        // states; only its ancestors are recomputed.
                        if (((TreeNode)node).CheckState != CheckState.Indeterminate) {
                            ((TreeNode)node).UpdateCheckedStateOfChildNodes();
                        }
                        ((TreeNode)node).UpdateCheckedStateOfParentNode(true);
                        tv.EndUpdate();
                    }
                }
            }
            else if (node != null && node.TreeView is TreeView) {
                // A plain node in this control goes through the static methods; its children are
                // always overwritten because a plain node has no Indeterminate state.
                TreeView tv = node.TreeView as TreeView;
                if (tv != null) {
                    if (tv.CheckBoxes == true && (tv.CascadeCheckStateChanges || tv.ReflectChildCheckStates)) {
                        tv.BeginUpdate();
                        UpdateCheckedStateOfChildNodes(node);
                        UpdateCheckedStateOfParentNode(node, true);
                        tv.EndUpdate();
                    }
                }
            }
            else if (node is TreeNode && node.TreeView != null) {
                // An extended node hosted by a tree of another type: no cascade flag is consulted,
                // only CheckBoxes.
                System.Windows.Forms.TreeView tv = node.TreeView;
                if (tv != null) {
                    if (tv.CheckBoxes == true) {
                        tv.BeginUpdate();
                        if (((TreeNode)node).CheckState != CheckState.Indeterminate) {
                            ((TreeNode)node).UpdateCheckedStateOfChildNodes();
                        }
                        ((TreeNode)node).UpdateCheckedStateOfParentNode(true);
                        tv.EndUpdate();
                    }
                }
            }
            else if (node != null && node.TreeView != null) {
                // A plain node in a tree of another type, handled the same way as in this control
                // but without the flag check.
                System.Windows.Forms.TreeView tv = node.TreeView;
                if (tv != null) {
                    if (tv.CheckBoxes == true) {
                        tv.BeginUpdate();
                        UpdateCheckedStateOfChildNodes(node);
                        UpdateCheckedStateOfParentNode(node, true);
                        tv.EndUpdate();
                    }
                }
            }
        }


        public TreeView() : base() {
            // Double buffering reduces flicker. UserPaint stays false so the native control still
            // paints lines, glyphs and standard check boxes, and OwnerDrawText hands only the node
            // text to OnDrawNode.
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, false);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            DrawMode = TreeViewDrawMode.OwnerDrawText;
            // create paint objects
            _nodeTextFormat = new StringFormat(StringFormatFlags.FitBlackBox | StringFormatFlags.NoWrap | StringFormatFlags.NoClip);
            // Text is left-aligned and vertically centred in the node's rectangle; the flags above
            // keep it on one line and let it run past the rectangle instead of being cut.
            _nodeTextFormat.Alignment = System.Drawing.StringAlignment.Near;
            _nodeTextFormat.LineAlignment = System.Drawing.StringAlignment.Center;
        }

        /// <devdoc>
        ///    <para>Gets or sets the value indicating whether 3 state checkboxes are used or the TreeView and associated 
        ///     TreeNode objects are used.</para>
        /// </devdoc>
        [Category("Behavior")]
        [Description("If true, use three state checkboxes, otherwise, use the default behavior of the TreeView and associated tree nodes.")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [DefaultValue(false)]
        public bool ThreeStateCheckBoxes {
            // Only changes how OnDrawNode paints; cascading is governed by the other two flags.
            get { return _threeStateCheckBoxes; }
            set { _threeStateCheckBoxes = value; }
        }
        /// <devdoc>
        ///    <para>Gets or sets the value indicating whether TreeNode's check state should be cascaded to child/parent nodes.</para>
        /// </devdoc>
        [Category("Behavior")]
        [Description("If true, check changes will be cascaded to parent and child nodes.")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [DefaultValue(false)]
        public bool CascadeCheckStateChanges {
            get { return _cascadeCheckStateChanges; }
            set { _cascadeCheckStateChanges = value; }
        }
        /// <devdoc>
        ///    <para>Gets or sets the value indicating whether a parent TreeNode object
        ///     should reflect its check state based on its child nodes.</para>
        /// </devdoc>
        [Category("Behavior")]
        [Description("If true, all parent nodes will relfect the combined checked state of their child nodes.")]
        [RefreshPropertiesAttribute(RefreshProperties.All)]
        [DefaultValue(false)]
        public bool ReflectChildCheckStates {
            // Besides enabling cascading, this flag also turns on custom check-box painting in
            // OnDrawNode.
            get { return _reflectChildCheckStates; }
            set { _reflectChildCheckStates = value; }
        }
        /// <devdoc>
        ///    <para>Gets or sets the 
        ///       currently selected node.</para>
        /// </devdoc>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new TreeNode SelectedNode {
            get {
                // The cast throws InvalidCastException when the selected node is a plain base
                // node; null passes through unchanged.
                return (TreeNode)base.SelectedNode;
            }
            set {
                base.SelectedNode = value;
            }
        }
        /// <devdoc>
        /// <para> Gets or sets a value indication whether the system or the user draws tree node .</para>
        /// </devdoc>
        [
        Category("Behavior"),
        Description("Controls whether the system or the user paints the nodes."),
        RefreshPropertiesAttribute(RefreshProperties.All),
        DefaultValue(TreeViewDrawMode.OwnerDrawText)
        ]
        public new TreeViewDrawMode DrawMode {
            get {
                // The DefaultValue matches what the constructor sets, so designers serialise it
                // only when it changes. In Normal mode the control raises no DrawNode events, so
                // OnDrawNode's painting is bypassed.
                return base.DrawMode;
            }
            set {
                base.DrawMode = value;
            }
        }
        /// <devdoc>
        ///    <para>Gets or sets the first visible node in the tree view.</para>
        /// </devdoc>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable(false)]
        public new TreeNode TopNode {
            get {
                // The same cast rule as SelectedNode applies.
                return (TreeNode)base.TopNode;
            }
            set {
                base.TopNode = value;
            }
        }
        /// <summary>
        /// Creates the shared check-box renderer and measures the box on a temporary Graphics. It
        /// returns false if any step throws, so OnDrawNode can fall back to default drawing.
        /// </summary>
        private bool InitializePaintObjects() {
            try {
                Graphics graphics = CreateGraphics();
                // If the element is not defined, the renderer stays null and the method still
                // returns true with the size unset, so OnDrawNode tries again on the next draw.
                if (VisualStyleRenderer.IsElementDefined(VisualStyleElement.Button.CheckBox.CheckedNormal)) {
                    _nodeCheckBoxRenderer = new VisualStyleRenderer(VisualStyleElement.Button.CheckBox.CheckedNormal);
                }
                if (_nodeCheckBoxRenderer != null) _nodeCheckBoxSize = _nodeCheckBoxRenderer.GetPartSize(graphics, ThemeSizeType.True);
                graphics.Dispose();
                graphics = null;
                return true;
            }
            catch (Exception) {
                return false;
            }
        }

        /// <devdoc>
        ///     A new event is fired before checking/unchecking the specified node.
        ///     The event is not fired if the node checking is cancelled.
        /// </devdoc>
        protected override void OnBeforeCheck(TreeViewCancelEventArgs e) {
            // The base call raises BeforeCheck first. The extra event is raised only for extended
            // nodes and only when no handler cancelled; BeforeCheckState handlers receive a
            // separate args object built from this one.
            base.OnBeforeCheck(e);
            if (!e.Cancel) {
                if (e.Node is TreeNode) {
                    System.Windows.Forms.TreeViewCancelEventArgs checkEventArgs = new System.Windows.Forms.TreeViewCancelEventArgs((System.Windows.Forms.TreeNode)(e.Node as TreeNode), e.Cancel, e.Action);
                    if (BeforeCheckState != null) {
                        BeforeCheckState(this, checkEventArgs);
                    }
                }
            }
        }
        /// <devdoc>
        ///      A new event is fired after checking/unchecking the specified node.
        /// </devdoc>
        protected override void OnAfterCheck(TreeViewEventArgs e) {
            // A user action on an extended node toggles its own check state and then raises
            // AfterCheckState. Changes made in code arrive as TreeViewAction.Unknown and fall
            // through both switches, so programmatic Checked assignments do not re-enter this
            // logic.
            base.OnAfterCheck(e);
            if (e.Node is TreeNode) {
                switch (e.Action) {
                    case TreeViewAction.ByMouse:
                    case TreeViewAction.ByKeyboard:
                        TreeNode checkBox = (TreeNode)(e.Node as TreeNode);
                        checkBox.ToggleCheckedState();
                        if (AfterCheckState != null) {
                            AfterCheckState(this, new System.Windows.Forms.TreeViewEventArgs(checkBox, e.Action));
                        }
                        break;
                }
            }
            else if (CascadeCheckStateChanges || ReflectChildCheckStates) {
                // Plain nodes cascade only when one of the two cascade flags is set.
                switch (e.Action) {
                    case TreeViewAction.ByMouse:
                    case TreeViewAction.ByKeyboard:
                        UpdateCheckedStateOfRelatedNodes(e.Node);
                        break;
                }
            }
        }
        /// <devdoc>
        ///     Raises the DrawNode event for a specific node
        /// </devdoc>
        protected override void OnDrawNode(DrawTreeNodeEventArgs e) {
            // Any exception while painting falls back to default drawing in the catch below.
            try {
                // Nodes that are not currently visible get default drawing.
                if (!e.Node.IsVisible) {
                    e.DrawDefault = true;
                    base.OnDrawNode(e);
                    return;
                }
                if (this.CheckBoxes) {
                    // Custom painting applies only to extended nodes in a control with check boxes
                    // and one of the two flags; everything else ends in the default drawing after
                    // this block.
                    if (_threeStateCheckBoxes || _reflectChildCheckStates) {
                        if (e.Node is TreeNode) {
                            TreeNode node = (TreeNode)e.Node;
                            if (node.CheckBox) {
                                // The first draw of a check-box node creates the renderer; if that
                                // fails, this node gets default drawing.
                                if (_nodeCheckBoxRenderer == null) {
                                    if (InitializePaintObjects() == false) {
                                        e.DrawDefault = true;
                                        base.OnDrawNode(e);
                                        return;
                                    }
                                }
                                // e.State is a flag set compared by exact value, so only a node
                                // that is solely Grayed or solely Hot gets those parts. Combined
                                // states, such as Selected with Focused, use the Normal parts.
                                switch (e.State) {
                                    case TreeNodeStates.Grayed:
                                        switch (node.CheckState) {
                                            case CheckState.Checked:
                                                // If a part is not defined, the renderer from the
                                                // previous draw stays in place.
                                                if (VisualStyleRenderer.IsElementDefined(VisualStyleElement.Button.CheckBox.CheckedDisabled) == true) {
                                                    _nodeCheckBoxRenderer = new VisualStyleRenderer(VisualStyleElement.Button.CheckBox.CheckedDisabled);
                                                }
                                                break;
                                            case CheckState.Indeterminate:
                                                if (VisualStyleRenderer.IsElementDefined(VisualStyleElement.Button.CheckBox.MixedDisabled) == true) {
                                                    _nodeCheckBoxRenderer = new VisualStyleRenderer(VisualStyleElement.Button.CheckBox.MixedDisabled);
                                                }
                                                break;
                                            default:
                                                if (VisualStyleRenderer.IsElementDefined(VisualStyleElement.Button.CheckBox.UncheckedDisabled) == true) {
                                                    _nodeCheckBoxRenderer = new VisualStyleRenderer(VisualStyleElement.Button.CheckBox.UncheckedDisabled);
                                                }
                                                break;
                                        }
                                        break;
                                    case TreeNodeStates.Hot:
                                        switch (node.CheckState) {
                                            case CheckState.Checked:
                                                if (VisualStyleRenderer.IsElementDefined(VisualStyleElement.Button.CheckBox.CheckedHot) == true) {
                                                    _nodeCheckBoxRenderer = new VisualStyleRenderer(VisualStyleElement.Button.CheckBox.CheckedHot);
                                                }
                                                break;
                                            case CheckState.Indeterminate:
                                                if (VisualStyleRenderer.IsElementDefined(VisualStyleElement.Button.CheckBox.MixedHot) == true) {
                                                    _nodeCheckBoxRenderer = new VisualStyleRenderer(VisualStyleElement.Button.CheckBox.MixedHot);
                                                }
                                                break;
                                            default:
                                                if (VisualStyleRenderer.IsElementDefined(VisualStyleElement.Button.CheckBox.UncheckedHot) == true) {
                                                    _nodeCheckBoxRenderer = new VisualStyleRenderer(VisualStyleElement.Button.CheckBox.UncheckedHot);
                                                }
                                                break;
                                        }
                                        break;
                                    default:
                                        switch (node.CheckState) {
                                            case CheckState.Checked:
                                                if (VisualStyleRenderer.IsElementDefined(VisualStyleElement.Button.CheckBox.CheckedNormal) == true) {
                                                    _nodeCheckBoxRenderer = new VisualStyleRenderer(VisualStyleElement.Button.CheckBox.CheckedNormal);
                                                }
                                                break;
                                            case CheckState.Indeterminate:
                                                if (VisualStyleRenderer.IsElementDefined(VisualStyleElement.Button.CheckBox.MixedNormal) == true) {
                                                    _nodeCheckBoxRenderer = new VisualStyleRenderer(VisualStyleElement.Button.CheckBox.MixedNormal);
                                                }
                                                break;
                                            default:
                                                if (VisualStyleRenderer.IsElementDefined(VisualStyleElement.Button.CheckBox.UncheckedNormal) == true) {
                                                    _nodeCheckBoxRenderer = new VisualStyleRenderer(VisualStyleElement.Button.CheckBox.UncheckedNormal);
                                                }
                                                break;
                                        }
                                        break;
                                }
                            }
                            // Falls back to the tree's font and colour when the node sets none;
                            // Color.Empty marks an unset node colour.
                            Font nodeFont = e.Node.NodeFont == null ? e.Node.TreeView.Font : e.Node.NodeFont;
                            Pen nodeFore = new System.Drawing.Pen(e.Node.ForeColor == System.Drawing.Color.Empty ? e.Node.TreeView.ForeColor : e.Node.ForeColor);
                            // Hot tracking is shown by underlining the text and using the system
                            // hot-track colour.
                            if (e.State == TreeNodeStates.Hot) {
                                nodeFont = new Font(nodeFont, FontStyle.Underline);
                                nodeFore.Color = SystemColors.HotTrack;
                            }
                            // The text rectangle starts at the node's bounds and is 2 pixels wider
                            // and taller than them.
                            e.Graphics.DrawString(e.Node.Text, nodeFont, nodeFore.Brush, new RectangleF(new Point(e.Node.Bounds.Location.X, e.Node.Bounds.Y), new Size(e.Node.Bounds.Size.Width + 2, e.Node.Bounds.Height + 2)), _nodeTextFormat);
                            if (node.CheckBox && _nodeCheckBoxRenderer != null) {
                                // The box sits left of the text. With node bounds at X 40, height
                                // 18 and a 13 by 13 box, it starts at X 26 and 5 pixels below the
                                // row top: (18 - 13) / 2 is 2 in integer division, plus 3.
                                _nodeCheckBoxRenderer.DrawBackground(e.Graphics, new Rectangle(e.Node.Bounds.Location.X - _nodeCheckBoxSize.Width - 1, e.Bounds.Location.Y + ((e.Node.Bounds.Height - _nodeCheckBoxSize.Height) / 2) + 3, _nodeCheckBoxSize.Width, _nodeCheckBoxSize.Height));
                            }
                            else if (node.CheckBox) {
                                // A check-box node without a renderer gets default drawing.
                                base.OnDrawNode(e);
                                e.DrawDefault = true;
                            }
                            else {
                                // For a node whose CheckBox is false, the check-box area is
                                // painted over with the back colour, using the same rectangle as a
                                // drawn box.
                                e.Graphics.FillRectangle(new Pen(this.BackColor).Brush, new Rectangle(e.Node.Bounds.Location.X - _nodeCheckBoxSize.Width - 1, e.Bounds.Location.Y + ((e.Node.Bounds.Height - _nodeCheckBoxSize.Height) / 2) + 3, _nodeCheckBoxSize.Width, _nodeCheckBoxSize.Height));
                            }
                            // Returning here leaves DrawDefault false, so the system does not
                            // redraw the text painted above.
                            return;
                        }
                    }
                }
                // The base call raises DrawNode for handlers; DrawDefault then lets the system
                // draw the text.
                base.OnDrawNode(e);
                e.DrawDefault = true;
            }

            catch (Exception) {
                base.OnDrawNode(e);
                e.DrawDefault = true;
            }
        }
        /// <devdoc>
        ///    <para>Returns the node at the specified point.</para>
        /// </devdoc>
        public new TreeNode GetNodeAt(Point pt) {
            // The same cast rule as SelectedNode: a plain base node at the point throws, and no
            // node gives null.
            return (TreeNode)base.GetNodeAt(pt);
        }

        /// <devdoc>
        ///    <para>Returns the node at the specified coordinates</para>
        /// </devdoc>
        public new TreeNode GetNodeAt(int x, int y) {
            // Takes client coordinates; the same cast rule applies.
            return (TreeNode)base.GetNodeAt(x, y);
        }

        /// <devdoc>
        ///    <para>Fires before checking/unchecking the specified node.</para>
        /// </devdoc>
        [Category("Behavior"), Description("Fires before the value of the CheckState property changes.")]
        public event TreeViewCancelEventHandler BeforeCheckState;

        /// <devdoc>
        ///    <para>Fires after checking/unchecking the specified node.</para>
        /// </devdoc>
        [Category("Behavior"), Description("Fires after the value of the CheckState property changes.")]
        public event TreeViewEventHandler AfterCheckState;
    }
}
