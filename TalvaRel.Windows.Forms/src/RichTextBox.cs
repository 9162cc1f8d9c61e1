#region Using Directives
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
#endregion

namespace TalvaRel.Windows.Forms
{
    /// <summary>
    /// RichTextBox that inserts formatted text and pictures at the caret, as RTF. Used as an event
    /// log: each entry is inserted at the end in its own font and colour.
    /// </summary>
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(System.Windows.Forms.RichTextBox))]
    [DesignerCategory("TalvaRel")]
    public class RichTextBox : System.Windows.Forms.RichTextBox
    {
        #region Win32

        // A picture is handed to the rich edit control as a Windows metafile (\wmetafile8), which
        // every rich edit version shows. GDI+ turns the enhanced metafile into one.
        private const int MM_ANISOTROPIC = 8;

        [DllImport("gdiplus.dll")]
        private static extern uint GdipEmfToWmfBits(IntPtr hEmf, uint bufferSize, byte[] buffer, int mappingMode, int flags);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteEnhMetaFile(IntPtr hEmf);

        #endregion

        #region Methods

        /// <summary>
        /// Inserts the text at the caret (replacing the selection) in the given font and colour.
        /// Without a font the control's font is used.
        /// </summary>
        public void InsertTextAsRtf(string text, Font font, RtfColor color)
        {
            if (font == null) font = this.Font;

            StringBuilder rtf = new StringBuilder();
            rtf.Append(@"{\rtf1\ansi\ansicpg1252\deff0\deflang1033");
            rtf.Append(@"{\fonttbl{\f0\fnil\fcharset0 ").Append(font.Name).Append(";}}");
            rtf.Append(@"{\colortbl ;").Append(GetRtfColorDefinition(color)).Append("}");
            rtf.Append(@"\cf1\f0\fs").Append(((int)Math.Round(font.SizeInPoints * 2)).ToString(CultureInfo.InvariantCulture));
            if (font.Bold) rtf.Append(@"\b");
            if (font.Italic) rtf.Append(@"\i");
            if (font.Underline) rtf.Append(@"\ul");
            if (font.Strikeout) rtf.Append(@"\strike");
            rtf.Append(" ").Append(GetRtfText(text)).Append("}");

            this.SelectedRtf = rtf.ToString();
        }

        /// <summary>
        /// Inserts the picture at the caret (replacing the selection). Mono's rich text box can't show
        /// RTF pictures, so there a line of box-drawing characters as wide as the picture is inserted
        /// instead, in the grayish colour.
        /// </summary>
        public void InsertImage(Image image)
        {
            if (Type.GetType("Mono.Runtime") != null)
            {
                float charWidth = Math.Max(1, TextRenderer.MeasureText(new string('\u2500', 10), this.Font, Size.Empty, TextFormatFlags.NoPadding).Width) / 10f;
                InsertTextAsRtf(new string('\u2500', Math.Max(1, (int)(image.Width / charWidth))), this.Font, RtfColor.Grayish);
                return;
            }

            StringBuilder rtf = new StringBuilder();
            using (Graphics graphics = this.CreateGraphics())
            {
                // picw/pich: the picture's size in hundredths of a millimetre; picwgoal/pichgoal: the
                // size it is shown in, in twips.
                rtf.Append(@"{\rtf1\ansi\deff0{\pict\wmetafile").Append(MM_ANISOTROPIC);
                rtf.Append(@"\picw").Append((int)Math.Round(image.Width / graphics.DpiX * 2540));
                rtf.Append(@"\pich").Append((int)Math.Round(image.Height / graphics.DpiY * 2540));
                rtf.Append(@"\picwgoal").Append((int)Math.Round(image.Width / graphics.DpiX * 1440));
                rtf.Append(@"\pichgoal").Append((int)Math.Round(image.Height / graphics.DpiY * 1440));
                rtf.Append(" ").Append(GetMetafileHex(image, graphics)).Append("}}");
            }

            this.SelectedRtf = rtf.ToString();
        }

        private static string GetRtfColorDefinition(RtfColor color)
        {
            switch (color)
            {
                case RtfColor.Blue: return @"\red0\green0\blue255;";
                case RtfColor.Green: return @"\red0\green128\blue0;";
                case RtfColor.Red: return @"\red255\green0\blue0;";
                case RtfColor.Grayish: return @"\red128\green128\blue128;";
                default: return @"\red0\green0\blue0;";
            }
        }

        /// <summary>
        /// The text with RTF's control characters escaped, line breaks as \par and characters
        /// outside ASCII as \u.
        /// </summary>
        private static string GetRtfText(string text)
        {
            StringBuilder rtf = new StringBuilder();
            if (text == null) return string.Empty;

            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                switch (c)
                {
                    case '\\': rtf.Append(@"\\"); break;
                    case '{': rtf.Append(@"\{"); break;
                    case '}': rtf.Append(@"\}"); break;
                    case '\t': rtf.Append(@"\tab "); break;
                    case '\r':
                        if (i + 1 < text.Length && text[i + 1] == '\n') i++;
                        rtf.Append(@"\par ");
                        break;
                    case '\n': rtf.Append(@"\par "); break;
                    default:
                        if (c > 127) rtf.Append(@"\u").Append(((short)c).ToString(CultureInfo.InvariantCulture)).Append('?');
                        else rtf.Append(c);
                        break;
                }
            }
            return rtf.ToString();
        }

        /// <summary>
        /// The picture drawn into an enhanced metafile, converted to a Windows metafile, as hex.
        /// </summary>
        private static string GetMetafileHex(Image image, Graphics graphics)
        {
            IntPtr hEmf;
            using (MemoryStream stream = new MemoryStream())
            {
                IntPtr hdc = graphics.GetHdc();
                Metafile metafile;
                try
                {
                    metafile = new Metafile(stream, hdc, EmfType.EmfOnly);
                }
                finally
                {
                    graphics.ReleaseHdc(hdc);
                }
                using (Graphics metafileGraphics = Graphics.FromImage(metafile))
                {
                    metafileGraphics.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height));
                }
                hEmf = metafile.GetHenhmetafile();
                metafile.Dispose();
            }

            try
            {
                uint size = GdipEmfToWmfBits(hEmf, 0, null, MM_ANISOTROPIC, 0);
                byte[] buffer = new byte[size];
                GdipEmfToWmfBits(hEmf, size, buffer, MM_ANISOTROPIC, 0);

                StringBuilder hex = new StringBuilder(buffer.Length * 2);
                foreach (byte b in buffer) hex.Append(b.ToString("x2", CultureInfo.InvariantCulture));
                return hex.ToString();
            }
            finally
            {
                DeleteEnhMetaFile(hEmf);
            }
        }

        #endregion
    }
}
