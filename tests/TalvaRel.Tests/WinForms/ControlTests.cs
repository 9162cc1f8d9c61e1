/*
 * Tests the TalvaRel WinForms controls, each building a control, hosting it through Ui.Host and
 * driving it by calls or raised events. Small subclasses such as Tabs, Tree and Clicker expose
 * protected handlers so a test can act as the user's mouse. Results are read from properties, from
 * raised events and, for drawn output, from snapshots whose drawn area Ui.Ink measures. Hosted
 * controls are disposed with using, and the dialog test removes its temporary folder in finally.
 */
namespace TalvaRel.Tests.WinForms
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using TalvaRel.Windows.Forms;
    using Xunit;
    using TabControl = TalvaRel.Windows.Forms.TabControl;
    using TabPage = TalvaRel.Windows.Forms.TabPage;
    using TreeView = TalvaRel.Windows.Forms.TreeView;
    using Label = TalvaRel.Windows.Forms.Label;
    using ListView = TalvaRel.Windows.Forms.ListView;

    public class ControlTests
    {
        private class Tabs : TabControl
        {
            /// <summary>
            /// The close box reacts on mouse-up, so a raised left-button release at a point stands
            /// for a click there.
            /// </summary>
            public void Up(Point p) { OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0)); }
        }

        /// <summary>The close box of the selected page raises a cancelable TabPageClosing.</summary>
        [Fact]
        public void TabControlCloseBox()
        {
            Tabs tabs = new Tabs { AllowTabPageClosures = true, Dock = DockStyle.Fill };
            tabs.TabPages.Add(new TabPage("one"));
            tabs.TabPages.Add(new TabPage("two"));
            tabs.TabPages.Add("fixed");
            using (Ui.Host(tabs))
            {
                tabs.SelectedIndex = 1;
                bool cancel = true;
                int closed = 0;
                List<TabPage> asked = new List<TabPage>();
                tabs.TabPageClosing += (s, e) => { asked.Add(e.TabPage); e.Cancel = cancel; };
                tabs.TabPageClosed += (s, e) => closed++;
                Rectangle tab = tabs.GetTabRect(1);
                // A point inside the close box, near the top right corner of the selected tab.
                Point box = new Point(tab.Right - 8, tab.Top + 9);

                // The handler cancels, so all three pages remain.
                tabs.Up(box);
                Assert.Equal(3, tabs.TabCount);
                cancel = false;
                tabs.Up(box);
                // Both clicks asked about the selected page, but only the uncancelled one closed
                // it.
                Assert.Equal(new[] { "two", "two" }, asked.Select(p => p.Text).ToArray());
                Assert.Equal(1, closed);
                Assert.Equal(new[] { "one", "fixed" }, tabs.TabPages.Cast<TabPage>().Select(p => p.Text).ToArray());
                // A page added by caption alone can be closed as well.
                Assert.True(tabs.TabPages[1].AllowClose);
            }
        }

        private class Tree : TreeView
        {
            /// <summary>A check by the user: the native box flips, then AfterCheck ByMouse.</summary>
            public void Click(TreeNode node)
            {
                // Flips the box first and raises AfterCheck second, the order in which a real
                // click arrives.
                node.Checked = !node.Checked;
                OnAfterCheck(new TreeViewEventArgs(node, TreeViewAction.ByMouse));
            }
        }

        /// <summary>Checks cascade down to children and up to parents as three states.</summary>
        [Fact]
        public void ThreeStateTreeViewCascades()
        {
            // Cascading sends a check down to the children; reflecting sets parents from their
            // children.
            Tree tree = new Tree { CheckBoxes = true, CascadeCheckStateChanges = true, ReflectChildCheckStates = true };
            TreeView.TreeNode root = new TreeView.TreeNode("root");
            TreeView.TreeNode a = new TreeView.TreeNode("a"), b = new TreeView.TreeNode("b"), a1 = new TreeView.TreeNode("a1");
            tree.Nodes.Add(root);
            root.Nodes.Add(a);
            root.Nodes.Add(b);
            a.Nodes.Add(a1);
            using (Ui.Host(tree))
            {
                // Checking a checks a1 below it and leaves root partly checked.
                tree.Click(a);
                Assert.Equal(CheckState.Checked, a1.CheckState);
                Assert.True(a1.Checked);
                Assert.Equal(CheckState.Indeterminate, root.CheckState);
                // Checked stays true for a partly checked node.
                Assert.True(root.Checked);

                tree.Click(b);
                // With a and b both checked, root becomes fully checked.
                Assert.Equal(CheckState.Checked, root.CheckState);

                // Root was checked, so the click unchecks it and every node below it.
                tree.Click(root);
                Assert.True(new[] { a, b, a1 }.All(n => n.CheckState == CheckState.Unchecked && !n.Checked));

                // With three-state boxes a user click moves on to Indeterminate after Checked.
                tree.ThreeStateCheckBoxes = true;
                // From Unchecked, the first click checks b and the second makes it Indeterminate,
                // which root then reflects.
                tree.Click(b);
                tree.Click(b);
                Assert.Equal(CheckState.Indeterminate, b.CheckState);
                Assert.Equal(CheckState.Indeterminate, root.CheckState);
            }
        }

        /// <summary>The combo lists the checked roots, validates typed paths and drops down its tree.</summary>
        [Fact]
        public void ComboTreeSelects()
        {
            ComboTree combo = new ComboTree { Width = 200 };
            TreeNode a = new TreeNode("A");
            a.Nodes.Add("B");
            combo.Nodes.Add(a);
            combo.Nodes.Add("C");
            using (Ui.Host(combo))
            {
                // Typed paths join node texts with backslashes; A\B exists, A\X does not.
                combo.Text = "A\\B";
                Assert.True(combo.ValidateText());
                combo.Text = "A\\X";
                Assert.False(combo.ValidateText());
                combo.SelectedNode = a.Nodes[0];
                combo.CheckBoxes = true;
                a.Checked = true;
                combo.Nodes[1].Checked = true;
                // With check boxes the text is the checked roots joined by a semicolon and a
                // space, replacing the selected path.
                Assert.Equal("A; C", combo.Text);
                // The drop button sits inside the combo's first child control.
                Button drop = combo.Controls[0].Controls.OfType<Button>().Single();
                drop.PerformClick();
                Ui.Pump();
                // The popup is found as a visible open form that holds a panel with a tree.
                System.Windows.Forms.Form popup = Application.OpenForms.Cast<System.Windows.Forms.Form>().FirstOrDefault(f => f.Visible && f.Controls.OfType<Panel>().Any(p => p.Controls.OfType<TreeView>().Any()));
                Assert.NotNull(popup);
                drop.PerformClick();
                Assert.False(popup.Visible);
                // The combo never disposes its popup form; done here so its tree's focus events
                // do not reach the disposed combo later.
                popup.Dispose();
            }
        }

        /// <summary>Collapse shrinks to the header and pulls a managed control up; Expand restores.</summary>
        [Fact]
        public void CollapsiblePanelCollapsesAndExpands()
        {
            // The asserts read sizes right after Collapse and Expand return.
            CollapsiblePanel panel = new CollapsiblePanel { Location = new Point(0, 0), Size = new Size(200, 150), AnimationSpeed = CollapsiblePanel.AnimationSpeeds.Fast };
            Button below = new Button { Location = new Point(0, 160) };
            using (System.Windows.Forms.Form form = Ui.Host(panel, 300, 400))
            {
                form.Controls.Add(below);
                panel.ManageControls = true;
                panel.AddManagedControl(below);
                List<bool> states = new List<bool>();
                panel.StatusChanged += (s, e) => states.Add(panel.Expanded);

                panel.Collapse();
                Assert.Equal(panel.HeaderHeight, panel.Height);
                // The 10-pixel gap between the panel bottom (150) and the button top (160) is
                // kept, so after collapsing the button sits 10 below the header.
                Assert.Equal(panel.HeaderHeight + 10, below.Top);
                panel.Expand();
                Assert.Equal(150, panel.Height);
                Assert.Equal(160, below.Top);
                // StatusChanged fires once per change, after Expanded is updated.
                Assert.Equal(new[] { false, true }, states.ToArray());
            }
        }

        /// <summary>Rows paint their texts; a right-aligned cell ends at the right edge.</summary>
        [Fact]
        public void FormattedListViewAligns()
        {
            FormattedListView view = new FormattedListView { Dock = DockStyle.Fill, BackColor = Color.White };
            using (Font font = new Font(FontFamily.GenericSansSerif, 10))
            using (Ui.Host(view, 300, 100))
            {
                FormattedListViewItemData left = new FormattedListViewItemData("Left", Color.Black, font);
                FormattedListViewItemData right = new FormattedListViewItemData("Right", Color.Black, font) { Alignment = FormattedListViewItemDataAlignment.Right };
                view.Items.Add(new FormattedListViewItem(left));
                view.Items.Add(new FormattedListViewItem(right));
                Ui.Pump();
                // The rows are painted in the view's first child, so that is what gets captured.
                Control panel = view.Controls[0];
                Bitmap shot = Ui.Snapshot(panel);
                int half = shot.Height / 2;
                // The top half holds the first, left-aligned row, which must draw something
                // starting left of the middle.
                Rectangle first = Ui.Ink(shot.Clone(new Rectangle(0, 0, shot.Width, half), shot.PixelFormat));
                Assert.False(first.IsEmpty);
                Rectangle all = Ui.Ink(shot);
                // Over the whole shot the drawn area must reach past the middle, which the
                // right-aligned row is expected to do.
                Assert.True(all.Right > shot.Width / 2, "right-aligned text not on the right");
                Assert.True(first.Left < shot.Width / 2);
            }
        }

        private class Clicker : ImageButton
        {
            public void Press() { OnClick(EventArgs.Empty); }
        }

        /// <summary>The image button cuts its look from the embedded sprite sheet and clicks.</summary>
        [Fact]
        public void ImageButtonLoadsItsImages()
        {
            Clicker button = new Clicker { Text = "OK" };
            int clicks = 0;
            button.Click += (s, e) => clicks++;
            using (Ui.Host(button))
            {
                // Each value of the enum except Custom is loaded and measured.
                foreach (ImageButton.Images image in Enum.GetValues(typeof(ImageButton.Images)))
                {
                    if (image == ImageButton.Images.Custom) continue;
                    button.ImageResource = image;
                    // The blank fallback is 16x16; the embedded sheets are 33x33.
                    Assert.Equal(new Size(33, 33), button.Image.Size);
                }
                // Press raises OnClick directly, so Click fires exactly once.
                button.Press();
                Assert.Equal(1, clicks);
            }
        }

        /// <summary>An image button without Text gets its window like any control.</summary>
        [Fact]
        public void ImageButtonWithoutText()
        {
            ImageButton button = new ImageButton();
            // Text starts empty, the case in which the window must still be created.
            Assert.Equal(string.Empty, button.Text);
            using (Ui.Host(button))
            {
                Assert.True(button.IsHandleCreated);
            }
        }

        /// <summary>A vertical layout swaps the size; rotated text is drawn upside down.</summary>
        [Fact]
        public void LabelRotates()
        {
            Label label = new Label { Text = "Hello", BackColor = Color.White, ForeColor = Color.Black, Size = new Size(120, 40) };
            using (Ui.Host(label))
            {
                // Measures where text is drawn in the 120 by 40 label before and after rotation.
                Rectangle upright = Ui.Ink(Ui.Snapshot(label));
                label.TextRotated = true;
                Rectangle rotated = Ui.Ink(Ui.Snapshot(label));
                // Upright text starts in the top-left quarter; rotated text ends in the
                // bottom-right, past the centre at 60,20.
                Assert.True(upright.Top < 20 && upright.Left < 60);
                Assert.True(rotated.Bottom > 20 && rotated.Right > 60);

                label.TextLayout = Orientation.Vertical;
                // The vertical layout swaps width and height.
                Assert.Equal(new Size(40, 120), label.Size);
            }
        }

        /// <summary>
        /// The owner-drawn list holds and lays out its items. UpdateItem's single-item repaint
        /// calls user32 ValidateRect, which Mono does not have, so it is not run here.
        /// </summary>
        [Fact]
        public void ListViewShowsItems()
        {
            ListView list = new ListView { View = View.Details, Dock = DockStyle.Fill };
            list.Columns.Add("Name", 100);
            list.Items.Add("Alpha");
            // An item added between BeginUpdate and EndUpdate must still show once updating
            // resumes.
            list.BeginUpdate();
            list.Items.Add("Beta");
            list.EndUpdate();
            using (Ui.Host(list, 200, 100))
            {
                Assert.True(list.OwnerDraw);
                Assert.True(list.Items[1].Bounds.Top > list.Items[0].Bounds.Top);
                // A hit two pixels below the second row's top finds that row.
                Assert.Same(list.Items[1], list.GetItemAt(5, list.Items[1].Bounds.Top + 2));
            }
        }

        /// <summary>The picker tells a chosen folder ("Folder Selection." placeholder) from a file.</summary>
        [Fact]
        public void FileFolderBrowserDialogResolvesPaths()
        {
            // A unique temporary folder, so runs do not collide.
            string dir = Path.Combine(Path.GetTempPath(), "wina-ffb-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "x.txt");
            File.WriteAllText(file, "x");
            try
            {
                using (FileFolderBrowserDialog dialog = new FileFolderBrowserDialog())
                {
                    // A path ending in the placeholder file name stands for its folder.
                    dialog.SelectedPath = Path.Combine(dir, "Folder Selection.");
                    Assert.Equal(dir, dialog.FolderName);
                    // A folder choice has no file name, and SelectedPath drops the placeholder.
                    Assert.Null(dialog.FileName);
                    Assert.Equal(dir, dialog.SelectedPath);

                    dialog.SelectedPath = file;
                    // A real file gives no folder name and keeps its full path.
                    Assert.Null(dialog.FolderName);
                    Assert.Equal(file, dialog.SelectedPath);
                }
            }
            finally
            {
                // Removes the folder and the file inside it whether or not the asserts passed.
                Directory.Delete(dir, true);
            }
        }

        /// <summary>ComponentModel's progress args turn steps into a percentage.</summary>
        [Fact]
        public void ProgressChangedEventArgsComputesPercent()
        {
            // 1 of 4 steps gives 25; the long overload with a state gives 50 for 50 of 100.
            Assert.Equal(25, new TalvaRel.ComponentModel.ProgressChangedEventArgs(1, 4).ProgressPercentage);
            Assert.Equal(50, new TalvaRel.ComponentModel.ProgressChangedEventArgs(50L, 100L, "s").ProgressPercentage);
        }
    }
}
