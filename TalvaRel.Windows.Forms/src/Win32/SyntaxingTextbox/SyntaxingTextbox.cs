#region Using Directives
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
#endregion

namespace TalvaRel.Windows.Forms.Win32.SyntaxingTextbox
{
    /// <summary>
    /// RichTextBox that colours its text by syntax descriptors as it is typed or set, offers an
    /// auto-complete list for the word before the caret and keeps its own undo steps (colouring
    /// doesn't count as an edit).
    /// </summary>
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(System.Windows.Forms.RichTextBox))]
    [DesignerCategory("TalvaRel")]
    public class SyntaxingTextbox : System.Windows.Forms.RichTextBox
    {
        #region Nested Types

        /// <summary>
        /// Raised before the auto-complete list is shown: the handler may add entries for the word
        /// before the caret (FilterString) to AutoCompleteList.
        /// </summary>
        public class AutoCompleteRequestEventArgs : EventArgs
        {
            private readonly string filterString;
            private readonly List<string> autoCompleteList;

            public AutoCompleteRequestEventArgs(string filterString, List<string> autoCompleteList)
            {
                this.filterString = filterString;
                this.autoCompleteList = autoCompleteList;
            }

            /// <summary>The word before the caret, e.g. "dbo.Orders.".</summary>
            public string FilterString { get { return this.filterString; } }

            /// <summary>The entries offered: the matching ones found so far, plus what handlers add.</summary>
            public List<string> AutoCompleteList { get { return this.autoCompleteList; } }
        }

        private struct UndoStep
        {
            public string Text;
            public int SelectionStart;
        }

        #endregion

        #region Win32

        private const int WM_SETREDRAW = 0x000B;
        private const int WM_USER = 0x0400;
        private const int EM_GETSCROLLPOS = WM_USER + 221;
        private const int EM_SETSCROLLPOS = WM_USER + 222;

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref Point lParam);

        // Redraw locking and scroll positions go through user32 on Windows only; under Mono the text
        // is coloured with the managed selection calls alone.
        private static readonly bool nativeWindows = Environment.OSVersion.Platform == PlatformID.Win32NT && Type.GetType("Mono.Runtime") == null;

        #endregion

        #region Fields

        private readonly List<SyntaxDescriptor> syntaxDescriptors = new List<SyntaxDescriptor>();
        private readonly List<char> seperators = new List<char>();
        private readonly List<string> autoCompleteList = new List<string>();
        private readonly List<UndoStep> undoSteps = new List<UndoStep>();
        private readonly ListBox autoCompleteListBox;
        private int maxUndoRedoSteps = 99;
        private int autoCompleteStart;
        private bool autoCompletePending;
        private bool colouring;
        private bool undoing;
        private bool colourPosted;
        private string lastText = string.Empty;
        private string colouredText;
        private int[] colouredSyntax;

        #endregion

        #region Events

        /// <summary>
        /// Raised before the auto-complete list is shown, to add entries for the word before the caret.
        /// </summary>
        public event EventHandler<AutoCompleteRequestEventArgs> AutoCompleteRequest;

        #endregion

        #region Constructor

        public SyntaxingTextbox()
        {
            this.autoCompleteListBox = new ListBox();
            this.autoCompleteListBox.Visible = false;
            this.autoCompleteListBox.TabStop = false;
            this.autoCompleteListBox.IntegralHeight = false;
            this.autoCompleteListBox.Size = new Size(220, 120);
            this.autoCompleteListBox.Cursor = Cursors.Default;
            this.autoCompleteListBox.Click += new EventHandler(this.autoCompleteListBox_Click);
            this.Controls.Add(this.autoCompleteListBox);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The descriptors the text is coloured by, in the order they were added. Where two open/close
        /// or regular expression descriptors start at the same place, the first one added wins.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<SyntaxDescriptor> SyntaxDescriptors
        {
            get { return this.syntaxDescriptors; }
        }

        /// <summary>
        /// The characters that end a word (token), besides the start and end of the text.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<char> Seperators
        {
            get { return this.seperators; }
        }

        /// <summary>
        /// Words offered by the auto-complete list (besides descriptor tokens marked for it).
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<string> AutoCompleteList
        {
            get { return this.autoCompleteList; }
        }

        /// <summary>
        /// The most edits kept for Undo; older ones are dropped.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(99)]
        public int MaxUndoRedoSteps
        {
            get { return this.maxUndoRedoSteps; }
            set
            {
                this.maxUndoRedoSteps = Math.Max(0, value);
                TrimUndoSteps();
            }
        }

        /// <summary>
        /// Setting the text replaces all of it (with the box's format): it is coloured in full.
        /// </summary>
        public override string Text
        {
            get { return base.Text; }
            set
            {
                this.colouredText = null;
                this.colouredSyntax = null;
                base.Text = value;
            }
        }

        /// <summary>
        /// Whether an edit can be undone.
        /// </summary>
        [Browsable(false)]
        public new bool CanUndo
        {
            get { return this.undoSteps.Count > 0; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds a word, open-token (to the end of the line) or regular expression descriptor. For a
        /// word the type is not used: the word alone is coloured.
        /// </summary>
        public void AddSyntaxDescriptor(SyntaxRecognition recognition, string token, SyntaxType type, Color color, Font font, bool useForAutoComplete)
        {
            AddSyntaxDescriptor(recognition, token, type, null, color, font, useForAutoComplete);
        }

        /// <summary>
        /// Adds a descriptor; closeToken ends a Block open/close descriptor.
        /// </summary>
        public void AddSyntaxDescriptor(SyntaxRecognition recognition, string token, SyntaxType type, string closeToken, Color color, Font font, bool useForAutoComplete)
        {
            this.syntaxDescriptors.Add(new SyntaxDescriptor(recognition, token, type, closeToken, color, font, useForAutoComplete));

            // Text already in the box is coloured again once, after the caller has added all of its
            // descriptors.
            if (this.TextLength > 0 && this.IsHandleCreated && !this.colourPosted)
            {
                this.colourPosted = true;
                this.BeginInvoke(new MethodInvoker(delegate { this.colourPosted = false; RecolourSyntax(); }));
            }
        }

        /// <summary>
        /// Undoes the last edit, putting the caret at the end of the restored part.
        /// </summary>
        public new void Undo()
        {
            if (this.undoSteps.Count == 0) return;

            UndoStep step = this.undoSteps[this.undoSteps.Count - 1];
            this.undoSteps.RemoveAt(this.undoSteps.Count - 1);

            this.undoing = true;
            try
            {
                this.Text = step.Text;
                this.lastText = this.Text;
            }
            finally
            {
                this.undoing = false;
            }
            this.SelectionStart = Math.Min(step.SelectionStart, this.TextLength);
            this.SelectionLength = 0;
        }

        private void TrimUndoSteps()
        {
            if (this.undoSteps.Count > this.maxUndoRedoSteps)
                this.undoSteps.RemoveRange(0, this.undoSteps.Count - this.maxUndoRedoSteps);
        }

        /// <summary>
        /// Keeps the text before this edit as an undo step. The caret goes back to where the edit
        /// ended in the old text: after the common start and before the common end.
        /// </summary>
        private void RecordUndoStep()
        {
            string text = this.Text;
            if (text == this.lastText) return;

            if (this.maxUndoRedoSteps > 0)
            {
                int prefix = 0;
                int max = Math.Min(text.Length, this.lastText.Length);
                while (prefix < max && text[prefix] == this.lastText[prefix]) prefix++;
                int suffix = 0;
                while (suffix < max - prefix && text[text.Length - 1 - suffix] == this.lastText[this.lastText.Length - 1 - suffix]) suffix++;

                UndoStep step;
                step.Text = this.lastText;
                step.SelectionStart = this.lastText.Length - suffix;
                this.undoSteps.Add(step);
                TrimUndoSteps();
            }
            this.lastText = text;
        }

        /// <summary>
        /// Colours all of the text again (after the descriptors, font or colour changed).
        /// </summary>
        private void RecolourSyntax()
        {
            this.colouredText = null;
            this.colouredSyntax = null;
            ColourSyntax();
        }

        /// <summary>
        /// Finds the syntax of the whole text: first open/close and regular expression descriptors,
        /// from the start, each found piece skipping what it covers (a keyword in a comment stays a
        /// comment); then the words between those pieces. Only characters whose syntax changed
        /// since the last colouring are coloured again.
        /// </summary>
        private void ColourSyntax()
        {
            if (this.colouring || this.IsDisposed || !this.IsHandleCreated) return;

            string text = this.Text;

            // The descriptor (index) of each character; -1 for none.
            int[] syntax = new int[text.Length];
            for (int i = 0; i < syntax.Length; i++) syntax[i] = -1;

            Dictionary<string, int> words = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            List<int> pieces = new List<int>();
            for (int i = 0; i < this.syntaxDescriptors.Count; i++)
            {
                SyntaxDescriptor descriptor = this.syntaxDescriptors[i];
                if (string.IsNullOrEmpty(descriptor.Token)) continue;
                if (descriptor.Recognition == SyntaxRecognition.RecognizeTokenIgnoreCase)
                {
                    if (!words.ContainsKey(descriptor.Token)) words.Add(descriptor.Token, i);
                }
                else pieces.Add(i);
            }

            // The next match of each piece descriptor, found again only once the scan has passed it.
            int[] starts = new int[pieces.Count];
            int[] ends = new int[pieces.Count];
            for (int i = 0; i < pieces.Count; i++) starts[i] = -2;

            int position = 0;
            while (position <= text.Length)
            {
                int best = -1;
                for (int i = 0; i < pieces.Count; i++)
                {
                    if (starts[i] == -1) continue;
                    if (starts[i] < position) FindPiece(this.syntaxDescriptors[pieces[i]], text, position, out starts[i], out ends[i]);
                    if (starts[i] >= 0 && (best < 0 || starts[i] < starts[best])) best = i;
                }

                int gapEnd = best < 0 ? text.Length : starts[best];
                FindWords(words, text, position, gapEnd, syntax);
                if (best < 0) break;

                for (int i = starts[best]; i < ends[best]; i++) syntax[i] = pieces[best];
                position = Math.Max(ends[best], starts[best] + 1);
            }

            ApplyColours(text, syntax);
        }

        /// <summary>
        /// The first match of a piece descriptor at or after position; start is -1 when there is none.
        /// </summary>
        private static void FindPiece(SyntaxDescriptor descriptor, string text, int position, out int start, out int end)
        {
            end = -1;
            if (position >= text.Length)
            {
                start = -1;
                return;
            }

            if (descriptor.Recognition == SyntaxRecognition.RecognizeRegularExpression)
            {
                Match match = descriptor.Regex.Match(text, position);
                start = match.Success ? match.Index : -1;
                if (start >= 0) end = match.Index + match.Length;
            }
            else
            {
                start = text.IndexOf(descriptor.Token, position, StringComparison.OrdinalIgnoreCase);
                if (start >= 0) end = start + descriptor.Token.Length;
            }
            if (start < 0) return;

            if (descriptor.Type == SyntaxType.ToEOL)
            {
                end = text.IndexOf('\n', start);
                if (end < 0) end = text.Length;
            }
            else if (descriptor.Recognition == SyntaxRecognition.RecognizeOpenCloseToken && !string.IsNullOrEmpty(descriptor.CloseToken))
            {
                // An open block without its close token reaches to the end of the text.
                int close = text.IndexOf(descriptor.CloseToken, end, StringComparison.OrdinalIgnoreCase);
                end = close < 0 ? text.Length : close + descriptor.CloseToken.Length;
            }
        }

        /// <summary>
        /// Marks the words between start and end that have a word descriptor.
        /// </summary>
        private void FindWords(Dictionary<string, int> words, string text, int start, int end, int[] syntax)
        {
            if (words.Count == 0) return;

            int wordStart = start;
            for (int i = start; i <= end; i++)
            {
                if (i < end && !this.seperators.Contains(text[i])) continue;

                int descriptor;
                if (i > wordStart && words.TryGetValue(text.Substring(wordStart, i - wordStart), out descriptor))
                {
                    for (int j = wordStart; j < i; j++) syntax[j] = descriptor;
                }
                wordStart = i + 1;
            }
        }

        /// <summary>
        /// Colours the characters whose syntax changed since the last colouring, keeping the
        /// selection (and on Windows the scroll position, with redrawing held back). Text that is
        /// new since then (typed, pasted or set) is first reset to the box's colour and font. Many
        /// changes are written at once as RTF: each selection format is slow under Mono.
        /// </summary>
        private void ApplyColours(string text, int[] syntax)
        {
            // The unchanged start and end of the text since the last colouring; the part between them
            // is new.
            int prefix = 0;
            int suffix = 0;
            int oldLength = this.colouredText == null ? 0 : this.colouredText.Length;
            if (this.colouredText != null)
            {
                int max = Math.Min(text.Length, oldLength);
                while (prefix < max && text[prefix] == this.colouredText[prefix]) prefix++;
                while (suffix < max - prefix && text[text.Length - 1 - suffix] == this.colouredText[oldLength - 1 - suffix]) suffix++;
            }
            int newEnd = text.Length - suffix;

            // Ranges to format: start, length, descriptor (-1: the box's colour and font), font too.
            // Selections are kept to one line: Mono's selection formats reach one character too far
            // for each line break inside the selection (harmless at the end of the text).
            List<int[]> formats = new List<int[]>();
            if (newEnd == text.Length)
                formats.Add(new int[] { prefix, text.Length - prefix, -1, 1 });
            else
            {
                for (int start = prefix; start < newEnd; )
                {
                    int lineEnd = text.IndexOf('\n', start, newEnd - start);
                    if (lineEnd < 0) lineEnd = newEnd;
                    formats.Add(new int[] { start, lineEnd - start, -1, 1 });
                    start = lineEnd + 1;
                }
            }

            // Under Mono, text typed at the end of a line goes into the format before the last
            // character's, which then takes that colour: the character before new text is coloured again.
            if (!nativeWindows && prefix > 0) this.colouredSyntax[prefix - 1] = -2;

            int i = 0;
            while (i < text.Length)
            {
                int old = i < prefix ? this.colouredSyntax[i] : (i >= newEnd ? this.colouredSyntax[i - text.Length + oldLength] : -1);
                if (text[i] == '\n' || syntax[i] == old)
                {
                    i++;
                    continue;
                }

                int start = i;
                bool font = HasFont(old) || HasFont(syntax[i]);
                for (i++; i < text.Length && text[i] != '\n' && syntax[i] == syntax[start]; i++)
                {
                    old = i < prefix ? this.colouredSyntax[i] : (i >= newEnd ? this.colouredSyntax[i - text.Length + oldLength] : -1);
                    if (old == syntax[i]) break;
                    font |= HasFont(old);
                }
                formats.Add(new int[] { start, i - start, syntax[start], font ? 1 : 0 });
            }

            this.colouring = true;
            int selectionStart = this.SelectionStart;
            int selectionLength = this.SelectionLength;
            Point scrollPosition = Point.Empty;
            bool locked = nativeWindows;

            try
            {
                if (locked)
                {
                    SendMessage(this.Handle, EM_GETSCROLLPOS, IntPtr.Zero, ref scrollPosition);
                    SendMessage(this.Handle, WM_SETREDRAW, IntPtr.Zero, IntPtr.Zero);
                }

                if (formats.Count > 100)
                {
                    // The whole text in its colours; then the box's font (RTF sizes are in half
                    // points) and the descriptors' fonts.
                    this.Rtf = GetRtf(text, syntax);
                    formats.Clear();
                    formats.Add(new int[] { 0, text.Length, -2, 1 });
                    for (i = 0; i < text.Length; i++)
                    {
                        if (text[i] == '\n' || !HasFont(syntax[i])) continue;
                        int start = i;
                        while (i < text.Length && text[i] != '\n' && syntax[i] == syntax[start]) i++;
                        formats.Add(new int[] { start, i - start, syntax[start], 1 });
                    }
                }

                foreach (int[] format in formats)
                {
                    if (format[1] <= 0) continue;
                    SyntaxDescriptor descriptor = format[2] >= 0 ? this.syntaxDescriptors[format[2]] : null;
                    this.Select(format[0], format[1]);
                    if (format[2] != -2) this.SelectionColor = descriptor != null ? descriptor.Color : this.ForeColor;
                    if (format[3] != 0) this.SelectionFont = descriptor != null && descriptor.Font != null ? descriptor.Font : this.Font;
                }

                this.colouredText = text;
                this.colouredSyntax = syntax;
                this.Select(selectionStart, selectionLength);
            }
            finally
            {
                if (locked)
                {
                    SendMessage(this.Handle, EM_SETSCROLLPOS, IntPtr.Zero, ref scrollPosition);
                    SendMessage(this.Handle, WM_SETREDRAW, new IntPtr(1), IntPtr.Zero);
                    this.Invalidate();
                }
                this.colouring = false;
            }
        }

        private bool HasFont(int descriptor)
        {
            return descriptor >= 0 && descriptor < this.syntaxDescriptors.Count && this.syntaxDescriptors[descriptor].Font != null;
        }

        /// <summary>
        /// The text as RTF, each character in its descriptor's colour (the box's for -1).
        /// </summary>
        private string GetRtf(string text, int[] syntax)
        {
            StringBuilder rtf = new StringBuilder(text.Length * 2);
            // Each colour is in the table once (Mono's reader merges equal entries); entry 1 is the
            // box's colour.
            List<int> colours = new List<int>();
            colours.Add(this.ForeColor.ToArgb());
            int[] entries = new int[this.syntaxDescriptors.Count];
            for (int i = 0; i < entries.Length; i++)
            {
                entries[i] = colours.IndexOf(this.syntaxDescriptors[i].Color.ToArgb());
                if (entries[i] < 0)
                {
                    entries[i] = colours.Count;
                    colours.Add(this.syntaxDescriptors[i].Color.ToArgb());
                }
            }

            rtf.Append(@"{\rtf1\ansi\deff0{\fonttbl{\f0\fnil ").Append(this.Font.Name).Append(@";}}{\colortbl ;");
            foreach (int colour in colours)
            {
                Color color = Color.FromArgb(colour);
                rtf.Append(@"\red").Append(color.R).Append(@"\green").Append(color.G).Append(@"\blue").Append(color.B).Append(';');
            }
            rtf.Append(@"}\f0\fs").Append((int)Math.Round(this.Font.SizeInPoints * 2)).Append(@"\cf1 ");

            int entry = 0;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (c != '\n' && (syntax[i] < 0 ? 0 : entries[syntax[i]]) != entry)
                {
                    entry = syntax[i] < 0 ? 0 : entries[syntax[i]];
                    rtf.Append(@"\cf").Append(entry + 1).Append(' ');
                }
                switch (c)
                {
                    case '\\': rtf.Append(@"\\"); break;
                    case '{': rtf.Append(@"\{"); break;
                    case '}': rtf.Append(@"\}"); break;
                    case '\t': rtf.Append(@"\tab "); break;
                    case '\n': rtf.Append(@"\par "); break;
                    default:
                        if (c > 255) rtf.Append(@"\u").Append((short)c).Append('?');
                        else if (c > 127) rtf.Append(@"\'").Append(((int)c).ToString("x2"));
                        else rtf.Append(c);
                        break;
                }
            }
            return rtf.Append('}').ToString();
        }

        /// <summary>
        /// Shows the auto-complete list for the word before the caret: matching AutoCompleteList
        /// entries and descriptor tokens marked for it, plus what AutoCompleteRequest handlers add.
        /// Hidden when the word is empty or nothing but the word itself matches.
        /// </summary>
        private void ShowAutoComplete()
        {
            string text = this.Text;
            int caret = Math.Min(this.SelectionStart, text.Length);
            int start = caret;
            while (start > 0 && !this.seperators.Contains(text[start - 1])) start--;

            string filter = text.Substring(start, caret - start);
            if (filter.Length == 0)
            {
                HideAutoComplete();
                return;
            }

            List<string> entries = new List<string>();
            foreach (string entry in this.autoCompleteList)
            {
                if (entry.StartsWith(filter, StringComparison.OrdinalIgnoreCase)) entries.Add(entry);
            }
            foreach (SyntaxDescriptor descriptor in this.syntaxDescriptors)
            {
                if (descriptor.UseForAutoComplete && !string.IsNullOrEmpty(descriptor.Token) && descriptor.Token.StartsWith(filter, StringComparison.OrdinalIgnoreCase))
                    entries.Add(descriptor.Token);
            }

            AutoCompleteRequestEventArgs e = new AutoCompleteRequestEventArgs(filter, entries);
            if (this.AutoCompleteRequest != null) this.AutoCompleteRequest(this, e);

            List<string> items = new List<string>();
            foreach (string entry in e.AutoCompleteList)
            {
                if (!string.IsNullOrEmpty(entry) && !items.Contains(entry)) items.Add(entry);
            }
            items.Sort(StringComparer.OrdinalIgnoreCase);

            if (items.Count == 0 || (items.Count == 1 && items[0] == filter))
            {
                HideAutoComplete();
                return;
            }

            this.autoCompleteStart = start;
            this.autoCompleteListBox.BeginUpdate();
            this.autoCompleteListBox.Items.Clear();
            this.autoCompleteListBox.Items.AddRange(items.ToArray());
            this.autoCompleteListBox.SelectedIndex = 0;
            this.autoCompleteListBox.EndUpdate();

            // Below the word's line, or above it where there is no room below.
            Point location = this.GetPositionFromCharIndex(start);
            int lineHeight = this.Font.Height;
            location.Y += lineHeight + 2;
            if (location.Y + this.autoCompleteListBox.Height > this.ClientSize.Height && location.Y - lineHeight - 2 - this.autoCompleteListBox.Height >= 0)
                location.Y -= lineHeight + 2 + this.autoCompleteListBox.Height;
            location.X = Math.Max(0, Math.Min(location.X, this.ClientSize.Width - this.autoCompleteListBox.Width));
            this.autoCompleteListBox.Font = this.Font;
            this.autoCompleteListBox.Location = location;
            this.autoCompleteListBox.Visible = true;
            this.autoCompleteListBox.BringToFront();
        }

        private void HideAutoComplete()
        {
            this.autoCompletePending = false;
            this.autoCompleteListBox.Visible = false;
        }

        /// <summary>
        /// Replaces the word before the caret with the selected entry.
        /// </summary>
        private void CommitAutoComplete()
        {
            string entry = this.autoCompleteListBox.SelectedItem as string;
            HideAutoComplete();
            if (entry == null) return;

            int caret = Math.Max(this.SelectionStart, this.autoCompleteStart);
            this.Select(this.autoCompleteStart, caret - this.autoCompleteStart);
            this.SelectedText = entry;
            this.Focus();
        }

        private void autoCompleteListBox_Click(object sender, EventArgs e)
        {
            CommitAutoComplete();
        }

        #endregion

        #region Overrides

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            RecolourSyntax();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            RecolourSyntax();
        }

        protected override void OnForeColorChanged(EventArgs e)
        {
            base.OnForeColorChanged(e);
            RecolourSyntax();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            // Colouring only changes formats; it is no edit.
            if (this.colouring) return;

            if (!this.undoing) RecordUndoStep();
            ColourSyntax();
            base.OnTextChanged(e);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (e.Handled) return;

            // A typed word character (or a backspace in a shown list) updates the list once the key
            // is up and the text changed; a separator or other control character closes it.
            if (e.KeyChar == '\b')
                this.autoCompletePending = this.autoCompleteListBox.Visible;
            else if (char.IsControl(e.KeyChar) || this.seperators.Contains(e.KeyChar))
                HideAutoComplete();
            else
                this.autoCompletePending = true;
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (this.autoCompletePending)
            {
                this.autoCompletePending = false;
                ShowAutoComplete();
            }
            base.OnKeyUp(e);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (this.autoCompleteListBox.Visible)
            {
                switch (keyData)
                {
                    case Keys.Up:
                        if (this.autoCompleteListBox.SelectedIndex > 0) this.autoCompleteListBox.SelectedIndex--;
                        return true;
                    case Keys.Down:
                        if (this.autoCompleteListBox.SelectedIndex < this.autoCompleteListBox.Items.Count - 1) this.autoCompleteListBox.SelectedIndex++;
                        return true;
                    case Keys.Enter:
                    case Keys.Tab:
                        CommitAutoComplete();
                        return true;
                    case Keys.Escape:
                        HideAutoComplete();
                        return true;
                }
            }

            // Under Mono the caret can lag behind the formats after arrow keys, and a line split there
            // breaks the box's layout; the caret is placed again first.
            if (keyData == Keys.Enter && !nativeWindows && this.SelectionLength == 0)
                this.Select(this.SelectionStart, 0);

            // The rich edit control's own undo would also undo the colouring.
            if (keyData == (Keys.Control | Keys.Z))
            {
                Undo();
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            HideAutoComplete();
            base.OnMouseDown(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            HideAutoComplete();
            base.OnLeave(e);
        }

        #endregion
    }
}
