namespace TalvaRel.Windows.Forms
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Small search box that a DataGridView hosts over its lower right corner. It shows the column
    /// being searched and reports every change the user types, and it reports when the user is
    /// done (Enter, Escape or focus moving away).
    /// </summary>
    [System.ComponentModel.ToolboxItem(false)]
    [System.ComponentModel.DesignerCategory("TalvaRel")]
    public class QuickFind : Control
    {
        public delegate void SearchChangedEventHandler(string search);

        private System.Windows.Forms.Label labelColumn;
        private TextBox textBoxSearch;
        private bool isSettingSearch;

        public QuickFind()
        {
            this.labelColumn = new System.Windows.Forms.Label();
            this.textBoxSearch = new TextBox();

            this.labelColumn.AutoSize = false;
            this.labelColumn.TextAlign = ContentAlignment.MiddleLeft;
            this.labelColumn.Location = new Point(3, 3);
            this.labelColumn.Size = new Size(100, 20);

            this.textBoxSearch.Location = new Point(106, 3);
            this.textBoxSearch.Size = new Size(150, 20);
            this.textBoxSearch.TextChanged += this.textBoxSearch_TextChanged;
            this.textBoxSearch.KeyDown += this.textBoxSearch_KeyDown;
            this.textBoxSearch.Leave += this.textBoxSearch_Leave;

            this.Controls.Add(this.labelColumn);
            this.Controls.Add(this.textBoxSearch);
            this.BackColor = SystemColors.Info;
            this.ForeColor = SystemColors.InfoText;
            this.Size = new Size(260, 26);
            this.Visible = false;
        }

        /// <summary>
        /// Occurs when the user changes the search text. Setting Search from code does not raise it.
        /// </summary>
        public event SearchChangedEventHandler SearchChanged;

        /// <summary>
        /// Occurs when the user leaves the search box.
        /// </summary>
        public event EventHandler SearchLeave;

        /// <summary>
        /// Header text of the column being searched.
        /// </summary>
        [DefaultValue("")]
        public string Column
        {
            get
            {
                return this.labelColumn.Tag as string ?? string.Empty;
            }

            set
            {
                this.labelColumn.Tag = value;
                this.labelColumn.Text = string.Format("Find in {0}:", value);
            }
        }

        [DefaultValue("")]
        public string Search
        {
            get
            {
                return this.textBoxSearch.Text;
            }

            set
            {
                this.isSettingSearch = true;

                try
                {
                    this.textBoxSearch.Text = value;
                    this.textBoxSearch.SelectAll();
                }
                finally
                {
                    this.isSettingSearch = false;
                }
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            // The box is placed each time it is shown, since the grid may have been resized.
            if (this.Visible && this.Parent != null)
            {
                this.Location = new Point(
                    Math.Max(0, this.Parent.ClientSize.Width - this.Width - SystemInformation.VerticalScrollBarWidth - 2),
                    Math.Max(0, this.Parent.ClientSize.Height - this.Height - SystemInformation.HorizontalScrollBarHeight - 2));
                this.BringToFront();
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            this.textBoxSearch.Focus();
            this.textBoxSearch.SelectAll();
        }

        protected virtual void OnSearchChanged(string search)
        {
            SearchChangedEventHandler handler = this.SearchChanged;

            if (handler != null)
            {
                handler(search);
            }
        }

        protected virtual void OnSearchLeave(EventArgs e)
        {
            EventHandler handler = this.SearchLeave;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void textBoxSearch_TextChanged(object sender, EventArgs e)
        {
            if (!this.isSettingSearch)
            {
                this.OnSearchChanged(this.textBoxSearch.Text);
            }
        }

        private void textBoxSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
            {
                e.Handled = true;
                e.SuppressKeyPress = true;
                this.OnSearchLeave(EventArgs.Empty);
            }
        }

        private void textBoxSearch_Leave(object sender, EventArgs e)
        {
            if (this.Visible)
            {
                this.OnSearchLeave(EventArgs.Empty);
            }
        }
    }
}
