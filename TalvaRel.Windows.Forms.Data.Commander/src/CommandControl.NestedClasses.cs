/*
 * Nested helpers for CommandControl cover several jobs: re-spacing and re-indenting SQL text,
 * ordering database object nodes in a tree, printing TimeSpan values through DateTime format
 * strings, wrapping an object for binding, and raising a timed, repeated execution event.
 * SqlSyntaxFormatter.Format works as a pipeline. It collapses whitespace, strips spaces around
 * commas and parentheses, and pads them again according to the chosen format. For every format but
 * Compact it then rebuilds the text token by token through Concat, carrying a running depth. The
 * formatter keeps its working strings in fields, so one instance should serve one Format call at a
 * time. TimedExecutions must be given its settings through Initialize before its timer starts
 * ticking.
 */
using TalvaRel.Data;
using TalvaRel.Windows.Forms.Data;
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
namespace TalvaRel.Windows.Forms.Data.Commander
{
    public partial class CommandControl : UserControl
    {
        private class SqlSyntaxFormatter : IDisposable
        {
            private enum SeekNext
            {
                None,
                LineReturn,
                EndCommentBlock
            }
            /// <summary>
            /// Working text passed between the steps of Format: each step reads newSql, builds
            /// tmpSql, then copies the result back; all three fields are reset at the start of
            /// every call.
            /// </summary>
            private string newSql;
            private string tmpSql;
            private string[] words;
            /// <summary>
            /// Four spaces per level, with negative depths clamped to none, e.g. depth 2 gives 8
            /// spaces and depth -1 gives an empty string.
            /// </summary>
            private string GetIndentation(int depth) => "".PadRight(Math.Max(0, depth) * 4);
            /// <summary>
            /// Appends one token to sql so line breaks and indentation stay consistent. A token
            /// that begins with a line break first strips trailing whitespace from sql, so breaks
            /// do not stack. A token following a line break loses its leading spaces and takes the
            /// current indentation instead. Tokens end up separated by single spaces.
            /// </summary>
            private void Concat(ref string sql, string statement, int depth)
            {
                bool sqlEndsWithNewLine = sql.EndsWith(Environment.NewLine);
                bool statementStartsWithNewLine = statement.StartsWith(Environment.NewLine);
                bool statementEndsWithNewLine = statement.EndsWith(Environment.NewLine);
                if (sqlEndsWithNewLine || statementStartsWithNewLine || statementEndsWithNewLine)
                {
                    if (statementStartsWithNewLine)
                    {
                        // TrimEnd() with no arguments removes spaces and line breaks alike, so the
                        // new break replaces any pending one.
                        sql = sql.TrimEnd();
                    }
                    else if (sqlEndsWithNewLine && statement.StartsWith(" "))
                    {
                        statement = statement.TrimStart();
                        statementStartsWithNewLine = false;
                    }
                    // Adds the indentation after the leading break unless the caller already
                    // supplied it; a token that is only a line break is left alone.
                    if (statementStartsWithNewLine && depth > 0 && statement != Environment.NewLine && !statement.StartsWith(Environment.NewLine + GetIndentation(depth)))
                    {
                        // Inserting at the length of Environment.NewLine places the indentation just
                        // after the line break ("\r\n" on Windows, "\n" elsewhere).
                        statement = statement.Insert(Environment.NewLine.Length, GetIndentation(depth));
                    }
                    // At depth 0 the indentation is empty and every string ends with an empty
                    // string, so nothing is appended there.
                    if (sqlEndsWithNewLine && !statement.EndsWith(GetIndentation(depth)))
                    {
                        sql += GetIndentation(depth);
                    }
                }
                // Only spaces are cut, so a token ending in a line break keeps it and gets no
                // trailing space.
                statement = statement.TrimEnd(' ');
                sql = sql + statement + (statement.EndsWith(Environment.NewLine) ? "" : " ");
            }
            /// <summary>
            /// Readable is the default format.
            /// </summary>
            public string Format(string sql) => Format(sql, SqlSyntaxFormats.Readable);
            /// <summary>
            /// Null or empty input is returned unchanged and whitespace-only input comes back
            /// empty. Example in Readable: "select a,b from t where x=1" becomes a leading line
            /// break followed by the lines "select a, b", "from t" and "where x=1 ", the last
            /// keeping its trailing space.
            /// </summary>
            public string Format(string sql, SqlSyntaxFormats format)
            {
                if (string.IsNullOrEmpty(sql))
                {
                    return sql;
                }
                sql = sql.Trim();
                if (sql == string.Empty)
                {
                    return sql;
                }
                int depth = 0;
                newSql = sql;
                tmpSql = string.Empty;
                words = null;
                // Tabs become spaces so the space split below also splits on them.
                newSql = newSql.Replace("\t", " ");
                int lastNewLineIndex = -1;
                bool isNewLine = false;
                tmpSql = string.Empty;
                // Splitting on spaces with empty entries removed collapses runs of spaces to one.
                // A line break counts as its own token only when spaces surround it, and such a
                // token right after another one is dropped, so repeated blank lines shrink to one.
                words = newSql.Split(new char[1]
                {
                    ' '
                }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < words.Length; i++)
                {
                    isNewLine = (words[i] == Environment.NewLine);
                    if (i == 0 || !isNewLine || (isNewLine && i - 1 != lastNewLineIndex))
                    {
                        // No space follows a token ending in a line break, so the next line does
                        // not start with one.
                        tmpSql = tmpSql + words[i] + (words[i].EndsWith(Environment.NewLine) ? "" : " ");
                    }
                    if (isNewLine)
                    {
                        lastNewLineIndex = i;
                    }
                }
                newSql = tmpSql;
                char[] separators = new char[3]
                {
                    ',',
                    '(',
                    ')'
                };
                // Removes spaces around each separator in turn by trimming the pieces between
                // them, e.g. "f ( a , b ) " becomes "f(a,b)". Pieces containing a line break are
                // kept as they are so the break survives.
                for (int j = 0; j < separators.Length; j++)
                {
                    tmpSql = string.Empty;
                    words = newSql.Split(new char[1]
                    {
                        separators[j]
                    });
                    for (int k = 0; k < words.Length; k++)
                    {
                        tmpSql += (words[k].Contains(Environment.NewLine) ? words[k] : words[k].Trim()) + ((k < words.Length - 1) ? separators[j].ToString() : "");
                    }
                    newSql = tmpSql;
                }
                tmpSql = newSql;
                // Compact and Readable attach "(" to the text after it and ")" and "," to the text
                // before it, e.g. "f(a,b)" becomes "f (a, b) ". Dessected pads all three on both
                // sides, so each becomes a standalone token.
                switch (format)
                {
                    case SqlSyntaxFormats.Compact:
                        tmpSql = tmpSql.Replace("(", " (");
                        tmpSql = tmpSql.Replace(")", ") ");
                        tmpSql = tmpSql.Replace(",", ", ");
                        break;
                    case SqlSyntaxFormats.Readable:
                        tmpSql = tmpSql.Replace("(", " (");
                        tmpSql = tmpSql.Replace(")", ") ");
                        tmpSql = tmpSql.Replace(",", ", ");
                        // Only a subquery's parentheses become standalone tokens here. Other parentheses
                        // stay glued to their contents, as in "(x)", so only subqueries get a
                        // depth change below.
                        tmpSql = tmpSql.Replace("(SELECT ", "( SELECT ");
                        // The "(SELECT " replacement above is case-sensitive, so "(select " stays
                        // attached. For each subquery opening, the loop finds the matching
                        // parenthesis by counting nesting from that point and puts a space before
                        // it, e.g. "( SELECT a FROM t) " becomes "( SELECT a FROM t ) ".
                        int open = tmpSql.IndexOf("( SELECT ");
                        while (open >= 0)
                        {
                            int level = 0;
                            for (int p = open; p < tmpSql.Length; p++)
                            {
                                if (tmpSql[p] == '(')
                                {
                                    level++;
                                }
                                else if (tmpSql[p] == ')' && --level == 0)
                                {
                                    tmpSql = tmpSql.Substring(0, p) + " " + tmpSql.Substring(p);
                                    break;
                                }
                            }
                            // Searching again just past the current opening also reaches nested
                            // subqueries; the inserted space lies after this index, so the index
                            // stays valid.
                            open = tmpSql.IndexOf("( SELECT ", open + 1);
                        }
                        break;
                    case SqlSyntaxFormats.Dessected:
                        tmpSql = tmpSql.Replace("(", " ( ");
                        tmpSql = tmpSql.Replace(")", " ) ");
                        tmpSql = tmpSql.Replace(",", " , ");
                        break;
                }
                newSql = tmpSql;
                // Compact skips the rebuild, so its line breaks and spacing stay as the earlier
                // steps left them.
                if (format != SqlSyntaxFormats.Compact)
                {
                    // A space before each line break splits it away from the word before it, so
                    // the break leads the following token and Concat treats it as a new line.
                    newSql = newSql.Replace(Environment.NewLine, " " + Environment.NewLine);
                    depth = 0;
                    words = newSql.Split(new char[1]
                    {
                        ' '
                    }, StringSplitOptions.RemoveEmptyEntries);
                    tmpSql = string.Empty;
                    for (int l = 0; l < words.Length; l++)
                    {
                        // A standalone "(" goes on its own line one level deeper than the current
                        // text, and its contents one level deeper still, e.g. from depth 0 the "("
                        // is indented 4 spaces and what follows it 8.
                        if (words[l].Trim() == "(")
                        {
                            depth++;
                            Concat(ref tmpSql, Environment.NewLine + GetIndentation(depth) + words[l].Trim() + Environment.NewLine + GetIndentation(depth), depth);
                            depth++;
                            continue;
                        }
                        // Mirrors the "(" case: from depth 2 the ")" returns to 4 spaces of
                        // indentation and the text after it to depth 0.
                        if (words[l].Trim() == ")")
                        {
                            depth--;
                            Concat(ref tmpSql, Environment.NewLine + GetIndentation(depth) + words[l].Trim() + Environment.NewLine + GetIndentation(depth), depth);
                            depth--;
                            continue;
                        }
                        // Upper-casing makes keyword matching case-insensitive, but only whole
                        // tokens match. In Readable "a," never hits the "," case. A standalone
                        // comma arises only in Dessected, where each comma then starts a new line.
                        string keyword = words[l].Trim().ToUpper();
                        // Every listed keyword starts a new line at the current indentation; any
                        // other token continues the current line.
                        switch (keyword)
                        {
                            default:
                                Concat(ref tmpSql, words[l], depth);
                                break;
                            case "DECLARE":
                            case "FROM":
                            case "INNER":
                            case "INTO":
                            case "SET":
                            case "LEFT":
                            case "RIGHT":
                            case "GROUP":
                            case "HAVING":
                            case "TRANSFORM":
                            case "PIVOT":
                            case "UNION":
                                Concat(ref tmpSql, Environment.NewLine + GetIndentation(depth) + words[l].Trim(), depth);
                                break;
                            case "SELECT":
                            case "ORDER":
                            case "WHERE":
                                Concat(ref tmpSql, Environment.NewLine + GetIndentation(depth) + words[l].Trim(), depth);
                                break;
                            case ",":
                            case "AND":
                                Concat(ref tmpSql, Environment.NewLine + GetIndentation(depth) + words[l].Trim(), depth);
                                break;
                        }
                    }
                }
                newSql = tmpSql;
                // Compact drops the spaces around = > < + - / * anywhere in the text, quoted text
                // included, e.g. "x = 1 + y" becomes "x=1+y".
                if (format == SqlSyntaxFormats.Compact)
                {
                    newSql = newSql.Replace(" = ", "=");
                    newSql = newSql.Replace("= ", "=");
                    newSql = newSql.Replace(" =", "=");
                    newSql = newSql.Replace(" > ", ">");
                    newSql = newSql.Replace("> ", ">");
                    newSql = newSql.Replace(" >", ">");
                    newSql = newSql.Replace(" < ", "<");
                    newSql = newSql.Replace("< ", "<");
                    newSql = newSql.Replace(" <", "<");
                    newSql = newSql.Replace(" + ", "+");
                    newSql = newSql.Replace("+ ", "+");
                    newSql = newSql.Replace(" +", "+");
                    newSql = newSql.Replace(" - ", "-");
                    newSql = newSql.Replace("- ", "-");
                    newSql = newSql.Replace(" -", "-");
                    newSql = newSql.Replace(" / ", "/");
                    newSql = newSql.Replace("/ ", "/");
                    newSql = newSql.Replace(" /", "/");
                    newSql = newSql.Replace(" * ", "*");
                    newSql = newSql.Replace("* ", "*");
                    newSql = newSql.Replace(" *", "*");
                }
                return newSql;
            }
            /// <summary>
            /// Only clears the working fields; a later Format call assigns them again, so the
            /// instance stays usable.
            /// </summary>
            public void Dispose()
            {
                newSql = null;
                tmpSql = null;
                words = null;
            }
        }
        /// <summary>
        /// Orders tree nodes by the level of x, so both nodes are expected to be siblings. Root
        /// group nodes sort by a fixed rank and second-level nodes by text. Third-level group nodes
        /// sort by rank again, and deeper nodes by comparing the database objects in their tags.
        /// </summary>
        private class DatabaseObjectNodeSorter : IComparer
        {
            /// <summary>
            /// Ranks Tables, Views, Functions and Procedures, then Columns, primary keys, foreign
            /// keys and Indexes, from 1 to 8. Any other name gets 9, so unknown groups go last and
            /// tie with each other.
            /// </summary>
            private int GetSortKey(TreeNode node)
            {
                if (node.Name == "Tables")
                {
                    return 1;
                }
                if (node.Name == "Views")
                {
                    return 2;
                }
                if (node.Name == "Functions")
                {
                    return 3;
                }
                if (node.Name == "Procedures")
                {
                    return 4;
                }
                if (node.Name == "Columns")
                {
                    return 5;
                }
                if (node.Name == tvObjNodeTablePrimaryKeysName)
                {
                    return 6;
                }
                if (node.Name == tvObjNodeTableForeignKeysName)
                {
                    return 7;
                }
                if (node.Name == "Indexes")
                {
                    return 8;
                }
                return 9;
            }
            public int Compare(object x, object y)
            {
                // Reference-equal arguments, two nulls included, compare equal and a single null
                // sorts first; arguments that are not TreeNodes make the casts throw
                // InvalidCastException.
                if (x == y)
                {
                    return 0;
                }
                if (x == null)
                {
                    return -1;
                }
                if (y == null)
                {
                    return 1;
                }
                TreeNode node = (TreeNode)x;
                TreeNode otherNode = (TreeNode)y;
                if (node.Level <= 0)
                {
                    return GetSortKey(node).CompareTo(GetSortKey(otherNode));
                }
                if (node.Level <= 1)
                {
                    return node.Text.CompareTo(otherNode.Text);
                }
                if (node.Level <= 2)
                {
                    return GetSortKey(node).CompareTo(GetSortKey(otherNode));
                }
                // The tag checks run in this order, and the first one where both tags match
                // decides; views are compared through the Table comparison.
                if (node.Tag is iDatabase.View && otherNode.Tag is iDatabase.View)
                {
                    iDatabase.View view = (iDatabase.View)node.Tag;
                    iDatabase.View otherView = (iDatabase.View)otherNode.Tag;
                    return ((iDatabase.Table)view).CompareTo((iDatabase.Table)otherView);
                }
                if (node.Tag is iDatabase.Table.Column && otherNode.Tag is iDatabase.Table.Column)
                {
                    iDatabase.Table.Column column = (iDatabase.Table.Column)node.Tag;
                    iDatabase.Table.Column otherColumn = (iDatabase.Table.Column)otherNode.Tag;
                    return column.CompareTo(otherColumn);
                }
                if (node.Tag is iDatabase.Table && otherNode.Tag is iDatabase.Table)
                {
                    iDatabase.Table table = (iDatabase.Table)node.Tag;
                    iDatabase.Table otherTable = (iDatabase.Table)otherNode.Tag;
                    return table.CompareTo(otherTable);
                }
                if (node.Tag is iDatabase.Table.Index && otherNode.Tag is iDatabase.Table.Index)
                {
                    iDatabase.Table.Index index = (iDatabase.Table.Index)node.Tag;
                    iDatabase.Table.Index otherIndex = (iDatabase.Table.Index)otherNode.Tag;
                    return index.CompareTo(otherIndex);
                }
                if (node.Tag is iDatabase.Table.PrimaryKey && otherNode.Tag is iDatabase.Table.PrimaryKey)
                {
                    iDatabase.Table.PrimaryKey primaryKey = (iDatabase.Table.PrimaryKey)node.Tag;
                    iDatabase.Table.PrimaryKey otherPrimaryKey = (iDatabase.Table.PrimaryKey)otherNode.Tag;
                    return primaryKey.CompareTo(otherPrimaryKey);
                }
                if (node.Tag is iDatabase.Function && otherNode.Tag is iDatabase.Function)
                {
                    iDatabase.Function function = (iDatabase.Function)node.Tag;
                    iDatabase.Function otherFunction = (iDatabase.Function)otherNode.Tag;
                    return function.CompareTo(otherFunction);
                }
                // Parameters order by Ordinal rather than by name.
                if (node.Tag is iDatabase.Function.Parameter && otherNode.Tag is iDatabase.Function.Parameter)
                {
                    iDatabase.Function.Parameter parameter = (iDatabase.Function.Parameter)node.Tag;
                    iDatabase.Function.Parameter otherParameter = (iDatabase.Function.Parameter)otherNode.Tag;
                    return parameter.Ordinal.CompareTo(otherParameter.Ordinal);
                }
                if (node.Tag is iDatabase.Procedure && otherNode.Tag is iDatabase.Procedure)
                {
                    iDatabase.Procedure procedure = (iDatabase.Procedure)node.Tag;
                    iDatabase.Procedure otherProcedure = (iDatabase.Procedure)otherNode.Tag;
                    return procedure.CompareTo(otherProcedure);
                }
                if (node.Tag is iDatabase.Procedure.Parameter && otherNode.Tag is iDatabase.Procedure.Parameter)
                {
                    iDatabase.Procedure.Parameter parameter = (iDatabase.Procedure.Parameter)node.Tag;
                    iDatabase.Procedure.Parameter otherParameter = (iDatabase.Procedure.Parameter)otherNode.Tag;
                    return parameter.Ordinal.CompareTo(otherParameter.Ordinal);
                }
                // Mixed or unrecognised tags fall back to the node text, which string.CompareTo
                // compares using the current culture.
                return node.Text.CompareTo(otherNode.Text);
            }
        }
        /// <summary>
        /// Lets a TimeSpan be printed with DateTime custom format strings by adding it to
        /// DateTime.MinValue. For example, 1 h 2 min 3 s with "HH:mm:ss" gives "01:02:03". Whole
        /// days go into the date part, so with that format 25 h prints as "01:00:00".
        /// </summary>
        private class TimeSpanFormatProvider : IFormatProvider, ICustomFormatter
        {
            public object GetFormat(Type formatType)
            {
                // Only a request for ICustomFormatter gets this instance. Any other request, such
                // as the DateTimeFormatInfo lookup inside DateTime.ToString, gets null, and
                // DateTime then falls back to the current culture.
                if (formatType != typeof(ICustomFormatter))
                {
                    return null;
                }
                return this;
            }
            public string Format(string format, object arg, IFormatProvider formatProvider)
            {
                if (arg is TimeSpan)
                {
                    // A negative TimeSpan makes DateTime.Add throw ArgumentOutOfRangeException,
                    // since the result would precede MinValue.
                    return DateTime.MinValue.Add((TimeSpan)arg).ToString(format, formatProvider);
                }
                // Any argument that is not a TimeSpan, null included, throws
                // ArgumentNullException.
                throw new ArgumentNullException();
            }
        }
        /// <summary>
        /// Wraps an object together with the names of its display and value members. Hash code,
        /// equality and text forward to the wrapped object, so the wrapper displays and hashes like
        /// it. A null object makes these members throw NullReferenceException.
        /// </summary>
        private class BindingObject
        {
            private object obj;
            private string displayMember;
            private string valueMember;
            public object Object => obj;
            public string DisplayMember => displayMember;
            public string ValueMember => valueMember;
            public BindingObject(object obj, string displayMember, string valueMember)
            {
                this.obj = obj;
                this.displayMember = displayMember;
                this.valueMember = valueMember;
            }
            /// <summary>
            /// This hides Object.GetType rather than overriding it. Only calls through a
            /// BindingObject reference report the wrapped type; calls through an object reference
            /// still return the wrapper's own type.
            /// </summary>
            public new Type GetType() => obj.GetType();
            public override int GetHashCode() => obj.GetHashCode();
            /// <summary>
            /// Compares the wrapped object with the argument itself, so a BindingObject equals its
            /// bare wrapped value; passing another BindingObject depends on the wrapped object's
            /// own Equals.
            /// </summary>
            public override bool Equals(object obj) => this.obj.Equals(obj);
            public override string ToString() => obj.ToString();
        }
        /// <summary>
        /// Raises Execute up to Repeats times, no earlier than DateTimeToExcute and at least
        /// Interval ms apart, then disposes its timer and raises Completed. For example, with
        /// Repeats 3, Interval 1000 and a start time already passed, the first run happens inside
        /// Initialize. The next two come on later ticks about a second apart, and the third also
        /// raises Completed.
        /// </summary>
        private class TimedExecutions : IDisposable
        {
            private int executions;
            /// <summary>
            /// Starts at DateTime.MinValue, so the first due check always passes the interval test.
            /// </summary>
            private DateTime lastExecution;
            private ITimedExecution timedExecution;
            private System.Windows.Forms.Timer timer;
            public event EventHandler Execute;
            public event EventHandler Completed;
            /// <summary>
            /// The timer stays disabled until Initialize, so no tick reads timedExecution before it
            /// is set; the container also disposes the timer if this object does not do so first.
            /// </summary>
            public TimedExecutions(IContainer container)
            {
                timer = new System.Windows.Forms.Timer(container);
                timer.Tick += new EventHandler(timer_Tick);
            }
            private bool ShouldExecute
            {
                get
                {
                    DateTime now = DateTime.Now;
                    // A tick arriving before Interval ms have passed since the last run is
                    // skipped. Repeats of 0 or less never pass, so nothing runs and Completed is
                    // never raised.
                    if (now >= timedExecution.DateTimeToExcute && executions < timedExecution.Repeats)
                    {
                        Double interval = (now - this.lastExecution).TotalMilliseconds;
                        if (interval >= (Double)timedExecution.Interval)
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }
            /// <summary>
            /// Counting happens only when a handler is attached; with no Execute subscriber the
            /// count stays put, the timer keeps ticking and Completed never comes.
            /// </summary>
            private void OnExecute()
            {
                if (Execute != null)
                {
                    executions++;
                    lastExecution = DateTime.Now;
                    Execute(this, EventArgs.Empty);
                }
            }
            /// <summary>
            /// Disposes the timer before raising Completed, so handlers see no further ticks; a
            /// later Initialize call would then fail on the null timer.
            /// </summary>
            private void OnCompleted()
            {
                if (timer != null)
                {
                    timer.Enabled = false;
                    timer.Dispose();
                    timer = null;
                }
                if (Completed != null)
                {
                    Completed(this, EventArgs.Empty);
                }
            }
            public void Initialize(ITimedExecution timedExecution)
            {
                this.timedExecution = timedExecution;
                // The WinForms timer needs a positive interval and throws
                // ArgumentOutOfRangeException otherwise; the immediate tick below lets a due first
                // run happen without waiting a full interval.
                timer.Interval = timedExecution.Interval;
                timer.Enabled = true;
                timer_Tick(this, EventArgs.Empty);
            }
            public void Dispose()
            {
                if (timedExecution != null)
                {
                    timedExecution = null;
                }
                // Tolerates a timer already released by OnCompleted.
                if (timer != null)
                {
                    timer.Enabled = false;
                    timer.Dispose();
                    timer = null;
                }
            }
            private void timer_Tick(object sender, EventArgs e)
            {
                if (ShouldExecute)
                {
                    OnExecute();
                    // Completion is checked right after the run that reaches Repeats, so the last
                    // Execute and Completed come on the same tick.
                    if (executions >= timedExecution.Repeats)
                    {
                        OnCompleted();
                    }
                }
            }
        }
        /// <summary>
        /// Compact keeps the existing lines with tight operators, and Readable breaks lines at
        /// keywords and indents subqueries. Dessected puts every parenthesis on its own line and
        /// starts a new line at each comma.
        /// </summary>
        private enum SqlSyntaxFormats
        {
            Compact,
            Readable,
            Dessected
        }
        /// <summary>
        /// Carries the database an event refers to; the constructor does not check it, so it may be
        /// null.
        /// </summary>
        public class DatabaseEventArgs : EventArgs
        {
            private iDatabase database;
            public iDatabase Database => database;
            public DatabaseEventArgs(iDatabase database)
            {
                this.database = database;
            }
        }
        /// <summary>
        /// Handler signature for events that pass a DatabaseEventArgs.
        /// </summary>
        public delegate void DatabaseEventHandler(object sender, DatabaseEventArgs e);
    }
}
