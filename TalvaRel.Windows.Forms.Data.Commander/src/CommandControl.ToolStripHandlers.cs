/*
 * Turns the database object the user picks in the command control's object tree and toolbars into
 * text for the command editor. A tree drag builds a string from the node kind and the mouse button
 * and hands it to DoDragDrop. Menu items and toolbar buttons pass their object's text to
 * InsertCommandText, and toolbar label clicks copy it to the clipboard. Each step that queries the
 * server for parameters, help text or lists runs on a clone of iDatabase inside a using block, so
 * the clone is disposed when the step ends. The database, table and column combo boxes form a
 * chain: a pick or a refresh at one level resets or rebuilds the levels below it.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Xml.Serialization;
using TalvaRel.Data;
using TalvaRel.Data.Provider;
using TalvaRel.Windows.Forms.Win32;
using TalvaRel.Windows.Forms.Win32.SyntaxingTextbox;

namespace TalvaRel.Windows.Forms.Data.Commander
{
    public partial class CommandControl : UserControl
    {
        /// <summary>
        /// Handles the 
        ///     <see cref="T:System.Windows.Forms.TreeView.ItemDrag">ItemDrag</see>
        /// event.
        /// </summary>
        /// <param name="sender"><em>Sender object.</em></param>
        /// <param name="e"><em>Event arguments.</em></param>
        private void tvDbObjects_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // The drag always starts from the tree's selected node, not from e.Item. With nothing
            // selected, no drag begins.
            if (this.tvDbObjects.SelectedNode == null)
                return;

            TreeNode selectedNode = this.tvDbObjects.SelectedNode;

            // Dispatch goes first by the runtime type of the node's Tag, in the order below, and
            // only then by the node Name for group nodes. The first matching branch wins. A button
            // that has no branch for that kind starts no drag.
            if (selectedNode.Tag is TalvaRel.Data.iDatabase.View)
            {
                TalvaRel.Data.iDatabase.View view = (TalvaRel.Data.iDatabase.View)selectedNode.Tag;
                if (e.Button == MouseButtons.Left)
                {
                    // A left drag of a view into an empty editor drops a whole statement; if the
                    // view's ToString() gives dbo.v, the text is "select * from dbo.v;". A
                    // non-empty editor gets only the view's text, so it can be placed inside a
                    // query already being written.
                    if (string.IsNullOrEmpty(this.txtCommand.Text))
                        this.tvDbObjects.DoDragDrop("select * from " + view.ToString() + ";", DragDropEffects.Copy | DragDropEffects.Move);
                    else
                        this.tvDbObjects.DoDragDrop(view.ToString(), DragDropEffects.Copy | DragDropEffects.Move);
                    return;
                }
                else if (e.Button == MouseButtons.Right && (this.iDatabase is TalvaRel.Data.Provider.SqlDatabase || this.iDatabase is TalvaRel.Data.Provider.OleDatabase))
                {
                    // The help text is read over a clone of iDatabase, which the using block
                    // disposes once the drag has finished.
                    using (iDatabase newConnection = (iDatabase)this.iDatabase.Clone())
                    {
                        // This starts as null. If the provider call also returns null, the check
                        // below starts no drag.
                        TalvaRel.Data.iDatabase.View.HelpText viewHelpText = default(TalvaRel.Data.iDatabase.View.HelpText);
                        if (newConnection is TalvaRel.Data.Provider.SqlDatabase)
                            viewHelpText = ((TalvaRel.Data.iDatabase)((TalvaRel.Data.Provider.SqlDatabase)newConnection)).GetViewHelpText(view.Schema, view.Name);
                        else if (newConnection is TalvaRel.Data.Provider.OleDatabase)
                            viewHelpText = ((TalvaRel.Data.iDatabase)((TalvaRel.Data.Provider.OleDatabase)newConnection)).GetViewHelpText(view.Schema, view.Name);

                        if (viewHelpText != null)
                            this.tvDbObjects.DoDragDrop(viewHelpText.ToAlterCommandText(), DragDropEffects.Copy | DragDropEffects.Move);
                    }
                }
            }
            else if (selectedNode.Tag is TalvaRel.Data.iDatabase.Table)
            {
                TalvaRel.Data.iDatabase.Table data = (TalvaRel.Data.iDatabase.Table)selectedNode.Tag;
                if (e.Button == MouseButtons.Left)
                {
                    if (string.IsNullOrEmpty(this.txtCommand.Text))
                        this.tvDbObjects.DoDragDrop("select * from " + data.ToString() + ";", DragDropEffects.Copy | DragDropEffects.Move);
                    else
                        this.tvDbObjects.DoDragDrop(data.ToString(), DragDropEffects.Copy | DragDropEffects.Move);
                    return;
                }
                else if (e.Button == MouseButtons.Right && this.iDatabase is TalvaRel.Data.Provider.SqlDatabase)
                {
                    using (iDatabase newConnection = (iDatabase)this.iDatabase.Clone())
                    {
                        // The clone is cast to SqlDatabase and then to the iDatabase interface so
                        // that GetTableHelpText can be called. Its ToAlterCommandText output is
                        // the dragged text.
                        TalvaRel.Data.iDatabase.Table.HelpText tableHelpText = ((TalvaRel.Data.iDatabase)((TalvaRel.Data.Provider.SqlDatabase)newConnection)).GetTableHelpText(data.Schema, data.Name);
                        this.tvDbObjects.DoDragDrop(tableHelpText.ToAlterCommandText(), DragDropEffects.Copy | DragDropEffects.Move);
                    }
                }
            }
            else if (selectedNode.Tag is TalvaRel.Data.iDatabase.Function)
            {
                TalvaRel.Data.iDatabase.Function data = (TalvaRel.Data.iDatabase.Function)selectedNode.Tag;
                if (e.Button == MouseButtons.Left)
                {
                    // Only SqlDatabase gets a call template built from the function's parameters.
                    // Other providers drop the bare function text.
                    if (this.iDatabase is TalvaRel.Data.Provider.SqlDatabase)
                    {
                        string strCommand = string.Empty;
                        using (TalvaRel.Data.Provider.SqlDatabase newConnection = (TalvaRel.Data.Provider.SqlDatabase)this.iDatabase.Clone())
                        {
                            // The parameters are fetched afresh on every drag, so each left drag
                            // of a function costs one query over a new clone.
                            TalvaRel.Data.iDatabase.Function.ParameterCollection parameters = ((TalvaRel.Data.iDatabase)newConnection).GetFunctionParameters(data.Schema, data.Name);
                            // A function with no parameters drops only its own text, with no
                            // parentheses; dbo.f stays "dbo.f".
                            if (parameters.Count == 0)
                            {
                                strCommand = data.ToString();
                            }
                            else
                            {
                                // The first parameter decides the shape of the template. If it is
                                // the result, the call is written as an assignment, and the
                                // later parameters are joined with ", " and closed with ")". For
                                // example, a return value followed by @a and @b in function dbo.f
                                // gives "set @result = dbo.f(@a, @b)".
                                for (int j = 0; j < parameters.Count; j++)
                                {
                                    if (j == 0 && parameters[j].IsResult)
                                    {
                                        strCommand += "set @result = " + data.ToString() + "(";
                                    }
                                    else if (j == 0)
                                    {
                                        // When the first parameter is not the result, it opens the
                                        // argument list itself. For example, @x and @y give
                                        // "dbo.f(@x, @y)", and a single @x gives "dbo.f(@x)".
                                        strCommand += data.ToString() + "(" + parameters[j].Name + (j < parameters.Count - 1 ? ", " : ")");
                                    }
                                    else
                                    {
                                        strCommand += parameters[j].Name + (j < parameters.Count - 1 ? ", " : ")");
                                    }
                                }
                            }

                            this.tvDbObjects.DoDragDrop(strCommand, DragDropEffects.Copy | DragDropEffects.Move);
                        }
                    }
                    else
                    {
                        this.tvDbObjects.DoDragDrop(data.ToString(), DragDropEffects.Copy | DragDropEffects.Move);
                        return;
                    }
                }
                else if (e.Button == MouseButtons.Right && this.iDatabase is TalvaRel.Data.Provider.SqlDatabase)
                {
                    using (iDatabase newConnection = (iDatabase)this.iDatabase.Clone())
                    {
                        TalvaRel.Data.iDatabase.Function.HelpText functionHelpText = ((TalvaRel.Data.iDatabase)((TalvaRel.Data.Provider.SqlDatabase)newConnection)).GetFunctionHelpText(data.Schema, data.Name);
                        this.tvDbObjects.DoDragDrop(functionHelpText.ToAlterCommandText(), DragDropEffects.Copy | DragDropEffects.Move);
                    }
                }
            }
            else if (selectedNode.Tag is TalvaRel.Data.iDatabase.Procedure)
            {
                TalvaRel.Data.iDatabase.Procedure data = (TalvaRel.Data.iDatabase.Procedure)selectedNode.Tag;
                if (e.Button == MouseButtons.Left)
                {
                    if (this.iDatabase is TalvaRel.Data.Provider.SqlDatabase)
                    {
                        // The template starts with "exec", the procedure text and a space. With no
                        // parameters the loop adds nothing, which leaves "exec dbo.p " with its
                        // trailing space.
                        string strCommand = "exec " + data.ToString() + " ";
                        using (TalvaRel.Data.Provider.SqlDatabase newConnection = (TalvaRel.Data.Provider.SqlDatabase)this.iDatabase.Clone())
                        {
                            TalvaRel.Data.iDatabase.Procedure.ParameterCollection parameters = ((TalvaRel.Data.iDatabase)newConnection).GetProcedureParameters(data.Schema, data.Name);
                            for (int j = 0; j < parameters.Count; j++)
                            {
                                // Parameters whose mode is not Input are marked " output". For
                                // example, @a (Input) and @b (another mode) give "exec dbo.p @a, @b
                                // output".
                                strCommand += parameters[j].Name + (parameters[j].Mode == TalvaRel.Data.iDatabase.Procedure.Parameter.Modes.Input ? "" : " output") + (j < parameters.Count - 1 ? ", " : "");
                            }

                            this.tvDbObjects.DoDragDrop(strCommand, DragDropEffects.Copy | DragDropEffects.Move);
                        }
                    }
                    else if (this.iDatabase is TalvaRel.Data.Provider.OleDatabase)
                    {
                        // OleDatabase builds the same template as SqlDatabase. Only the cast of
                        // the clone differs.
                        string strCommand = "exec " + data.ToString() + " ";
                        using (TalvaRel.Data.Provider.OleDatabase newConnection = (TalvaRel.Data.Provider.OleDatabase)this.iDatabase.Clone())
                        {
                            TalvaRel.Data.iDatabase.Procedure.ParameterCollection parameters = ((TalvaRel.Data.iDatabase)newConnection).GetProcedureParameters(data.Schema, data.Name);
                            for (int j = 0; j < parameters.Count; j++)
                            {
                                strCommand += parameters[j].Name + (parameters[j].Mode == TalvaRel.Data.iDatabase.Procedure.Parameter.Modes.Input ? "" : " output") + (j < parameters.Count - 1 ? ", " : "");
                            }

                            this.tvDbObjects.DoDragDrop(strCommand, DragDropEffects.Copy | DragDropEffects.Move);
                        }
                    }
                    else
                    {
                        // Providers other than SqlDatabase and OleDatabase drop just the procedure
                        // text, with no parameter list.
                        this.tvDbObjects.DoDragDrop(data.ToString(), DragDropEffects.Copy | DragDropEffects.Move);
                        return;
                    }
                }
                else if (e.Button == MouseButtons.Right && (this.iDatabase is TalvaRel.Data.Provider.SqlDatabase || this.iDatabase is TalvaRel.Data.Provider.OleDatabase))
                {
                    // A right drag drops the procedure's ALTER text, read over a disposable clone.
                    // A null help text from either provider means no drag.
                    using (iDatabase newConnection = (iDatabase)this.iDatabase.Clone())
                    {
                        TalvaRel.Data.iDatabase.Procedure.HelpText procedureHelpText = default(TalvaRel.Data.iDatabase.Procedure.HelpText);
                        if (newConnection is TalvaRel.Data.Provider.SqlDatabase)
                            procedureHelpText = ((TalvaRel.Data.iDatabase)((TalvaRel.Data.Provider.SqlDatabase)newConnection)).GetProcedureHelpText(data.Schema, data.Name);
                        else if (newConnection is TalvaRel.Data.Provider.OleDatabase)
                            procedureHelpText = ((TalvaRel.Data.iDatabase)((TalvaRel.Data.Provider.OleDatabase)newConnection)).GetProcedureHelpText(data.Schema, data.Name);

                        if (procedureHelpText != null)
                            this.tvDbObjects.DoDragDrop(procedureHelpText.ToAlterCommandText(), DragDropEffects.Copy | DragDropEffects.Move);
                    }
                }
            }
            else if (selectedNode.Tag is TalvaRel.Data.iDatabase.HelpText)
            {
                // A node that already holds help text needs no query: a left drag drops its ALTER
                // text directly, and a right drag does nothing.
                TalvaRel.Data.iDatabase.HelpText data = (TalvaRel.Data.iDatabase.HelpText)selectedNode.Tag;
                if (e.Button == MouseButtons.Left)
                {
                    this.tvDbObjects.DoDragDrop(data.ToAlterCommandText(), DragDropEffects.Copy | DragDropEffects.Move);
                    return;
                }
            }
            else if (selectedNode.Tag is TalvaRel.Data.iDatabase.Table.Column)
            {
                // A left drag of a column drops its name quoted through GetQuotedName. A right
                // drag drops the column's full ToString() text instead.
                TalvaRel.Data.iDatabase.Table.Column data = (TalvaRel.Data.iDatabase.Table.Column)selectedNode.Tag;
                if (e.Button == MouseButtons.Left)
                {
                    this.tvDbObjects.DoDragDrop(TalvaRel.Data.iDatabase.Table.Column.GetQuotedName(data.Name), DragDropEffects.Copy | DragDropEffects.Move);
                    return;
                }
                else if (e.Button == MouseButtons.Right)
                {
                    this.tvDbObjects.DoDragDrop(data.ToString(), DragDropEffects.Copy | DragDropEffects.Move);
                    return;
                }
            }
            else if (selectedNode.Tag is TalvaRel.Data.iDatabase.Table.PrimaryKey)
            {
                // For a primary key, a left drag drops the key name and a right drag drops its
                // ToString() text.
                TalvaRel.Data.iDatabase.Table.PrimaryKey data = (TalvaRel.Data.iDatabase.Table.PrimaryKey)selectedNode.Tag;
                if (e.Button == MouseButtons.Left)
                {
                    this.tvDbObjects.DoDragDrop(data.Name, DragDropEffects.Copy | DragDropEffects.Move);
                    return;
                }
                else if (e.Button == MouseButtons.Right)
                {
                    this.tvDbObjects.DoDragDrop(data.ToString(), DragDropEffects.Copy | DragDropEffects.Move);
                    return;
                }
            }
            else if (selectedNode.Tag is TalvaRel.Data.iDatabase.Table.ForeignKey)
            {
                // For a foreign key, a left drag drops ToRelationExpression() and a right drag
                // drops ToJoinExpression(), giving two different ways to use the key in a query.
                TalvaRel.Data.iDatabase.Table.ForeignKey data = (TalvaRel.Data.iDatabase.Table.ForeignKey)selectedNode.Tag;
                if (e.Button == MouseButtons.Left)
                {
                    this.tvDbObjects.DoDragDrop(data.ToRelationExpression(), DragDropEffects.Copy | DragDropEffects.Move);
                    return;
                }
                else if (e.Button == MouseButtons.Right)
                {
                    this.tvDbObjects.DoDragDrop(data.ToJoinExpression(), DragDropEffects.Copy | DragDropEffects.Move);
                    return;
                }
            }
            else if (selectedNode.Tag is TalvaRel.Data.iDatabase.Table.Index)
            {
                // Indexes follow the same pattern as primary keys: Name on the left button,
                // ToString() on the right.
                TalvaRel.Data.iDatabase.Table.Index data = (TalvaRel.Data.iDatabase.Table.Index)selectedNode.Tag;
                if (e.Button == MouseButtons.Left)
                {
                    this.tvDbObjects.DoDragDrop(data.Name, DragDropEffects.Copy | DragDropEffects.Move);
                    return;
                }
                else if (e.Button == MouseButtons.Right)
                {
                    this.tvDbObjects.DoDragDrop(data.ToString(), DragDropEffects.Copy | DragDropEffects.Move);
                    return;
                }
            }
            else if (selectedNode.Tag is TalvaRel.Data.iDatabase.Function.Parameter)
            {
                // For a function parameter, the left button drops the bare name and the right
                // button its ToString() text.
                TalvaRel.Data.iDatabase.Function.Parameter data = (TalvaRel.Data.iDatabase.Function.Parameter)selectedNode.Tag;
                if (e.Button == MouseButtons.Left)
                {
                    this.tvDbObjects.DoDragDrop(data.Name, DragDropEffects.Copy | DragDropEffects.Move);
                    return;
                }
                else if (e.Button == MouseButtons.Right)
                {
                    this.tvDbObjects.DoDragDrop(data.ToString(), DragDropEffects.Copy | DragDropEffects.Move);
                    return;
                }
            }
            else if (selectedNode.Tag is TalvaRel.Data.iDatabase.Procedure.Parameter)
            {
                // Procedure parameters behave like function parameters: Name on the left button,
                // ToString() on the right.
                TalvaRel.Data.iDatabase.Procedure.Parameter data = (TalvaRel.Data.iDatabase.Procedure.Parameter)selectedNode.Tag;
                if (e.Button == MouseButtons.Left)
                {
                    this.tvDbObjects.DoDragDrop(data.Name, DragDropEffects.Copy | DragDropEffects.Move);
                    return;
                }
                else if (e.Button == MouseButtons.Right)
                {
                    this.tvDbObjects.DoDragDrop(data.ToString(), DragDropEffects.Copy | DragDropEffects.Move);
                    return;
                }
            }
            else if (selectedNode.Name == "Columns")
            {
                // The "Columns" group node is matched by its literal name. Every child node's Tag
                // must be a Table.Column, or the cast below throws InvalidCastException.
                string strTag = "";
                if (e.Button == MouseButtons.Left)
                {
                    // A left drag joins the quoted names of all the child columns with ", ".
                    // Columns a and b give GetQuotedName(a) + ", " + GetQuotedName(b), with no
                    // trailing separator.
                    for (int i = 0; i < selectedNode.Nodes.Count; i++)
                    {
                        TalvaRel.Data.iDatabase.Table.Column colValue = (TalvaRel.Data.iDatabase.Table.Column)selectedNode.Nodes[i].Tag;
                        strTag += TalvaRel.Data.iDatabase.Table.Column.GetQuotedName(colValue.Name);
                        if (i < selectedNode.Nodes.Count - 1)
                            strTag += ", ";
                    }
                }
                else if (e.Button == MouseButtons.Right)
                {
                    // A right drag joins each column's ToString() with a comma and
                    // TalvaRel.Environment.NewLine, which puts one column per line with no comma
                    // after the last.
                    for (int i = 0; i < selectedNode.Nodes.Count; i++)
                    {
                        TalvaRel.Data.iDatabase.Table.Column colValue = (TalvaRel.Data.iDatabase.Table.Column)selectedNode.Nodes[i].Tag;
                        strTag += colValue.ToString();
                        if (i < selectedNode.Nodes.Count - 1)
                            strTag += "," + TalvaRel.Environment.NewLine;
                    }
                }

                // An empty group, or a button with no branch, leaves strTag empty, so no drag
                // starts.
                if (!string.IsNullOrEmpty(strTag))
                    this.tvDbObjects.DoDragDrop(strTag, DragDropEffects.Copy | DragDropEffects.Move);
            }
            else if (selectedNode.Name == tvObjNodeTablePrimaryKeysName)
            {
                // The primary-keys group is matched by the name held in
                // tvObjNodeTablePrimaryKeysName and reacts only to the left button.
                string strTag = "";
                if (e.Button == MouseButtons.Left)
                {
                    for (int i = 0; i < selectedNode.Nodes.Count; i++)
                    {
                        TalvaRel.Data.iDatabase.Table.PrimaryKey colValue = (TalvaRel.Data.iDatabase.Table.PrimaryKey)selectedNode.Nodes[i].Tag;
                        // Each child key adds the quoted name of its first column only. For a key
                        // with no columns, FirstOrDefault() yields null, and that null is what
                        // reaches GetQuotedName.
                        strTag += TalvaRel.Data.iDatabase.Table.Column.GetQuotedName(colValue.Columns.FirstOrDefault()?.ColumnName);
                        if (i < selectedNode.Nodes.Count - 1)
                            strTag += ", ";
                    }
                }

                if (!string.IsNullOrEmpty(strTag))
                    this.tvDbObjects.DoDragDrop(strTag, DragDropEffects.Copy | DragDropEffects.Move);
            }
        }

        #region Events
        private void newConnectionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The request is raised with a null database, while the clone item below passes the
            // control's current iDatabase to the listeners.
            this.OnConnectionRequest(new DatabaseEventArgs(null));
        }

        private void cloneConnectionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.OnConnectionRequest(new DatabaseEventArgs(iDatabase));
        }
        #endregion


        #region Top Toolbar

        #region Events
        private void toolStripComboBoxDatabases_DropDown(object sender, EventArgs e)
        {
        }

        private void toolStripComboBoxTables_DropDown(object sender, EventArgs e)
        {
        }

        private void toolStripComboBoxTableColumns_DropDown(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Clicking the label copies the ToString() of the selected database to the clipboard. With
        /// no selection it does nothing.
        /// </summary>
        private void toolStripLabelDatabases_Click(object sender, EventArgs e)
        {
            if (this.toolStripComboBoxDatabases.SelectedItem == null)
                return;

            // The combo items are BindingObject wrappers, and the wrapped Object is cast to the
            // type the combo is expected to hold.
            TalvaRel.Data.iDatabase.Database dbValue = (TalvaRel.Data.iDatabase.Database)((BindingObject)this.toolStripComboBoxDatabases.SelectedItem).Object;
            Clipboard.SetText(dbValue.ToString());
        }

        /// <summary>
        /// Copies the selected table's ToString() to the clipboard. With no selection it does
        /// nothing.
        /// </summary>
        private void toolStripLabelTables_Click(object sender, EventArgs e)
        {
            if (this.toolStripComboBoxTables.SelectedItem == null)
                return;

            TalvaRel.Data.iDatabase.Table tableValue = (TalvaRel.Data.iDatabase.Table)((BindingObject)this.toolStripComboBoxTables.SelectedItem).Object;
            Clipboard.SetText(tableValue.ToString());
        }

        /// <summary>
        /// Copies the selected column's ToString() to the clipboard, which differs from the toolbar
        /// button: that button inserts the quoted name.
        /// </summary>
        private void toolStripLabelTableColumns_Click(object sender, EventArgs e)
        {
            if (this.toolStripComboBoxTableColumns.SelectedItem == null)
                return;

            TalvaRel.Data.iDatabase.Table.Column colValue = (TalvaRel.Data.iDatabase.Table.Column)((BindingObject)this.toolStripComboBoxTableColumns.SelectedItem).Object;
            Clipboard.SetText(colValue.ToString());
        }

        private void toolStripComboBoxDatabases_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // The resize and the button state are updated before the null check, so they also
                // follow a cleared selection.
                this.ResizeCombobox((ToolStripComboBox)sender);
                this.toolStripButtonDatabases.Enabled = this.toolStripComboBoxDatabases.SelectedItem != null;
                if (this.toolStripComboBoxDatabases.SelectedItem == null)
                    return;

                TalvaRel.Data.iDatabase.Database dbValue = (TalvaRel.Data.iDatabase.Database)((BindingObject)this.toolStripComboBoxDatabases.SelectedItem).Object;
                // The database is switched on iDatabase's own connection before the object tree is
                // rebuilt and before listeners hear of the change through OnConnectionChange.
                this.iDatabase.Connection.ChangeDatabase(dbValue.Name);
                this.InsertEventLogHorizontalLine();

                // The tree is rebuilt over a clone of this.Database, which is disposed as soon as
                // PopulateDatabaseObjects returns.
                using (iDatabase connection = (iDatabase)this.Database.Clone())
                {
                    this.PopulateDatabaseObjects(connection);
                }
                this.OnConnectionChange(new DatabaseEventArgs(this.Database));
                // firstConnection is cleared only after every step has succeeded. An exception
                // skips this line.
                this.firstConnection = false;
            }
            catch (Exception ex)
            {
                // Any failure in the switch or the rebuild is shown in a message box owned by this
                // control and is not rethrown.
                MessageBox.Show(this, "Unable to change the current database. " + ex.Message);
            }
        }

        private void toolStripComboBoxTables_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                this.ResizeCombobox((ToolStripComboBox)sender);
                // The column combo is cleared before the selection check, so the columns of the
                // previous table never linger. The catch clears it again in case filling had
                // started.
                this.toolStripComboBoxTableColumns.ComboBox.Items.Clear();
                this.toolStripButtonTables.Enabled = this.toolStripComboBoxTables.SelectedItem != null;
                if (this.toolStripComboBoxTables.SelectedItem == null)
                    return;

                TalvaRel.Data.iDatabase.Table tableValue = (TalvaRel.Data.iDatabase.Table)((BindingObject)this.toolStripComboBoxTables.SelectedItem).Object;

                using (iDatabase newConnection = (iDatabase)this.iDatabase.Clone())
                {
                    // The column combo is filled from the chosen table over a disposable clone.
                    PopulateTableColumns(newConnection, tableValue);
                }

                // An empty editor receives a full "select * from" statement for the chosen table
                // through InsertCommandText.
                if (string.IsNullOrEmpty(this.txtCommand.Text))
                    this.InsertCommandText("select * from " + tableValue.ToString() + ";");
                else
                {
                    // Otherwise the text changes only when regexSelectFromTable matches exactly
                    // once; zero or several matches leave it alone. The matched span is replaced,
                    // so "abcXYZdef" with a match at Index 3 and Length 3 becomes "abc" + table
                    // text + "def".
                    if (regexSelectFromTable.Matches(this.txtCommand.Text).Count == 1)
                    {
                        Match m = regexSelectFromTable.Match(this.txtCommand.Text);
                        this.txtCommand.Text = this.txtCommand.Text.Substring(0, m.Index) + tableValue.ToString() + this.txtCommand.Text.Substring(m.Index + m.Length);
                    }
                }
            }
            catch (Exception ex)
            {
                this.toolStripComboBoxTableColumns.ComboBox.Items.Clear();
                MessageBox.Show(this, "Error occurred while selecting table '" + this.toolStripComboBoxTables.Text + "'. " + ex.Message, "Table selection error!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void toolStripComboBoxTableColumns_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Choosing a column only resizes the combo and enables its insert button. The
                // command text is left unchanged.
                this.ResizeCombobox((ToolStripComboBox)sender);
                this.toolStripButtonTableColumns.Enabled = this.toolStripComboBoxTableColumns.SelectedItem != null;
                if (this.toolStripComboBoxTableColumns.SelectedItem == null)
                    return;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Error occurred while selecting table column '" + this.toolStripComboBoxTableColumns.Text + "'. " + ex.Message, "Table column selection error!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void toolStripButtonDatabasesRefresh_Click(object sender, EventArgs e)
        {
            // The current pick is captured before PopulateDatabases runs, so it can be found again
            // afterwards. Items are matched by their ToString() text, not by reference.
            TalvaRel.Data.iDatabase.Database dbValue = this.toolStripComboBoxDatabases.SelectedItem == null ? null : (TalvaRel.Data.iDatabase.Database)((BindingObject)this.toolStripComboBoxDatabases.SelectedItem).Object;

            // The list is reloaded over a clone that is disposed right after PopulateDatabases.
            using (iDatabase newConnection = (iDatabase)this.iDatabase.Clone())
                PopulateDatabases(newConnection);

            try
            {
                // The handler is detached while the old pick is restored. Otherwise, setting
                // SelectedIndex would call ChangeDatabase, rebuild the tree and raise
                // OnConnectionChange a second time.
                this.toolStripComboBoxDatabases.SelectedIndexChanged -= new EventHandler(toolStripComboBoxDatabases_SelectedIndexChanged);
                if (dbValue != null)
                    for (int j = 0; j < this.toolStripComboBoxDatabases.ComboBox.Items.Count; j++)
                        if (((TalvaRel.Data.iDatabase.Database)((BindingObject)this.toolStripComboBoxDatabases.ComboBox.Items[j]).Object).ToString() == dbValue.ToString())
                        {
                            this.toolStripComboBoxDatabases.SelectedIndex = j;
                            break;
                        }
            }
            finally
            {
                // Reattaching in finally keeps the combo responsive even if the search throws.
                this.toolStripComboBoxDatabases.SelectedIndexChanged += new EventHandler(toolStripComboBoxDatabases_SelectedIndexChanged);
            }

            // When no database ends up selected, the table and column combos are emptied so they
            // cannot show objects from a database that is no longer picked.
            if (this.toolStripComboBoxDatabases.SelectedIndex < 0)
            {
                this.toolStripComboBoxTables.ComboBox.Items.Clear();
                this.toolStripComboBoxTables.SelectedIndex = -1;
                this.toolStripComboBoxTableColumns.ComboBox.Items.Clear();
                this.toolStripComboBoxTableColumns.SelectedIndex = -1;
            }
        }

        private void toolStripButtonTablesRefresh_Click(object sender, EventArgs e)
        {
            // The table pick is captured before PopulateTables so it can be matched again by
            // ToString() after the reload.
            TalvaRel.Data.iDatabase.Table tableValue = this.toolStripComboBoxTables.SelectedItem == null ? null : (TalvaRel.Data.iDatabase.Table)((BindingObject)this.toolStripComboBoxTables.SelectedItem).Object;

            using (iDatabase newConnection = (iDatabase)this.iDatabase.Clone())
                PopulateTables(newConnection);

            try
            {
                // Detaching the handler keeps the restore from refilling the columns and rewriting
                // the command text through toolStripComboBoxTables_SelectedIndexChanged.
                this.toolStripComboBoxTables.SelectedIndexChanged -= new EventHandler(toolStripComboBoxTables_SelectedIndexChanged);
                if (tableValue != null)
                    for (int j = 0; j < this.toolStripComboBoxTables.ComboBox.Items.Count; j++)
                        if (((TalvaRel.Data.iDatabase.Table)((BindingObject)this.toolStripComboBoxTables.ComboBox.Items[j]).Object).ToString() == tableValue.ToString())
                        {
                            this.toolStripComboBoxTables.SelectedIndex = j;
                            break;
                        }
            }
            finally
            {
                // Reattached in finally, so an exception in the search cannot leave the table
                // combo deaf to user picks.
                this.toolStripComboBoxTables.SelectedIndexChanged += new EventHandler(toolStripComboBoxTables_SelectedIndexChanged);
            }

            // With no table selected after the refresh, the column combo is emptied and its
            // selection reset to -1.
            if (this.toolStripComboBoxTables.SelectedIndex < 0)
            {
                this.toolStripComboBoxTableColumns.ComboBox.Items.Clear();
                this.toolStripComboBoxTableColumns.SelectedIndex = -1;
            }
        }

        private void toolStripButtonTableColumnsRefresh_Click(object sender, EventArgs e)
        {
            // Without a selected table there is nothing to load columns from, so the column combo
            // is simply cleared.
            if (this.toolStripComboBoxTables.SelectedItem == null)
            {
                this.toolStripComboBoxTableColumns.ComboBox.Items.Clear();
                return;
            }
            TalvaRel.Data.iDatabase.Table tableValue = (TalvaRel.Data.iDatabase.Table)((BindingObject)this.toolStripComboBoxTables.SelectedItem).Object;
            // The columns are reloaded for the selected table over a clone disposed after
            // PopulateTableColumns.
            using (iDatabase newConnection = (iDatabase)this.iDatabase.Clone())
                PopulateTableColumns(newConnection, tableValue);
        }

        /// <summary>
        /// Inserts the selected database's ToString() into the command text. With no selection it
        /// does nothing.
        /// </summary>
        private void toolStripButtonDatabases_Click(object sender, EventArgs e)
        {
            if (this.toolStripComboBoxDatabases.SelectedItem == null)
                return;

            TalvaRel.Data.iDatabase.Database dbValue = (TalvaRel.Data.iDatabase.Database)((BindingObject)this.toolStripComboBoxDatabases.SelectedItem).Object;

            this.InsertCommandText(dbValue.ToString());
        }

        /// <summary>
        /// Inserts the selected table's ToString() into the command text. With no selection it does
        /// nothing.
        /// </summary>
        private void toolStripButtonTables_Click(object sender, EventArgs e)
        {
            if (this.toolStripComboBoxTables.SelectedItem == null)
                return;

            TalvaRel.Data.iDatabase.Table tableValue = (TalvaRel.Data.iDatabase.Table)((BindingObject)this.toolStripComboBoxTables.SelectedItem).Object;

            this.InsertCommandText(tableValue.ToString());
        }

        private void toolStripButtonTableColumns_Click(object sender, EventArgs e)
        {
            if (this.toolStripComboBoxTableColumns.SelectedItem == null)
                return;

            TalvaRel.Data.iDatabase.Table.Column colValue = (TalvaRel.Data.iDatabase.Table.Column)((BindingObject)this.toolStripComboBoxTableColumns.SelectedItem).Object;
            // Columns are inserted as their Name passed through QuoteStringToInsertIntoCommand,
            // not as ToString() like tables and databases.
            this.InsertCommandText(QuoteStringToInsertIntoCommand(colValue.Name));
        }

        #endregion

        #region Command Toolbar

        #region ToolStripMenuItem events

        #region Commands

        private void toolStripMenuItemCommand_Click(object sender, EventArgs e)
        {
            // The menu item's visible Text is itself the command text that gets inserted.
            ToolStripMenuItem mi = (ToolStripMenuItem)sender;
            this.InsertCommandText(mi.Text);
        }
        #endregion

        #region Tables
        private void toolStripMenuItemTable_Click(object sender, EventArgs e)
        {
            // The item's Tag must hold a Table, or the cast throws. The table's ToString() is
            // inserted.
            TalvaRel.Data.iDatabase.Table data = (TalvaRel.Data.iDatabase.Table)((ToolStripMenuItem)sender).Tag;
            this.InsertCommandText(data.ToString());
        }

        private void toolStripMenuItemTableColumn_Click(object sender, EventArgs e)
        {
            // The Tag must be a Table.Column. Its name is quoted through
            // QuoteStringToInsertIntoCommand before insertion.
            TalvaRel.Data.iDatabase.Table.Column data = (TalvaRel.Data.iDatabase.Table.Column)((ToolStripMenuItem)sender).Tag;
            this.InsertCommandText(QuoteStringToInsertIntoCommand(data.Name));
        }
        #endregion

        #region Views
        private void toolStripMenuItemView_Click(object sender, EventArgs e)
        {
            // The Tag must be a View, and its ToString() is inserted as it stands.
            TalvaRel.Data.iDatabase.View data = (TalvaRel.Data.iDatabase.View)((ToolStripMenuItem)sender).Tag;
            this.InsertCommandText(data.ToString());
        }

        private void toolStripMenuItemViewColumn_Click(object sender, EventArgs e)
        {
            // View columns are tagged with Table.Column objects and are quoted the same way as
            // table columns.
            TalvaRel.Data.iDatabase.Table.Column data = (TalvaRel.Data.iDatabase.Table.Column)((ToolStripMenuItem)sender).Tag;
            this.InsertCommandText(QuoteStringToInsertIntoCommand(data.Name));
        }
        #endregion

        #region Functions
        private void toolStripMenuItemFunction_Click(object sender, EventArgs e)
        {
            // The Tag must be a Function. Only its text is inserted, with no call template, unlike
            // a left drag from the tree under SqlDatabase.
            TalvaRel.Data.iDatabase.Function data = (TalvaRel.Data.iDatabase.Function)((ToolStripMenuItem)sender).Tag;
            this.InsertCommandText(data.ToString());
        }
        #endregion
        #endregion
        #endregion
        #endregion

    }
}
