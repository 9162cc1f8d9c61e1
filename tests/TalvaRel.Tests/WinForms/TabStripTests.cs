namespace TalvaRel.Tests.WinForms
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;
    using TalvaRel.Windows.Forms;
    using Xunit;

    public class TabStripTests
    {
        /// <summary>The strip with its mouse handlers reachable, as the user would click.</summary>
        private class Strip : TabStripControl
        {
            public void Down(int x, int y) { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
            public void Up(int x, int y) { OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }
        }

        /// <summary>
        /// As DbCommander's main window: a fixed "New Connection..." tab, connection tabs added in front of
        /// it, selection events, and a close box whose closing can be cancelled.
        /// </summary>
        [Fact]
        public void AddSelectAndCloseTabs()
        {
            Strip strip = new Strip { Dock = DockStyle.Fill };
            TabStripItem newConnection = new TabStripItem { Caption = "New Connection...", AllowClose = false };
            ((System.ComponentModel.ISupportInitialize)strip).BeginInit();
            strip.SelectedIndex = 0;
            strip.TabStrips.AddRange(new[] { newConnection });
            ((System.ComponentModel.ISupportInitialize)strip).EndInit();
            using (System.Windows.Forms.Form form = Ui.Host(strip, 600, 300))
            {
                List<TabStripItem> selections = new List<TabStripItem>();
                strip.TabStripItemSelectionChanged += (s, e) => selections.Add(e.TabStripItem);

                TextBox content = new TextBox();
                TabStripItem first = new TabStripItem("first connection (long name)", content) { Caption = "first" };
                TabStripItem second = new TabStripItem("second", new TextBox()) { Caption = "second" };
                strip.AddTab(first);
                strip.AddTab(second);
                strip.SelectedTabStrip = second;
                Ui.Pump();

                Assert.Equal(new[] { first, second, newConnection }, new[] { strip.TabStrips[0], strip.TabStrips[1], strip.TabStrips[2] });
                Assert.Same(content, first.Controls[0]);
                Assert.Equal("first connection (long name)", first.Text);
                Assert.Equal(1, strip.SelectedIndex);
                Assert.True(second.Visible && second.Selected && !first.Visible);
                Assert.Equal(new[] { second }, selections.ToArray());

                // A click on the first tab's caption selects it.
                int y = strip.DisplayRectangle.Top / 2;
                strip.Down(12, y);
                Assert.Same(first, strip.SelectedTabStrip);

                // Find second's close box by scanning the header; closings are cancelled meanwhile.
                int closingX = -1;
                bool cancel = true;
                int closed = 0;
                TabStripItem asked = null;
                strip.TabStripItemClosing += (s, e) => { asked = e.TabStripItem; e.Cancel = cancel; };
                strip.TabStripItemClosed += (s, e) => closed++;
                for (int x = 0; x < strip.Width && closingX < 0; x++)
                {
                    strip.Up(x, y);
                    if (asked == second) closingX = x;
                }
                Assert.True(closingX > 0, "no close box found");
                Assert.Equal(3, strip.TabStripCount);
                Assert.Equal(0, closed);

                strip.SelectedTabStrip = second;
                cancel = false;
                strip.Up(closingX, y);
                Assert.Equal(1, closed);
                Assert.Equal(new[] { first, newConnection }, new[] { strip.TabStrips[0], strip.TabStrips[1] });
                // The tab before the closed one is selected, not the trailing fixed tab.
                Assert.Same(first, strip.SelectedTabStrip);
                Assert.Null(second.Parent);

                // The fixed tab has no close box: a scan over the whole header closes nothing.
                strip.TabStrips.Remove(first);
                for (int x = 0; x < strip.Width; x++) strip.Up(x, y);
                Assert.Equal(1, strip.TabStripCount);
                Assert.Same(newConnection, strip.SelectedTabStrip);
            }
        }

        /// <summary>
        /// TabStripForm hosts forms in closable tabs: a form opened twice by name gets one tab,
        /// and closing the tab disposes the form.
        /// </summary>
        [Fact]
        public void TabStripFormHostsFormsOnce()
        {
            using (TabStripForm host = new TabStripForm())
            {
                host.Show();
                TalvaRel.Windows.Forms.Form page = new TalvaRel.Windows.Forms.Form { Name = "page", Text = "Page" };
                host.OpenTabStrip(page);
                host.OpenTabStrip(new TalvaRel.Windows.Forms.Form { Name = "page" });
                Assert.Equal(1, host.tscMain.TabStripCount);
                Assert.Equal("Page", host.tscMain.TabStrips[0].Caption);

                // A hosted form that closes itself takes its tab along.
                TalvaRel.Windows.Forms.Form other = new TalvaRel.Windows.Forms.Form { Name = "other" };
                host.OpenTabStrip(other);
                other.Close();
                Ui.Pump();
                Assert.Equal(1, host.tscMain.TabStripCount);

                host.tscMain.TabStrips[0].Controls[0].Dispose();
                Assert.True(page.IsDisposed);
            }
        }
    }
}
