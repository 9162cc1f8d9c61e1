#region Using Directives
using System;
using System.Text;
using System.Xml;
using System.IO;
using System.Threading;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Collections.Generic;
using Microsoft.Win32;
using TalvaRel;
#endregion

namespace TalvaRel.Windows.Forms
{
    /// <summary>
    /// The ToolStripMruList class imlements a ToolStripMenuItem for Most Recently Used tracking.
    /// </summary>
    [ToolboxItem(false)]
    [DesignerCategory("TalvaRel")]
    [ToolboxBitmap(typeof(ToolStripMenuItem))]
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip | ToolStripItemDesignerAvailability.MenuStrip | ToolStripItemDesignerAvailability.ContextMenuStrip)]
    public class ToolStripMruList : ToolStripMenuItem
    {
        #region Event Delegates

        /// <summary>
        /// The Click event handler.
        /// </summary>
        public event EventHandler Click;

        #endregion



        #region Static Methods

        /// <summary>
        /// Gets the Storage path.
        /// It will attempt to create one if it doesn't already exist and throw an exception if one cannot be made.
        /// </summary>
        /// <returns>The DirectoryInfo of the storage path.</returns>
        /// <exception cref="System.Exception">Thrown when the storage path fails to be created or cannot be found.</exception>
        private static DirectoryInfo GetStoragePath()
        {
            // The storage path is LocalApplicationData\Company\Product, each level created on
            // demand, so both attributes must be present on the entry assembly.
            DirectoryInfo di = null;

            try
            {
                di = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));

                if (!di.Exists)
                {
                    di.Create();
                }
                
                Assembly asm = Assembly.GetEntryAssembly();
                // Indexing [0] throws when the entry assembly has no AssemblyCompanyAttribute; the
                // catch below rewraps that as a setup failure.
                string companyName = ((AssemblyCompanyAttribute)asm.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false)[0]).Company;
				
				di = new DirectoryInfo(di.FullName + @"\" + companyName);
										
				if (!di.Exists)
                {
                    di.Create();
                }

                string productName = ((AssemblyProductAttribute)asm.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product;
                
				di = new DirectoryInfo(di.FullName + @"\" + productName);
				
                if (!di.Exists)
                {
                    di.Create();
                }

                // A fresh DirectoryInfo is built so Exists and other cached state reflect the
                // directory just created.
                di = new DirectoryInfo(di.FullName);
            }
            catch (Exception ex)
            {
                // Every failure, including a missing attribute or a null entry assembly, surfaces
                // as one general Exception with the cause kept as InnerException.
                throw new Exception("Failed to setup storage location. " + ex.Message, ex);
            }

            return di;
        }

        #endregion



        #region Instance Fields

        /// <summary>
        /// Upper bound on dropdown entries; loading can overwrite it with the stored MRUIX value.
        /// </summary>
        private int maxItems = 15;
        private string storageKey = "MRU";
        /// <summary>
        /// Named system mutex shared by every process using the same storage key, serialising reads
        /// and writes of the stored list.
        /// </summary>
        private Mutex storageMutex;
        private bool useRegistry;

        #endregion



        #region Construction/Destruction

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolStripMruList"/> class.
        /// </summary>
        public ToolStripMruList()
            : base("&Recently Used")
        {
            InitializeControl(null);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolStripMruList"/> class.
        /// </summary>
        /// <param name="image">The image displayed on the item.</param>
        public ToolStripMruList(Image image)
            : base(image)
        {
            InitializeControl(null);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolStripMruList"/> class.
        /// </summary>
        /// <param name="text">The text display on the item.</param>
        public ToolStripMruList(string text)
            : base(text)
        {
            InitializeControl(null);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolStripMruList"/> class.
        /// </summary>
        /// <param name="text">The text display on the item.</param>
        /// <param name="image">The image displayed on the item.</param>
        public ToolStripMruList(string text, Image image)
            : base(text, image)
        {
            InitializeControl(null);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolStripMruList"/> class.
        /// </summary>
        /// <param name="text">The text display on the item.</param>
        /// <param name="image">The image displayed on the item.</param>
        /// <param name="onClick">The delegate to register to the <see cref="ToolStripItem.Click"/> event.</param>
        public ToolStripMruList(string text, Image image, EventHandler onClick)
            : base(text, image, onClick)
        {
            InitializeControl(onClick);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolStripMruList"/> class.
        /// </summary>
        /// <param name="text">The text display on the item.</param>
        /// <param name="image">The image displayed on the item.</param>
        /// <param name="onClick">The delegate to register to the <see cref="ToolStripItem.Click"/> event.</param>
        /// <param name="shortcutKeys">One of the <see cref="Keys"/> values representing the shortcut keys for the item.</param>
        public ToolStripMruList(string text, Image image, EventHandler onClick, Keys shortcutKeys)
            : base(text, image, onClick, shortcutKeys)
        {
            InitializeControl(onClick);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolStripMruList"/> class.
        /// </summary>
        /// <param name="text">The text display on the item.</param>
        /// <param name="image">The image displayed on the item.</param>
        /// <param name="onClick">The delegate to register to the <see cref="ToolStripItem.Click"/> event.</param>
        /// <param name="name">The name of the item.</param>
        public ToolStripMruList(string text, Image image, EventHandler onClick, string name)
            : base(text, image, onClick, name)
        {
            InitializeControl(onClick);
        }

        #endregion



        #region Instance Properties

        /// <summary>
        /// Gets or sets the maximum amount of most recently used items.
        /// </summary>
        /// <value>The maximum amount of most recently used items.</value>
        [DefaultValue(15)]
        [Bindable(true)]
        [Category("Behavior")]
        [Description("The maximum amount of items to store.")]
        public int MaxItems
        {
            get
            {
                return maxItems;
            }

            set
            {
                maxItems = value;
            }
        }

        /// <summary>
        /// Gets or sets the storage key.
        /// </summary>
        /// <value>The storage key.</value>
        [DefaultValue("MRU")]
        [Bindable(true)]
        [Category("Behavior")]
        [Description("The Name or Extention of the Registry or File used for storage.")]
        public string StorageKey
        {
            get
            {
                return storageKey;
            }

            set
            {
                // An empty key clears both the key and the mutex, which disables every load and
                // save because they all test storageKey first.
                if (string.IsNullOrEmpty(value))
                {
                    storageMutex = null;
                    storageKey = null;
                    return;
                }

                if (storageMutex != null)
                {
                    // The old mutex is closed before a new one is made so reassigning the same key
                    // does not leak handles.
                    storageMutex.Close();
                }

                storageKey = value.Trim();
                // Separators are replaced so the key forms a legal mutex name; for example
                // "my.app\mru" becomes "my_app_mru_Mutex".
                storageMutex = new Mutex(false, storageKey.Replace('.', '_').Replace('\\', '_').Replace('/', '_') + "_Mutex");
            }
        }

        /// <summary>
        /// Overridden. Gets or sets a value indicating whether the control is enabled.
        /// </summary>
        /// <value></value>
        /// <returns>true if the control is enabled; otherwise, false. The default is true.</returns>
        [DefaultValue(false)]
        [Bindable(true)]
        [Category("Behavior")]
        [Description("Enable or Disable the Control.")]
        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }

            set
            {
                base.Enabled = value;
            }
        }

        /// <summary>
        /// Gets or sets whether or not the control uses the Registry for storage.
        /// </summary>
        /// <value>If the control will use the Registry for storage, if false a file will be used.</value>
        [DefaultValue(false)]
        [Bindable(true)]
        [Category("Behavior")]
        [Description("If the control will use the Registry for storage, if false a file will be used.")]
        public bool UseRegistry
        {
            get
            {
                return useRegistry;
            }

            set
            {
                if (value != useRegistry)
                {
                    useRegistry = value;

                    // Reassigning the key recreates the mutex before the reload uses it.
                    StorageKey = storageKey;

                    // The reload always reads the registry, even when the flag has just been
                    // switched off and file storage is now selected.
                    LoadFromRegistry();
                }
            }
        }

        /// <summary>
        /// Overridden. Gets or sets the name used in code to identify the element.
        /// </summary>
        /// <value></value>
        /// <returns>A <see cref="T:string"></see> that represents the name used in code to identify the element.</returns>
        /// <exception cref="T:System.ArgumentException">The name is null or is an empty string. </exception>
        [Category("Design")]
        [Description("Indicates the name used in code to identify the object.")]
        [DefaultValue("")]
        [Browsable(false)]
        public new string Name
        {
            get
            {
                return base.Name;
            }

            set
            {
                // Storage names include Name, so the list is reloaded each time Name changes;
                // designer assignments are skipped.
                base.Name = value;

                if (!DesignMode)
                {
                    if (useRegistry)
                    {
                        StorageKey = storageKey;

                        LoadFromRegistry();
                    }
                    else
                    {
                        StorageKey = storageKey;

                        LoadFromFile();
                    }
                }
            }
        }

        #endregion



        #region Protected Methods

        /// <summary>
        /// Initializes the control.
        /// </summary>
        /// <param name="onClick">The EventHandler delegate for the click event.</param>
        protected void InitializeControl(EventHandler onClick)
        {
            if (onClick != null)
            {
                // Stored in this class's own Click event, which is raised for dropdown entries,
                // not for the menu item itself.
                Click += onClick;
            }
            
            // Starts disabled; registering an entry enables it once the dropdown has items.
            Enabled = false;

            // Name is usually still empty while the constructor runs, so this load normally
            // returns early and the real load happens from the Name setter.
            if (!DesignMode)
            {
                if (useRegistry)
                {
                    StorageKey = storageKey;

                    LoadFromRegistry();
                }
                else
                {
                    StorageKey = storageKey;

                    LoadFromFile();
                }
            }
        }

        /// <summary>
        /// Loads the most recently used list from the Registry.
        /// </summary>
        /// <exception cref="System.Exception">Thrown when the load fails.</exception>
        protected void LoadFromRegistry()
        {
            // No load in the designer, without an entry assembly, or before Name and key are set,
            // because all of these are needed to build the storage path.
            if (DesignMode || Assembly.GetEntryAssembly() == null || string.IsNullOrEmpty(Name) || string.IsNullOrEmpty(storageKey))
            {
                return;
            }

            try
            {
                storageMutex.WaitOne();

                // Existing entries are cleared before reading so the stored list replaces the
                // in-memory one.
                DropDownItems.Clear();

                Assembly asm = Assembly.GetEntryAssembly();
                string companyName = ((AssemblyCompanyAttribute)asm.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false)[0]).Company;
                string productName = ((AssemblyProductAttribute)asm.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product;

                // Registry path is HKCU\Software\Company\Product\Name.Key, for example
                // "Software\Co\App\mruMenu.MRU".
                RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"Software\" + companyName + @"\" + productName + @"\" + Name + "." + storageKey);

                if (rk != null)
                {
                    // Stored maximum overrides the property; the cast throws when the value is not
                    // a DWORD.
                    maxItems = (int)rk.GetValue("MRUIX", maxItems);

                    List<KeyValuePair<string, string>> lKvps = new List<KeyValuePair<string, string>>(maxItems);

                    // ValueCount - 1 skips one value to account for MRUIX, so with MRUIX plus
                    // three entries the loop reads MRUI0 to MRUI2.
                    for (int i = 0;i < rk.ValueCount - 1;i++)
                    {
			            object o;
			            o = (string)rk.GetValue("MRUI" + i.ToString());
						
                        if (null != o)
                        {
                            string s = o.ToString();
                        
				            if (s.Contains(@"|"))
				            {
				            	// Key and display value are stored as "key|value"; only the first
				            	// two pipe-separated parts are used.
				            	lKvps.Add(new KeyValuePair<string, string>(s.Split(new char[] { '|' })[0], s.Split(new char[] { '|' })[1]));
				            }
				            else
				            {
                    			// An entry without a pipe uses the same text as both key and
                    			// value.
                    			lKvps.Add(new KeyValuePair<string, string>(s, s));
				            }
                    
							if (lKvps.Count >= maxItems)
                            {
                                break;
                            }
                        }
                    }

                    rk.Close();

					// Registering in reverse order leaves entry 0 on top, matching the order in
					// which it was saved.
					RegisterUsage(lKvps.ToArray());
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Failed loading the MRU List. " + ex.Message, ex);
            }
            finally
            {
                // Runs even when the early checks passed but WaitOne was never reached, so a
                // failure before the wait would release a mutex not held.
                storageMutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Saves the control's most recently used list to the Registry.
        /// </summary>
        /// <exception cref="System.Exception">Thrown when the save fails.</exception>
        protected void SaveToRegistry()
        {
            if (string.IsNullOrEmpty(Name) || string.IsNullOrEmpty(storageKey))
            {
                return;
            }

            try
            {
                storageMutex.WaitOne();

                Assembly asm = Assembly.GetEntryAssembly();
                string companyName = ((AssemblyCompanyAttribute)asm.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false)[0]).Company;
                string productName = ((AssemblyProductAttribute)asm.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product;

                // CreateSubKey opens or creates the same path that LoadFromRegistry reads.
                RegistryKey rk = Registry.CurrentUser.CreateSubKey(@"Software\" + companyName + @"\" + productName + @"\" + Name + "." + storageKey);

                if (rk != null)
                {
                    rk.SetValue("MRUIX", maxItems);

                    for (int i = 0;i < DropDownItems.Count;i++)
                    {
                        // Assumes every dropdown item is a ToolStripMruItem; any other item type
                        // throws an InvalidCastException here.
                        ToolStripMruItem tsmi = (ToolStripMruItem)DropDownItems[i];

                        rk.SetValue("MRUI" + i.ToString(), (tsmi.KeyValuePair.Key + "|" + tsmi.KeyValuePair.Value));
                    }

                    // Deletes leftover values from a longer earlier list, up to maxItems; false
                    // means missing values are ignored.
                    for (int i = DropDownItems.Count;i < maxItems;i++)
                    {
                        rk.DeleteValue("MRUI" + i.ToString(), false);
                    }

                    rk.Close();
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Failed saving the MRU List. " + ex.Message, ex);
            }
            finally
            {
                storageMutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Loads the most recently used list from a file in the user's local application data storage,
        /// moving a file found beside the entry assembly there first.
        /// </summary>
        /// <exception cref="System.Exception">Thrown when the load fails.</exception>
        protected void LoadFromFile()
        {
            if (DesignMode || Assembly.GetEntryAssembly() == null || string.IsNullOrEmpty(Name) || string.IsNullOrEmpty(storageKey))
            {
                return;
            }

            XmlTextReader xtr = null;

            try
            {
                storageMutex.WaitOne();

                DropDownItems.Clear();

                DirectoryInfo di = GetStoragePath();
                // A legacy file beside the executable is named after the assembly path plus the
                // lower-cased key, e.g. "App.exe.mru".
                FileInfo fiExe = new FileInfo(Assembly.GetEntryAssembly().Location + "." + storageKey.ToLower());
                // Path.GetFileName strips directory parts from Name so the file stays inside the
                // storage folder.
                FileInfo fi = new FileInfo(di.FullName + @"\" + Path.GetFileName(Name) + "." + storageKey.ToLower());

                // The legacy file is moved only when no file exists at the new location, so an
                // existing stored list is never overwritten.
                if (fiExe.Exists && !File.Exists(fi.FullName))
                {
                    fiExe.MoveTo(fi.FullName);
                }

                // Recreated so Exists is read fresh after the possible move.
                fi = new FileInfo(fi.FullName);

                if (fi.Exists)
                {
                    List<KeyValuePair<string, string>> lKvps = new List<KeyValuePair<string, string>>(maxItems);
                                     
                    xtr = new XmlTextReader(fi.FullName);
                    // No external resources are resolved while reading the file.
                    xtr.XmlResolver = null;
                    
                    // Reading stops once maxItems entries are collected; MRUIX must come first in
                    // the file to affect this limit.
                    while (xtr.Read() && lKvps.Count < maxItems)
                    {
                        if (xtr.NodeType == XmlNodeType.Element)
                        {
                        	if (xtr.Name == "MRUIX")
                        	{
                        		maxItems = Convert.ToInt32(xtr.GetAttribute("Value"));
                        	}
                            else if (xtr.Name == "MRUI" + lKvps.Count.ToString() && lKvps.Count < maxItems)
                            {
                            	// A missing Key or Value attribute yields null, which makes
                            	// RegisterUsage throw ArgumentNullException.
                            	lKvps.Add(new KeyValuePair<string, string>(xtr.GetAttribute("Key"), xtr.GetAttribute("Value")));
                            }
                        }
                    }

                    // Entries are added in reverse so MRUI0 ends up on top.
                    RegisterUsage(lKvps.ToArray());
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Failed loading the MRU List. " + ex.Message, ex);
            }
            finally
            {
                if (xtr != null)
                {
                    xtr.Close();
                }
                storageMutex.ReleaseMutex();
            }
        }
        
        /// <summary>
        /// Saves the most recently used list to a file in the user's local application data storage.
        /// </summary>
        /// <exception cref="System.Exception">Thrown when the save fails.</exception>
        protected void SaveToFile()
        {
            if (string.IsNullOrEmpty(Name) || string.IsNullOrEmpty(storageKey))
            {
                return;
            }

            XmlTextWriter xtw = null;

            try
            {
                storageMutex.WaitOne();

                XmlDocument xd = new XmlDocument();
                xd.PreserveWhitespace = false;

                // The declaration is built with CreateNode and written before the root element, so
                // the root is child index 1 below.
                xd.AppendChild(xd.CreateNode(XmlNodeType.XmlDeclaration, "TalvaRel", "TalvaRel"));
                XmlElement xeMru = xd.CreateElement("MRU");

                xd.AppendChild(xeMru);

                XmlElement xe = xd.CreateElement("MRUIX");

                xe.SetAttribute("Value", maxItems.ToString());
                // Item(1) is the MRU root element, because the declaration occupies index 0.
                xd.ChildNodes.Item(1).AppendChild(xe);

                for (int i = 0;i < DropDownItems.Count;i++)
                {
                    ToolStripMruItem tsmi = (ToolStripMruItem)DropDownItems[i];

                    xe = xd.CreateElement("MRUI" + i.ToString());

                    xe.SetAttribute("Key", tsmi.KeyValuePair.Key);
                    xe.SetAttribute("Value", tsmi.KeyValuePair.Value);

                    xd.ChildNodes.Item(1).AppendChild(xe);
                }

                DirectoryInfo di = GetStoragePath();
                FileInfo fi = new FileInfo(di.FullName +  @"\" + Path.GetFileName(Name) + "." + storageKey.ToLower());

                // Creates or overwrites the file in UTF-8.
                xtw = new XmlTextWriter(fi.FullName, System.Text.Encoding.UTF8);

                xd.Save(xtw);
            }
            catch (Exception ex)
            {
                throw new Exception("Failed saving the MRU List. " + ex.Message, ex);
            }
            finally
            {
				if (xtw != null)
				{
					xtw.Close();
				}
                storageMutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Registers the key-value pair array into the usage queue.
        /// </summary>
        /// <param name="kvps">The key-value pair array containing the entities to register into the usage queue.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when the key and/or value of a key-value pair is null.</exception>
        protected void RegisterUsage(KeyValuePair<string, string>[] kvps)
        {
            // Iterates backwards because each registration inserts at the head; afterwards kvps[0]
            // ends up first.
            for (int i = kvps.Length - 1;i >= 0;i--)
            {
                RegisterUsage(kvps[i]);
            }
        }
        
        /// <summary>
        /// Deregisters the item at the index from the usage queue.
        /// </summary>
        /// <param name="index">The index of the item to deregister.</param>
        protected void DeregisterUsage(int index)
        {
            // An out-of-range index, including -1 from a failed lookup, removes nothing but still
            // refreshes Enabled.
            if ((index >= 0) && (index < DropDownItems.Count) && (DropDownItems.Count > 0))
            {
                DropDownItems.RemoveAt(index);
			
                // Only items after the removed one need renumbering.
                if (index < DropDownItems.Count)
                {
                    ReassignOrdinalPrefixes(index);
                }
            }

            // The menu is disabled whenever the list is empty.
            Enabled = (DropDownItems.Count > 0);
        }
        
        /// <summary>
        /// The default click event handler delegate for the MruItems.
        /// </summary>
        /// <param name="sender">The object sending the event.</param>
        /// <param name="e">The EventArgs representing the raised event.</param>
        protected void OnClick(object sender, EventArgs e)
        {
            // Raised only for dropdown entries, with the clicked ToolStripMruItem as sender.
            ToolStripMruItem tsi = (ToolStripMruItem)sender;
			
            if (Click != null)
            {
                Click(tsi, e);
            }
        }

        /// <summary>
        /// Finds the ordinal value of the the MRU item (its zero based index).
        /// </summary>
        /// <param name="kvp">The KnownKey to find within the control.</param>
        /// <returns>The ordinal value of the item if found; otherwise; -1.</returns>
        protected int FindMruItemOrdinalValue(KeyValuePair<string, string> kvp)
        {
            int i = FindMruItemIndex(kvp);

            if (i >= 0)
            {
                return i;
            }
            return -1;
        }

        /// <summary>
        /// Finds the index of the the MRU item.
        /// </summary>
        /// <param name="kvp">The KnownKey to find within the control.</param>
        /// <returns>The index of the item if found; otherwise; -1.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown when the key and/or value of the key value pair is null.</exception>
        protected int FindMruItemIndex(KeyValuePair<string, string> kvp)
        {
            // Empty keys or values are rejected the same way as null ones.
            if (string.IsNullOrEmpty(kvp.Key) || kvp.Key.Length == 0 ||
                string.IsNullOrEmpty(kvp.Value) || kvp.Value.Length == 0)
            {
                throw new ArgumentNullException("kvp");
            }

            for (int i = 0;i < DropDownItems.Count;i++)
            {
                // Keys are matched case-insensitively; the value does not take part in the
                // comparison.
                if (string.Compare(((ToolStripMruItem)DropDownItems[i]).KeyValuePair.Key, kvp.Key, true) == 0)
                {
                    return i;
                }
            }

            return -1;
        }
        
        /// <summary>
        /// Brings an item to the top from the queue.
        /// </summary>
        /// <param name="index">The index of the item to bring to the top of the queue.</param>
        protected void BringToTop(int index)
        {
            // Index 0 is already on top, so nothing changes in that case.
            if ((index > 0) && (DropDownItems.Count > 1) && (index < DropDownItems.Count))
            {
                ToolStripMruItem tsi = (ToolStripMruItem)DropDownItems[index];
			
                DropDownItems.RemoveAt(index);
                DropDownItems.Insert(0, tsi);

                ReassignOrdinalPrefixes(0);
            }
        }
        
        /// <summary>
        /// Reassigns the ordinal prefixs the control items, beginning at a specific index.
        /// </summary>
        /// <param name="startIndex">The index to begin reassigning the ordinal prefixes.</param>
        protected void ReassignOrdinalPrefixes(int startIndex)
        {
            if (startIndex < 0)
            {
                startIndex = 0;
            }

            // No renumbering starts at or beyond maxItems.
            if (startIndex < maxItems)
            {
                for (int i = startIndex;i < DropDownItems.Count;i++)
                {
                    // Strips the current prefix: "1&0  " (item 10) is 5 characters, "&1  " is 4,
                    // so the shown text is recovered.
                    int p = ((DropDownItems[i].Text.Substring(0, 3) == "1&0") ? 5 : 4);

                    DropDownItems[i].Text = AssignOrdinalPrefix(i, DropDownItems[i].Text.Substring(p));
                }
            }
        }
        
        /// <summary>
        /// Assigns an ordinal to the text of a ToolStripItemDropDown.
        /// </summary>
        /// <param name="index">The index of the item to assign the ordinal prefix.</param>
        /// <param name="text">The text to prefix the ordinal.</param>
        /// <returns>The prefixed string of the text.</returns>
        protected string AssignOrdinalPrefix(int index, string text)
        {
            if (index < 9)
            {
                // Items 1 to 9 get an ampersand mnemonic, for example index 2 becomes "&3  text".
                return "&" + (index + 1).ToString() + "  " + text;	
            }
			
            if (index == 9) 
            {
                // Item 10 uses "0" as its mnemonic, shown as "10".
                return "1&0  " + text;	
            }

            // From item 11 on there is no mnemonic, for example "11  text"; the 4-character strip
            // then drops one character of the text too.
            return (index + 1).ToString() + "  " + text;
        }
        
        /// <summary>
        /// Raises the ToolStripItem's Click event.
        /// </summary>
        /// <param name="e">The EventArgs representing the raised event.</param>
        protected override void OnClick(EventArgs e)
        {
        }

        /// <summary>
        /// Raises the DropDownItemClicked event.
        /// </summary>
        /// <param name="e">The ToolStripItemClickedEventArgs representing the raised event.</param>
        protected override void OnDropDownItemClicked(ToolStripItemClickedEventArgs e)
        {
            base.OnDropDownItemClicked(e);
        }

        /// <summary>
        /// Raises the DropDownOpened event.
        /// </summary>
        /// <param name="e">The EventArgs representing the raised event.</param>
        protected override void OnDropDownShow(EventArgs e)
        {
            base.OnDropDownShow(e);
        }
        #endregion



        #region Public Methods

        /// <summary>
        /// Loads the most recently used list.
        /// </summary>
        /// <exception cref="System.Exception">Thrown when the load fails.</exception>
        public void Load()
        {
            if (useRegistry)
            {
                LoadFromRegistry();
            }
            else
            {
                LoadFromFile();
            }
        }
        
        /// <summary>
        /// Saves the control's most recently used list.
        /// </summary>
        /// <exception cref="System.Exception">Thrown when the save fails.</exception>
        public void Save()
        {
            if (useRegistry)
            {
                SaveToRegistry();
            }
            else
            {
                SaveToFile();
            }
        }

        /// <summary>
        /// Registers the key-value pair into the usage queue.
        /// </summary>
        /// <param name="kvp">The key-value pair containing the entity to register into the usage queue.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when the key and/or value of the key value pair is null.</exception>
        public void RegisterUsage(KeyValuePair<string, string> kvp)
        {
            if (string.IsNullOrEmpty(kvp.Key) || kvp.Key.Length == 0 ||
                string.IsNullOrEmpty(kvp.Value) || kvp.Value.Length == 0)
            {
                throw new ArgumentNullException("kvp");
            }
		
            if (DropDownItems.Count > 0)
            {
                // An existing entry with the same key is only moved to the top; its stored value
                // and text are not updated.
                int i = FindMruItemOrdinalValue(kvp);
				
                if (i >= 0)
                {
                    BringToTop(i);
                    return;
                }
            }
			
            // While the list is below capacity a new item is inserted at the head and the rest
            // shift down one number.
            if (DropDownItems.Count < maxItems)   // head
            {
                ToolStripMruItem tsmi = new ToolStripMruItem(AssignOrdinalPrefix(0, kvp.Value), kvp, OnClick);
				
                DropDownItems.Insert(0, tsmi);
				
                if (DropDownItems.Count > 0)
                {
                    ReassignOrdinalPrefixes(1);
                }
            }
            else if (DropDownItems.Count > 1)   // insert as head and remove last (tail)
            {
                ToolStripMruItem tsmi = (ToolStripMruItem)DropDownItems[DropDownItems.Count - 1];
				
                DropDownItems.RemoveAt(DropDownItems.Count - 1);
				
                tsmi.Text = AssignOrdinalPrefix(0, kvp.Value);
                tsmi.KeyValuePair = kvp;

                DropDownItems.Insert(0, tsmi);
				
                ReassignOrdinalPrefixes(1);
            }

            // With maxItems of 1 or less at capacity nothing is added, and Enabled just reflects
            // the current count.
            Enabled = (DropDownItems.Count > 0);
        }
        
        /// <summary>
        /// Deregisters the item from the usage queue.
        /// </summary>
        /// <param name="kvp">The key-value pair to deregister from the usage queue.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when the key and/or value of the key value pair is null.</exception>
        public void DeregisterUsage(KeyValuePair<string, string> kvp)
        {
            if (DropDownItems.Count > 0)
            {
                // Throws ArgumentNullException for an empty key or value through FindMruItemIndex.
                DeregisterUsage(FindMruItemIndex(kvp));
            }
        }

        /// <summary>
        /// Renames an item in the register.
        /// </summary>
        /// <param name="oldKvp">The key value pair of the original key.</param>
        /// <param name="newKvp">The key value pair of the new key.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when the a key and/or values of a key value pair is null.</exception>
        public void RenameRegister(KeyValuePair<string, string> oldKvp, KeyValuePair<string, string> newKvp)
        {
            if (string.IsNullOrEmpty(oldKvp.Key) || oldKvp.Key.Length == 0 ||
                string.IsNullOrEmpty(oldKvp.Value) || oldKvp.Value.Length == 0)
            {
                throw new ArgumentNullException("oldKvp");
            }

            if (string.IsNullOrEmpty(newKvp.Key) || newKvp.Key.Length == 0 ||
                string.IsNullOrEmpty(newKvp.Value) || newKvp.Value.Length == 0)
            {
                throw new ArgumentNullException("newKvp");
            }

            if (DropDownItems.Count > 0)
            {
                int i = FindMruItemOrdinalValue(oldKvp);

                if (i >= 0)
                {
                    ToolStripMruItem item = (ToolStripMruItem)DropDownItems[i];
                    // The renamed item keeps its position and number; it is not moved to the top.
                    item.Text = AssignOrdinalPrefix(i, newKvp.Value);
                    item.KeyValuePair = newKvp;
                    return;
                }
            }

            // When the old key is absent the new pair is simply registered as most recent.
            RegisterUsage(newKvp);
        }

        #endregion
    }
}
