using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;

using TalvaRel.Data;

namespace TalvaRel.Windows.Forms.Data.Commander
{
	/// <summary>
	/// Control that supports displaying the database objects and command execution facility.
	/// </summary>

	public partial class CommandControl : UserControl
	{
		/// <summary>
		/// Opens the specified command file.
		/// </summary>

		public void OpenCommandFile(System.IO.FileInfo file)
		{
			try
			{
				using (System.IO.StreamReader sr = new System.IO.StreamReader(file.FullName, System.Text.Encoding.Default))
				{
					// Line endings are first folded to "\n" and then expanded to
					// TalvaRel.Environment.NewLine, so a file saved with bare "\n" endings, with
					// that newline, or with a mix, loads with one ending throughout. For example,
					// "a\nb" becomes "a" + NewLine + "b".
					string commandText = sr.ReadToEnd().Replace(TalvaRel.Environment.NewLine, "\n");

					if (commandText.Contains("\n"))
					{
                        txtCommand.Text = commandText.Replace("\n", TalvaRel.Environment.NewLine);
					}
					else
					{
						txtCommand.Text = commandText;
					}
					sr.Close();
				}

				// A new FileInfo is built from the path rather than keeping the caller's instance.
				// commandFileText records the text as loaded, so later edits can be compared
				// against it.
				this.commandFile = new System.IO.FileInfo(file.FullName);
				this.commandFileText = txtCommand.Text;

				openCommandFileDialog.InitialDirectory = this.commandFile.Directory.FullName;
				openCommandFileDialog.FileName = this.commandFile.Name;

				saveCommandFileDialog.InitialDirectory = this.commandFile.Directory.FullName;
				saveCommandFileDialog.FileName = this.commandFile.Name;

				// The label shortens the path to 85 characters and the recent-files entry to 96.
				// The full path stays as the entry's key, so a file used again maps to the same
				// entry.
				this.toolStripLabelFilename.Text = TalvaRel.IO.Path.GetShortenedPath(this.commandFile.FullName, 85);
				this.saveCommandFileToolStripMenuItem.Enabled = false;

				txtCommand.Select();
				txtCommand.Focus();

				// The list is loaded before the usage is registered and saved afterwards, which
				// keeps entries recorded by other instances from being overwritten.
				toolStripMruList1.Load();
				toolStripMruList1.RegisterUsage(new KeyValuePair<string, string>(this.commandFile.FullName, TalvaRel.IO.Path.GetShortenedPath(this.commandFile.FullName, 96)));
				toolStripMruList1.Save();
			}
			catch (Exception ex)
			{
				// Any failure while reading or updating state is shown in a message box and not
				// rethrown. Fields set before the failure keep their new values.
				MessageBox.Show(this, "Unable to open command file. " + ex.Message, "Command file error.", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		/// <summary>
		/// Saves the specified command file.
		/// </summary>

		public void SaveCommandFile(System.IO.FileInfo file)
		{
			try
			{
				// Saving applies the same two-step newline rule as loading, so the file always
				// holds TalvaRel.Environment.NewLine endings whatever the textbox contains.
				string commandText = txtCommand.Text.Replace(TalvaRel.Environment.NewLine, "\n");

				using (System.IO.StreamWriter sw = new System.IO.StreamWriter(file.FullName, false, System.Text.Encoding.Default))
				{
					sw.Write(commandText.Replace("\n", TalvaRel.Environment.NewLine));
					sw.Flush();
					sw.Close();
				}

				this.commandFile = new System.IO.FileInfo(file.FullName);
				this.commandFileText = txtCommand.Text;

				openCommandFileDialog.InitialDirectory = this.commandFile.Directory.FullName;
				openCommandFileDialog.FileName = this.commandFile.Name;

				saveCommandFileDialog.InitialDirectory = this.commandFile.Directory.FullName;
				saveCommandFileDialog.FileName = this.commandFile.Name;

				this.toolStripLabelFilename.Text = TalvaRel.IO.Path.GetShortenedPath(this.commandFile.FullName, 85);
				// The save item is disabled because the text now matches the file just written.
				this.saveCommandFileToolStripMenuItem.Enabled = false;

				toolStripMruList1.Load();
				toolStripMruList1.RegisterUsage(new KeyValuePair<string, string>(this.commandFile.FullName, TalvaRel.IO.Path.GetShortenedPath(this.commandFile.FullName, 96)));
				toolStripMruList1.Save();
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "Unable to save command file. " + ex.Message, "Command file error.", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}

		/// <summary>
		/// Opens a filesystem <see cref="CommonDialog"/> to retrieve the preferred command file filename.
		/// </summary>

		public DialogResult OpenCommandText()
		{
			DialogResult result = this.openCommandFileDialog.ShowDialog();

			if (result == DialogResult.OK)
			{
				OpenCommandFile(new System.IO.FileInfo(openCommandFileDialog.FileName));
			}

			return result;
		}

		/// <summary>
		/// Saves to the current command file, or opens a filesystem <see cref="CommonDialog"/> to retrieve the preferred command file filename.
		/// </summary>

		public DialogResult SaveCommandText()
		{
			DialogResult result = DialogResult.OK;

			// With no current file this falls back to the save dialog, and the dialog's result is
			// returned. Otherwise the result is always OK, even if the save itself fails, because
			// SaveCommandFile reports errors in a message box.
			if (this.commandFile != null)
			{
				SaveCommandFile(this.commandFile);
			}
			else
			{
				result = SaveCommandTextAs();
			}

			return result;
		}

		/// <summary>
		/// Opens a filesystem <see cref="CommonDialog"/> to retrieve the preferred command file filename.
		/// </summary>

		public DialogResult SaveCommandTextAs()
		{
			DialogResult result = saveCommandFileDialog.ShowDialog();

			if (result == DialogResult.OK)
			{
				this.commandFile = new System.IO.FileInfo(saveCommandFileDialog.FileName);
				SaveCommandFile(this.commandFile);
			}

			return result;
		}

		/// <summary>
		/// The handler is detached before the database is disposed and attached again afterwards,
		/// so a Disposed event raised while disposing does not re-enter this method.
		/// </summary>
		private void iDatabase_Disposed(object sender, EventArgs e)
		{
			if (this.executionControl.Database != null)
			{
				if (this.iDatabase != null)
				{
					this.iDatabase.Disposed -= new EventHandler(iDatabase_Disposed);
				}

				this.executionControl.Database.Dispose();
				this.executionControl.Database = null;

				if (this.iDatabase != null)
				{
					this.iDatabase.Disposed += new EventHandler(iDatabase_Disposed);
				}
			}
		}

		/*
		 * Event hooks 
		 */

		private void CommandControl_HandleCreated(object sender, EventArgs e)
		{
			// handleChanged is set only while the window handle exists and reset when the handle
			// is destroyed. Mono raises HandleCreated before the control records the thread that
			// owns the handle, and an Invoke made before that runs on the calling worker thread,
			// so the signal is posted to run once the handle is complete.
			this.BeginInvoke(new MethodInvoker(() => this.handleChanged.Set()));
		}

		private void CommandControl_HandleDestroyed(object sender, EventArgs e)
		{
			this.handleChanged.Reset();
		}

		/*
		 * Command text toolstrip event hooks 
		 */

		/// <summary>
		/// Determine whether the requested drag is valid for our context.
		/// </summary>

		private void commandTextToolStrip_DragEnter(object sender, DragEventArgs e)
		{
			e.Effect = e.Data.GetDataPresent("FileNameW") ? DragDropEffects.Copy : DragDropEffects.None;
		}

		/// <summary>
		/// After establishing a drop context, determine what to do with the contained object(s).
		/// </summary>

		private void commandTextToolStrip_DragDrop(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent("FileNameW"))
			{
				string filename = null;
				// Windows gives the dropped path as an array of one, Mono as the string itself.
				string[] files = e.Data.GetData("FileNameW") as string[] ?? new string[] { (string)e.Data.GetData("FileNameW") };

				// Multiple dropped paths are joined with newlines into one string. That combined
				// string then names a file only when exactly one path is dropped, so a multi-file
				// drop fails the Exists check and opens nothing.
				for (int i = 0; i < files.Length; i++)
				{
					filename += (string.IsNullOrEmpty(filename) ? "" : TalvaRel.Environment.NewLine) + files[i];
				}

				System.IO.FileInfo file = new System.IO.FileInfo(filename);

				if (file.Exists)
				{
					OpenCommandFile(file);
				}
			}
		}

		/*
		 * Command textbox event hooks 
		 */

		private void txtCommand_AutoCompleteRequest(object sender, TalvaRel.Windows.Forms.Win32.SyntaxingTextbox.SyntaxingTextbox.AutoCompleteRequestEventArgs e)
		{
			try
			{
				// Completion is offered only when the filter ends in "."; the text before the dot
				// is compared to each table's ToString ignoring case. For example, "dbo.Orders."
				// completes to "dbo.Orders.Id".
				if (!string.IsNullOrEmpty(e.FilterString) && (e.FilterString.EndsWith(".")))
				{
					string tableInstanceName = e.FilterString.Substring(0, e.FilterString.Length - 1);

					for (int i = 0; i < this.tables.Count; i++)
					{
						iDatabase.Table table = this.tables[i];

						if (this.tables[i].ToString().Equals(tableInstanceName, StringComparison.OrdinalIgnoreCase))
						{
							using (iDatabase iDatabaseClone = (iDatabase)this.iDatabase.Clone())
							{
								iDatabase.Table.ColumnCollection columns = iDatabaseClone.GetTableColumns(table.Schema, table.Name);

								for (int j = 0; j < columns.Count; j++)
								{
									e.AutoCompleteList.Add(e.FilterString + columns[j].Name);
								}
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		private void txtCommand_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Plain string drags are accepted here so the textbox can take them. Mono's textbox
			// does not take them by itself, so there the DragDrop handler inserts them.
			e.Effect = (e.Data.GetDataPresent("FileNameW") || e.Data.GetDataPresent(typeof(string))) ? DragDropEffects.Copy : DragDropEffects.None;
		}

		private void txtCommand_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			if (e.Data.GetDataPresent("FileNameW"))
			{
				commandTextToolStrip_DragDrop(sender, e);
			}
			else if (Type.GetType("Mono.Runtime") != null && e.Data.GetDataPresent(typeof(string)))
			{
				// The text goes in at the drop point; a selection elsewhere is kept, not replaced.
				txtCommand.SelectionStart = txtCommand.GetCharIndexFromPosition(txtCommand.PointToClient(new System.Drawing.Point(e.X, e.Y)));
				txtCommand.SelectionLength = 0;
				InsertCommandText((string)e.Data.GetData(typeof(string)));
			}
		}

		/*
		 * Database instance TreeView event hooks 
		 */

		private void tvDbObjects_KeyUp(object sender, KeyEventArgs e)
		{
			this.OnKeyUp(e);
		}

		private void tvDbObjects_MouseDown(object sender, MouseEventArgs e)
		{
			// Right-clicking or pressing on a node also selects it. A press on empty space leaves
			// the selection unchanged.
			if (this.tvDbObjects.GetNodeAt(e.Location) == null)
				return;

			this.tvDbObjects.SelectedNode = this.tvDbObjects.GetNodeAt(e.Location);
		}

		/// <summary>
		/// Each object kind is read through its own disposable clone of iDatabase, so expanding a
		/// node never shares or disposes the connection held in this.iDatabase. SetNodeText is
		/// called with true before the lookup and false after it, and the two calls must stay
		/// paired around the populate step.
		/// </summary>
		private void tvDbObjects_BeforeExpand(object sender, TreeViewCancelEventArgs e)
		{
			if (e.Node.Tag is iDatabase.View)
			{
				this.SetNodeText(e.Node, true);

				iDatabase.View tagView = (iDatabase.View)e.Node.Tag;

				using (iDatabase iDatabseClone = (iDatabase)this.iDatabase.Clone())
				{
					PopulateViewOptions(iDatabseClone, tagView, e.Node);
				}

				this.SetNodeText(e.Node, false);
			}
			else if (e.Node.Tag is iDatabase.Table)
			{
				this.SetNodeText(e.Node, true);

				iDatabase.Table tagTable = (iDatabase.Table)e.Node.Tag;

				using (iDatabase iDatabseClone = (iDatabase)this.iDatabase.Clone())
				{
					PopulateTableOptions(iDatabseClone, tagTable, e.Node);
				}

				this.SetNodeText(e.Node, false);
			}
			else if (e.Node.Tag is iDatabase.Function)
			{
				this.SetNodeText(e.Node, true);

				iDatabase.Function tagFunction = (iDatabase.Function)e.Node.Tag;

				using (iDatabase iDatabseClone = (iDatabase)this.iDatabase.Clone())
				{
					PopulateFunctionOptions(iDatabseClone, tagFunction, e.Node);
				}

				this.SetNodeText(e.Node, false);
			}
			else if (e.Node.Tag is iDatabase.Procedure)
			{
				this.SetNodeText(e.Node, true);

				iDatabase.Procedure tagProcedure = (iDatabase.Procedure)e.Node.Tag;

				using (iDatabase iDatabseClone = (iDatabase)this.iDatabase.Clone())
				{
					PopulateProcedureOptions(iDatabseClone, tagProcedure, e.Node);
				}

				this.SetNodeText(e.Node, false);
			}
		}

		private void tvDbObjects_AfterSelect(object sender, TreeViewEventArgs e)
		{
			try
			{
				// Only the help-text child node triggers a lookup, and its parent's Tag decides
				// which kind of help text is read. A null result leaves the command text
				// unchanged.
				if ((e.Node == null) || (e.Node.Name != CommandControl.tvObjNodeHelpTextName))
					return;

				TreeNode parentNode = e.Node.Parent;

				using (iDatabase iDatabseClone = (iDatabase)this.iDatabase.Clone())
				{
					if (parentNode.Tag is iDatabase.View)
					{
						iDatabase.View viewObject = (iDatabase.View)parentNode.Tag;
						iDatabase.View.HelpText helpText = iDatabseClone.GetViewHelpText(viewObject);

						if (helpText != null)
						{
							SetCommandText(helpText.ToString());
						}
					}
					else if (parentNode.Tag is iDatabase.Table)
					{
						iDatabase.Table tableObject = (iDatabase.Table)parentNode.Tag;
						iDatabase.Table.HelpText helpText = iDatabseClone.GetTableHelpText(tableObject);
                        
						if (helpText != null)
						{
							SetCommandText(helpText.ToString());
						}
					}
					else if (parentNode.Tag is iDatabase.Function)
					{
						iDatabase.Function functionObject = (iDatabase.Function)parentNode.Tag;
						iDatabase.Function.HelpText helpText = iDatabseClone.GetFunctionHelpText(functionObject);

						if (helpText != null)
						{
							SetCommandText(helpText.ToString());
						}
					}
					else if (parentNode.Tag is iDatabase.Procedure)
					{
						iDatabase.Procedure procedureObject = (iDatabase.Procedure)parentNode.Tag;
						iDatabase.Procedure.HelpText helpText = iDatabseClone.GetProcedureHelpText(procedureObject);

						if (helpText != null)
						{
							SetCommandText(helpText.ToString());
						}
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "Failed retrieving the object's help text. " + ex.Message, "Help text failure.", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}
    }
}
