namespace TalvaRel.Tests.WinForms
{
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Message pumping and screen capture for the control tests (run under Xvfb).
    /// </summary>
    internal static class Ui
    {
        /// <summary>Pumps window messages (timers, paints) for the given time.</summary>
        public static void Pump(int milliseconds = 50)
        {
            Stopwatch watch = Stopwatch.StartNew();
            do
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(5);
            }
            while (watch.ElapsedMilliseconds < milliseconds);
        }

        /// <summary>A shown host form holding the control.</summary>
        public static System.Windows.Forms.Form Host(Control control, int width = 400, int height = 300)
        {
            System.Windows.Forms.Form form = new System.Windows.Forms.Form();
            form.ClientSize = new Size(width, height);
            form.Controls.Add(control);
            form.Show();
            Pump();
            return form;
        }

        /// <summary>The control as it paints itself now.</summary>
        public static Bitmap Snapshot(Control control)
        {
            Bitmap bitmap = new Bitmap(control.Width, control.Height);
            control.DrawToBitmap(bitmap, new Rectangle(0, 0, control.Width, control.Height));
            return bitmap;
        }

        /// <summary>Bounds of the dark (text-like) pixels, empty when there are none.</summary>
        public static Rectangle Ink(Bitmap bitmap)
        {
            int left = int.MaxValue, top = int.MaxValue, right = -1, bottom = -1;
            for (int x = 0; x < bitmap.Width; x++)
                for (int y = 0; y < bitmap.Height; y++)
                {
                    Color c = bitmap.GetPixel(x, y);
                    if (c.A > 128 && c.R + c.G + c.B < 200)
                    {
                        left = Math.Min(left, x); top = Math.Min(top, y);
                        right = Math.Max(right, x); bottom = Math.Max(bottom, y);
                    }
                }
            return right < 0 ? Rectangle.Empty : Rectangle.FromLTRB(left, top, right + 1, bottom + 1);
        }

        public static bool SameImage(Bitmap a, Bitmap b)
        {
            if (a.Size != b.Size) return false;
            for (int x = 0; x < a.Width; x++)
                for (int y = 0; y < a.Height; y++)
                    if (a.GetPixel(x, y) != b.GetPixel(x, y)) return false;
            return true;
        }

        /// <summary>
        /// Runs an action from a timer tick, i.e. inside the next (modal) message loop.
        /// </summary>
        public static void Later(int milliseconds, Action action)
        {
            Timer timer = new Timer { Interval = milliseconds };
            timer.Tick += delegate { timer.Stop(); timer.Dispose(); action(); };
            timer.Start();
        }
    }
}
