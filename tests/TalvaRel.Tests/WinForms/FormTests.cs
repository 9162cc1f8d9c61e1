namespace TalvaRel.Tests.WinForms
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using Xunit;
    using TForm = TalvaRel.Windows.Forms.Form;

    public class FormTests
    {
        /// <summary>Clicks the button of the open message box whose text is given.</summary>
        internal static void Answer(string button)
        {
            foreach (System.Windows.Forms.Form box in Application.OpenForms.Cast<System.Windows.Forms.Form>().ToArray())
            {
                Button found = Buttons(box).FirstOrDefault(b => b.Text.Replace("&", "") == button);
                if (found != null) { found.PerformClick(); return; }
            }
        }

        private static System.Collections.Generic.IEnumerable<Button> Buttons(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                if (c is Button) yield return (Button)c;
                foreach (Button b in Buttons(c)) yield return b;
            }
        }

        /// <summary>The header paints its gradient, and the animated line moves with the timer.</summary>
        [Fact]
        public void HeaderPaintsAndLineAnimates()
        {
            using (TForm form = new TForm { HeaderTitle = "Title", HeaderText = "Text", HeaderColorFillBegin = Color.Red, HeaderColorFillEnd = Color.Red })
            {
                form.HeaderVisible = true;
                form.HeaderLineAnimation = true;
                form.Show();
                Ui.Pump(100);
                Control header = form.Controls.Find("FormHeader", false).Single();
                Assert.True(header.Visible);

                Bitmap first = Ui.Snapshot(header);
                Assert.Equal(Color.Red.ToArgb(), first.GetPixel(2, 2).ToArgb());
                Ui.Pump(300);
                Bitmap second = Ui.Snapshot(header);
                Rectangle line = new Rectangle(0, header.Height - 3, header.Width, 3);
                Assert.False(Ui.SameImage(first.Clone(line, first.PixelFormat), second.Clone(line, second.PixelFormat)), "header line did not move");
            }
        }

        /// <summary>Fade in on show, fade out and hide to the tray, restore to the desktop.</summary>
        [Fact]
        public void FadeMinimiseAndRestore()
        {
            using (TForm form = new TForm { FadeIn = true, FadeOut = true, OpacityMaximum = 1 })
            {
                form.Show();
                Ui.Pump();
                Assert.True(form.Opacity > 0.9);

                form.MinimizeToTray();
                // Xvfb has no window manager to keep a window iconified, so only hiding is checked.
                Assert.False(form.Visible);
                Assert.True(form.Opacity < 0.15);

                form.RestoreToDesktop();
                Ui.Pump();
                Assert.True(form.Visible);
                Assert.Equal(FormWindowState.Normal, form.WindowState);
                Assert.True(form.Opacity > 0.9);
            }
        }

        /// <summary>With ConfirmOnClose, "No" keeps the form open and "Yes" closes it.</summary>
        [Fact]
        public void ConfirmOnClose()
        {
            TForm form = new TForm { ConfirmOnClose = true };
            form.Show();
            Ui.Pump();

            Ui.Later(200, () => Answer("No"));
            form.Close();
            Ui.Pump();
            Assert.False(form.IsDisposed);
            Assert.True(form.Visible);

            Ui.Later(200, () => Answer("Yes"));
            form.Close();
            Ui.Pump();
            Assert.True(form.IsDisposed);
        }

        /// <summary>Bounds saved on close are restored by the next form of the same name.</summary>
        [Fact]
        public void RemembersBounds()
        {
            string file = Path.Combine(Path.GetTempPath(), "wina-form-" + Guid.NewGuid().ToString("N") + ".settings");
            try
            {
                TForm form = new TForm { Name = "Remembered", RemeberFormSettings = true, Settings = new Settings(file) };
                form.Show();
                form.Bounds = new Rectangle(40, 50, 420, 330);
                Ui.Pump();
                form.Close();

                // Mono applies CenterScreen after Load (Windows before), so the second form starts Manual.
                using (TForm again = new TForm { Name = "Remembered", RemeberFormSettings = true, Settings = new Settings(file), StartPosition = FormStartPosition.Manual })
                {
                    again.Show();
                    Ui.Pump();
                    Assert.Equal(new Size(420, 330), again.Size);
                    Assert.Equal(new Point(40, 50), again.Location);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
