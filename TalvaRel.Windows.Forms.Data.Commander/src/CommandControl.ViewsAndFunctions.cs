/*
 * Fills the command editor's context-menu items and the database-object tree view with a connected
 * database's table columns, keys and indexes, views, functions and procedures. Each listing has a
 * menu overload that builds ToolStripMenuItems and a tree overload that builds TreeNodes, and each
 * item keeps its database object in Tag for later handlers. Top-level lists for views, functions
 * and procedures come in two steps: a method taking the database fetches the collection, then an
 * overload taking the collection builds the UI. The menu view, function and procedure items get a
 * help-text child and DropDownOpening handlers, so their details are filled in only when opened.
 * Tree lists for views and functions update the existing root nodes rather than rebuilding them.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Data;

using TalvaRel.Data;
using TalvaRel.Data.Provider;

namespace TalvaRel.Windows.Forms.Data.Commander
{
	public partial class CommandControl : System.Windows.Forms.UserControl
	{
        /// <summary>
        /// Replaces parentNode's children with one node per table column. Primary-key columns get
        /// the key image and a marked display name. If the table has no columns, the group node is
        /// removed, so parentNode is expected to sit under a parent node. Errors are shown in a
        /// message box, not rethrown.
        /// </summary>
        private void PopulateTableColumns(iDatabase db, iDatabase.Table table, TreeNode parentNode)
        {
            try {
                parentNode.Nodes.Clear();

                bool isPK = false;
                // The key collection is fetched once, before the loop, through the overload taking
                // the table object. Each column is then tested against it with Contains.
                iDatabase.Table.PrimaryKeyCollection pks = db.GetTablePrimaryKeys(table);

                foreach (iDatabase.Table.Column column in db.GetTableColumns(table.Schema, table.Name))
                {
                    // A null key collection means no column is marked as a key, rather than
                    // throwing.
                    isPK = pks != null && pks.Contains(column);
                    TreeNode tn = new TreeNode(column.ToDisplayName(isPK));
                    tn.Tag = column;
                    tn.ImageKey = isPK ? imgKeyPrimaryKey : imgKeyNode;
                    tn.SelectedImageKey = isPK ? imgKeyPrimaryKey : imgKeyNode;
                    parentNode.Nodes.Add(tn);
                }

                // Removing the empty group keeps the tree from showing an expandable folder with
                // nothing in it.
                if (parentNode.Nodes.Count <= 0) parentNode.Parent.Nodes.Remove(parentNode);
            } catch (Exception ex) {
				MessageBox.Show(this, "Unable to populate a list of available table columns. " + ex.Message, "Table Column Listing failed!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

		/// <summary>
		/// Menu version of the primary-key listing. Unlike the tree version, a failure is wrapped
		/// and rethrown, so the caller must catch it.
		/// </summary>
		private void PopulateTablePrimaryKeys(iDatabase db, iDatabase.Table table, ToolStripMenuItem parentItem)
		{
			try {
                parentItem.DropDownItems.Clear();

                foreach(iDatabase.Table.PrimaryKey pk in db.GetTablePrimaryKeys(table.Schema, table.Name))
				{
                    ToolStripMenuItem pItem = new ToolStripMenuItem(pk.ToDisplayName()) ;
					pItem.Tag = pk ;
					pItem.Image = this.dataObjectImageList.Images[imgKeyPrimaryKey];
                    parentItem.DropDownItems.Add(pItem);					
				}

                // The item is shown only when it has entries. Visible follows Enabled, so an empty
                // key list hides the menu entry entirely.
                parentItem.Enabled = parentItem.DropDownItems.Count > 0;
                parentItem.Visible = parentItem.Enabled;
			} catch (Exception ex) {
                // Recomputed on failure too, so any keys added before the exception stay visible
                // and the item stays consistent with its contents.
                parentItem.Enabled = parentItem.DropDownItems.Count > 0;
                parentItem.Visible = parentItem.Enabled;
				// The original exception is kept as InnerException, and its message is appended
				// for display.
				throw new Exception("Unable to populate a list of available table primary keys. " + ex.Message, ex);
			}
		}

        /// <summary>
        /// Tree version of the primary-key listing: one key-image node per key, with the group
        /// removed when empty and errors shown in a message box.
        /// </summary>
        private void PopulateTablePrimaryKeys(iDatabase db, iDatabase.Table table, TreeNode parentNode)
        {
            try {
                parentNode.Nodes.Clear();

                foreach (iDatabase.Table.PrimaryKey pk in db.GetTablePrimaryKeys(table.Schema, table.Name)) {
                    TreeNode tn = new TreeNode(pk.ToDisplayName()) ;
                    tn.Tag = pk ;
                    tn.ImageKey = imgKeyPrimaryKey;
                    tn.SelectedImageKey = imgKeyPrimaryKey;
                    parentNode.Nodes.Add(tn);
                }

                if (parentNode.Nodes.Count <= 0) parentNode.Parent.Nodes.Remove(parentNode);
            } catch (Exception ex) {
                MessageBox.Show(this, "Unable to populate a list of available table primary keys. " + ex.Message, "Table Primary Key Listing failed!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

		/// <summary>
		/// Menu version of the foreign-key listing. It follows the primary-key menu method: enable
		/// and show only when non-empty, and rethrow failures wrapped.
		/// </summary>
		private void PopulateTableForeignKeys(iDatabase db, iDatabase.Table table, ToolStripMenuItem parentItem)
		{
			try {
                parentItem.DropDownItems.Clear();

                foreach (iDatabase.Table.ForeignKey iTemp in db.GetTableForeignKeys(table.Schema, table.Name))
				{
                    ToolStripMenuItem pItem = new ToolStripMenuItem(iTemp.ToDisplayName()) ;
					pItem.Tag = iTemp ;
					pItem.Image = dataObjectImageList.Images[imgKeyForeignKey];
					parentItem.DropDownItems.Add(pItem);					
				}

				parentItem.Enabled = parentItem.DropDownItems.Count > 0;
				parentItem.Visible = parentItem.Enabled;				
			} catch (Exception ex) {
				parentItem.Enabled = parentItem.DropDownItems.Count > 0;
				parentItem.Visible = parentItem.Enabled;				
				throw new Exception("Unable to populate a list of available table foreignKey keys. "+ex.Message, ex);
			}
		}

		/// <summary>
		/// Tree version of the foreign-key listing. Unlike the column, primary-key and index tree
		/// methods, it rethrows on failure instead of showing a message box.
		/// </summary>
		private void PopulateTableForeignKeys(iDatabase db, iDatabase.Table table, TreeNode parentNode)
		{
			try {
				parentNode.Nodes.Clear();

				foreach(iDatabase.Table.ForeignKey fk in db.GetTableForeignKeys(table.Schema, table.Name))
				{
					TreeNode tn = new TreeNode(fk.ToDisplayName()) ;
					tn.Tag = fk ;
					tn.ImageKey = imgKeyForeignKey;
					tn.SelectedImageKey = imgKeyForeignKey;
					parentNode.Nodes.Add(tn);
				}

                if (parentNode.Nodes.Count <= 0) parentNode.Parent.Nodes.Remove(parentNode);
			} catch (Exception ex) {
				// The empty group is still removed before rethrowing, so a failed lookup does not
				// leave an empty folder in the tree.
				if(parentNode.Nodes.Count <= 0)
					parentNode.Parent.Nodes.Remove(parentNode);
				throw new Exception("Unable to populate a list of available table foreignKey keys. " + ex.Message, ex);
			}
		}

		/// <summary>
		/// Menu version of the index listing. The image tells the index kind apart, and failures
		/// are wrapped and rethrown like the other table menu methods.
		/// </summary>
		private void PopulateTableIndexes(iDatabase db, iDatabase.Table table, ToolStripMenuItem parentItem)
		{
			try {
                parentItem.DropDownItems.Clear();

                foreach (iDatabase.Table.Index index in db.GetTableIndexes(table.Schema, table.Name))
				{
                    ToolStripMenuItem item = new ToolStripMenuItem(index.ToDisplayName()) ;
					item.Tag = index;
					// Primary is tested before unique. An index that is both primary and unique
					// therefore gets the primary-key image, and only a non-primary, non-unique
					// index gets the plain index image.
					item.Image = index.isPrimary ? dataObjectImageList.Images[imgKeyPrimaryKey] : index.isUnique ? dataObjectImageList.Images[imgKeyUniqueKey] : dataObjectImageList.Images[imgKeyIndex];
                    parentItem.DropDownItems.Add(item);					
				}
			
				parentItem.Enabled = parentItem.DropDownItems.Count > 0;
				parentItem.Visible = parentItem.Enabled;				
			} catch (Exception ex) {
				parentItem.Enabled = parentItem.DropDownItems.Count > 0;
				parentItem.Visible = parentItem.Enabled;				
				throw new Exception("Unable to populate a list of available table indexes. " + ex.Message, ex);
			}
		}

        /// <summary>
        /// Tree version of the index listing, using the same image precedence for ImageKey and
        /// SelectedImageKey. Failures are shown in a message box.
        /// </summary>
        private void PopulateTableIndexes(iDatabase db, iDatabase.Table table, TreeNode parentNode)
        {
            try {
                parentNode.Nodes.Clear();

                foreach (iDatabase.Table.Index index in db.GetTableIndexes(table.Schema, table.Name)) {
                    TreeNode item = new TreeNode(index.ToDisplayName());
                    item.Tag = index;
                    item.ImageKey = index.isPrimary ? imgKeyPrimaryKey : index.isUnique ? imgKeyUniqueKey : imgKeyIndex;
                    item.SelectedImageKey = index.isPrimary ? imgKeyPrimaryKey : index.isUnique ? imgKeyUniqueKey : imgKeyIndex;
                    parentNode.Nodes.Add(item);
                }

                if (parentNode.Nodes.Count <= 0) parentNode.Parent.Nodes.Remove(parentNode);
            } catch (Exception ex) {
                MessageBox.Show(this, "Unable to populate a list of available table indexes. " + ex.Message, "Table Index Listing failed!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Fetches the views and hands them to the menu builder. A failure while fetching is
        /// reported here, and failures while building are reported by the overload.
        /// </summary>
        private void PopulateViews(iDatabase db)
        {
            try {
                iDatabase.ViewCollection views = db.GetViews();
                PopulateViews(views);
            } catch (Exception ex) {
                MessageBox.Show(this, "Unable to get a list of available views for this database. " + ex.Message, "View Listing failed!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Rebuilds the Views submenu of the command text context menu. A null collection returns
        /// at once and leaves the existing submenu untouched, while an empty one clears it and
        /// hides it.
        /// </summary>
        private void PopulateViews(iDatabase.ViewCollection views)
        {
            if (views == null) return;

            try {
                try {
                    // Layout is suspended while items are added and resumed in finally, so an
                    // exception in the loop cannot leave the strip suspended.
                    this.commandTextContextMenuStrip.SuspendLayout();

                    this.toolStripMenuItemViews.DropDownItems.Clear();
                
				    // With 100 or more views no items are added. The cleared submenu is then
				    // disabled and hidden by the finally block. For example, 99 views give 99
				    // items, while 100 views give none.
				    if (views.Count < 100)  
				    {
					    foreach(iDatabase.View view in views)
					    {
						    ToolStripMenuItem item = new ToolStripMenuItem(view.ToDisplayName()) ;
						    // DropDownOpening lets a view's columns be loaded only when its
						    // submenu is opened, not for every view up front.
						    item.DropDownOpening +=  new EventHandler(this.toolStripMenuItemView_DropDownOpening);
						    item.Click +=  new EventHandler(this.toolStripMenuItemView_Click);
						    item.Tag = view;
                            item.Image = this.dataObjectImageList.Images[imgKeyDataView];
						    this.toolStripMenuItemViews.DropDownItems.Add(item);					

                            // The help item gives each view item a submenu, so it shows an arrow
                            // and can open. PopulateViewOptions adds the same kind of help item
                            // first when it rebuilds the submenu.
                            ToolStripMenuItem helpItem = new ToolStripMenuItem(tvObjNodeSqlHelpTextLabel) ;
                            helpItem.Image = this.dataObjectImageList.Images[imgKeySqlScript];
                            helpItem.Click +=  new EventHandler(this.toolStripMenuItemObjectHelpText_Click);
                            item.DropDownItems.Add(helpItem);
					    }
				    }
                } finally {
                    // Placed in finally so Enabled and Visible match however many items were
                    // added, even when an exception cut the loop short.
                    this.toolStripMenuItemViews.Enabled = this.toolStripMenuItemViews.DropDownItems.Count > 0;
                    this.toolStripMenuItemViews.Visible = this.toolStripMenuItemViews.Enabled;
                    this.commandTextContextMenuStrip.ResumeLayout();
                }
            } catch (Exception ex) {
                MessageBox.Show(this, "Unable to populate a list of available views for this database. " + ex.Message, "View Listing failed!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Updates the "Views" root of the object tree to match the collection. It removes nodes
        /// for views no longer present and adds nodes for new ones, so existing nodes and anything
        /// already expanded under them are kept. Null returns without changes.
        /// </summary>
        private void PopulateViewsForTreeView(iDatabase.ViewCollection views)
        {
            if (views == null) return;

            try {
                try {
                    // BeginUpdate/EndUpdate stop the tree from redrawing during the many node
                    // changes. EndUpdate is in finally so painting resumes even on error.
                    this.tvDbObjects.BeginUpdate();

                    TreeNode viewsRootNode = null ;

                    // Nodes["Views"] finds a root by its Name key. A newly made root is not
                    // attached until the end, and only if it has children.
                    if(this.tvDbObjects.Nodes["Views"]==null)
                    {
                        viewsRootNode = new TreeNode("Views") ;
                        viewsRootNode.Name = "Views" ;
                        viewsRootNode.ImageKey = "DataViews";
                        viewsRootNode.SelectedImageKey = "DataViews";
                    }
                    else
                    {
                        viewsRootNode = this.tvDbObjects.Nodes["Views"] ;
                    }

                    // i is decremented after RemoveAt because the following node shifts into index
                    // i. For nodes [A,B,C] where only C is still a view: A is removed at i=0, i
                    // becomes -1 then 0, B is removed, and C is kept.
                    for(int i = 0 ; i < viewsRootNode.Nodes.Count ; i++)
                    {
                        if(!views.Contains((iDatabase.View)viewsRootNode.Nodes[i].Tag))
                        {
                            viewsRootNode.Nodes.RemoveAt(i);
                            i-- ;
                        }
                    }

                    foreach(iDatabase.View view in views)
                    {
                        bool found = false ;

                        // Linear scan over the current nodes, matched by Equals on the Tag. The
                        // loop does not stop at the first match, but found only needs to become
                        // true once.
                        for(int i = 0 ; i < viewsRootNode.Nodes.Count ; i++)
                        {
                            if(view.Equals((iDatabase.View)viewsRootNode.Nodes[i].Tag))
                            {
                                found = true ;
                            }
                        }

                        if(!found)
                        {
                            TreeNode viewNode = new TreeNode(view.ToDisplayName()) ;
                            viewNode.ImageKey           = imgKeyDataView;
                            viewNode.SelectedImageKey   = imgKeyDataView;
                            viewNode.Tag = view ;
                            // The help-text child makes a new view node expandable before its
                            // columns are loaded. PopulateViewOptions re-adds it when it rebuilds
                            // the children.
                            viewNode.Nodes.Add(tvObjNodeHelpTextName, tvObjNodeSqlHelpTextLabel, imgKeySqlScript, imgKeySqlScript);
                            viewsRootNode.Nodes.Add(viewNode);
                        }
                    }

                    // The root is attached only when it has children and is not yet in the tree,
                    // and removed only when it is empty and is in the tree. A fresh root with no
                    // views is simply discarded.
                    if(viewsRootNode.Nodes.Count > 0 && this.tvDbObjects.Nodes["Views"]==null)
                        this.tvDbObjects.Nodes.Add(viewsRootNode);
                    else if(viewsRootNode.Nodes.Count <= 0 && this.tvDbObjects.Nodes["Views"]!=null)
                        this.tvDbObjects.Nodes.Remove(this.tvDbObjects.Nodes["Views"]);

                    // Sort reorders every level of the tree by node text, including roots and
                    // nodes that already existed.
                    this.tvDbObjects.Sort() ;
                } finally {
                    this.tvDbObjects.EndUpdate();
                }
            } catch(Exception ex) {
				MessageBox.Show(this, "Unable to populate a list of available views for this database. " + ex.Message, "TreeView View Listing failed!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Rebuilds one view's submenu: the help-text item first, then a Columns item filled by
        /// PopulateViewColumns, which hides it when the view has no columns.
        /// </summary>
        private void PopulateViewOptions(iDatabase db, iDatabase.View view, ToolStripMenuItem parentItem)
        {
            parentItem.DropDownItems.Clear();

            ToolStripMenuItem helpItem = new ToolStripMenuItem(tvObjNodeSqlHelpTextLabel) ;
            helpItem.Image = this.dataObjectImageList.Images[imgKeySqlScript];
            helpItem.Click +=  new EventHandler(this.toolStripMenuItemObjectHelpText_Click);
            parentItem.DropDownItems.Add(helpItem);

            ToolStripMenuItem columnsItem = new ToolStripMenuItem("Columns"); 
            columnsItem.Image = this.dataObjectImageList.Images[imgKeyDataTableColumns];
            parentItem.DropDownItems.Add(columnsItem);

            this.PopulateViewColumns(db, view, columnsItem);

			// Only Enabled is set here. Visibility of the view item itself is left as
			// PopulateViews set it.
			parentItem.Enabled = parentItem.DropDownItems.Count > 0;
        }

        /// <summary>
        /// Tree version: rebuilds one view node's children as the help-text node plus a Columns
        /// group.
        /// </summary>
        private void PopulateViewOptions(iDatabase db, iDatabase.View view, TreeNode parentNode)
        {
            parentNode.Nodes.Clear();
            // The help-text node added with the view node is cleared above, so it is added again.
            parentNode.Nodes.Add(tvObjNodeHelpTextName, tvObjNodeSqlHelpTextLabel, imgKeySqlScript, imgKeySqlScript);

            // Nodes.Add(key, text, imageKey, selectedImageKey) returns the new group node.
            // PopulateViewColumns then fills it, or removes it when the view has no columns.
            this.PopulateViewColumns(db, view, parentNode.Nodes.Add("Columns", "Columns", imgKeyDataTableColumns, imgKeyDataTableColumns));

            if(parentNode.Nodes.Count <= 0)
                parentNode.Parent.Nodes.Remove(parentNode);
        }

        /// <summary>
        /// Lists a view's columns in the menu, each with a click handler. Unlike the table menu
        /// methods, failures are shown in a message box instead of rethrown.
        /// </summary>
        private void PopulateViewColumns(iDatabase db, iDatabase.View view, ToolStripMenuItem parentItem)
        {
            try {
                parentItem.DropDownItems.Clear();

                // View columns come back as table Column objects, so they share display and Tag
                // handling with table columns. ToDisplayName is called without a key flag here.
                foreach (iDatabase.Table.Column column in db.GetViewColumns(view.Schema, view.Name))
                {
                    ToolStripMenuItem tItem = new ToolStripMenuItem(column.ToDisplayName()) ;
                    tItem.Tag = column;
                    tItem.Image = this.dataObjectImageList.Images[imgKeyNode];
                    tItem.Click +=  new EventHandler(toolStripMenuItemViewColumn_Click);
                    parentItem.DropDownItems.Add(tItem);					
                }
			
                parentItem.Enabled = parentItem.DropDownItems.Count > 0;
                parentItem.Visible = parentItem.Enabled;				
            } catch (Exception ex) {
				MessageBox.Show(this, "Unable to populate a list of available view columns. " + ex.Message, "View Column Listing failed!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }		
        }

        /// <summary>
        /// Tree version of the view-column listing. The group node is removed when empty, and
        /// errors are shown in a message box.
        /// </summary>
        private void PopulateViewColumns(iDatabase db, iDatabase.View view, TreeNode parentNode)
        {
			try {
                parentNode.Nodes.Clear();

                foreach(iDatabase.Table.Column column in db.GetViewColumns(view.Schema, view.Name))
                {
                    TreeNode tn = new TreeNode(column.ToDisplayName()) ;
                    tn.Tag = column ;
                    tn.ImageKey = imgKeyNode;
                    tn.SelectedImageKey = imgKeyNode;
                    parentNode.Nodes.Add(tn);
                }

                if (parentNode.Nodes.Count <= 0) parentNode.Parent.Nodes.Remove(parentNode);
			} catch (Exception ex) {
				MessageBox.Show(this, "Unable to populate a list of available view columns. " + ex.Message, "View Column Listing failed!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}		
        }

        /// <summary>
        /// Functions are listed only for SqlDatabase. For any other provider the method returns
        /// before touching the Functions menu, so it keeps whatever it held before.
        /// </summary>
        private void PopulateFunctions(iDatabase db)
        {
            if (!(db is SqlDatabase)) return;

            try {
                iDatabase.FunctionCollection functions = ((SqlDatabase)db).GetFunctions();
                PopulateFunctions(functions);
            } catch (Exception ex) {
                MessageBox.Show(this, "Unable to get a list of available functions for this database. " + ex.Message, "Function Listing failed!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Rebuilds the Functions submenu, one item per function, each with a help-text child and
        /// click and drop-down handlers. A null collection leaves the menu untouched.
        /// </summary>
        private void PopulateFunctions(iDatabase.FunctionCollection functions)
        {
            if (functions == null) return;

            try {
                try {
                    this.commandTextContextMenuStrip.SuspendLayout();
                    this.toolStripMenuItemFunctions.DropDownItems.Clear();

                    foreach (iDatabase.Function function in functions)
                    {
                        ToolStripMenuItem item = new ToolStripMenuItem(function.ToDisplayName()) ;
                        item.Click += new EventHandler(toolStripMenuItemFunction_Click);
                        item.DropDownOpening += new EventHandler(toolStripMenuItemFunction_DropDownOpening);
                        item.Image = dataObjectImageList.Images[imgKeyFunction];
                        this.toolStripMenuItemFunctions.DropDownItems.Add(item);                    

                        ToolStripMenuItem helpItem = new ToolStripMenuItem(tvObjNodeSqlHelpTextLabel) ;
                        helpItem.Image = this.dataObjectImageList.Images[imgKeySqlScript];
                        helpItem.Click +=  new EventHandler(this.toolStripMenuItemObjectHelpText_Click);
                        item.DropDownItems.Add(helpItem);

                        // Tag is set after the item is added. Its handlers run only on later user
                        // actions, by which time Tag is already assigned.
                        item.Tag = function ;						
                    }
                } finally {
                    // As with views, the enabled and visible state is computed in finally from the
                    // items actually added, and layout is always resumed.
                    this.toolStripMenuItemFunctions.Enabled = this.toolStripMenuItemFunctions.DropDownItems.Count > 0;
                    this.toolStripMenuItemFunctions.Visible = this.toolStripMenuItemFunctions.Enabled;
                    this.commandTextContextMenuStrip.ResumeLayout();
                }
            } catch (Exception ex) {
                MessageBox.Show(this, "Unable to populate a list of available functions for this database. " + ex.Message, "Function Listing failed!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Updates the "Functions" tree root against the collection in the same way
        /// PopulateViewsForTreeView handles views: stale nodes are removed with the index stepped
        /// back, missing ones are added, and the root is attached or removed depending on whether
        /// it has children.
        /// </summary>
        private void PopulateFunctionsForTreeView(iDatabase.FunctionCollection functions)
        {
            if (functions == null) return;

            try {
                try {
                    this.tvDbObjects.BeginUpdate();

                    TreeNode functionsRootNode = null ;

                    if(this.tvDbObjects.Nodes["Functions"]==null)
                    {
                        functionsRootNode = new TreeNode("Functions") ;
                        functionsRootNode.Name = "Functions" ;
                        functionsRootNode.ImageKey = imgKeyFunction;
                        functionsRootNode.SelectedImageKey = imgKeyFunction;
                    }
                    else
                    {
                        functionsRootNode = this.tvDbObjects.Nodes["Functions"] ;
                    }

                    for(int i = 0 ; i < functionsRootNode.Nodes.Count ; i++)
                    {
                        if(!functions.Contains((iDatabase.Function)functionsRootNode.Nodes[i].Tag))
                        {
                            functionsRootNode.Nodes.RemoveAt(i);
                            i-- ;
                        }
                    }

                    foreach(iDatabase.Function function in functions)
                    {
                        bool found = false ;

                        for(int i = 0 ; i < functionsRootNode.Nodes.Count ; i++)
                        {
                            if(function.Equals((iDatabase.Function)functionsRootNode.Nodes[i].Tag))
                            {
                                found = true ;
                            }
                        }

                        if(!found)
                        {
                            TreeNode functionNode = new TreeNode(function.ToDisplayName()) ;
                            functionNode.ImageKey = imgKeyFunction;
                            functionNode.SelectedImageKey = imgKeyFunction;
                            functionNode.Tag = function ;
                            // The "Parameters" child, with that same string as key, text and image
                            // key, makes a new function node expandable before its parameters are
                            // fetched.
                            functionNode.Nodes.Add("Parameters", "Parameters", "Parameters", "Parameters");
                            functionsRootNode.Nodes.Add(functionNode);
                        }
                    }

                    if(functionsRootNode.Nodes.Count > 0 && this.tvDbObjects.Nodes["Functions"]==null)
                        this.tvDbObjects.Nodes.Add(functionsRootNode);
                    else if(functionsRootNode.Nodes.Count <= 0 && this.tvDbObjects.Nodes["Functions"]!=null)
                        this.tvDbObjects.Nodes.Remove(this.tvDbObjects.Nodes["Functions"]);

                    this.tvDbObjects.Sort() ;
                } finally {
                    this.tvDbObjects.EndUpdate();
                }
            } catch(Exception ex) {
				MessageBox.Show(this, "Unable to populate a list of available functions for this database. " + ex.Message, "TreeView Function Listing failed!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Rebuilds a function's submenu: a help-text item, then one item per parameter with an
        /// image by direction. The help item is added outside the try, so it remains even when the
        /// parameter lookup fails.
        /// </summary>
        private void PopulateFunctionOptions(iDatabase db, iDatabase.Function function, ToolStripMenuItem parentItem)
        {
            parentItem.DropDownItems.Clear();

            ToolStripMenuItem helpItem = new ToolStripMenuItem(tvObjNodeSqlHelpTextLabel) ;
            helpItem.Image = this.dataObjectImageList.Images[imgKeySqlScript];
            helpItem.Click +=  new EventHandler(this.toolStripMenuItemObjectHelpText_Click);
            parentItem.DropDownItems.Add(helpItem);

            try {
                // The cast requires a SqlDatabase. Any exception raised here or in the lookup
                // lands in the catch and is shown as a message.
                foreach (iDatabase.Function.Parameter p in ((SqlDatabase)db).GetFunctionParameters(function.Schema, function.Name))
                {
                    ToolStripMenuItem tItem = new ToolStripMenuItem(p.ToDisplayName()) ;
                    tItem.Tag = p;

                    // Only Input, Output and InputOutput get an image. Any other mode leaves the
                    // item without one.
                    switch (p.Mode)
                    {
                        case iDatabase.Function.Parameter.Modes.Input:
                            tItem.Image = dataObjectImageList.Images[imgKeyInput];
                            break;
                        case iDatabase.Function.Parameter.Modes.Output:
                            tItem.Image = dataObjectImageList.Images[imgKeyOutput];
                            break;
                        case iDatabase.Function.Parameter.Modes.InputOutput:
                            tItem.Image = dataObjectImageList.Images[imgKeyInputOutput];
                            break;
                    }

                    tItem.Click +=  new EventHandler(toolStripMenuItemParameter_Click);
                    parentItem.DropDownItems.Add(tItem);					
                }

                // Not reached when an exception occurs, so Enabled then keeps its earlier value.
                parentItem.Enabled = parentItem.DropDownItems.Count > 0;
            } catch (Exception ex) {
				MessageBox.Show(this, "Unable to populate a list of object parameters. " + ex.Message, "Parameter Listing failed!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Tree version of the parameter listing, with ImageKey and SelectedImageKey set by
        /// direction. An empty parameter list leaves the node with no children rather than removing
        /// it.
        /// </summary>
        private void PopulateFunctionOptions(iDatabase db, iDatabase.Function function, TreeNode parentNode)
        {
            parentNode.Nodes.Clear();

            try {
                foreach (iDatabase.Function.Parameter p in ((SqlDatabase)db).GetFunctionParameters(function.Schema, function.Name))
                {
                    TreeNode item = new TreeNode(p.ToDisplayName()) ;
                    item.Tag = p ;

                    switch (p.Mode)
                    {
                        case iDatabase.Function.Parameter.Modes.Input:
                            item.ImageKey = imgKeyInput;
                            item.SelectedImageKey = imgKeyInput;
                            break;
                        case iDatabase.Function.Parameter.Modes.Output:
                            item.ImageKey = imgKeyOutput;
                            item.SelectedImageKey = imgKeyOutput;
                            break;
                        case iDatabase.Function.Parameter.Modes.InputOutput:
                            item.ImageKey = imgKeyInputOutput;
                            item.SelectedImageKey = imgKeyInputOutput;
                            break;
                    }

                    parentNode.Nodes.Add(item);
                }
            } catch (Exception ex) {
				MessageBox.Show(this, "Unable to populate a list of object parameters. " + ex.Message, "Parameter Listing failed!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Procedures are listed for SqlDatabase and OleDatabase, each through its own
        /// GetProcedures. Other providers return early and leave the Procedures menu as it was.
        /// </summary>
        private void PopulateProcedures(iDatabase db)
        {
            if (!(db is SqlDatabase) && (!(db is OleDatabase))) return;

            try {
                iDatabase.ProcedureCollection procedures = null;
                if (db is SqlDatabase)
                {
                    procedures = ((SqlDatabase)db).GetProcedures();
                }
                else if(db is OleDatabase)
                {
                    procedures = ((OleDatabase)db).GetProcedures();
                }
                // A null result skips the menu update. The overload would also return on null, so
                // the existing menu is kept in either case.
                if(procedures!=null)
                {
                    PopulateProcedures(procedures);
                }
            } catch (Exception ex) {
                MessageBox.Show(this, "Unable to get a list of available functions for this database. " + ex.Message, "Function Listing failed!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Rebuilds the Procedures submenu the same way the functions are built. Each item gets
        /// click and drop-down handlers, a help-text child and the procedure in Tag, and the menu
        /// state is set in finally.
        /// </summary>
        private void PopulateProcedures(iDatabase.ProcedureCollection procedures)
        {
            if (procedures == null) return;

            try {
                try {
                    this.commandTextContextMenuStrip.SuspendLayout();
                    this.toolStripMenuItemProcedures.DropDownItems.Clear();

                    foreach (iDatabase.Procedure procedure in procedures)
                    {
                        ToolStripMenuItem item = new ToolStripMenuItem(procedure.ToDisplayName()) ;
                        item.Click += new EventHandler(toolStripMenuItemProcedure_Click);
                        item.DropDownOpening += new EventHandler(toolStripMenuItemProcedure_DropDownOpening);
                        item.Image = dataObjectImageList.Images[imgKeyProcedure];
                        this.toolStripMenuItemProcedures.DropDownItems.Add(item);


                        ToolStripMenuItem helpItem = new ToolStripMenuItem(tvObjNodeSqlHelpTextLabel) ;
                        helpItem.Image = this.dataObjectImageList.Images[imgKeySqlScript];
                        helpItem.Click +=  new EventHandler(this.toolStripMenuItemObjectHelpText_Click);
                        item.DropDownItems.Add(helpItem);

                        item.Tag = procedure ;
                    }
                } finally {
                    this.toolStripMenuItemProcedures.Enabled = this.toolStripMenuItemProcedures.DropDownItems.Count > 0;
                    this.toolStripMenuItemProcedures.Visible = this.toolStripMenuItemProcedures.Enabled;
                    this.commandTextContextMenuStrip.ResumeLayout();
                }
            } catch (Exception ex) {
                MessageBox.Show(this, "Unable to populate a list of available functions for this database. " + ex.Message, "Function Listing failed!", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}
