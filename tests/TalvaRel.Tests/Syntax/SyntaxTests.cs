/*
 * Drives a SyntaxingTextbox in a shown form through set, pasted and typed text, autocomplete and
 * undo, and drives a TalvaRel RichTextBox through RTF log entries. Each result is checked by
 * reading back selection colours and fonts. xUnit makes a new instance per test, so each test gets
 * its own form and editor, and Dispose closes them. ColourOf selects a span, reads its colour and
 * font, then collapses the selection to the end, so later typing or pasting in the same test
 * carries on at the end of the text.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TalvaRel.Windows.Forms;
using TalvaRel.Windows.Forms.Win32.SyntaxingTextbox;
using Xunit;

namespace TalvaRel.Tests.Syntax
{
    /// <summary>
    /// The SQL editor (SyntaxingTextbox) with descriptors like CommandControl builds from
    /// SyntaxFormating.xml, and the event log (TalvaRel RichTextBox) as CommandControl writes it.
    /// </summary>
    public class SyntaxTests : IDisposable
    {
        /// <summary>Types through the editor's own key handling (the text goes in as the control would insert it).</summary>
        private class TypingBox : SyntaxingTextbox
        {
            /// <summary>
            /// Each character goes through OnKeyPress, is inserted at the caret, then ends with a
            /// key-up, so per-keystroke work the control does on press and release runs as after a
            /// real keystroke.
            /// </summary>
            public void Type(string text)
            {
                foreach (char c in text)
                {
                    KeyPressEventArgs e = new KeyPressEventArgs(c);
                    OnKeyPress(e);
                    // Raising OnKeyPress does not put the character in the text, so it is inserted
                    // here by replacing the (empty) selection.
                    SelectedText = c.ToString();
                    OnKeyUp(new KeyEventArgs(Keys.None));
                }
            }

            /// <summary>
            /// Result is true when the editor handled the key, which the autocomplete test uses to
            /// tell a consumed Enter from one left to the editor.
            /// </summary>
            public bool Key(Keys keys)
            {
                Message msg = new Message();
                return ProcessCmdKey(ref msg, keys);
            }
        }

        private readonly System.Windows.Forms.Form form = new System.Windows.Forms.Form();
        private readonly TypingBox box = new TypingBox();

        public SyntaxTests()
        {
            box.Dock = DockStyle.Fill;
            // Deep enough that only the undo test, which lowers it, reaches the cap.
            box.MaxUndoRedoSteps = 99;
            // Characters that end a word; a typed keyword is coloured once one of these follows
            // it.
            foreach (char c in "\r\n\t ,();=<>+-*/%!") box.Seperators.Add(c);
            foreach (string token in new[] { "select", "from", "where" })
                box.AddSyntaxDescriptor(SyntaxRecognition.RecognizeTokenIgnoreCase, token, SyntaxType.ToEOL, Color.Blue, null, true);
            box.AddSyntaxDescriptor(SyntaxRecognition.RecognizeOpenCloseToken, "/*", SyntaxType.Block, "*/", Color.Green, null, false);
            box.AddSyntaxDescriptor(SyntaxRecognition.RecognizeOpenCloseToken, "--", SyntaxType.ToEOL, Color.Green, null, false);
            // Quoted strings are red and hide keywords inside them, so 'from' stays red rather
            // than blue.
            box.AddSyntaxDescriptor(SyntaxRecognition.RecognizeOpenCloseToken, "'", SyntaxType.Block, "'", Color.Red, null, false);
            // Variables: one or two @ followed by a name, e.g. "@v" or "@@rowcount".
            box.AddSyntaxDescriptor(SyntaxRecognition.RecognizeRegularExpression, "@@?[A-Za-z_][A-Za-z0-9_]*", SyntaxType.Block, Color.DarkCyan, null, false);
            form.ClientSize = new Size(500, 300);
            form.Controls.Add(box);
            form.Show();
            // Lets the form create its handles and finish showing before a test reads colours.
            Application.DoEvents();
        }

        public void Dispose()
        {
            form.Dispose();
        }

        /// <summary>
        /// Side result of ColourOf: the font of the span last measured, read by the event log test
        /// right after its ColourOf calls.
        /// </summary>
        private static Font selectionFont;

        /// <summary>The colour (and in selectionFont the font) of the given occurrence of text (Mono gives line breaks no colour: keep to one line).</summary>
        private static Color ColourOf(System.Windows.Forms.RichTextBox textBox, string text, int occurrence = 0)
        {
            int index = -1;
            // Each pass searches from one past the last hit, so occurrence counts from zero; with
            // occurrence 3, "from" skips "from t", "-- from here" and "'from'" and lands on the
            // pasted line. Ordinal search keeps "select" from matching "SELECT".
            for (int i = 0; i <= occurrence; i++) index = textBox.Text.IndexOf(text, index + 1, StringComparison.Ordinal);
            Assert.True(index >= 0, text);
            textBox.Select(index, text.Length);
            Color colour = textBox.SelectionColor;
            selectionFont = textBox.SelectionFont;
            // Leaves the caret at the end with nothing selected, so the next Type or Paste appends
            // instead of replacing the span.
            textBox.Select(textBox.TextLength, 0);
            return colour;
        }

        private static void AssertColour(Color expected, Color actual)
        {
            // Compared as ARGB because Color equality also compares whether a colour is named, so
            // Color.Blue would not equal the same blue read back from the control.
            Assert.Equal(expected.ToArgb(), actual.ToArgb());
        }

        [Fact]
        public void SetTypedAndPastedSqlIsColouredByDescriptors()
        {
            // One text covers a keyword, plain text, a line comment holding a keyword, a quoted
            // keyword, a block comment across a line break and a variable.
            box.Text = "select a from t -- from here\nwhere x = 'from' /* select\nmore */ and @v = 1";

            AssertColour(Color.Blue, ColourOf(box, "select"));
            AssertColour(box.ForeColor, ColourOf(box, " a "));
            AssertColour(Color.Blue, ColourOf(box, "from"));
            AssertColour(Color.Green, ColourOf(box, "-- from here"));
            AssertColour(Color.Blue, ColourOf(box, "where"));
            AssertColour(Color.Red, ColourOf(box, "'from'"));
            AssertColour(Color.Green, ColourOf(box, "/* select"));
            AssertColour(Color.Green, ColourOf(box, "more */"));
            AssertColour(box.ForeColor, ColourOf(box, " and "));
            AssertColour(Color.DarkCyan, ColourOf(box, "@v"));

            // Pasted: keywords ignore case; a block with no close reaches the end.
            Clipboard.SetText("\nSELECT 1 /* open\nfrom");
            box.Select(box.TextLength, 0);
            box.Paste();
            AssertColour(Color.Blue, ColourOf(box, "SELECT"));
            AssertColour(Color.Green, ColourOf(box, "/* open"));
            // The fourth "from" is the pasted one inside the unclosed block, so it is green rather
            // than blue.
            AssertColour(Color.Green, ColourOf(box, "from", 3));

            // Many changes at once (written as RTF): text kept, colours as above.
            string script = string.Concat(Enumerable.Repeat("select 'x{\\}\u00e9' -- c\n", 60));
            box.Text = script;
            Assert.Equal(script, box.Text);
            AssertColour(Color.Blue, ColourOf(box, "select", 59));
            AssertColour(Color.Red, ColourOf(box, "'x{\\}\u00e9'", 59));
            AssertColour(Color.Green, ColourOf(box, "-- c", 59));

            // Typed: a word is coloured once it is complete, and loses the colour when it changes.
            box.Text = string.Empty;
            // An unfinished word stays in the fore colour.
            box.Type("selec");
            AssertColour(box.ForeColor, ColourOf(box, "selec"));
            // The space after "select" completes the word and colours it.
            box.Type("t x");
            AssertColour(Color.Blue, ColourOf(box, "select"));
            // Caret right after "select" (six characters), so the typed s makes "selects", which
            // is no keyword.
            box.Select(6, 0);
            box.Type("s");
            AssertColour(box.ForeColor, ColourOf(box, "selects"));
        }

        [Fact]
        public void TypedTextAfterAKeywordIsNoKeyword()
        {
            box.Type("select xyz from t");
            AssertColour(Color.Blue, ColourOf(box, "select"));
            AssertColour(box.ForeColor, ColourOf(box, " xyz "));
            AssertColour(Color.Blue, ColourOf(box, "from"));
            AssertColour(box.ForeColor, ColourOf(box, " t"));
        }

        [Fact]
        public void AutoCompleteFiltersOnTheTypedPrefixAndTakesRequestedNames()
        {
            // The autocomplete list is the editor's only ListBox child.
            ListBox list = box.Controls.OfType<ListBox>().Single();
            box.AutoCompleteList.AddRange(new[] { "Customers", "CustomerOrders", "Orders" });
            box.AutoCompleteRequest += (sender, e) =>
            {
                // Answers only filters ending in a dot, adding two member names after the dotted
                // prefix.
                if (e.FilterString.EndsWith(".")) e.AutoCompleteList.AddRange(new[] { e.FilterString + "Id", e.FilterString + "Name" });
            };

            box.Type("cu");
            Assert.True(list.Visible);
            // "cu" matches two names but not "Orders", and CustomerOrders is expected first.
            Assert.Equal(new[] { "CustomerOrders", "Customers" }, list.Items.Cast<string>());
            box.Type("stomers");
            Assert.Equal(new[] { "Customers" }, list.Items.Cast<string>());
            // A separator closes the list.
            box.Type(" ");
            Assert.False(list.Visible);

            // Keywords from the descriptors are offered too, matched ignoring case.
            box.Type("SE");
            Assert.Equal(new[] { "select" }, list.Items.Cast<string>());
            Assert.True(box.Key(Keys.Enter));
            // The typed "SE" is replaced with the chosen "select".
            Assert.Equal("customers select", box.Text);
            Assert.False(list.Visible);

            box.Type(" Customers.");
            Assert.Equal(new[] { "Customers.Id", "Customers.Name" }, list.Items.Cast<string>());
            // Down moves to the second entry, so Enter takes Customers.Name in place of the whole
            // dotted prefix.
            box.Key(Keys.Down);
            box.Key(Keys.Enter);
            Assert.Equal("customers select Customers.Name", box.Text);
            AssertColour(Color.Blue, ColourOf(box, "select"));

            // Nothing matches "zz", so no list shows and Enter is left to the editor.
            box.Type(" zz");
            Assert.False(list.Visible);
            Assert.False(box.Key(Keys.Enter));
        }

        [Fact]
        public void UndoRestoresEarlierTextUpToMaxUndoRedoSteps()
        {
            // With a cap of two, only two earlier texts are kept, so the empty text before "sel"
            // cannot be reached.
            box.MaxUndoRedoSteps = 2;
            box.Text = "sel";
            box.Text = "select";
            box.Text = "select 1";

            box.Undo();
            Assert.Equal("select", box.Text);
            AssertColour(Color.Blue, ColourOf(box, "select"));
            box.Undo();
            Assert.Equal("sel", box.Text);
            Assert.False(box.CanUndo);
            // Undo with nothing left changes nothing.
            box.Undo();
            Assert.Equal("sel", box.Text);
        }

        [Fact]
        public void EventLogEntriesFollowEarlierTextInTheirColourAndFont()
        {
            TalvaRel.Windows.Forms.RichTextBox log = new TalvaRel.Windows.Forms.RichTextBox();
            log.Dock = DockStyle.Fill;
            form.Controls.Add(log);
            log.BringToFront();
            log.AppendText("earlier");

            Font bold = new Font(log.Font.FontFamily, log.Font.Size + 1, FontStyle.Bold);
            Font regular = new Font(log.Font.FontFamily, log.Font.Size, FontStyle.Regular);
            Action<Action> entry = insert =>
            {
                // Moves the caret to the end with nothing selected and adds a line break unless
                // the log is empty, so each entry starts its own line.
                log.SelectionLength = 0;
                log.SelectionStart = log.Text.Length;
                if (log.Text.Length > 0) log.AppendText(Environment.NewLine);
                insert();
            };
            entry(() => log.InsertTextAsRtf("12:00:01", bold, RtfColor.Grayish));
            // Braces, a backslash and a tab that RTF must escape, read back as plain text below.
            entry(() => log.InsertTextAsRtf("select {x} \\ from t\t1", regular, RtfColor.Black));
            entry(() => log.InsertTextAsRtf("2 rows", regular, RtfColor.Green));
            // The image takes a line of its own, giving six lines with the earlier text and five
            // entries.
            entry(() => log.InsertImage(new Bitmap(200, 2)));
            entry(() => log.InsertTextAsRtf("no such table: x", regular, RtfColor.Red));

            string[] lines = log.Text.Split('\n');
            Assert.Equal(6, lines.Length);
            Assert.Equal(new[] { "earlier", "12:00:01", "select {x} \\ from t\t1", "2 rows" }, lines.Take(4));
            Assert.Equal("no such table: x", lines[5]);
            // Only under Mono is the image line's text checked, as a run of U+2500 characters.
            if (Type.GetType("Mono.Runtime") != null) Assert.Matches("^\u2500+$", lines[4]);

            AssertColour(log.ForeColor, ColourOf(log, "earlier"));
            // Grayish is read back as 128,128,128.
            AssertColour(Color.FromArgb(128, 128, 128), ColourOf(log, "12:00:01"));
            Assert.True(selectionFont.Bold);
            // Half a point either way allows for font size rounding.
            Assert.InRange(selectionFont.SizeInPoints, bold.SizeInPoints - 0.5f, bold.SizeInPoints + 0.5f);
            AssertColour(Color.Black, ColourOf(log, "select {x}"));
            Assert.False(selectionFont.Bold);
            // RtfColor.Green is read back as 0,128,0.
            AssertColour(Color.FromArgb(0, 128, 0), ColourOf(log, "2 rows"));
            AssertColour(Color.Red, ColourOf(log, "no such table"));
        }
    }
}
