/*
 * Wraps one docked, read-only TextBox that uses a monospaced font and no word wrap, and routes
 * Text straight to that box.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TalvaRel.SQLBusinessObjectCreator.Controls
{
    /// <summary>
    /// Read-only, multi-line code pane in a fixed-width font. Text is the text of the inner box.
    /// </summary>
    public class CodeText : UserControl
    {
        private TextBox textBox;

        public CodeText()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Hidden from the property grid; code reaches the inner box through it.
        /// </summary>
        [Browsable(false)]
        public TextBox TextBox
        {
            get { return this.textBox; }
        }

        [Browsable(true), EditorBrowsable(EditorBrowsableState.Always), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get { return this.textBox.Text; }
            // CRLF is folded to LF first and each LF is then expanded, so "a\nb\r\nc" becomes
            // "a\r\nb\r\nc" with no doubled CR. Null sets an empty string.
            set { this.textBox.Text = (value ?? string.Empty).Replace("\r\n", "\n").Replace("\n", "\r\n"); }
        }

        private void InitializeComponent()
        {
            this.textBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // textBox
            // 
            this.textBox.BackColor = System.Drawing.SystemColors.Window;
            this.textBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox.Font = new System.Drawing.Font(FontFamily.GenericMonospace, 9F);
            this.textBox.MaxLength = 0;
            this.textBox.Multiline = true;
            this.textBox.Name = "textBox";
            this.textBox.ReadOnly = true;
            this.textBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBox.WordWrap = false;
            // 
            // CodeText
            // 
            this.Controls.Add(this.textBox);
            this.Name = "CodeText";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
