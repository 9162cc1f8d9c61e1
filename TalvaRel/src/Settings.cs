/*
 * Keeps named string settings and nested sections in memory and persists them as an XML file. The
 * file can sit beside an assembly, under a per-user application data folder, or at a given path.
 * Every constructor sets the file name, creates the collections, starts a watcher on the file's
 * folder and then loads. Save writes the whole tree and pauses the watcher around its own write.
 * An outside change to the file causes a reload and raises Changed. One static lock shared by all
 * instances guards Load, Save, Get, Set and Serialize.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

namespace TalvaRel
{
	public partial class Settings : ISettings, IDisposable
	{
		#region Variable declarations
		/// <summary>
		/// This field is static, so every Settings instance and Serialize share one lock, and calls
		/// on different files still wait for each other. Load calls Save while holding it when the
		/// file is missing, which works because C# locks are reentrant on the same thread.
		/// </summary>
		private static object objLock = new object();
		/// <summary>
		/// Serializes watcher callbacks, which arrive on thread-pool threads, so two change events
		/// never reload at the same time.
		/// </summary>
		private static object objFileWatchLock = new object();
		private static CultureInfo cultureInfo = new CultureInfo("en-ZA", true);
		#endregion

		public static CultureInfo CultureInfo
		{
			get
			{
				return cultureInfo;
			}
		}


		private static string UTF8ByteArrayToString(byte[] bytes)
		{
			UTF8Encoding encoding = new UTF8Encoding();
			string constructedString = encoding.GetString(bytes);
			return (constructedString);
		}

		private static byte[] StringToUTF8ByteArray(string text)
		{
			UTF8Encoding encoding = new UTF8Encoding();
			byte[] byteArray = encoding.GetBytes(text);
			return (byteArray);
		}

		/// <summary>
		/// Serializes the specified instance.
		/// </summary>
		/// <param name="instance">The instance.</param>
		/// <returns>
		/// Returns the serialized XML text.
		/// </returns>
		/// <exception cref="System.Exception">Object Serialization failed.</exception>
		public static string Serialize(object instance)
		{
			try
			{
				lock (objLock)
				{
					string value = null;

					using (MemoryStream stream = new MemoryStream())
					{
						// The serializer is built from the runtime type, so a derived instance is
						// written with its own members. A null instance throws here and surfaces
						// as the wrapped exception below.
						XmlSerializer serializer = new XmlSerializer(instance.GetType());
						XmlTextWriter xmlWriter = new XmlTextWriter(stream, Encoding.UTF8);
						serializer.Serialize(xmlWriter, instance);
						// The writer's base stream is the same MemoryStream, so its bytes are
						// decoded as UTF-8 and the text is trimmed before return.
						value = UTF8ByteArrayToString(((MemoryStream)xmlWriter.BaseStream).ToArray());
					}

					return value.Trim();
				}
			}
			catch (Exception ex)
			{
				throw new Exception("Object Serialization failed. " + ex.Message, ex);
			}
		}


		/// <summary>
		/// Deserializes the specified type.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="text">The text.</param>
		/// <exception cref="System.Exception">Object Deserialization failed.</exception>
		public static object Deserialize(Type type, string text)
		{
			try
			{
				// The input is trimmed first. DTDs are refused and no resolver is set, so the
				// reader does not fetch outside entities or documents.
				using (XmlReader xmlReader = new XmlTextReader(new StringReader(text.Trim())) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null })
				{
					XmlSerializer serializer = new XmlSerializer(type);
					return serializer.Deserialize(xmlReader);
				}
			}
			catch (Exception ex)
			{
				throw new Exception("Object Deserialization failed. " + ex.Message, ex);
			}
		}

		#region Storage Path
		public enum StoragePath
		{
			Local,
			Roaming
		}

		/// <summary>
		/// Gets the storage path.
		/// </summary>
		/// <param name="storagePath">The storage path.</param>
		public static DirectoryInfo GetStoragePath(StoragePath storagePath)
		{
			// Each overload fills in defaults and forwards to the four-argument form. When not
			// given, the assembly is the entry assembly and version-specific is false.
			return GetStoragePath(Assembly.GetEntryAssembly(), false, storagePath, false);
		}

		/// <summary>
		/// Gets the storage path.
		/// </summary>
		/// <param name="versionSpecific">if set to <c>true</c> [version specific].</param>
		/// <param name="storagePath">The storage path.</param>
		public static DirectoryInfo GetStoragePath(bool versionSpecific, StoragePath storagePath)
		{
			return GetStoragePath(Assembly.GetEntryAssembly(), versionSpecific, storagePath, false);
		}

		/// <summary>
		/// Gets the storage path.
		/// </summary>
		/// <param name="assembly">The assembly.</param>
		/// <param name="storagePath">The storage path.</param>
		public static DirectoryInfo GetStoragePath(Assembly assembly, StoragePath storagePath)
		{
			return GetStoragePath(assembly, false, storagePath, false);
		}

		/// <summary>
		/// Gets the storage path.
		/// </summary>
		/// <param name="assembly">The assembly.</param>
		/// <param name="versionSpecific">if set to <c>true</c> [version specific].</param>
		/// <param name="storagePath">The storage path.</param>
		public static DirectoryInfo GetStoragePath(Assembly assembly, bool versionSpecific, StoragePath storagePath)
		{
			return GetStoragePath(assembly, versionSpecific, storagePath, false);
		}

		/// <summary>
		/// Gets the storage path.
		/// </summary>
		/// <param name="storagePath">The storage path.</param>
		/// <param name="autoCreate">if set to <c>true</c> [automatic create].</param>
		public static DirectoryInfo GetStoragePath(StoragePath storagePath, bool autoCreate)
		{
			return GetStoragePath(false, storagePath, false);
		}

		/// <summary>
		/// Gets the storage path.
		/// </summary>
		/// <param name="versionSpecific">if set to <c>true</c> [version specific].</param>
		/// <param name="storagePath">The storage path.</param>
		/// <param name="autoCreate">if set to <c>true</c> [automatic create].</param>
		public static DirectoryInfo GetStoragePath(bool versionSpecific, StoragePath storagePath, bool autoCreate)
		{
			return GetStoragePath(Assembly.GetEntryAssembly(), versionSpecific, storagePath, autoCreate);
		}

		/// <summary>
		/// Gets the storage path.
		/// </summary>
		/// <param name="assembly">The assembly.</param>
		/// <param name="storagePath">The storage path.</param>
		/// <param name="autoCreate">if set to <c>true</c> [automatic create].</param>
		public static DirectoryInfo GetStoragePath(Assembly assembly, StoragePath storagePath, bool autoCreate)
		{
			return GetStoragePath(assembly, false, storagePath, autoCreate);
		}

		/// <summary>
		/// Gets the storage path.
		/// </summary>
		/// <param name="assembly">The assembly.</param>
		/// <param name="versionSpecific">if set to <c>true</c> [version specific].</param>
		/// <param name="storagePath">The storage path.</param>
		/// <param name="autoCreate">if set to <c>true</c> [automatic create].</param>
		/// <exception cref="System.Exception">Failed to setup storage location.</exception>
		public static DirectoryInfo GetStoragePath(Assembly assembly, bool versionSpecific, StoragePath storagePath, bool autoCreate)
		{
			DirectoryInfo path = null;
			try
			{
				// Chooses the base folder. Any other enum value leaves path null, so the Exists
				// check below throws and surfaces as the wrapped failure.
				switch (storagePath)
				{
					case StoragePath.Local:
						path = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
						break;

					case StoragePath.Roaming:
						path = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
						break;
				}

				if (!path.Exists)
					path.Create();

				Assembly thisAssembly = assembly;

				// Takes the first company attribute. An assembly without one gives an empty array,
				// so the index throws and the call fails with the wrapped exception. Each folder
				// level is created when missing.
				string company = ((AssemblyCompanyAttribute)thisAssembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false)[0]).Company;
				path = new DirectoryInfo(path.FullName + "\\" + company);
				if (!path.Exists)
					path.Create();

				string product = ((AssemblyProductAttribute)thisAssembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product;
				path = new DirectoryInfo(path.FullName + "\\" + product);
				if (!path.Exists)
					path.Create();

				// Example: version 3.2 adds a folder named 3 under the product folder, so all 3.x
				// releases share storage.
				if (versionSpecific)
				{
					string productVersion = thisAssembly.GetName().Version.Major.ToString();
					path = new DirectoryInfo(path.FullName + "\\" + productVersion);
					if (!path.Exists)
						path.Create();
				}

				// A fresh instance, so its cached state reflects the folders just created.
				path = new DirectoryInfo(path.FullName);
			}
			catch (Exception ex)
			{
				throw new Exception("Failed to setup storage location. " + ex.Message, ex);
			}

			return path;
		}
		#endregion


		#region Variable declarations
		/// <summary>
		/// Full path of the settings file, read through the FileInfo property by the watcher setup,
		/// Load and Save.
		/// </summary>
		string fileName = string.Empty;
		/// <summary>
		/// Counts retried reloads after failed change events and resets after a successful reload.
		/// </summary>
		int watchFileLoadRetries = 0;
		/// <summary>
		/// Controls both whitespace preservation and indented output in Save.
		/// </summary>
		bool preserveWhiteSpaces = true;
		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="Settings" /> class.
		/// </summary>
		public Settings()
		{
			// Example: an assembly at app.dll gives app.dll.settings in the same folder. fileName
			// must be set before SetupFileWatch and Load, since both read it.
			fileName = Assembly.GetCallingAssembly().Location + ".settings";

			sections = new SectionCollection(this);
			list = new SortedList();
			list.Clear();
			SetupFileWatch();
			Load();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Settings" /> class.
		/// </summary>
		/// <param name="assembly">The assembly.</param>
		public Settings(Assembly assembly)
		{
			fileName = assembly.Location + ".settings";

			sections = new SectionCollection(this);
			list = new SortedList();
			list.Clear();
			SetupFileWatch();
			Load();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Settings" /> class.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		public Settings(string fileName)
		{
			this.fileName = fileName;

			sections = new SectionCollection(this);
			list = new SortedList();
			list.Clear();
			SetupFileWatch();
			Load();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Settings" /> class.
		/// </summary>
		/// <param name="fileName">Name of the file.</param>
		public Settings(FileInfo fileName)
		{
			this.fileName = fileName.FullName;

			sections = new SectionCollection(this);
			list = new SortedList();
			list.Clear();
			SetupFileWatch();
			Load();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Settings" /> class.
		/// </summary>
		/// <param name="storagePath">The storage path.</param>
		/// <exception cref="System.Exception">Failed to load from settings location.</exception>
		public Settings(StoragePath storagePath)
		{
			// Resolves the per-user folder for the entry assembly with no version level.
			DirectoryInfo settingsPath = GetStoragePath(storagePath, true);
			try
			{
				Assembly dotNetSettingsAssembly = Assembly.GetCallingAssembly();
				// fileName still holds its empty initial value here, so the result is the folder
				// path, a backslash and the calling assembly's file name plus .settings.
				fileName = fileName + settingsPath.FullName + "\\" + Path.GetFileName(dotNetSettingsAssembly.Location) + ".settings";

				sections = new SectionCollection(this);
				list = new SortedList();
				list.Clear();
				SetupFileWatch();
				Load();
			}
			catch (Exception ex)
			{
				throw new Exception("Failed to load from settings location. " + ex.Message, ex);
			}
			finally
			{
				settingsPath = null;
			}
		}

		public string this[string key]
		{
			get
			{
				return Get(key);
			}
			set
			{
				Set(key, value);
			}
		}


		/// <summary>
		/// Top-level key/value pairs ordered by key; values are read back through ToString.
		/// </summary>
		SortedList list;
		public SortedList List
		{
			get
			{
				return list;
			}
			set
			{
				list = value;
			}
		}

		public delegate void ChangedEventHandler(object sender, FileSystemEventArgs e);

		SectionCollection sections;
		public SectionCollection Sections
		{
			get
			{
				return sections;
			}
			set
			{
				sections = value;
			}
		}

		/// <summary>
		/// A new FileInfo is built on each read, so Exists and LastWriteTime reflect the file's
		/// current state. Setting it changes only the path used by later calls.
		/// </summary>
		public FileInfo FileInfo
		{
			get
			{
				return new FileInfo(fileName);
			}
			set
			{
				fileName = value.FullName;
			}
		}

		public bool PreserveWhiteSpaces
		{
			get
			{
				return preserveWhiteSpaces;
			}
			set
			{
				preserveWhiteSpaces = value;
			}
		}


		#region FileSystemWatch
		/// <summary>
		/// Watches only the settings file's name in its folder, for writes and creation, and sends
		/// both events to watchFile_Changed. If the folder does not exist nothing is watched.
		/// Errors are swallowed so construction can continue.
		/// </summary>
		private void SetupFileWatch()
		{
			try
			{
				if (FileInfo.Directory.Exists)
				{
					if (watchFile == null)
					{
						watchFile = new FileSystemWatcher();
						watchFile.IncludeSubdirectories = false;
						watchFile.Path = FileInfo.Directory.FullName;
						watchFile.Filter = FileInfo.Name;
						// Raises the buffer from the 8 KB default to 64 KB, so bursts of
						// notifications are less likely to overflow it.
						watchFile.InternalBufferSize = (65536);
						watchFile.NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.CreationTime;
						watchFile.Created += new FileSystemEventHandler(watchFile_Changed);
						watchFile.Changed += new FileSystemEventHandler(watchFile_Changed);
						watchFile.EnableRaisingEvents = true;
					}
					else
					{
						// An existing watcher only has its folder re-applied, with raising paused
						// during the change.
						watchFile.EnableRaisingEvents = false;
						watchFile.Path = FileInfo.Directory.FullName;
						watchFile.EnableRaisingEvents = true;
					}
				}
			}
			catch (Exception)
			{
			}
		}

		private void DisposeFileWatch()
		{
			try
			{
				if (watchFile != null)
				{
					// Unsubscribing with new delegate instances works because delegate equality
					// compares target and method.
					watchFile.Created -= new FileSystemEventHandler(watchFile_Changed);
					watchFile.Changed -= new FileSystemEventHandler(watchFile_Changed);
					watchFile.EnableRaisingEvents = false;
					watchFile.Dispose();
					watchFile = null;
				}
			}
			catch (Exception)
			{
			}
		}
		#endregion

		/// <summary>
		/// Writes one Setting element per key, holding a single attribute named by the key; for
		/// example, key Width with value 10 becomes a Setting element with Width="10". Keys must
		/// therefore be valid XML names, or SetAttribute throws. Child sections are written
		/// recursively inside, so the file's nesting mirrors the tree.
		/// </summary>
		private XmlElement CreateXmlSections(XmlDocument xmlDoc, Section section)
		{
			XmlElement sectionElement = xmlDoc.CreateElement("Section");
			sectionElement.SetAttribute("Name", section.Name);

			for (int loopCount = 0; loopCount < section.List.Count; loopCount++)
			{
				XmlElement setting = xmlDoc.CreateElement("Setting");
				setting.SetAttribute(section.List.GetKey(loopCount).ToString(), section.List[section.List.GetKey(loopCount)].ToString());
				sectionElement.AppendChild(setting);
			}

			for (int loopCount = 0; loopCount < section.Sections.Count; loopCount++)
				sectionElement.AppendChild(CreateXmlSections(xmlDoc, section.Sections[loopCount]));

			return sectionElement;
		}

		private void PopulateSections(XmlNode xmlNode, Section section)
		{
			// Falls back to the shorter Set element name when no Setting elements exist. Every
			// attribute becomes a key, so one element may carry several settings.
			XmlNodeList nodeSettings = xmlNode.SelectNodes("Setting");
			if (nodeSettings == null || nodeSettings.Count == 0)
				nodeSettings = xmlNode.SelectNodes("Set");

			for (int settingsLoop = 0; settingsLoop < nodeSettings.Count; settingsLoop++)
			{
				// A repeated key throws from SortedList.Add and fails the whole load.
				for (int settingLoop = 0; settingLoop < nodeSettings[settingsLoop].Attributes.Count; settingLoop++)
					section.List.Add(nodeSettings[settingsLoop].Attributes[settingLoop].Name, nodeSettings[settingsLoop].Attributes[settingLoop].Value);
			}

			XmlNodeList nodeSections = xmlNode.SelectNodes("Section");
			if (nodeSections == null || nodeSections.Count == 0)
				nodeSections = xmlNode.SelectNodes("Sec");

			for (int loopCount = 0; loopCount < nodeSections.Count; loopCount++)
			{
				// A section element without a Name attribute throws here. A duplicate name at the
				// same level throws from SectionCollection.Add.
				Section settingsSection = new Section(section, nodeSections[loopCount].Attributes["Name"].Value);
				PopulateSections(nodeSections[loopCount], settingsSection);
				section.Sections.Add(settingsSection);
			}
		}

		private void OnSetupFileChanged(FileSystemEventArgs e)
		{
			// Copies the event to a local first, so a handler removed during the loop cannot null
			// it mid-call.
			FileSystemEventHandler handler = Changed;
			if (handler != null)
			{
				foreach (FileSystemEventHandler dElement in handler.GetInvocationList())
				{
					// A handler whose target is an ISynchronizeInvoke object that needs
					// marshalling, such as a UI control, runs on that object's thread. Any handler
					// that throws is ignored so the rest still run.
					ISynchronizeInvoke syncInvoke = dElement.Target as ISynchronizeInvoke;
					try
					{
						if (syncInvoke != null && syncInvoke.InvokeRequired)
							syncInvoke.Invoke(dElement, new object[] { this, e });
						else
							dElement(this, e);
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <exception cref="System.Exception">Failed loading settings.</exception>
		public void Load()
		{
			lock (objLock)
			{
				// Clearing comes before reading, so after a failure the instance holds no data or
				// only part of it, never the old values.
				list.Clear();
				sections.Clear();
				try
				{
					FileInfo sfi = FileInfo;
					// A missing file is first written from the just-cleared, empty state, and Save
					// then reads it back through Load.
					if (!sfi.Exists)
						Save();

					// Recorded so watchFile_Changed can skip events whose write time is not newer
					// than the last load.
					lastWriteTime = sfi.LastWriteTime;
					XmlDocument doc = new XmlDocument();
					using (XmlReader xmlReader = new XmlTextReader(sfi.FullName) { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null })
						doc.Load(xmlReader);

					// Accepts either of two root element names, trying the current name first.
					XmlNode nodeRoot = doc.SelectSingleNode("TalvaRel.Settings");
					if (nodeRoot == null)
						nodeRoot = doc.SelectSingleNode("TalvaRel_Solutions");

					if (nodeRoot == null)
						throw new InvalidDataException("Invalid settings file.");


					XmlNodeList nodeSettings = nodeRoot.SelectNodes("Setting");
					if (nodeSettings == null || nodeSettings.Count == 0)
						nodeSettings = nodeRoot.SelectNodes("Set");

					for (int loopCount = 0; loopCount < nodeSettings.Count; loopCount++)
					{
						for (int innerLoopCount = 0; innerLoopCount < nodeSettings[loopCount].Attributes.Count; innerLoopCount++)
							list.Add(nodeSettings[loopCount].Attributes[innerLoopCount].Name, nodeSettings[loopCount].Attributes[innerLoopCount].Value);
					}


					// Falls back to the shorter Sec element name when no Section elements exist.
					XmlNodeList nodeSections = nodeRoot.SelectNodes("Section");
					if (nodeSections == null || nodeSections.Count == 0)
						nodeSections = nodeRoot.SelectNodes("Sec");

					for (int loopCount = 0; loopCount < nodeSections.Count; loopCount++)
					{
						// Top-level sections take this Settings object as parent.
						Section section = new Section(this, nodeSections[loopCount].Attributes["Name"].Value);
						PopulateSections(nodeSections[loopCount], section);
						sections.Add(section);
					}

				}
				catch (Exception ex)
				{
					throw new Exception("Failed loading settings. " + ex.Message, ex);
				}
			}
		}

		/// <exception cref="System.Exception">Failed saving settings.</exception>
		public void Save()
		{
			lock (objLock)
			{
				// Builds the whole document from memory, with settings first and then sections
				// under one root element.
				XmlDocument doc = new XmlDocument();
				doc.PreserveWhitespace = preserveWhiteSpaces;
				XmlTextWriter textWriter = null;
				try
				{
					// Tears down the watcher before writing so this write does not trigger a
					// reload. The finally block restores it even when saving fails.
					DisposeFileWatch();
					doc.AppendChild(doc.CreateNode(XmlNodeType.XmlDeclaration, "TalvaRel Solutions", "TalvaRel Solutions"));
					doc.AppendChild(doc.CreateElement("TalvaRel.Settings"));

					for (int loopCount = 0; loopCount < list.Count; loopCount++)
					{
						XmlElement setting = doc.CreateElement("Setting");
						setting.SetAttribute(list.GetKey(loopCount).ToString(), list[list.GetKey(loopCount)].ToString());
						// Item(1) is the root element because the declaration is child 0.
						doc.ChildNodes.Item(1).AppendChild(setting);
					}

					for (int loopCount = 0; loopCount < sections.Count; loopCount++)
						doc.ChildNodes.Item(1).AppendChild(CreateXmlSections(doc, sections[loopCount]));


					FileInfo fi = FileInfo;
					if (!fi.Directory.Exists)
						fi.Directory.Create();

					// Creates or overwrites the file, written as UTF-8.
					textWriter = new XmlTextWriter(fi.FullName, Encoding.UTF8);
					if (preserveWhiteSpaces)
						textWriter.Formatting = Formatting.Indented;
					else
						textWriter.Formatting = Formatting.None;

					doc.Save(textWriter);
				}
				catch (Exception ex)
				{
					throw new Exception("Failed saving settings. " + ex.Message, ex);
				}
				finally
				{
					if (textWriter != null)
					{
						textWriter.Close();
					}
					SetupFileWatch();
				}
			}

			// Outside the lock, reads the file back, which refreshes lastWriteTime so a late
			// change event from this write finds nothing newer. Section objects fetched before
			// Save are replaced by new ones and no longer belong to this instance.
			Load();
		}

		/// <summary>
		/// Returns the value's text, or an empty string for a missing key. It returns null when the
		/// lookup throws, such as for a null key or after Dispose.
		/// </summary>
		public string Get(string key)
		{
			try
			{
				lock (objLock)
				{
					if (list.ContainsKey(key))
						return list[key].ToString();

					return string.Empty;
				}
			}
			catch
			{
				return null;
			}

		}

		/// <summary>
		/// Replaces or adds the value and returns true. It returns false only when both the first
		/// attempt and the retried Add throw.
		/// </summary>
		public bool Set(string key, string value)
		{
			lock (objLock)
			{
				try
				{
					if (list.ContainsKey(key))
						list[key] = value;
					else
						list.Add(key, value);
				}
				catch (Exception)
				{
					try
					{
						list.Add(key, value);
					}
					catch
					{
						return false;
					}
				}

				return true;
			}
		}

		/// <summary>
		/// Example: three keys and two sections give "Settings = 3, Sections = 2".
		/// </summary>
		public override string ToString()
		{
			if (list == null && sections == null)
				return base.ToString();
			return "Settings = " + list.Count.ToString() + (sections == null ? "" : ", Sections = " + sections.Count.ToString());
		}

		public void Dispose()
		{
			// Watching stops first; otherwise a change event arriving after the fields are nulled
			// would run Load against them.
			DisposeFileWatch();
			if (sections != null)
			{
				sections.Clear();
				sections = null;
			}

			if (list != null)
			{
				list.Clear();
				list = null;
			}
		}

		/// <summary>
		/// Reloads only for this exact file, compared without regard to case, and only when its
		/// write time is newer than at the last load. The 150 ms pause gives the writer time to
		/// finish before reading. After a successful reload the retry count resets and Changed is
		/// raised.
		/// </summary>
		private void watchFile_Changed(object sender, FileSystemEventArgs e)
		{
			try
			{
				lock (objFileWatchLock)
				{
					if (e.FullPath.Equals(fileName, StringComparison.OrdinalIgnoreCase) && FileInfo.Exists)
					{
						Thread.Sleep(150);

						if (lastWriteTime < FileInfo.LastWriteTime)
						{
							Load();
							watchFileLoadRetries = 0;
							OnSetupFileChanged(e);
						}
					}
				}
			}
			catch (Exception)
			{
				// A failed reload is retried once per event after another pause, with at most five
				// retries until a later reload succeeds. Errors from the retry are ignored, and
				// Changed is not raised.
				if (watchFileLoadRetries < 5)
				{
					watchFileLoadRetries++;
					Thread.Sleep(150);
					try
					{
						Load();
					}
					catch (Exception)
					{
					}
				}
			}
		}
	}
}
