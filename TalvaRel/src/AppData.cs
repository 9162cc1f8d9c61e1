using System;
using System.IO;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;

namespace TalvaRel {
	/// <summary>
	/// The application data folders of a program: [special folder]\Company\Product, as
	/// Settings.GetStoragePath builds them. Roaming and User are the roaming per-user folder,
	/// Local and Application the local (non roaming) per-user folder, Common the folder shared by
	/// all users.
	/// </summary>
	public static class AppData {
		#region enums
		public enum Location {
			Roaming,
			Local,
			Common,
			User,
			Application
		}
		#endregion

		#region methods
		/// <summary>
		/// The folder for the entry assembly.
		/// </summary>
		public static DirectoryInfo GetDirectory(Location location, bool autoCreate) {
			return GetDirectory(Assembly.GetEntryAssembly(), location, autoCreate);
		}

		/// <summary>
		/// The folder for the given assembly; it is not created when missing.
		/// </summary>
		public static DirectoryInfo GetDirectory(Assembly assembly, Location location) {
			return GetDirectory(assembly, location, false);
		}

		public static DirectoryInfo GetDirectory(Assembly assembly, Location location, bool autoCreate) {
			Settings.StoragePath storagePath = Settings.StoragePath.Roaming;
			System.Environment.SpecialFolder folder = System.Environment.SpecialFolder.ApplicationData;

			switch (location) {
				case Location.Local:
				case Location.Application:
					storagePath = Settings.StoragePath.Local;
					folder = System.Environment.SpecialFolder.LocalApplicationData;
					break;

				case Location.Common:
					folder = System.Environment.SpecialFolder.CommonApplicationData;
					break;
			}

			// Settings creates each level of the per-user folders as it goes.
			if (autoCreate && location != Location.Common)
				return Settings.GetStoragePath(assembly, storagePath, true);

			string company = ((AssemblyCompanyAttribute)assembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false)[0]).Company;
			string product = ((AssemblyProductAttribute)assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false)[0]).Product;

			DirectoryInfo directory = new DirectoryInfo(Path.Combine(System.Environment.GetFolderPath(folder), company, product));
			if (autoCreate && !directory.Exists) {
				directory.Create();
				directory.Refresh();
			}

			return directory;
		}

		/// <summary>
		/// Grants the local users group full control of the folder (inherited by its files and
		/// subfolders), so the program can write there whichever user installed it. ACLs exist on
		/// Windows only; elsewhere the folder keeps the permissions it was created with.
		/// </summary>
		public static void SetAccessControl(Assembly assembly, Location location) {
			if (System.Environment.OSVersion.Platform != PlatformID.Win32NT)
				return;

			DirectoryInfo directory = GetDirectory(assembly, location);

			DirectorySecurity security = directory.GetAccessControl();
			SecurityIdentifier users = new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null);
			security.AddAccessRule(new FileSystemAccessRule(users, FileSystemRights.FullControl,
				InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));
			directory.SetAccessControl(security);
		}
		#endregion
	}
}
