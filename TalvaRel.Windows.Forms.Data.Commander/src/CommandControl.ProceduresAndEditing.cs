/*
 * Keeps the object browser's stored-procedure nodes and menus in step with the database, refreshes
 * whichever browser node is selected, and handles the editor, the pane toggles, the keyboard
 * shortcuts and the start of a command run. UpdateObjectBroweser is the refresh entry point. It
 * reads the selected node's Tag or Name, clones the connection for a single call, and hands it to
 * the matching Populate method, which rebuilds that node's children; for nodes below an object it
 * refreshes the parent instead and moves the selection up. New procedure nodes get a placeholder
 * "Parameters" child, which PopulateProcedureOptions replaces with real parameter nodes. Both pane
 * toggles refuse to show a pane until iDatabase is set and firstConnection is false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using TalvaRel.Data;
using TalvaRel.Data.Provider;
using TalvaRel.Windows.Forms;

namespace TalvaRel.Windows.Forms.Data.Commander
{
	public partial class CommandControl : UserControl
	{
		#region Private Methods
		/// <summary>
		/// Syncs the "Procedures" root with the given collection in two passes. The first drops
		/// child nodes whose Tag is no longer in the collection; the second appends a node for each
		/// procedure not already present, matched by Equals against node Tags. A null collection
		/// leaves the tree untouched. Nodes that still match are not touched, so any parameters
		/// already loaded under them remain.
		/// </summary>
		private void PopulateProceduresForTreeView(iDatabase.ProcedureCollection procedures)
		{
			if (procedures == null)
				return;

			try
			{
				try
				{
					TreeNode procedureNode = null;
					// Reuses the root when it is already in the tree; a freshly created one is
					// only attached further down if it ends up with children.
					if (tvDbObjects.Nodes["Procedures"] == null)
					{
						procedureNode = new TreeNode("Procedures");
						procedureNode.Name = "Procedures";
						procedureNode.ImageKey = imgKeyProcedure;
						procedureNode.SelectedImageKey = imgKeyProcedure;
					}
					else
					{
						procedureNode = tvDbObjects.Nodes["Procedures"];
					}
					// Remove nodes that may have been deleted outside of the application 
					for (int i = 0; i < procedureNode.Nodes.Count; i++)
					{
						// Every child's Tag is cast to Procedure, so a child carrying anything
						// else throws here and ends in the warning below.
						if (!procedures.Contains((iDatabase.Procedure)procedureNode.Nodes[i].Tag))
						{
							procedureNode.Nodes.RemoveAt(i);
							// Steps the index back because RemoveAt shifts later nodes down. With
							// children [A, B, C] and B gone, B is removed at 1, i returns to 0 and
							// then to 1, so C is still checked.
							i--;
						}
					}
					// Add Nodes to Database Item
					foreach (iDatabase.Procedure procedure in procedures)
					{
						bool found = false;
						// Linear search, so n procedures against m existing nodes cost n × m
						// Equals calls.
						for (int i = 0; i < procedureNode.Nodes.Count; i++)
						{
							if (procedure.Equals((iDatabase.Procedure)procedureNode.Nodes[i].Tag))
							{
								found = true;
							}
						}
						if (!found)
						{
							TreeNode tbl = new TreeNode(procedure.ToDisplayName());
							tbl.ImageKey = imgKeyProcedure;
							tbl.SelectedImageKey = imgKeyProcedure;
							tbl.Tag = procedure;
							// Gives each new procedure node a placeholder child whose key, text
							// and image keys are all "Parameters", so the node can be expanded;
							// PopulateProcedureOptions(TreeNode) clears it and adds the real
							// parameter nodes.
							tbl.Nodes.Add("Parameters", "Parameters", "Parameters", "Parameters");
							procedureNode.Nodes.Add(tbl);
						}
					}

					// The root is attached only when it has children and removed when it has none,
					// so an empty procedure list shows no "Procedures" folder, and a new empty
					// root is simply dropped.
					if (procedureNode.Nodes.Count > 0 && tvDbObjects.Nodes["Procedures"] == null)
					{
						tvDbObjects.Nodes.Add(procedureNode);
					}
					else if (procedureNode.Nodes.Count <= 0 && tvDbObjects.Nodes["Procedures"] != null)
					{
						tvDbObjects.Nodes.Remove(tvDbObjects.Nodes["Procedures"]);
					}

					// Sort reorders the whole tree, so new procedure nodes take their sorted place
					// instead of staying at the end.
					tvDbObjects.Sort();
				}
				finally
				{
					// EndUpdate runs even when the sync throws, before the catch shows its
					// warning.
					tvDbObjects.EndUpdate();
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "Unable to populate a list of available functions for this database. " + ex.Message, "Function Listing failed!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Rebuilds a menu item's drop-down for one procedure: a help-text entry first, then one
		/// entry per parameter, tagged with that parameter and given an icon for its direction.
		/// Parameters are fetched only from SqlDatabase or OleDatabase connections; any other kind
		/// leaves only the help-text entry.
		/// </summary>
		private void PopulateProcedureOptions(iDatabase db, iDatabase.Procedure procedure, ToolStripMenuItem parentItem)
		{
			parentItem.DropDownItems.Clear();
			ToolStripMenuItem helpTextItem = new ToolStripMenuItem(tvObjNodeSqlHelpTextLabel);
			helpTextItem.Image = dataObjectImageList.Images[imgKeySqlScript];
			helpTextItem.Click += toolStripMenuItemObjectHelpText_Click;
			// The help-text entry is added before the try, so it stays in the menu even when
			// fetching parameters fails.
			parentItem.DropDownItems.Add(helpTextItem);
			try
			{
				iDatabase.Procedure.ParameterCollection parameters = null;
				if (db is SqlDatabase)
					parameters = ((SqlDatabase)db).GetProcedureParameters(procedure.Schema, procedure.Name);
				else if (db is OleDatabase)
					parameters = ((OleDatabase)db).GetProcedureParameters(procedure.Schema, procedure.Name);
				if (parameters != null)
				{
					foreach (iDatabase.Procedure.Parameter parameter in parameters)
					{
						ToolStripMenuItem parameterItem = new ToolStripMenuItem(parameter.ToDisplayName());
						parameterItem.Tag = parameter;
						// A mode other than these three leaves the entry without an image.
						switch (parameter.Mode)
						{
							case iDatabase.Procedure.Parameter.Modes.Input:
								parameterItem.Image = dataObjectImageList.Images[imgKeyInput];
								break;
							case iDatabase.Procedure.Parameter.Modes.Output:
								parameterItem.Image = dataObjectImageList.Images[imgKeyOutput];
								break;
							case iDatabase.Procedure.Parameter.Modes.InputOutput:
								parameterItem.Image = dataObjectImageList.Images[imgKeyInputOutput];
								break;
						}
						parameterItem.Click += toolStripMenuItemParameter_Click;
						parentItem.DropDownItems.Add(parameterItem);
					}
				}
				parentItem.Enabled = parentItem.DropDownItems.Count > 0;
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "Unable to populate a list of object parameters. " + ex.Message, "Parameter Listing failed!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Tree counterpart of the menu overload. Clearing the children also removes the
		/// "Parameters" placeholder added by PopulateProceduresForTreeView, and each parameter
		/// becomes a child node whose image keys follow its mode. If the fetch throws, the node
		/// stays empty after the warning.
		/// </summary>
		private void PopulateProcedureOptions(iDatabase db, iDatabase.Procedure procedure, TreeNode parentNode)
		{
			parentNode.Nodes.Clear();
			try
			{
				iDatabase.Procedure.ParameterCollection parameters = null;
				if (db is SqlDatabase)
					parameters = ((SqlDatabase)db).GetProcedureParameters(procedure.Schema, procedure.Name);
				else if (db is OleDatabase)
					parameters = ((OleDatabase)db).GetProcedureParameters(procedure.Schema, procedure.Name);
				if (parameters != null)
				{
					foreach (iDatabase.Procedure.Parameter parameter in parameters)
					{
						TreeNode parameterNode = new TreeNode(parameter.ToDisplayName());
						parameterNode.Tag = parameter;
						switch (parameter.Mode)
						{
							case iDatabase.Procedure.Parameter.Modes.Input:
								parameterNode.ImageKey = imgKeyInput;
								parameterNode.SelectedImageKey = imgKeyInput;
								break;
							case iDatabase.Procedure.Parameter.Modes.Output:
								parameterNode.ImageKey = imgKeyOutput;
								parameterNode.SelectedImageKey = imgKeyOutput;
								break;
							case iDatabase.Procedure.Parameter.Modes.InputOutput:
								parameterNode.ImageKey = imgKeyInputOutput;
								parameterNode.SelectedImageKey = imgKeyInputOutput;
								break;
						}
						parentNode.Nodes.Add(parameterNode);
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "Unable to populate a list of object parameters. " + ex.Message, "Parameter Listing failed!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Refreshes whatever the selected browser node stands for, checked in this order: objects
		/// by Tag type, folders by Name, then nodes below an object. Each branch takes a clone of
		/// the connection, held only for the one Populate call and disposed by using. With nothing
		/// selected, the whole database is reloaded.
		/// </summary>
		private void UpdateObjectBroweser()
		{
			TreeNode selectedNode;
			if (tvDbObjects.SelectedNode == null)
			{
				using(iDatabase db = (iDatabase)Database.Clone())
					PopulateDatabaseObjects(db);
				return;
			}
			
			selectedNode = tvDbObjects.SelectedNode;
			// Object nodes are matched by Tag type before any folder name, so a node carrying an
			// object is always refreshed as that object.
			if (selectedNode.Tag is iDatabase.View)
			{
				iDatabase.View view = (iDatabase.View)selectedNode.Tag;
				using(iDatabase db = (iDatabase)iDatabase.Clone())
					PopulateViewOptions(db, view, selectedNode);
			}
			else if (selectedNode.Tag is iDatabase.Table)
			{
				iDatabase.Table table = (iDatabase.Table)selectedNode.Tag;
				using(iDatabase db = (iDatabase)iDatabase.Clone())
					PopulateTableOptions(db, table, selectedNode);
			}
			else if (selectedNode.Tag is iDatabase.Function)
			{
				iDatabase.Function function = (iDatabase.Function)selectedNode.Tag;
				using(iDatabase db = (iDatabase)iDatabase.Clone())
					PopulateFunctionOptions(db, function, selectedNode);
			}
			else if (selectedNode.Tag is iDatabase.Procedure)
			{
				iDatabase.Procedure procedure = (iDatabase.Procedure)selectedNode.Tag;
				using(iDatabase db = (iDatabase)iDatabase.Clone())
					PopulateProcedureOptions(db, procedure, selectedNode);
			}
			else if (selectedNode.Name == "Tables")
			{
				using(iDatabase db = (iDatabase)iDatabase.Clone())
				{
					// Both PopulateTables and PopulateTablesForTreeView get the same collection,
					// read once; the Views, Functions and Procedures folders below work the same
					// way.
					iDatabase.TableCollection tables = db.GetTables();
					PopulateTables(tables);
					PopulateTablesForTreeView(tables);
				}
			}
			else if (selectedNode.Name == "Columns" && selectedNode.Parent.Parent.Name == "Tables")
			{
				iDatabase.Table table = (iDatabase.Table)selectedNode.Parent.Tag;
				using(iDatabase db = (iDatabase)iDatabase.Clone())
					PopulateTableColumns(db, table, selectedNode);
			}
			else if (selectedNode.Name == "Views")
			{
				using(iDatabase db = (iDatabase)iDatabase.Clone())
				{
					iDatabase.ViewCollection views = db.GetViews();
					PopulateViews(views);
					PopulateViewsForTreeView(views);
				}
			}
			else if (selectedNode.Name == "Columns" && selectedNode.Parent.Parent.Name == "Views")
			{
				iDatabase.View view = (iDatabase.View)selectedNode.Parent.Tag;
				using(iDatabase db = (iDatabase)iDatabase.Clone())
					PopulateViewColumns(db, view, selectedNode);
			}
			else if (selectedNode.Name == "Functions")
			{
				using(iDatabase db = (iDatabase)iDatabase.Clone())
				{
					iDatabase.FunctionCollection functions = ((SqlDatabase)db).GetFunctions();
					PopulateFunctions(functions);
					PopulateFunctionsForTreeView(functions);
				}
			}
			else if (selectedNode.Name == "Procedures")
			{
				using(iDatabase db = (iDatabase)iDatabase.Clone())
				{
					iDatabase.ProcedureCollection procedures = null;
					// Procedures are fetched only from SqlDatabase or OleDatabase; for other
					// connection kinds the collection stays null and neither call is made.
					if (db is SqlDatabase)
						procedures = ((SqlDatabase)db).GetProcedures();
					else if (db is OleDatabase)
						procedures = ((OleDatabase)db).GetProcedures();
					if (procedures != null)
					{
						PopulateProcedures(procedures);
						PopulateProceduresForTreeView(procedures);
					}
				}
			}
			else
			{
				// Select the parent in either of these cases
				if (selectedNode.Parent != null && selectedNode.Parent.Name == "Columns" && selectedNode.Parent.Parent.Tag is iDatabase.View)
				{
					// A column under a view's Columns folder reloads that folder and moves the
					// selection up to it, returning early so the reselect at the end is skipped.
					iDatabase.View view = (iDatabase.View)selectedNode.Parent.Parent.Tag;
					using(iDatabase db = (iDatabase)iDatabase.Clone())
						PopulateViewColumns(db, view, selectedNode.Parent);
					tvDbObjects.SelectedNode = selectedNode.Parent;
					return;
				}
				else if (selectedNode.Parent != null && selectedNode.Parent.Tag is iDatabase.View)
				{
					// Checked after the Columns case, so a view's column is handled there; any
					// other direct child of a view reloads the view's options and selects the
					// view.
					iDatabase.View view = (iDatabase.View)selectedNode.Parent.Tag;
					using(iDatabase db = (iDatabase)iDatabase.Clone())
						PopulateViewOptions(db, view, selectedNode.Parent);
					tvDbObjects.SelectedNode = selectedNode.Parent;
					return;
				}
				else if (selectedNode.Parent != null && selectedNode.Parent.Parent != null && selectedNode.Parent.Parent.Tag is iDatabase.View)
				{
					iDatabase.View view = (iDatabase.View)selectedNode.Parent.Parent.Tag;
					using(iDatabase db = (iDatabase)iDatabase.Clone())
						PopulateViewOptions(db, view, selectedNode.Parent);
					tvDbObjects.SelectedNode = selectedNode.Parent;
					return;
				}
				else if (selectedNode.Parent != null && selectedNode.Parent.Name == "Columns" && selectedNode.Parent.Parent.Tag is iDatabase.Table)
				{
					iDatabase.Table table = (iDatabase.Table)selectedNode.Parent.Parent.Tag;
					using(iDatabase db = (iDatabase)iDatabase.Clone())
						PopulateTableColumns(db, table, selectedNode.Parent);
					tvDbObjects.SelectedNode = selectedNode.Parent;
					return;
				}
				else if (selectedNode.Parent != null && selectedNode.Name == tvObjNodeTablePrimaryKeysName && selectedNode.Parent.Tag is iDatabase.Table)
				{
					// The key and index folder nodes themselves are refreshed in place and fall
					// through to the final line, which reselects them; the later branches handle
					// nodes inside those folders and move the selection up.
					iDatabase.Table table = (iDatabase.Table)selectedNode.Parent.Tag;
					using(iDatabase db = (iDatabase)iDatabase.Clone())
						PopulateTablePrimaryKeys(db, table, selectedNode);
				}
				else if (selectedNode.Parent != null && selectedNode.Name == tvObjNodeTableForeignKeysName && selectedNode.Parent.Tag is iDatabase.Table)
				{
					iDatabase.Table table = (iDatabase.Table)selectedNode.Parent.Tag;
					using(iDatabase db = (iDatabase)iDatabase.Clone())
						PopulateTableForeignKeys(db, table, selectedNode);
				}
				else if (selectedNode.Parent != null && selectedNode.Name == "Indexes" && selectedNode.Parent.Tag is iDatabase.Table)
				{
					iDatabase.Table table = (iDatabase.Table)selectedNode.Parent.Tag;
					using(iDatabase db = (iDatabase)iDatabase.Clone())
						PopulateTableIndexes(db, table, selectedNode);
				}
				else if (selectedNode.Parent != null && selectedNode.Parent.Name == tvObjNodeTablePrimaryKeysName && selectedNode.Parent.Parent.Tag is iDatabase.Table)
				{
					iDatabase.Table table = (iDatabase.Table)selectedNode.Parent.Parent.Tag;
					using(iDatabase db = (iDatabase)iDatabase.Clone())
						PopulateTablePrimaryKeys(db, table, selectedNode.Parent);
					tvDbObjects.SelectedNode = selectedNode.Parent;
					return;
				}
				else if (selectedNode.Parent != null && selectedNode.Parent.Name == tvObjNodeTableForeignKeysName && selectedNode.Parent.Parent.Tag is iDatabase.Table)
				{
					iDatabase.Table table = (iDatabase.Table)selectedNode.Parent.Parent.Tag;
					using(iDatabase db = (iDatabase)iDatabase.Clone())
						PopulateTableForeignKeys(db, table, selectedNode.Parent);
					tvDbObjects.SelectedNode = selectedNode.Parent;
					return;
				}
				else if (selectedNode.Parent != null && selectedNode.Parent.Name == "Indexes" && selectedNode.Parent.Parent.Tag is iDatabase.Table)
				{
					iDatabase.Table table = (iDatabase.Table)selectedNode.Parent.Parent.Tag;
					using(iDatabase db = (iDatabase)iDatabase.Clone())
						PopulateTableIndexes(db, table, selectedNode.Parent);
					tvDbObjects.SelectedNode = selectedNode.Parent;
					return;
				}
				else if (selectedNode.Parent != null && selectedNode.Parent.Tag is iDatabase.Function)
				{
					iDatabase.Function function = (iDatabase.Function)selectedNode.Parent.Tag;
					using(iDatabase db = (iDatabase)iDatabase.Clone())
						PopulateFunctionOptions(db, function, selectedNode.Parent);
					tvDbObjects.SelectedNode = selectedNode.Parent;
					return;
				}
				else if (selectedNode.Parent != null && selectedNode.Parent.Tag is iDatabase.Procedure)
				{
					// Parameter nodes under a procedure end up here: the procedure's parameters
					// are reloaded and the procedure node becomes the selection.
					iDatabase.Procedure procedure = (iDatabase.Procedure)selectedNode.Parent.Tag;
					using(iDatabase db = (iDatabase)iDatabase.Clone())
						PopulateProcedureOptions(db, procedure, selectedNode.Parent);
					tvDbObjects.SelectedNode = selectedNode.Parent;
					return;
				}
				else
				{
					// A node matched by none of the cases reloads the whole database, as the
					// no-selection case does.
					using(iDatabase db = (iDatabase)Database.Clone())
						PopulateDatabaseObjects(db);
				}
			}
			// Reached only by branches that refreshed the selected node itself or reloaded
			// everything; it sets the selection back to the node held from before the refresh.
			tvDbObjects.SelectedNode = selectedNode;
		}
		#endregion

		#region Misc.
		/// <summary>
		/// Widens a tool-strip combo box to fit its longest item: each item's measured text plus 16
		/// pixels, never less than the box's current width. For a width of 100 and items measuring
		/// 150 and 90, the candidates are 166 and 106, so DropDownWidth and Width both become 166.
		/// With no items, both become 125 whatever the current width.
		/// </summary>
		private void ResizeCombobox(ToolStripComboBox cbo)
		{
			Graphics g = this.CreateGraphics();
			int newWidth = 125;
			int maxWidth = newWidth;
			int originalWidth = cbo.Width;
			foreach (object obj in cbo.Items)
			{
				newWidth = Math.Max(originalWidth, (int)g.MeasureString(obj.ToString(), cbo.Font).Width + 16);
				if (maxWidth < newWidth)
					maxWidth = newWidth;
			}
			if (cbo.DropDownWidth != maxWidth)
				cbo.DropDownWidth = maxWidth;
			// The box's own width is set to the drop-down width, so the closed box grows along
			// with its list.
			newWidth = cbo.DropDownWidth;
			if (cbo.Width != newWidth)
				cbo.Width = newWidth;
			g.Dispose();
			g = null;
		}

		private void SelectAllCommandText()
		{
			txtCommand.SelectAll();
		}
		private void CutCommandText()
		{
			txtCommand.Cut();
		}
		private void CopyCommandText()
		{
			txtCommand.Copy();
		}
		private void PasteCommandText()
		{
			DataFormats.GetFormat(DataFormats.Text);
			txtCommand.Paste();
		}
		private void UndoCommandText()
		{
			txtCommand.Undo();
		}
		private void RedoCommandText()
		{
		}
		/// <summary>
		/// Removes the selected range by rebuilding Text, then puts the caret where the selection
		/// began, with nothing selected; with no selection, Remove of length 0 leaves the text as
		/// it was.
		/// </summary>
		private void DeleteCommandText()
		{
			int selStart = txtCommand.SelectionStart;
			txtCommand.Text = txtCommand.Text.Remove(txtCommand.SelectionStart, txtCommand.SelectionLength);
			txtCommand.SelectionStart = selStart;
			txtCommand.SelectionLength = 0;
		}

		/// <summary>
		/// Collapses or expands the browser side of spltCntStrucData. Hiding always works, but
		/// showing is allowed only once iDatabase is set and firstConnection is false. Either way,
		/// the toolbar button's image and text are set from the pane's final state, so the button
		/// matches the pane even when nothing changed.
		/// </summary>
		private void ToggleBrowserPane(bool visible)
		{
			if (this.IsDisposed)
				return;
			try
			{
				if (visible && spltCntStrucData.Panel1Collapsed)
				{
					if (iDatabase != null && firstConnection == false)
					{
						spltCntStrucData.Panel1Collapsed = false;
						// Invalidate makes the editor repaint after the split layout changes.
						txtCommand.Invalidate();
					}
				}
				else if (visible == false && spltCntStrucData.Panel1Collapsed == false)
				{
					spltCntStrucData.Panel1Collapsed = true;
					txtCommand.Invalidate();
				}
				if (spltCntStrucData.Panel1Collapsed)
				{
					toolStripButtonBrowsersPane.Image = toggleViewImageList.Images["ViewWithBrowser"];
					toolStripButtonBrowsersPane.Text = "Show Browser Pane";
				}
				else
				{
					toolStripButtonBrowsersPane.Image = toggleViewImageList.Images["ViewNoBrowser"];
					toolStripButtonBrowsersPane.Text = "Hide Browser Pane";
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "Unable to toggle the browser pane. " + ex.Message, "Browser pane error.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
		}
		/// <summary>
		/// Same rules as ToggleBrowserPane, applied to the results side (Panel2 of
		/// spltCntQueryData); Ctrl+R passes the current collapsed state, which makes the call a
		/// toggle.
		/// </summary>
		private void ToggleResultsPane(bool visible)
		{
			if (this.IsDisposed)
				return;
			try
			{
				if (visible && spltCntQueryData.Panel2Collapsed)
				{
					if (iDatabase != null && firstConnection == false)
					{
						spltCntQueryData.Panel2Collapsed = false;
						txtCommand.Invalidate();
					}
				}
				else if (visible == false && spltCntQueryData.Panel2Collapsed == false)
				{
					spltCntQueryData.Panel2Collapsed = true;
					txtCommand.Invalidate();
				}
				if (spltCntQueryData.Panel2Collapsed)
				{
					toolStripButtonResultsPane.Image = toggleViewImageList.Images["ViewWithResults"];
					toolStripButtonResultsPane.Text = "Show Results Pane";
				}
				else
				{
					toolStripButtonResultsPane.Image = toggleViewImageList.Images["ViewNoResults"];
					toolStripButtonResultsPane.Text = "Hide Results Pane";
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "Unable to toggle the results pane. " + ex.Message, "Results pane error.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
		}
		private void ShowEventLog()
		{
			// The results pane stays closed before a connection, but the events tab is still
			// selected; DoEvents lets the tab change paint before the caller continues.
			ToggleResultsPane(true);
			if (tcDataOutput.SelectedTab != tpEvents)
			{
				tcDataOutput.SelectedTab = tpEvents;
				Application.DoEvents();
			}
		}
		private void ShowResults()
		{
			ToggleResultsPane(true);
			if (tcDataOutput.SelectedTab != tpResults)
			{
				tcDataOutput.SelectedTab = tpResults;
				Application.DoEvents();
			}
		}

		private void OnConnectionChange(DatabaseEventArgs e)
		{
			// Raises ConnectionChange only when a handler is attached; OnConnectionRequest follows
			// the same pattern.
			if (ConnectionChange != null) ConnectionChange(this, e);
		}
		private void OnConnectionRequest(DatabaseEventArgs e)
		{
			if (ConnectionRequest != null) ConnectionRequest(this, e);
		}
		#endregion

		#region "Event" Handlers
		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);
			// Parent Events
			if (this.Parent != null)
			{
				// Removing before adding stops the same parent from getting a second Parent_KeyUp
				// subscription when this runs again.
				this.Parent.KeyUp -= new KeyEventHandler(Parent_KeyUp);
				this.Parent.KeyUp += new KeyEventHandler(Parent_KeyUp);
			}
		}
		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);
			// F5 refreshes the browser when the tree or its tab has focus, and otherwise runs the
			// command if executionControl allows it; Ctrl+R toggles the results pane.
			switch (e.KeyCode)
			{
				case Keys.F5:
					if (tvDbObjects.Focused || tcBrowser.Focused || tpDatabaseStructure.Focused)
						UpdateObjectBroweser();
					else if (executionControl.Executable)
						Execute();
					break;
				case Keys.R:
					if (e.Control)
						ToggleResultsPane(spltCntQueryData.Panel2Collapsed);
					break;
			}
		}
		protected override void WndProc(ref Message m)
		{
			// Mono passes the focus that comes back to this control (the window activated again, a
			// balloon closed) on to the active SplitContainer itself, after it cleared the controls
			// active inside it; there the innermost active control, or else the editor, takes it.
			if (m.Msg == 0x0007 && Type.GetType("Mono.Runtime") != null)
			{
				// Walks down nested ContainerControl ActiveControl links to the innermost control
				// that was active; if that ends on nothing or on a container, the command editor
				// takes focus instead.
				Control active = this.ActiveControl;
				while (active is ContainerControl && ((ContainerControl)active).ActiveControl != null)
					active = ((ContainerControl)active).ActiveControl;
				if (active == null || active is ContainerControl)
					active = txtCommand;
				// When focusing succeeds the message is consumed; when it fails, the base WndProc
				// handles it as usual.
				if (active.Focus())
					return;
			}
			base.WndProc(ref m);
		}
		#endregion

		#region "Public" Methods
		/// <summary>
		/// Replaces the whole script, puts the caret at the start and gives the editor focus.
		/// </summary>
		public void SetCommandText(string text)
		{
			try
			{
				txtCommand.Text = text;
				txtCommand.SelectionStart = 0;
				txtCommand.SelectionLength = 0;
				txtCommand.Select();
				txtCommand.Focus();
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "Unable to set the text of the script." + TalvaRel.Environment.NewLine + ex.Message, "Scripting Error.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
		}
		/// <summary>
		/// Replaces the current selection with text and leaves the caret right after it. For
		/// "SELECT x" with the x selected (start 7, length 1) and text "*", the result is "SELECT
		/// *" with the caret at 8. A null text throws inside the try and is shown as a warning.
		/// </summary>
		public void InsertCommandText(string text)
		{
			try
			{
				int selStart = txtCommand.SelectionStart;
				int selLength = txtCommand.SelectionLength;
				string stdTxt = txtCommand.Text.Remove(selStart, selLength);
				txtCommand.Text = stdTxt.Insert(selStart, text);
				txtCommand.SelectionStart = selStart + text.Length;
				txtCommand.SelectionLength = 0;
				txtCommand.Select();
				txtCommand.Focus();
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, "Unable to insert text into the script." + TalvaRel.Environment.NewLine + ex.Message, "Scripting Error.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
		}
		/// <summary>
		/// Runs the selected text if anything is selected, otherwise the whole script, trimmed
		/// either way. It does nothing while a run is in progress, when the script is blank, or
		/// when a non-empty selection holds only whitespace.
		/// </summary>
		public void Execute()
		{
			if (executionControl.Executing || txtCommand.Text.Trim() == string.Empty || (txtCommand.SelectionLength > 0 && txtCommand.Text.Substring(txtCommand.SelectionStart, txtCommand.SelectionLength).Trim() == string.Empty))
				return;
			// Puts the UI into its running state: execute disabled, abort enabled, progress disc
			// reset and shown, elapsed time and the table, column and row counters zeroed, and the
			// status timer started. DoEvents repaints all of this before the command starts.
			this.Cursor = Cursors.WaitCursor;
			toolStripButtonExecute.Enabled = false;
			toolStripButtonAbort.Enabled = true;
			toolStripProgressDisc.Enabled = true;
			toolStripProgressDisc.Reset();
			toolStripProgressDisc.Visible = toolStripProgressDisc.Enabled;
			toolStripStatusExecDuration.Text = "00:00:00";
			executionTimeSpan = new TimeSpan(0);
			executionStartedAt = DateTime.Now;
			statusTimer.Enabled = true;
			tsTablesCount.Text = "0";
			tsColumnsCount.Text = "0";
			tsRowsCount.Text = "0";
			Application.DoEvents();
			try
			{
				string sqlCommand = string.Empty;
				if (txtCommand.SelectionLength > 0)
					sqlCommand = txtCommand.Text.Substring(txtCommand.SelectionStart, txtCommand.SelectionLength).Trim();
				else
					sqlCommand = txtCommand.Text.Trim();

				// On a normal return this method leaves the running state in place; only the catch
				// below restores the controls.
				executionControl.CommandText = sqlCommand;
				executionControl.Execute();
			}
			catch (Exception ex)
			{
				executionCompletedAt = DateTime.Now;
				// Elapsed time comes from the tick difference: a failure 25,000,000 ticks after
				// the start gives 2.5 seconds.
				executionTimeSpan = new TimeSpan(executionCompletedAt.Ticks - executionStartedAt.Ticks);
				Cursor = Cursors.Default;
				toolStripButtonExecute.Enabled = true;
				toolStripButtonAbort.Enabled = false;
				toolStripProgressDisc.Enabled = false;
				toolStripProgressDisc.Reset();
				toolStripProgressDisc.Visible = toolStripProgressDisc.Enabled;
				statusTimer.Enabled = false;
				Application.DoEvents();
				MessageBox.Show(this, "Unable to process the script." + TalvaRel.Environment.NewLine + ex.Message, "Scripting Error.", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
		}

		/// <summary>
		/// Starts a blank script with no file: clears the stored file and its text, empties both
		/// file dialogs' names, shows "." as the file label, disables the new and save items, and
		/// focuses the editor.
		/// </summary>
		public void NewCommandFile()
		{
			commandFile = null;
			commandFileText = null;

			txtCommand.Text = string.Empty;

			toolStripLabelFilename.Text = ".";
			openCommandFileDialog.FileName = string.Empty;
			saveCommandFileDialog.FileName = string.Empty;

			newCommandFileToolStripMenuItem.Enabled = false;
			saveCommandFileToolStripMenuItem.Enabled = false;

			txtCommand.Select();
			txtCommand.Focus();
		}
		#endregion
	}
}
