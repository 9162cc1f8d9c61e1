/*
 * Wraps System.Environment in a static class of the same simple name, so inside the TalvaRel
 * namespace the framework type is written out in full. Most members forward unchanged. OSVersion
 * caches the framework's value on first read, and OSType classifies that cached value into
 * KnownOperatingSystem by platform and version numbers. A local SpecialFolder enum reaches
 * GetFolderPath by a numeric cast onto the framework enum. GetSystemDriveLetter builds on that
 * lookup and returns the first backslash-separated segment of the system folder path.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Security;

namespace TalvaRel {
	[ComVisible(true)]
	public static class Environment {
		/// <summary>
		/// Null until the first OSVersion read stores the framework's value; every later read
		/// returns that same object.
		/// </summary>
		private static OperatingSystem operatingSystem;
        /// <summary>
        /// OSType returns these members; nothing in this class uses their numeric values.
        /// </summary>
        public enum KnownOperatingSystem {
            Unknown = 0,
            Unix = 1,
            WindowsCE = 2,
            Windows3_1 = 10321000,
            Windows95 = 10324000,
            Windows98 = 10324010,
            Windows98_2nd = 10324020,
            WindowsME = 10324090,
            WindowsNT3 = 20323000,
            WindowsNT4 = 20324000,
            Windows2000 = 20325000,
            WindowsXP = 20325010,
            Windows2003 = 20325020,
            WindowsVista = 20326000,
            Windows7 = 20326010,
			Windows7Above = 20326099,  // Windows 7 and latter version

		}

		public static string CurrentDirectory {
			get { return System.Environment.CurrentDirectory; }
		}
		public static string CommandLine {
			get { return System.Environment.CommandLine; }
		}
		public static int ExitCode {
			get { return System.Environment.ExitCode; }
		}
		public static int TickCount {
			get { return System.Environment.TickCount; }
		}
		public static int ProcessorCount {
			get { return System.Environment.ProcessorCount; }
		}
		public static int SystemPageSize {
			get { return System.Environment.SystemPageSize; }
		}
		public static string NewLine {
			get { return System.Environment.NewLine; }
		}
		public static Version Version {
			get { return System.Environment.Version; }
		}
		public static string MachineName {
			get { return System.Environment.MachineName; }
		}
		public static long WorkingSet {
			get { return System.Environment.WorkingSet; }
		}
		public static string StackTrace {
			get { return System.Environment.StackTrace; }
		}
		public static bool Is64BitProcess {
			get { return System.Environment.Is64BitProcess; }
		}
		public static bool Is64BitOperatingSystem {
			get { return System.Environment.Is64BitOperatingSystem; }
		}
		public static bool HasShutdownStarted {
			get { return System.Environment.HasShutdownStarted; }
		}
		public static string UserName {
			get { return System.Environment.UserName; }
		}
		public static bool UserInteractive {
			get { return System.Environment.UserInteractive; }
		}
		public static string UserDomainName {
			get { return System.Environment.UserDomainName; }
		}
		public static string SystemDirectory {
			get { return System.Environment.SystemDirectory; }
		}
		/// <summary>
		/// OSType reads through this property, so both see the cached object rather than a fresh
		/// query.
		/// </summary>
		public static OperatingSystem OSVersion {
			get {
				if (operatingSystem == null)
					operatingSystem = System.Environment.OSVersion;

				return operatingSystem;
			}
		}
		public static KnownOperatingSystem OSType {
			get {
				// This local holds the cached value and hides the static field of the same name
				// inside this getter.
				OperatingSystem operatingSystem = (OperatingSystem)OSVersion;

				switch (operatingSystem.Platform) {
					// Each recognised platform maps to one member; anything that leaves the switch
					// without returning ends as Unknown.
					case PlatformID.Win32S:
						return Environment.KnownOperatingSystem.Windows3_1;
					case PlatformID.Win32Windows:
						// Only major version 4 is classified for Win32Windows; any other major
						// version reaches the break and returns Unknown.
						if (operatingSystem.Version.Major == 4) {
							// A minor version below 10 gives Windows95, below 90 gives Windows98
							// or Windows98_2nd, and 90 or more gives WindowsME; for example, minor
							// 10 takes the middle branch.
							if (operatingSystem.Version.Minor < 10) {
								return Environment.KnownOperatingSystem.Windows95;
							} else if (operatingSystem.Version.Minor < 90) {
                                // Reads the cached OSVersion again, which is the same object as
                                // the local. A Revision below 2 gives Windows98, and 2 or more
                                // gives Windows98_2nd.
                                if (Environment.OSVersion.Version.Revision < 2)
                                    return KnownOperatingSystem.Windows98;
                                else
                                    return KnownOperatingSystem.Windows98_2nd;
							} else {
								return Environment.KnownOperatingSystem.WindowsME;
							}
						}
						break;
					case PlatformID.Win32NT:
						// Only major versions 3 to 6 are classified; any other major version
						// returns Unknown.
						switch (operatingSystem.Version.Major) {
							case 3:
								return Environment.KnownOperatingSystem.WindowsNT3;
							case 4:
								return Environment.KnownOperatingSystem.WindowsNT4;
							case 5:
								// Major 5 with a minor above 2 falls through to the break and
								// returns Unknown.
								if (operatingSystem.Version.Minor == 0)
									return Environment.KnownOperatingSystem.Windows2000;
								else if (operatingSystem.Version.Minor == 1)
									return Environment.KnownOperatingSystem.WindowsXP;
								else if (operatingSystem.Version.Minor == 2)
									return Environment.KnownOperatingSystem.Windows2003;
								break;
							case 6:
								if (operatingSystem.Version.Minor == 0)
									return Environment.KnownOperatingSystem.WindowsVista;
								else if (operatingSystem.Version.Minor == 1)
									return Environment.KnownOperatingSystem.Windows7;
								else if (operatingSystem.Version.Minor >= 1)
									return Environment.KnownOperatingSystem.Windows7Above;
								break;
						}
						break;
					case PlatformID.WinCE:
						return Environment.KnownOperatingSystem.WindowsCE;
					case PlatformID.Unix:
						return Environment.KnownOperatingSystem.Unix;
				}

				return Environment.KnownOperatingSystem.Unknown;
			}
		}

		[System.Security.SecuritySafeCritical]
		public static void Exit(int exitCode) {
			System.Environment.Exit(exitCode);
		}

		[System.Security.SecuritySafeCritical]
		public static string ExpandEnvironmentVariables(string name) {
			return System.Environment.ExpandEnvironmentVariables(name);
		}

		public static void FailFast(string message, Exception exception) {
			System.Environment.FailFast(message, exception);
		}

		public static void FailFast(string message) {
			System.Environment.FailFast(message);
		}

		[System.Security.SecuritySafeCritical]
		public static string[] GetCommandLineArgs() {
			return System.Environment.GetCommandLineArgs();
		}

		[System.Security.SecuritySafeCritical]
		public static string GetEnvironmentVariable(string variable, EnvironmentVariableTarget target) {
			return System.Environment.GetEnvironmentVariable(variable, target);
		}

		[System.Security.SecuritySafeCritical]
		public static string GetEnvironmentVariable(string variable) {
			return System.Environment.GetEnvironmentVariable(variable);
		}

		[System.Security.SecuritySafeCritical]
		public static IDictionary GetEnvironmentVariables(EnvironmentVariableTarget target) {
			return System.Environment.GetEnvironmentVariables(target);
		}

		[System.Security.SecuritySafeCritical]
		public static IDictionary GetEnvironmentVariables() {
			return System.Environment.GetEnvironmentVariables();
		}

        /// <summary>
        /// The members carry the same numbers as the framework's SpecialFolder, which
        /// GetFolderPath(SpecialFolder) relies on since it converts by numeric cast. Personal and
        /// MyDocuments share 5, so both select one folder.
        /// </summary>
        [ComVisible(true)]
        public enum SpecialFolder {
            Desktop = 0,          // <desktop>
            Programs = 2,          // Start Menu\Programs
            Personal = 5,          // "My Documents"
            MyDocuments = 5,          // "My Documents"
            Favorites = 6,          // <user name>\Favorites
            Startup = 7,          // Start Menu\Programs\Startup
            Recent = 8,          // <user name>\Recent
            SendTo = 9,          // <user name>\SendTo
            StartMenu = 11,         // <user name>\Start Menu
            MyMusic = 13,         // "My Music" folder
            DesktopDirectory = 16,          // <user name>\Desktop
            MyComputer = 17,         // My Computer\Desktop
            Templates = 21,         // <user name>\Templates
            ApplicationData = 26,         // Application Data, new for NT4
            LocalApplicationData = 28,              // <user name>\Local Settings\Application Data (non roaming)
            InternetCache = 32,         // <user name>\Temporary Internet Files
            Cookies = 33,         // <user name>\Cookies
            History = 34,         // <user name>\History
            CommonApplicationData = 35,             // All Users\Application Data
            System = 37,         // GetSystemDirectory()
            ProgramFiles = 38,         // C:\Program Files
            MyPictures = 39,         // "My Pictures" folder
            ProgramFilesX86 = 42,         // C:\Program Files (x86)
            CommonProgramFiles = 43,         // C:\Program Files\Common
        }

		/// <summary>
		/// This overload and the next take the framework's own enum, bypassing the local enum and
		/// its cast.
		/// </summary>
		[System.Security.SecuritySafeCritical]
		public static string GetFolderPath(System.Environment.SpecialFolder folder, System.Environment.SpecialFolderOption option) {
			return System.Environment.GetFolderPath(folder, option);
		}

		[System.Security.SecuritySafeCritical]
		public static string GetFolderPath(System.Environment.SpecialFolder folder) {
			return System.Environment.GetFolderPath(folder);
		}

		[System.Security.SecuritySafeCritical]
		public static string[] GetLogicalDrives() {
			return System.Environment.GetLogicalDrives();
		}

		public static void SetEnvironmentVariable(string variable, string value, EnvironmentVariableTarget target) {
			System.Environment.SetEnvironmentVariable(variable, value, target);
		}

		public static void SetEnvironmentVariable(string variable, string value) {
			System.Environment.SetEnvironmentVariable(variable, value);
		}

		public static string GetFolderPath(SpecialFolder folder) {
			// The cast keeps the number, so a local member selects the framework folder with the
			// same value.
			return System.Environment.GetFolderPath((System.Environment.SpecialFolder)folder);
		}

		/// <summary>
		/// Returns the text before the first backslash of the system folder path, colon included,
		/// such as "C:" from "C:\Windows\System32"; returns null when that path is null or empty.
		/// </summary>
		public static string GetSystemDriveLetter() {
			string driveLetter = null;

			// Environment here is this class, so its own SpecialFolder.System (37) is cast onto
			// the framework enum.
			string sysPath = Environment.GetFolderPath(Environment.SpecialFolder.System);
			if (sysPath != null && sysPath.Length > 0) {
				string[] p = sysPath.Split('\\');
				// Split returns at least one element for any string, so a non-empty path always
				// yields a value; a path with no backslash comes back whole.
				if (p != null && p.Length > 0)
					driveLetter = p[0];
			}

			return driveLetter;
		}
	}
}
