/*
 * Handles the command editor control's menus, toolbar buttons, context menu, status timer and
 * execution events, routing each user action to helper methods of the same partial class. Object
 * menus read the database object stored in each item's Tag and query a cloned iDatabase, so the
 * control's own instance is not tied up and each clone is disposed after use. Execution events
 * update the event log, the status counters and the button states, and record any error in
 * commandError. That error then decides at completion whether the results or the event log are
 * shown. File actions first offer to save unsaved text, and the status timer shows elapsed or last
 * run time.
 */
using System;
using System.Windows.Forms;
using TalvaRel.Windows.Forms.Data;

namespace TalvaRel.Windows.Forms.Data.Commander {
	public partial class CommandControl : System.Windows.Forms.UserControl
	{
		#region Form Overrides
		/// <summary>
		/// Along with the designer components, disposes the control's iDatabase and clears the
		/// field, so later handlers that test it for null see it as gone.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing){
				if(components != null){
					components.Dispose();
				}
				if(iDatabase != null){
					iDatabase.Dispose();
					iDatabase = null;
				}
			}
			base.Dispose( disposing );
		}
		#endregion
		
		#region Methods

		#region ToolStripMenu...

		/// <summary>
		/// Inserts the text form of the procedure held in the clicked item's Tag at the editor's
		/// insertion point, rather than replacing the whole command.
		/// </summary>
		private void toolStripMenuItemProcedure_Click(object sender, EventArgs e)
		{
			TalvaRel.Data.iDatabase.Procedure toolStripMenuItemProc = (TalvaRel.Data.iDatabase.Procedure)((ToolStripMenuItem)sender).Tag;
			InsertCommandText(toolStripMenuItemProc.ToString());
		}

		/// <summary>
		/// Replaces the whole command text with the definition of the object the help item belongs
		/// to. Nothing happens unless the connection is a SqlDatabase and the object is a view,
		/// table, function or procedure.
		/// </summary>
		private void toolStripMenuItemObjectHelpText_Click(object sender, EventArgs e)
		{
			try{
				ToolStripMenuItem toolStripMenuItemHelpText = (ToolStripMenuItem)sender;
				// The help item sits in the object's submenu, so the database object is read from
				// the owning item's Tag, not from the clicked item.
				toolStripMenuItemHelpText = (ToolStripMenuItem)toolStripMenuItemHelpText.OwnerItem;
				// Queries run on a clone, which the using block disposes even when a lookup
				// throws.
				using(TalvaRel.Data.iDatabase idb = (TalvaRel.Data.iDatabase)iDatabase.Clone()){
					if(toolStripMenuItemHelpText.Tag is TalvaRel.Data.iDatabase.View && iDatabase is TalvaRel.Data.Provider.SqlDatabase){
						TalvaRel.Data.iDatabase.View toolStripMenuItemView = (TalvaRel.Data.iDatabase.View)toolStripMenuItemHelpText.Tag;
						var focusedObjectHelpText = ((TalvaRel.Data.Provider.SqlDatabase)idb).GetViewHelpText(toolStripMenuItemView.Schema, toolStripMenuItemView.Name);
						SetCommandText(focusedObjectHelpText.ToString());
					}else
						if(toolStripMenuItemHelpText.Tag is TalvaRel.Data.iDatabase.Table && iDatabase is TalvaRel.Data.Provider.SqlDatabase){
							TalvaRel.Data.iDatabase.Table toolStripMenuItemTable = (TalvaRel.Data.iDatabase.Table)toolStripMenuItemHelpText.Tag;
							var focusedObjectHelpText = ((TalvaRel.Data.Provider.SqlDatabase)idb).GetTableHelpText(toolStripMenuItemTable.Schema, toolStripMenuItemTable.Name);
							SetCommandText(focusedObjectHelpText.ToString());
						}else
							if(toolStripMenuItemHelpText.Tag is TalvaRel.Data.iDatabase.Function && iDatabase is TalvaRel.Data.Provider.SqlDatabase){
								TalvaRel.Data.iDatabase.Function toolStripMenuItemFunction = (TalvaRel.Data.iDatabase.Function)toolStripMenuItemHelpText.Tag;
								var focusedObjectHelpText = ((TalvaRel.Data.Provider.SqlDatabase)idb).GetFunctionHelpText(toolStripMenuItemFunction.Schema, toolStripMenuItemFunction.Name);
								SetCommandText(focusedObjectHelpText.ToString());
							}else
								if(toolStripMenuItemHelpText.Tag is TalvaRel.Data.iDatabase.Procedure && iDatabase is TalvaRel.Data.Provider.SqlDatabase){
									TalvaRel.Data.iDatabase.Procedure toolStripMenuItemProcedure = (TalvaRel.Data.iDatabase.Procedure)toolStripMenuItemHelpText.Tag;
									var focusedObjectHelpText = ((TalvaRel.Data.Provider.SqlDatabase)idb).GetProcedureHelpText(toolStripMenuItemProcedure.Schema, toolStripMenuItemProcedure.Name);
									SetCommandText(focusedObjectHelpText.ToString());
								}
				}
			}catch(Exception ex){
				// Lookup failures are shown as a warning and leave the command text unchanged.
				MessageBox.Show(this, "Failed retrieving the object's help text. " + ex.Message, "Help text failure.", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// Inserts the parameter item's display text, not the Tag, for function and procedure
		/// parameters alike; an item with any other Tag inserts nothing.
		/// </summary>
		private void toolStripMenuItemParameter_Click(object sender, EventArgs e)
		{
			ToolStripMenuItem toolStripMenuItemParameter = (ToolStripMenuItem)sender;
			if(toolStripMenuItemParameter.Tag is TalvaRel.Data.iDatabase.Function.Parameter){
				TalvaRel.Data.iDatabase.Function.Parameter toolStripMenuItemFunctionParameter = (TalvaRel.Data.iDatabase.Function.Parameter)toolStripMenuItemParameter.Tag;
				InsertCommandText(toolStripMenuItemParameter.Text);
			}else if(toolStripMenuItemParameter.Tag is TalvaRel.Data.iDatabase.Procedure.Parameter){
				TalvaRel.Data.iDatabase.Procedure.Parameter toolStripMenuItemProcedureParameter = (TalvaRel.Data.iDatabase.Procedure.Parameter)toolStripMenuItemParameter.Tag;
				InsertCommandText(toolStripMenuItemParameter.Text);
			}
		}

		/// <summary>
		/// The table's submenu is rebuilt each time it opens, so its options reflect the database's
		/// current state; the view, function and procedure handlers below follow the same pattern.
		/// </summary>
		private void toolStripMenuItemTable_DropDownOpening(object sender, EventArgs e)
		{
			ToolStripMenuItem toolStripMenuItemTable = (ToolStripMenuItem)sender;
			TalvaRel.Data.iDatabase.Table table = (TalvaRel.Data.iDatabase.Table)toolStripMenuItemTable.Tag;
			using(TalvaRel.Data.iDatabase idb = (TalvaRel.Data.iDatabase)iDatabase.Clone()){
				PopulateTableOptions(idb, table, toolStripMenuItemTable);
			}
		}

		private void toolStripMenuItemView_DropDownOpening(object sender, EventArgs e)
		{
			ToolStripMenuItem toolStripMenuItemView = (ToolStripMenuItem)sender;
			TalvaRel.Data.iDatabase.View view = (TalvaRel.Data.iDatabase.View)toolStripMenuItemView.Tag;
			using(TalvaRel.Data.iDatabase idb = (TalvaRel.Data.iDatabase)iDatabase.Clone()){
				PopulateViewOptions(idb, view, toolStripMenuItemView);
			}
		}

		private void toolStripMenuItemFunction_DropDownOpening(object sender, EventArgs e)
		{
			ToolStripMenuItem toolStripMenuItemFunction = (ToolStripMenuItem)sender;
			TalvaRel.Data.iDatabase.Function function = (TalvaRel.Data.iDatabase.Function)toolStripMenuItemFunction.Tag;
			using(TalvaRel.Data.iDatabase idb = (TalvaRel.Data.iDatabase)iDatabase.Clone()){
				PopulateFunctionOptions(idb, function, toolStripMenuItemFunction);
			}
		}

		private void toolStripMenuItemProcedure_DropDownOpening(object sender, EventArgs e)
		{
			ToolStripMenuItem toolStripMenuItemProcedure = (ToolStripMenuItem)sender;
			TalvaRel.Data.iDatabase.Procedure procedure = (TalvaRel.Data.iDatabase.Procedure)toolStripMenuItemProcedure.Tag;
			using(TalvaRel.Data.iDatabase idb = (TalvaRel.Data.iDatabase)iDatabase.Clone()){
				PopulateProcedureOptions(idb, procedure, toolStripMenuItemProcedure);
			}
		}

		#endregion

		#region ToolStripComboBox...

		/// <summary>
		/// All three combo boxes share ResizeCombobox, so their width is recalculated on every text
		/// change.
		/// </summary>
		private void toolStripComboBoxDatabases_TextChanged(object sender, System.EventArgs e)
		{
			ResizeCombobox((ToolStripComboBox)sender);
		}

		private void toolStripComboBoxTables_TextChanged(object sender, System.EventArgs e)
		{
			ResizeCombobox((ToolStripComboBox)sender);
		}

		private void toolStripComboBoxTableColumns_TextChanged(object sender, System.EventArgs e)
		{
			ResizeCombobox((ToolStripComboBox)sender);
		}
		#endregion

		#region ToolStripButton...

		private void toolStripButtonClearScript_Click(object sender, System.EventArgs e)
		{
			txtCommand.Text = String.Empty;
		}

		/// <summary>
		/// Timed execution stays available only while a manual execute is possible.
		/// </summary>
		private void toolStripButtonExecute_EnabledChanged(object sender, System.EventArgs e)
		{
			toolStripButtonTimedExecution.Enabled = toolStripButtonExecute.Enabled;
		}

		private void toolStripButtonExecute_Click(object sender, System.EventArgs e)
		{
			Execute();
		}

		/// <summary>
		/// The Aborting check and disabling the button first keep repeated clicks from calling
		/// Abort on a run that is already stopping.
		/// </summary>
		private void toolStripButtonAbort_Click(object sender, System.EventArgs e)
		{
			if(!executionControl.Aborting){
				toolStripButtonAbort.Enabled = false;
				try{
					executionControl.Abort();
				}catch(Exception){
					// On a sql server 2000 an exception is thrown when aborting because the connection is busy.
					// The error is probably a fault in the ADO library, we'll swallow it.
				}
			}
		}

		/// <summary>
		/// The Checked state tells whether a timed schedule is running: clicking while checked
		/// stops and disposes it, and clicking while unchecked opens the settings dialog.
		/// </summary>
		private void toolStripButtonTimedExecution_Click(object sender, EventArgs e)
		{
			try{
				if(toolStripButtonTimedExecution.Checked){
					// The form should already be open, so if the user clicks on the toolStripItem, close the form.
					if(timedExecutions != null){
						timedExecutions.Dispose();
						timedExecutions = null;
					}
					toolStripButtonTimedExecution.Checked = false;
				}else{
					// The dialog starts from the previous settings, so reopening it keeps the last
					// schedule the user chose.
					using(TimedExecutionForm timedExecutionForm = new TimedExecutionForm(timedExecution)){
						if(timedExecutionForm.ShowDialog() == DialogResult.OK){
							timedExecution = timedExecutionForm;
							// The scheduler is created in the components container, and both
							// handlers are attached before Initialize so that no Execute or
							// Completed raised during start-up is missed.
							timedExecutions = new TimedExecutions(components);
							timedExecutions.Execute += new EventHandler(timedExecutions_Execute);
							timedExecutions.Completed += new EventHandler(timedExecutions_Completed);
							toolStripButtonTimedExecution.Checked = true;
							timedExecutions.Initialize(timedExecution);
						}
					}
				}
			}catch(Exception ex){
				MessageBox.Show(this.FindForm(), ex.Message, this.FindForm().Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// A scheduled run goes through the Execute button's click, so it takes the same path as a
		/// manual run.
		/// </summary>
		private void timedExecutions_Execute(object sender, EventArgs e) {
			toolStripButtonExecute.PerformClick();
		}

		/// <summary>
		/// When the schedule finishes, it is disposed and the toggle is unchecked so the next click
		/// opens the dialog again.
		/// </summary>
		private void timedExecutions_Completed(object sender, EventArgs e) {
			if(timedExecutions != null){
				timedExecutions.Dispose();
				timedExecutions = null;
			}
			toolStripButtonTimedExecution.Checked = false;
		}
		#endregion

		#region Command Text

		#region txtCommand...

		#region txtCommand.... user generated events

		private void txtCommand_TextChanged(object sender, System.EventArgs e)
		{
			// In the designer, nothing is pushed to the execution control.
			if(this.DesignMode)
				return;

			executionControl.CommandText = txtCommand.Text;
			ValidateCommandButtons();
			// Save is enabled only when the text differs from the loaded file's text, and a null
			// file text counts as empty. For example, with no file loaded, an empty editor leaves
			// Save disabled, and typing "a" enables it.
			saveCommandFileToolStripMenuItem.Enabled = txtCommand.Text != (String.IsNullOrEmpty(commandFileText) ? String.Empty : commandFileText);
		}

		/// <summary>
		/// Key-up events from the editor, the output tabs and the parent are all raised as this
		/// control's own KeyUp.
		/// </summary>
		private void txtCommand_KeyUp(object sender, KeyEventArgs e) {
			OnKeyUp(e);
		}

		private void tcDataOutput_KeyUp(object sender, KeyEventArgs e) {
			OnKeyUp(e);
		}

		private void Parent_KeyUp(object sender, KeyEventArgs e) {
			OnKeyUp(e);
		}

		/// <summary>
		/// Menu items are enabled from the editor state just before the menu shows: Format needs
		/// some text, Cut, Copy and Delete need a selection, and Paste needs plain or Unicode text
		/// on the clipboard.
		/// </summary>
		private void commandTextContextMenuStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			undoToolStripMenuItem.Enabled = txtCommand.CanUndo;
			if(txtCommand.TextLength > 0){
				formatSqlSyntaxToolStripMenuItem.Enabled = true;
			}else{
				formatSqlSyntaxToolStripMenuItem.Enabled = false;
			}
			if(txtCommand.SelectionLength > 0){
				cutToolStripMenuItem.Enabled = true;
				copyToolStripMenuItem.Enabled = true;
				deleteToolStripMenuItem.Enabled = true;
			}else{
				cutToolStripMenuItem.Enabled = false;
				copyToolStripMenuItem.Enabled = false;
				deleteToolStripMenuItem.Enabled = false;
			}
			if(Clipboard.ContainsText()){
				DataFormats.GetFormat(DataFormats.Text);
				pasteToolStripMenuItem.Enabled = Clipboard.ContainsText(TextDataFormat.Text) || Clipboard.ContainsText(TextDataFormat.UnicodeText);
			}else{
				pasteToolStripMenuItem.Enabled = false;
			}
		}

		private void cutToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			CutCommandText();
		}

		private void copyToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			CopyCommandText();
		}

		private void pasteToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			PasteCommandText();
		}

		private void deleteToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			DeleteCommandText();
		}

		private void undoToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			UndoCommandText();
		}

		private void redoToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			RedoCommandText();
		}

		private void selectAllToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			SelectAllCommandText();
		}

		/// <summary>
		/// Formats the selection when there is one, otherwise the whole command text.
		/// </summary>
		private void formatSqlSyntaxToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			try{
				string original = String.Empty;
				// The clicked menu item chooses the style; any sender other than the dissected or
				// compact item, including the parent format item, gets Readable.
				SqlSyntaxFormats syntaxFormat = sender == dissectedToolStripMenuItem 
							? SqlSyntaxFormats.Dessected 
							: (sender == compactToolStripMenuItem
								? SqlSyntaxFormats.Compact
								: SqlSyntaxFormats.Readable
								);
				if(string.IsNullOrEmpty(txtCommand.SelectedText)){
					// Line endings are first turned into bare line feeds, then every line feed
					// becomes Environment.NewLine. This evens out mixed endings: "a\r\nb\nc"
					// becomes "a\r\nb\r\nc" on Windows before formatting.
					original = txtCommand.Text.Replace(Environment.NewLine, "\n").Replace("\n", Environment.NewLine);
					using(SqlSyntaxFormatter syntaxFormatter = new SqlSyntaxFormatter()){
						txtCommand.Text = syntaxFormatter.Format(original, syntaxFormat);
					}
				}else{
					original = txtCommand.SelectedText.Replace(Environment.NewLine, "\n").Replace("\n", Environment.NewLine);
					using(SqlSyntaxFormatter syntaxFormatter = new SqlSyntaxFormatter()){
						// Assigning SelectedText replaces only the selected range and leaves the
						// text around it untouched.
						txtCommand.SelectedText = syntaxFormatter.Format(original, syntaxFormat);
					}
				}
			}catch(Exception ex){
				MessageBox.Show(this, ex.Message, "Sql syntax formatting", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		#endregion

		#endregion

		#region txtEventLog...
			
		private void toolStripButtonClearMsgLog_Click(object sender, System.EventArgs e)
		{
			txtEventLog.Text = String.Empty;
		}

		#endregion

		/// <summary>
		/// With unsaved text, Cancel stops the action, Yes saves first, and any other answer goes
		/// on and discards the edits; the open and recent-file handlers below follow the same rule.
		/// </summary>
		private void newToolStripMenuItem_Click(object sender, EventArgs e) {
			if(UnSaved){
				DialogResult dialogResult = PromptForCommandFileSave();
				switch(dialogResult){
					case DialogResult.Cancel:
						return;
					case DialogResult.Yes:
						SaveCommandText();
						break;
				}
			}
			NewCommandFile();
		}

		private void openCommandFileToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			if(UnSaved){
				DialogResult dialogResult = PromptForCommandFileSave();
				switch(dialogResult){
					case DialogResult.Cancel:
						return;
					case DialogResult.Yes:
						SaveCommandText();
						break;
				}
			}
			OpenCommandText();
		}

		private void saveCommandFileToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			SaveCommandText();
		}

		private void saveCommandFileAsToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			SaveCommandTextAs();
		}

		/// <summary>
		/// The recent-file list is reloaded from storage each time its dropdown opens, so entries
		/// added elsewhere appear.
		/// </summary>
		private void toolStripMruList_DropDownOpening(object sender, EventArgs e) {
			toolStripMruList1.Load();
		}

		private void toolStripMruList_Click(object sender, EventArgs e) {
			if(UnSaved){
				DialogResult dialogResult = PromptForCommandFileSave();
				switch(dialogResult){
					case DialogResult.Cancel:
						return;
					case DialogResult.Yes:
						SaveCommandText();
						break;
				}
			}
			TalvaRel.Windows.Forms.ToolStripMruItem toolStripMruItem = (TalvaRel.Windows.Forms.ToolStripMruItem)sender;
			// The entry's file becomes the command file only when it exists (OpenCommandFile sets
			// it), so a declined removal leaves Save pointing at the current file.
			System.IO.FileInfo file = new System.IO.FileInfo(toolStripMruItem.KeyValuePair.Key);
			// A missing file is removed only if the user agrees; if the user declines, nothing
			// else happens.
			if(!file.Exists){
				if(DialogResult.Yes == MessageBox.Show(this, "The file does not exist, do you want to remove it from the list?", "File not found.", MessageBoxButtons.YesNo, MessageBoxIcon.Warning)){
					// The list is reloaded before the entry is deregistered, so the saved list is
					// the stored one minus this entry and not an out-of-date copy.
					toolStripMruList1.Load();
					toolStripMruList1.DeregisterUsage(toolStripMruItem.KeyValuePair);
					toolStripMruList1.Save();
					// The open dialog starts in the missing file's folder, so the user can pick a
					// replacement near where it was.
					openCommandFileDialog.InitialDirectory = file.Directory.FullName;
					OpenCommandText();
				}
			}else{
				OpenCommandFile(file);
			}
		}

		#endregion

		#region toolStrip...

		private void toolStripButtonBrowsersPane_Click(object sender, EventArgs e)
		{
			// Passes whether the browser panel is collapsed now; ToggleBrowserPane decides from
			// that whether to show or hide it. The results pane works the same way with its
			// splitter's second panel.
			ToggleBrowserPane(spltCntStrucData.Panel1Collapsed);
		}

		private void toolStripButtonResultsPane_Click(object sender, EventArgs e)
		{
			ToggleResultsPane(spltCntQueryData.Panel2Collapsed);
		}
		#endregion

		#region statusStrip...
		
		private void statusTimer_Tick(object sender, EventArgs e)
		{
			// The start time and the last span are read under objLock, so a tick does not read
			// them half-updated by code that holds the same lock.
			lock(objLock){
				if(executionControl.Executing){
					// While running, the time shown is now minus the start. For example, a start
					// at 10:00:00 read at 10:01:05 shows 00:01:05; the format provider renders the
					// TimeSpan in that pattern.
					toolStripStatusExecDuration.Text = String.Format(new TimeSpanFormatProvider(), "{0:HH:mm:ss}", new TimeSpan(DateTime.Now.Ticks - executionStartedAt.Ticks));
				}else{
					// After the run, the stored duration of the last execution is shown instead.
					toolStripStatusExecDuration.Text = String.Format(new TimeSpanFormatProvider(), "{0:HH:mm:ss}", executionTimeSpan);
				}
			}
		}
		#endregion

		#region executionControl events...

		private void executionControl_ExecutionStarted(object sender, DataGridViewExplorer.ExecutionStartedEventArgs e){
			// The previous error is cleared so that the check at completion reflects only this
			// run.
			commandError = null;
			InsertEventLogHorizontalLine();
			// The event log tab is brought forward so messages can be seen while the command runs.
			if(tcDataOutput.SelectedTab != tpEvents) 
				tcDataOutput.SelectedTab = tpEvents;
			ValidateCommandButtons();
		}

		private void executionControl_EventOccurred(object sender, DataGridViewExplorer.EventOccurredEventArgs e)
		{
			// Nothing is written to the log while the control is being disposed; unknown event
			// types are logged as plain messages.
			if(this.Disposing) return;
			switch(e.EventType){
				case DataGridViewExplorer.EventTypes.Command:
					InsertEventLogCommand(e.Message);
					break;
				case DataGridViewExplorer.EventTypes.Message:
					InsertEventLogMessage(e.Message);
					break;
				case DataGridViewExplorer.EventTypes.Result:
					InsertEventLogResult(e.Message);
					break;
				case DataGridViewExplorer.EventTypes.TimeStamp:
					InsertEventLogTimeStamp(e.Message);
					break;
				default:
					InsertEventLogMessage(e.Message);
					break;
			}
		}

		private void executionControl_ErrorOccurred(object sender, DataGridViewExplorer.ErrorOccurredEventArgs e)
		{
			// The error is recorded before the Disposing check, so completion still sees it even
			// when no log line is written.
			commandError = e.Exception;
			if(this.Disposing) return;
			InsertEventLogError(e.Exception.Message);
		}

		private void executionControl_ExecutionCompleted(object sender, DataGridViewExplorer.ExecutionCompletedEventArgs e)
		{
			// The table count is shown only for more than one result table: 1 table hides it, 3
			// shows "3", together with its label and separator.
			tsTablesCount.Visible = e.ResultSet.Tables > 1;
			tsTablesCount.Text = e.ResultSet.Tables.ToString();
			tsTablesLabel.Visible = tsTablesCount.Visible;
			tsTablesSeperator.Visible = tsTablesCount.Visible;

			tsColumnsCount.Text = e.ResultSet.Columns.ToString();
			tsRowsCount.Text = e.ResultSet.Rows.ToString();

			// These steps return the toolbar and status bar to idle and stop the timer, so the
			// duration shown stays fixed at the stored final span.
			this.Cursor = Cursors.Default;
			toolStripButtonExecute.Enabled = true;
			toolStripButtonAbort.Enabled = false;
			toolStripProgressDisc.Enabled = false;
			toolStripProgressDisc.Reset();
			toolStripProgressDisc.Visible = toolStripProgressDisc.Enabled;
			statusTimer.Enabled = false;
			InsertEventLogHorizontalLine();
			// Display user interface we were requested to display.
			if(commandError == null && e.ResultSet.Tables > 0){ 
				ShowResults();
			}else{
				ShowEventLog();
			}
			ValidateCommandButtons();
		}
		
		/// <summary>
		/// Command buttons are checked again when an export starts and when it completes, so their
		/// state follows the export.
		/// </summary>
		private void executionControl_ExportStarted(object sender, EventArgs e) {
			ValidateCommandButtons();
		}
		
		private void executionControl_ExportProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e) {
		}
		
		private void executionControl_ExportCompleted(object sender, EventArgs e) {
			ValidateCommandButtons();
		}
		#endregion

		#region Events
		/// <summary>
		/// Both events appear under the Database category in the designer's property grid.
		/// </summary>
		[System.ComponentModel.Category("Database")]
		public event DatabaseEventHandler ConnectionChange;

		[System.ComponentModel.Category("Database")]
		public event DatabaseEventHandler ConnectionRequest;
		#endregion
		#endregion

	}
}
