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

    public class ToolStripTests
    {
        /// <summary>
        /// As in Windows.Forms.Data.Commander's tool strip: a transparent disc in Microsoft style spins while enabled and
        /// stands still once disabled; Blocks shows the value.
        /// </summary>
        [Fact]
        public void ProgressDiscSpinsAndStops()
        {
            ToolStrip strip = new ToolStrip();
            ToolStripProgressDisc item = new ToolStripProgressDisc { BackColor = Color.Transparent, Enabled = false, Style = ProgressDiscStyle.Microsoft, MarqueeAnimationSpeed = 20 };
            strip.Items.Add(item);
            using (Ui.Host(strip))
            {
                ProgressDisc disc = item.ProgressDisc;
                item.Enabled = true;
                item.Reset();
                Ui.Pump(60);
                Bitmap a = Ui.Snapshot(disc);
                Ui.Pump(90);
                Assert.False(Ui.SameImage(a, Ui.Snapshot(disc)), "disc does not spin");

                item.Enabled = false;
                Ui.Pump(60);
                Bitmap b = Ui.Snapshot(disc);
                Ui.Pump(90);
                Assert.True(Ui.SameImage(b, Ui.Snapshot(disc)), "disc still spins");

                // Blocks: the value fills blocks; it stays within Minimum..Maximum.
                item.Style = ProgressDiscStyle.Blocks;
                Bitmap empty = Ui.Snapshot(disc);
                item.PerformStep();
                Assert.Equal(10, item.Value);
                Assert.False(Ui.SameImage(empty, Ui.Snapshot(disc)));
                item.Value = 500;
                Assert.Equal(100, item.Value);
                item.Reset();
                Assert.Equal(0, item.Value);
            }
        }

        /// <summary>
        /// As SQLBusinessObjectCreator's toolbar: the hosted check box reports changes with the item as sender, and the
        /// item's Enabled reaches the check box.
        /// </summary>
        [Fact]
        public void ToolStripCheckBoxRaisesCheckedChanged()
        {
            ToolStrip strip = new ToolStrip();
            ToolStripCheckBox check = new ToolStripCheckBox();
            check.CheckBox.Text = "Tables";
            ((ToolStripItem)check).Enabled = false;
            strip.Items.Add(check);
            using (Ui.Host(strip))
            {
                List<object> senders = new List<object>();
                check.CheckedChanged += (s, e) => senders.Add(s);
                check.CheckBox.Checked = true;
                check.Checked = false;
                Assert.Equal(new object[] { check, check }, senders.ToArray());
                Assert.False(check.CheckBox.Enabled);
                ((ToolStripItem)check).Enabled = true;
                Assert.True(check.CheckBox.Enabled);
            }
        }

        private class OptionsDialog : FormDialog
        {
            public readonly TextBox Value = new TextBox();

            public OptionsDialog()
            {
                this.panelContent.Controls.Add(this.Value);
                this.Caption = "Options";
            }
        }

        /// <summary>
        /// As SQLBusinessObjectCreator's options dialog: OK raises DataCommitting; a cancelled commit keeps the dialog
        /// open, an accepted one closes it with OK.
        /// </summary>
        [Fact]
        public void FormDialogCommitsOnOk()
        {
            using (OptionsDialog dialog = new OptionsDialog())
            {
                int commits = 0;
                dialog.DataCommitting += (s, e) => { commits++; e.Cancel = dialog.Value.Text.Length == 0; };
                Ui.Later(150, () =>
                {
                    dialog.AcceptButton.PerformClick();
                    Assert.True(dialog.Visible);
                    dialog.Value.Text = "x";
                    dialog.AcceptButton.PerformClick();
                });
                DialogResult result = ((System.Windows.Forms.Form)dialog).ShowDialog();
                Assert.Equal(DialogResult.OK, result);
                Assert.Equal(2, commits);
                Assert.Equal("Options", dialog.Caption);
                Assert.Same(dialog.Value.Parent, dialog.Controls.Cast<Control>().Single(c => c.Controls.Contains(dialog.Value)));
            }
        }

        /// <summary>The up-down in a tool strip clamps values and reports changes as itself.</summary>
        [Fact]
        public void ToolStripNumericUpDownClamps()
        {
            ToolStrip strip = new ToolStrip();
            ToolStripNumericUpDown upDown = new ToolStripNumericUpDown { Minimum = 1, Maximum = 10 };
            strip.Items.Add(upDown);
            using (Ui.Host(strip))
            {
                object sender = null;
                upDown.ValueChanged += (s, e) => sender = s;
                upDown.Value = 50;
                Assert.Equal(10m, upDown.Value);
                Assert.Same(upDown, sender);
                upDown.Value = -3;
                Assert.Equal(1m, upDown.NumericUpDown.Value);
            }
        }

        /// <summary>
        /// The recently-used list keeps the newest on top, moves a reused entry up, removes
        /// entries, and a list of the same name loads what was saved (file storage).
        /// </summary>
        [Fact]
        public void MruListPersists()
        {
            string data = Path.Combine(Path.GetTempPath(), "wina-mru-" + Guid.NewGuid().ToString("N"));
            string old = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
            try
            {
                Func<ToolStripMruList, string> keys = l => string.Join(",", l.DropDownItems.Cast<ToolStripMruItem>().Select(i => i.KeyValuePair.Key));
                ToolStripMruList list = new ToolStripMruList("Recently Used");
                list.Name = "wina";
                foreach (string f in new[] { "a", "b", "c" })
                    list.RegisterUsage(new KeyValuePair<string, string>(f, f + ".sql"));
                Assert.Equal("c,b,a", keys(list));
                Assert.True(list.Enabled);

                list.RegisterUsage(new KeyValuePair<string, string>("a", "a.sql"));
                list.DeregisterUsage(new KeyValuePair<string, string>("b", "b.sql"));
                Assert.Equal("a,c", keys(list));
                Assert.EndsWith("c.sql", list.DropDownItems[1].Text);

                // Storage is named after the entry assembly's company and product: xunit.console
                // has one only when run with -noappdomain.
                if (System.Reflection.Assembly.GetEntryAssembly() == null) return;
                list.Save();

                ToolStripMruList again = new ToolStripMruList("Recently Used");
                again.Name = "wina";
                Assert.Equal("a,c", keys(again));
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", old);
                if (Directory.Exists(data)) Directory.Delete(data, true);
            }
        }
    }
}
