/*
 * Copies a source folder tree into a target folder tree and can keep the two in step afterwards.
 * Start runs Replicating on a new thread. Replicating counts items into a shared progress total,
 * optionally on a second thread, then walks the trees through ReplicateFileSystem, which hands
 * each file to ReplicateFile and each folder to ReplicateDirectory, both guided by the static
 * DetermineReplicationAction overloads. MirrorImage adds a first walk over the target that removes
 * items absent from the source. Monitor sets up two FileSystemWatchers whose handlers record
 * changes and, with AutoUpdateChanges, apply them to the other tree.
 */
namespace TalvaRel.IO
{
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Threading;

    /// <summary>
    /// Holds the base paths, option flags, worker threads, progress counters and watcher state for
    /// one source and target pair. It is driven through Start, Monitor, Suspend, Resume, Stop and
    /// Dispose, and it reports back only through the five events at the end.
    /// </summary>
    public class FileReplicater : IDisposable
    {
        /// <summary>
        /// Carries the two base paths to ReplicationCompleted handlers. The constructor stores its
        /// arguments as given, while the setters append a trailing backslash when the value lacks
        /// one, so "C:\Data" assigned through SourceBasePath reads back as "C:\Data\".
        /// </summary>
        public class ReplicationCompletedEventArgs : EventArgs
        {
            private string sourceBasePath = "";
            private string targetBasePath = "";

            public ReplicationCompletedEventArgs(string sourceBasePath, string targetBasePath)
            {
                this.sourceBasePath = sourceBasePath;
                this.targetBasePath = targetBasePath;
            }

            public string SourceBasePath
            {
                get { return this.sourceBasePath; }
                set
                {
                    // An empty string makes LastIndexOf return -1, which equals Length - 1, so an
                    // empty value is kept as it is. A null value throws NullReferenceException.
                    if (value.LastIndexOf("\\") == (value.Length - 1))
                    {
                        this.sourceBasePath = value;
                    }
                    else
                    {
                        this.sourceBasePath = value + "\\";
                    }
                }
            }

            public string TargetBasePath
            {
                get { return this.targetBasePath; }
                set
                {
                    if (value.LastIndexOf("\\") == (value.Length - 1))
                    {
                        this.targetBasePath = value;
                    }
                    else
                    {
                        this.targetBasePath = value + "\\";
                    }
                }
            }
        }
        /// <summary>
        /// Snapshot sent with each ProgressChanged event: the current step count, the total so far,
        /// the file or folder path involved and the step being reported.
        /// </summary>
        public class ProgressChangedEventArgs : EventArgs
        {
            private int val;
            private int max;
            private string fileName;
            private Actions action;

            public ProgressChangedEventArgs(int Value, int Maximum, string File, Actions Action)
            {
                this.val = Value;
                // The total and the count grow on different threads, so the count can briefly pass
                // the total. Taking the larger keeps Maximum at or above Value. Example: Value 7
                // with Maximum 5 is reported as 7 of 7.
                this.max = Math.Max(Value, Maximum);
                this.fileName = File;
                this.action = Action;
            }

            public int Value
            {
                get { return this.val; }
            }

            public int Maximum
            {
                get { return this.max; }
            }

            public string File
            {
                get { return this.fileName; }
            }

            public Actions Action
            {
                get { return this.action; }
            }
        }
        /// <summary>
        /// Pairs the path being handled when something failed with the exception. The watcher
        /// handlers in this class wrap their failures in a new Exception whose message names the
        /// event type.
        /// </summary>
        public class ErrorOccurredEventArgs : EventArgs
        {
            private string path;
            private System.Exception exception;

            public ErrorOccurredEventArgs(string Path, System.Exception Exception)
            {
                this.path = Path;
                this.exception = Exception;
            }

            public string Path
            {
                get { return this.path; }
            }

            public System.Exception Exception
            {
                get { return this.exception; }
            }
        }
        /// <summary>
        /// Wraps a raw watcher event together with which of the two watched trees raised it, for
        /// FileSystemChanged subscribers.
        /// </summary>
        public class FileSystemChangedEventArgs : EventArgs
        {
            private Locations location;
            private FileSystemEventArgs fileSystemEventArgs;

            public FileSystemChangedEventArgs(Locations Location, FileSystemEventArgs FileSystemEventArgs)
            {
                this.location = Location;
                this.fileSystemEventArgs = FileSystemEventArgs;
            }

            public Locations Location
            {
                get { return this.location; }
                set { this.location = value; }
            }
            public FileSystemEventArgs FileSystemEventArgs
            {
                get { return this.fileSystemEventArgs; }
                set { this.fileSystemEventArgs = value; }
            }
        }
        /// <summary>
        /// Rename counterpart of FileSystemChangedEventArgs; the wrapped RenamedEventArgs also
        /// carries the old path.
        /// </summary>
        public class FileSystemRenamedEventArgs : EventArgs
        {
            private Locations location;
            private RenamedEventArgs renamedEventArgs;

            public FileSystemRenamedEventArgs(Locations Location, RenamedEventArgs RenamedEventArgs)
            {
                this.location = Location;
                this.renamedEventArgs = RenamedEventArgs;
            }

            public Locations Location
            {
                get { return this.location; }
                set { this.location = value; }
            }

            public RenamedEventArgs RenamedEventArgs
            {
                get { return this.renamedEventArgs; }
                set { this.renamedEventArgs = value; }
            }
        }

        /// <summary>
        /// Steps reported in ProgressChangedEventArgs.Action. The -ing values are raised before the
        /// work and the past-tense values after it. The Re- values are raised when the first
        /// attempt threw and the operation is tried once more. None is the starting value before a
        /// step is known.
        /// </summary>
        public enum Actions
        {
            Calculating,
            Verifying,
            Verified,
            Creating,
            Created,
            ReCreating,
            Copying,
            ReCopying,
            Copied,
            Overwriting,
            Overwritten,
            ReOverwriting,
            Deleting,
            Deleted,
            ReDeleting,
            Ignoring,
            Ignored,
            None
        }
        /// <summary>
        /// Tells event subscribers which watcher raised an event: the one on the source base path
        /// or the one on the target base path.
        /// </summary>
        public enum Locations
        {
            Source,
            Target
        }

        /// <summary>
        /// Handler signatures for the five public events declared at the end of the class.
        /// </summary>
        public delegate void ReplicationCompletedEventHandler(object sender, ReplicationCompletedEventArgs e);
        public delegate void ProgressChangedEventHandler(object sender, ProgressChangedEventArgs e);
        public delegate void ErrorOccurredEventHandler(object sender, ErrorOccurredEventArgs e);
        public delegate void FileSystemChangedEventHandler(object sender, FileSystemChangedEventArgs e);
        public delegate void FileSystemRenamedEventHandler(object sender, FileSystemRenamedEventArgs e);

        /// <summary>
        /// Timestamps count as equal unless the source is later by more than this many seconds. It
        /// is the default tolerance of IsNewer and is passed explicitly by both decision routines
        /// and by the folder-timestamp step in ReplicateFileSystem.
        /// </summary>
        private const double lastWriteTimeToleranceDifferenceInSeconds = 0.999;
        /// <summary>
        /// When true, Replicating counts items on a separate background thread, so copying starts
        /// at once while the total is still growing. When false, the count finishes before any
        /// copying starts.
        /// </summary>
        private bool threadedCalculation = true;
        private string sourceBasePath = "";
        private string targetBasePath = "";
        /// <summary>
        /// When true, Replicating also walks the target tree first, so files and folders there with
        /// no counterpart under the source base are sent to the recycle bin.
        /// </summary>
        private bool mirrorImage = false;
        /// <summary>
        /// Decides whether the watcher handlers only record changes or also apply them to the other
        /// tree. Monitor overwrites it with its argument.
        /// </summary>
        private bool autoUpdateChanges = false;
        /// <summary>
        /// Passed to DetermineReplicationAction as its hash flag for every file met during
        /// replication; see there for how it changes the overwrite decision.
        /// </summary>
        private bool checkCrc32HashCode = false;

        /// <summary>
        /// Worker threads. Suspend, Resume, Stop and Dispose act on whichever of them is set, and
        /// null means that thread was never started or has been cleared.
        /// </summary>
        private Thread calculationThread = null;
        private Thread replicationThread = null;
        private Thread fileSystemWatchThread = null;

        /// <summary>
        /// Progress counters shared by the counting thread, which raises progressMaximum, and the
        /// replication thread, which raises progressValue. Both are copied into every
        /// ProgressChangedEventArgs.
        /// </summary>
        private int progressMaximum = 0;
        private int progressValue = 0;

        /// <summary>
        /// Caches of patterns after environment-variable expansion, keyed by the raw pattern text.
        /// They are static, so all instances share them, and IsMatch locks each dictionary around
        /// the lookup and insert because several threads can match patterns at once.
        /// </summary>
        private static Dictionary<string, string> folderPatternsDictionary = new Dictionary<string, string>();
        private static Dictionary<string, string> filePatternsDictionary = new Dictionary<string, string>();

        /// <summary>
        /// Pattern lists taken from the constructors; null means no pattern, since IsMatch returns
        /// false for a null list. The always-copy list feeds the overwrite decision, the never-copy
        /// file list the file exclusion, and the folder list both folder exclusion and counting.
        /// </summary>
        private string[] alwaysCopyTheseFiles = null;
        private string[] neverCopyTheseFiles = null;
        private string[] neverCopyTheseFolders = null;

        /// <summary>
        /// Watcher state for the source tree: the last event handled, used to drop an immediate
        /// repeat, the watcher itself, and the recorded change and rename events.
        /// </summary>
        private FileSystemEventArgs lastSourceFolderFileSystemEventArgs;
        private FileSystemWatcher sourceFileSystemWatcher;
        private List<FileSystemEventArgs> sourceFileSystemChanges = new List<FileSystemEventArgs>();
        private List<RenamedEventArgs> sourceFileSystemRenames = new List<RenamedEventArgs>();

        /// <summary>
        /// Same state for the target tree, kept separately so that the repeat filter on one side
        /// never suppresses an event from the other.
        /// </summary>
        private FileSystemEventArgs lastTargetFolderFileSystemEventArgs;
        private FileSystemWatcher targetFileSystemWatcher;
        private List<FileSystemEventArgs> targetFileSystemChanges = new List<FileSystemEventArgs>();
        private List<RenamedEventArgs> targetFileSystemRenames = new List<RenamedEventArgs>();

        /// <summary>
        /// Tests a folder against a pattern list and returns true on the first pattern that fits.
        /// Each pattern is tried three ways: as an exact folder name ignoring case; passed to
        /// Strings.Matches with the full path when it holds * or ?; and, when it holds a backslash,
        /// searched for inside the full path or at its end.
        /// </summary>
        private static bool IsMatch(DirectoryInfo directoryInfo, string[] folderPatterns)
        {
            if (folderPatterns == null)
            {
                return false;
            }

            for (int i = 0; i <= (folderPatterns.Length - 1); i++)
            {
                string pattern;
                lock (folderPatternsDictionary)
                {
                    // Expansion runs once per distinct raw pattern, and later calls from any
                    // instance reuse the cached text. Example: "%TEMP%\cache" is expanded on first
                    // use and only looked up afterwards.
                    if (!folderPatternsDictionary.TryGetValue(folderPatterns[i], out pattern))
                    {
                        pattern = Environment.ExpandEnvironmentVariables(folderPatterns[i]);
                        folderPatternsDictionary.Add(folderPatterns[i], pattern);
                    }
                }

                // Only the name is compared here, so the pattern "bin" matches every folder named
                // bin at any depth.
                if (directoryInfo.Name.Equals(pattern, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
                else
                {
                    if (pattern.Contains("*") || pattern.Contains("?"))
                    {
                        if (Strings.Matches(directoryInfo.FullName, pattern, true))
                        {
                            return true;
                        }
                    }
                    // Example: the pattern "\obj\" is found inside "C:\src\obj\Debug" by the
                    // search. "C:\src\obj" has no trailing separator, so it is matched instead by
                    // the end test with the pattern trimmed to "obj".
                    if (pattern.Contains("\\"))
                    {
                        if (directoryInfo.FullName.IndexOf(pattern, StringComparison.OrdinalIgnoreCase) >= 0)
                        {
                            return true;
                        }
                        else if (directoryInfo.FullName.EndsWith(pattern.Trim('\\'), StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// File version of the pattern test, with the same cached expansion. A pattern can match
        /// the file name exactly, or the extension including its dot (".tmp" matches "a.tmp", while
        /// "tmp" does not). With a wildcard it is passed to Strings.Matches with the full path, and
        /// with a backslash it is compared with the end of the full path.
        /// </summary>
        private static bool IsMatch(FileInfo fileInfo, string[] filePatterns)
        {
            if (filePatterns == null)
            {
                return false;
            }

            for (int i = 0; i <= (filePatterns.Length - 1); i++)
            {
                string pattern;
                lock (filePatternsDictionary)
                {
                    if (!filePatternsDictionary.TryGetValue(filePatterns[i], out pattern))
                    {
                        pattern = Environment.ExpandEnvironmentVariables(filePatterns[i]);
                        filePatternsDictionary.Add(filePatterns[i], pattern);
                    }
                }

                if (fileInfo.Name.Equals(pattern, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }

                if (fileInfo.Extension.Equals(pattern, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
                else
                {
                    if (pattern.Contains("*") || pattern.Contains("?"))
                    {
                        if (Strings.Matches(fileInfo.FullName, pattern, true))
                        {
                            return true;
                        }
                    }

                    if (pattern.Contains("\\"))
                    {
                        // Unlike the folder test, there is no search inside the path here:
                        // "\logs\a.txt" matches only a full path that ends in that text.
                        if (fileInfo.FullName.EndsWith(pattern, StringComparison.OrdinalIgnoreCase))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Prefix tests that tell which tree an item lies in, ignoring case. With "C:\Data\" as the
        /// base, "C:\Data2\f.txt" does not start with it and is not source based; without the
        /// trailing separator it would be.
        /// </summary>
        private static bool IsFileSourceBased(FileInfo sourceFile, string sourceBasePath)
        {
            return sourceFile.FullName.StartsWith(sourceBasePath, StringComparison.OrdinalIgnoreCase);
        }
        private static bool IsFileMirrorBased(FileInfo sourceFile, string targetBasePath)
        {
            return sourceFile.FullName.StartsWith(targetBasePath, StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsDirectorySourceBased(DirectoryInfo sourceDirectory, string sourceBasePath)
        {
            return sourceDirectory.FullName.StartsWith(sourceBasePath, StringComparison.OrdinalIgnoreCase);
        }
        private static bool IsDirectoryMirrorBased(DirectoryInfo sourceDirectory, string targetBasePath)
        {
            return sourceDirectory.FullName.StartsWith(targetBasePath, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Outcome of the file decision. None leaves the pair alone, Copy creates the target,
        /// Overwrite replaces it, and Delete removes an item. Ignore marks an item that would have
        /// been changed but matched an exclusion pattern.
        /// </summary>
        public enum RequiredFileActions
        {
            None,
            Copy,
            Overwrite,
            Delete,
            Ignore
        }
        /// <summary>
        /// Convenience overload that uses each file's own folder as its base path. The source
        /// file's full name always starts with its DirectoryName, so only the source-based branches
        /// are reached here. Its hash flag defaults to true.
        /// </summary>
        public static RequiredFileActions DetermineReplicationAction(FileInfo sourceFile, FileInfo targetFile, bool checkCrc32HashCode = true, bool deleteIfNotExists = false, string[] alwaysCopyTheseFiles = null, string[] excludedFiles = null)
        {
            return DetermineReplicationAction(sourceFile.DirectoryName, sourceFile, targetFile.DirectoryName, targetFile, checkCrc32HashCode, deleteIfNotExists, alwaysCopyTheseFiles, excludedFiles);
        }
        /// <summary>
        /// Decides what one file pair needs. When the first file lies under the source base, the
        /// second file is its copy. When it lies under the target base, as in the mirror pass, the
        /// second file is its counterpart under the source base. A file under neither base throws.
        /// Exclusion can then turn a change into Ignore, and hashing can turn Overwrite into None.
        /// </summary>
        public static RequiredFileActions DetermineReplicationAction(string sourceBasePath, FileInfo sourceFile, string targetBasePath, FileInfo targetFile, bool checkCrc32HashCode = true, bool deleteIfNotExists = false, string[] alwaysCopyTheseFiles = null, string[] excludedFiles = null)
        {
            RequiredFileActions action = RequiredFileActions.None;

            // With deleteIfNotExists, a missing source gives Delete when the target still exists
            // and None otherwise, before any base-path test.
            if (deleteIfNotExists && !sourceFile.Exists)
            {
                if (targetFile.Exists)
                {
                    action = RequiredFileActions.Delete;
                }
            }
            else if (targetFile.Exists)
            {
                // target file exists.
                if (IsFileSourceBased(sourceFile, sourceBasePath))
                {
                    if (sourceFile.Exists)
                    {
                        // With hashing on, every existing source-based pair is first marked
                        // Overwrite. The hash comparison at the end keeps it only when the
                        // contents differ, so size, timestamp and the always-copy list play no
                        // part in this mode.
                        if (checkCrc32HashCode)
                        {
                            action = RequiredFileActions.Overwrite;
                        }
                        else
                        {
                            // Without hashing, a different length or a source newer by more than
                            // the tolerance is enough. If neither holds, an always-copy match
                            // still forces Overwrite. Example: equal length and a source written 2
                            // s later gives Overwrite; 0.5 s later gives None unless the name is
                            // on the always-copy list.
                            if ((sourceFile.Length != targetFile.Length) || IsNewer(sourceFile.LastWriteTime, targetFile.LastWriteTime, lastWriteTimeToleranceDifferenceInSeconds))
                            {
                                action = RequiredFileActions.Overwrite;
                            }
                            else if (AlwaysOverwrite(sourceFile, alwaysCopyTheseFiles))
                            {
                                action = RequiredFileActions.Overwrite;
                            }
                            if ((action == RequiredFileActions.Overwrite) && !checkCrc32HashCode)
                            {
                                // Reuses the parameter so that the final step hashes large files:
                                // a chosen overwrite of a file of 10,240 bytes or more is checked
                                // by hash. Example: a 50,000-byte file that is merely newer
                                // becomes None when its contents match; a 5,000-byte file is
                                // copied without hashing.
                                checkCrc32HashCode = (sourceFile.Length >= 10240);
                            }
                        }
                    }
                    else
                    {
                        //Source file not found. Skipping this file.
                    }
                }
                else if (IsFileMirrorBased(sourceFile, targetBasePath))
                {
                }
                else
                {
                    //The source file '{0}' is neither under the Source Base Path nor under Mirror Image Base Path.
                    throw new Exception(string.Format("The file path '{0}' did not start with either of the given base paths.", sourceFile.FullName));
                }
            }
            else
            {
                // target file does not exists.
                if (IsFileSourceBased(sourceFile, sourceBasePath))
                {
                    if (sourceFile.Exists)
                    {
                        action = RequiredFileActions.Copy;
                    }
                    else
                    {
                        //Source file not found. Skipping this file.
                    }
                }
                else if (IsFileMirrorBased(sourceFile, targetBasePath))
                {
                    // Mirror pass: a file under the target base whose counterpart under the source
                    // base is missing gets Delete. ReplicateFile then removes this first file, not
                    // the counterpart.
                    if (sourceFile.Exists)
                    {
                        action = RequiredFileActions.Delete;
                    }
                }
                else
                {
                    //The source file '{0}' is neither under the Source Base Path nor under Mirror Image Base Path.
                    throw new Exception(string.Format("The file path '{0}' did not start with either of the given base paths.", sourceFile.FullName));
                }
            }

            // Only actions that would change the disk are checked against exclusions, so an
            // excluded pair that already matches still returns None rather than Ignore.
            if ((action == RequiredFileActions.Copy) || (action == RequiredFileActions.Overwrite) || (action == RequiredFileActions.Delete))
            {
                if (IsFileExcluded(sourceFile, excludedFiles))
                {
                    action = RequiredFileActions.Ignore;
                }

                // Hashing runs last, so files already turned into Ignore are never read. Equal
                // Crc32.GetComputedFileHash values turn Overwrite into None.
                if ((action == RequiredFileActions.Overwrite) && checkCrc32HashCode)
                {
                    if (Crc32.GetComputedFileHash(sourceFile) == Crc32.GetComputedFileHash(targetFile))
                    {
                        action = RequiredFileActions.None;
                    }
                }
            }

            return action;
        }

        /// <summary>
        /// Outcome of the folder decision. Overwrite here means only the folder's attributes,
        /// access rules and timestamp are copied, never its contents.
        /// </summary>
        public enum RequiredDirectoryActions
        {
            None,
            Create,
            Overwrite,
            Delete,
            Ignore
        }
        /// <summary>
        /// Folder version of the file decision, with the same base-path roles. An existing target
        /// is marked Overwrite only when the source folder is newer by more than the tolerance. A
        /// missing target gives Create for a source-based folder or Delete in the mirror pass, and
        /// a folder under neither base throws.
        /// </summary>
        public static RequiredDirectoryActions DetermineReplicationAction(string sourceBasePath, DirectoryInfo sourceDirectory, string targetBasePath, DirectoryInfo targetDirectory, bool deleteIfNotExists = false, string[] excludedFolders = null)
        {
            RequiredDirectoryActions action = RequiredDirectoryActions.None;

            if (deleteIfNotExists && !sourceDirectory.Exists)
            {
                if (targetDirectory.Exists)
                {
                    action = RequiredDirectoryActions.Delete;
                }
            }
            else if (targetDirectory.Exists)
            {
                // target directory exists.
                if (IsDirectorySourceBased(sourceDirectory, sourceBasePath))
                {
                    if (IsNewer(sourceDirectory.LastWriteTime, targetDirectory.LastWriteTime, lastWriteTimeToleranceDifferenceInSeconds))
                    {
                        action = RequiredDirectoryActions.Overwrite;
                    }
                }
                else if (IsDirectoryMirrorBased(sourceDirectory, targetBasePath))
                {
                }
                else
                {
                    throw new Exception("The directory path '" + sourceDirectory.FullName + "' did not start with either of the given base paths.");
                }
            }
            else
            {
                // target directory does not exists.
                if (IsDirectorySourceBased(sourceDirectory, sourceBasePath))
                {
                    if (sourceDirectory.Exists)
                    {
                        action = RequiredDirectoryActions.Create;
                    }
                    else
                    {
                        //Source directory not found. Skipping this directory.
                    }
                }
                else if (IsDirectoryMirrorBased(sourceDirectory, targetBasePath))
                {
                    // Mirror pass: a folder under the target base with no counterpart under the
                    // source base is marked Delete, and ReplicateDirectory then removes this first
                    // folder.
                    if (sourceDirectory.Exists)
                    {
                        action = RequiredDirectoryActions.Delete;
                    }
                }
                else
                {
                    //The source directory '{0}' is neither under the Source Base Path nor under Mirror Image Base Path.
                    throw new Exception(string.Format("The directory path '{0}' did not start with either of the given base paths.", sourceDirectory.FullName));
                }
            }

            // Exclusion is checked only for actions that would change the disk, so an unchanged
            // excluded folder still returns None.
            if ((action == RequiredDirectoryActions.Create) || (action == RequiredDirectoryActions.Overwrite) || (action == RequiredDirectoryActions.Delete))
            {
                if (IsDirectoryExcluded(sourceDirectory, excludedFolders))
                {
                    action = RequiredDirectoryActions.Ignore;
                }
            }

            return action;
        }

        /// <summary>
        /// Thin names over the shared pattern tests. Which list is passed decides whether a match
        /// means exclude or always overwrite.
        /// </summary>
        public static bool IsDirectoryExcluded(DirectoryInfo directoryInfo, string[] folderPatterns)
        {
            return IsMatch(directoryInfo, folderPatterns);
        }
        public static bool AlwaysOverwrite(DirectoryInfo directoryInfo, string[] folderPatterns)
        {
            return IsMatch(directoryInfo, folderPatterns);
        }
        public static bool IsFileExcluded(FileInfo fileInfo, string[] filePatterns)
        {
            return IsMatch(fileInfo, filePatterns);
        }
        public static bool AlwaysOverwrite(FileInfo fileInfo, string[] filePatterns)
        {
            return IsMatch(fileInfo, filePatterns);
        }

        /// <summary>
        /// Returns true only when the source is later than the target by more than the tolerance;
        /// an earlier or equal source is never newer. Example with 0.999: 1.5 s later gives true,
        /// 0.5 s later gives false, 3 s earlier gives false.
        /// </summary>
        public static bool IsNewer(DateTime sourceDateTime, DateTime targetDateTime, double toleranceInSeconds = lastWriteTimeToleranceDifferenceInSeconds)
        {
            var diff = (sourceDateTime - targetDateTime).TotalSeconds;
            if (sourceDateTime > targetDateTime)
            {
                if ((diff < -toleranceInSeconds) || (diff > toleranceInSeconds))
                {
                    return true;
                }
            }

            return false;
        }

        private static void WriteDebugLine(string message, string methodName)
        {
        }

        /// <summary>
        /// Copies a folder's access rules, last write time and attributes onto its counterpart.
        /// Attributes are reset to Normal first, which clears a read-only flag that could block the
        /// later writes, and the source attributes are applied last so they are what remains. Any
        /// failure is caught, so the folder step still succeeds.
        /// </summary>
        private static void SetDirectoryAttributes(DirectoryInfo sourceDirectory, DirectoryInfo targetDirectory)
        {
            try
            {
                targetDirectory.Attributes = FileAttributes.Normal;
                targetDirectory.SetAccessControl(sourceDirectory.GetAccessControl());
                targetDirectory.LastWriteTime = sourceDirectory.LastWriteTime;
                targetDirectory.Attributes = sourceDirectory.Attributes;
            }
            catch (System.Exception ex)
            {
                WriteDebugLine(ex.Message, "SetFileAttributes");
            }
        }
        /// <summary>
        /// File version of the metadata copy. The target's attribute set is replaced first,
        /// removing any read-only flag, before the access rules and last write time are written.
        /// The source attributes are applied last. Failures are caught, so the copied content
        /// stands even when metadata cannot be set.
        /// </summary>
        private static void SetFileAttributes(FileInfo sourceFile, FileInfo targetFile)
        {
            try
            {
                targetFile.Attributes = FileAttributes.Offline;
                targetFile.SetAccessControl(sourceFile.GetAccessControl());
                targetFile.LastWriteTime = sourceFile.LastWriteTime;
                targetFile.Attributes = sourceFile.Attributes;
            }
            catch (System.Exception ex)
            {
                WriteDebugLine(ex.Message, "SetFileAttributes");
            }
        }

        /// <summary>
        /// Each constructor zeroes the counters and sets both base paths through the properties, so
        /// a trailing separator is added. The longer overloads also take the always-copy,
        /// never-copy-file and never-copy-folder lists; an omitted list stays null and matches
        /// nothing.
        /// </summary>
        public FileReplicater(string sourceBasePath, string targetBasePath)
        {
            this.progressValue = 0;
            this.progressMaximum = 0;
            this.SourceBasePath = sourceBasePath;
            this.TargetBasePath = targetBasePath;
        }
        public FileReplicater(string sourceBasePath, string targetBasePath, string[] alwaysCopyTheseFiles)
        {
            this.progressValue = 0;
            this.progressMaximum = 0;
            this.SourceBasePath = sourceBasePath;
            this.TargetBasePath = targetBasePath;
            this.alwaysCopyTheseFiles = alwaysCopyTheseFiles;
        }
        public FileReplicater(string sourceBasePath, string targetBasePath, string[] alwaysCopyTheseFiles, string[] neverCopyTheseFiles)
        {
            this.progressValue = 0;
            this.progressMaximum = 0;
            this.SourceBasePath = sourceBasePath;
            this.TargetBasePath = targetBasePath;
            this.alwaysCopyTheseFiles = alwaysCopyTheseFiles;
            this.neverCopyTheseFiles = neverCopyTheseFiles;
        }
        public FileReplicater(string sourceBasePath, string targetBasePath, string[] alwaysCopyTheseFiles, string[] neverCopyTheseFiles, string[] neverCopyTheseFolders)
        {
            this.progressValue = 0;
            this.progressMaximum = 0;
            this.SourceBasePath = sourceBasePath;
            this.TargetBasePath = targetBasePath;
            this.alwaysCopyTheseFiles = alwaysCopyTheseFiles;
            this.neverCopyTheseFiles = neverCopyTheseFiles;
            this.neverCopyTheseFolders = neverCopyTheseFolders;
        }

        public string SourceBasePath
        {
            get { return this.sourceBasePath; }
            set
            {
                // The trailing separator (a backslash on Windows) lets prefix tests and path swapping
                // work on whole folder names. "C:\Data" is stored as "C:\Data\", so "C:\Data2\x" does not start with
                // it. A null value throws NullReferenceException, including when passed through
                // the constructors.
                if (value.LastIndexOf(System.IO.Path.DirectorySeparatorChar) == (value.Length - 1))
                {
                    this.sourceBasePath = value;
                }
                else
                {
                    this.sourceBasePath = value + System.IO.Path.DirectorySeparatorChar;
                }
            }
        }
        /// <summary>
        /// Returns the live list that the source handlers append to. Monitor replaces it with a new
        /// list and Dispose sets it to null, so a reference taken earlier stops receiving entries.
        /// </summary>
        public List<FileSystemEventArgs> SourceFileSystemChanges
        {
            get { return this.sourceFileSystemChanges; }
        }
        /// <summary>
        /// Source rename events, kept apart from other changes because they carry the old path as
        /// well. Monitor replaces this list and Dispose clears it, like the changes list.
        /// </summary>
        public List<RenamedEventArgs> SourceFileSystemRenames
        {
            get { return this.sourceFileSystemRenames; }
        }

        public string TargetBasePath
        {
            get { return this.targetBasePath; }
            set
            {
                // An empty value makes LastIndexOf return -1, which equals Length - 1, so it is
                // stored as empty without a separator; Replicating then returns early at its
                // blank-path check. Example: "D:\Backup" is stored as "D:\Backup\".
                if (value.LastIndexOf(System.IO.Path.DirectorySeparatorChar) == (value.Length - 1))
                {
                    this.targetBasePath = value;
                }
                else
                {
                    this.targetBasePath = value + System.IO.Path.DirectorySeparatorChar;
                }
            }
        }
        /// <summary>
        /// Monitor does not replace the target-side lists, so they keep accumulating across calls
        /// until Dispose sets them to null.
        /// </summary>
        public List<FileSystemEventArgs> TargetFileSystemChanges
        {
            get { return this.targetFileSystemChanges; }
        }
        public List<RenamedEventArgs> TargetFileSystemRenames
        {
            get { return this.targetFileSystemRenames; }
        }

        /// <summary>
        /// Read by the watcher handlers on each event, so a change takes effect from the next event
        /// without restarting Monitor.
        /// </summary>
        public bool AutoUpdateChanges
        {
            get { return this.autoUpdateChanges; }
            set { this.autoUpdateChanges = value; }
        }
        /// <summary>
        /// Read during each Replicating run, both for counting and for the extra walk over the
        /// target tree.
        /// </summary>
        public bool MirrorImage
        {
            get { return this.mirrorImage; }
            set { this.mirrorImage = value; }
        }
        /// <summary>
        /// Read when Replicating starts; changing it during a run does not affect a count already
        /// under way.
        /// </summary>
        public bool ThreadedCalculation
        {
            get { return this.threadedCalculation; }
            set { this.threadedCalculation = value; }
        }
        /// <summary>
        /// Read by the private decision wrapper for each file, so a change applies to files not yet
        /// reached.
        /// </summary>
        public bool CheckCrc32HashCode
        {
            get { return this.checkCrc32HashCode; }
            set { this.checkCrc32HashCode = value; }
        }

        /// <summary>
        /// Starts watching both base paths on a new thread. It first ends any earlier watch thread,
        /// gives the source side fresh change lists and stores the auto-update flag. It then runs
        /// StartMonitoring, which creates a new source watcher and re-points the existing target
        /// watcher, if there is one.
        /// </summary>
        [Obsolete(@"This method relies on Thread.Resume, which is obsolete.")]
        public void Monitor(bool autoUpdateChanges)
        {
            // A watcher from an earlier call stops, so each change is handled once.
            if (this.sourceFileSystemWatcher != null)
            {
                this.sourceFileSystemWatcher.EnableRaisingEvents = false;
                this.sourceFileSystemWatcher.Dispose();
            }
            this.sourceFileSystemWatcher = null;
            this.sourceFileSystemChanges = new List<FileSystemEventArgs>();
            this.sourceFileSystemRenames = new List<RenamedEventArgs>();

            // A suspended thread is resumed before Abort so that the abort can take effect. Join
            // waits until the thread has ended before a new one starts.
            if (this.fileSystemWatchThread != null)
            {
                if (this.fileSystemWatchThread.ThreadState == ThreadState.Suspended)
                {
                    this.fileSystemWatchThread.Resume();
                }

                this.fileSystemWatchThread.Abort();
                this.fileSystemWatchThread.Join();
            }

            this.fileSystemWatchThread = null;
            this.autoUpdateChanges = autoUpdateChanges;

            if (this.fileSystemWatchThread == null)
            {
                // The watch thread only sets up the watchers and then ends; after that, the
                // watchers raise their events on thread-pool threads.
                this.fileSystemWatchThread = new Thread(new ThreadStart(this.StartMonitoring));
                this.fileSystemWatchThread.Name = "File System Watch Synchronization Thread";
                this.fileSystemWatchThread.Start();
            }
        }
        /// <summary>
        /// Launches Replicating on a new foreground thread and returns at once; results arrive
        /// through the progress, error and completion events. The calculation thread reference is
        /// cleared, so Suspend and Stop see only the thread that the new run creates.
        /// </summary>
        public void Start()
        {
            this.calculationThread = null;
            this.replicationThread = null;

            if (this.replicationThread == null)
            {
                this.replicationThread = new Thread(new ThreadStart(this.Replicating));
                this.replicationThread.Name = "File Replication Thread";
                this.replicationThread.Start();
            }
        }
        /// <summary>
        /// Runs one full replication pass on the calling thread. It rejects blank or identical base
        /// paths, reports a missing source folder, creates the target folder if needed, starts the
        /// count and then walks the trees. The finally block marks progress complete and raises
        /// ReplicationCompleted on every exit, including the early returns.
        /// </summary>
        public void Replicating()
        {
            try
            {
                this.progressValue = 0;
                this.progressMaximum = 0;

                // Blank paths end the run silently, though the completion event still fires from
                // the finally block. After Dispose the paths are null, and this check ends the
                // run.
                if (string.IsNullOrWhiteSpace(SourceBasePath) || string.IsNullOrWhiteSpace(TargetBasePath))
                {
                    return;
                }

                // Source and target are the same folder, compared ignoring case and surrounding
                // spaces, so replicating onto itself is skipped.
                if (SourceBasePath.Trim().Equals(TargetBasePath.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }

                if (!Directory.Exists(SourceBasePath))
                {
                    // A missing source is reported through ErrorOccurred with the source path, and
                    // the run then ends.
                    this.OnErrorOcurred(new ErrorOccurredEventArgs(SourceBasePath, new DirectoryNotFoundException($"Directory does not exist.")));
                    return;
                }

                if (!Directory.Exists(TargetBasePath))
                {
                    // Only the target root is created here; its subfolders are created by
                    // ReplicateDirectory during the walk.
                    Directory.CreateDirectory(TargetBasePath);
                }

                if (this.threadedCalculation)
                {
                    // The counting thread is a background thread, so it does not keep the process
                    // alive. It runs while the walk below is already under way, which is why
                    // ProgressChangedEventArgs clamps the total.
                    this.calculationThread = new Thread(new ThreadStart(() =>
                   {
                       if (this.MirrorImage)
                       {
                           this.CalculateTotalFilesNFolders(TargetBasePath);
                       }
                       this.CalculateTotalFilesNFolders(SourceBasePath);
                   }));
                    this.calculationThread.IsBackground = true;
                    this.calculationThread.Name = "File Replication Calculation Thread";
                    this.calculationThread.Start();
                }
                else
                {
                    if (this.MirrorImage)
                    {
                        this.CalculateTotalFilesNFolders(TargetBasePath);
                    }
                    this.CalculateTotalFilesNFolders(SourceBasePath);
                }

                // The mirror pass runs first, from target to source, so extra items in the target
                // are removed before the copy pass. Both passes advance the same counter, matching
                // the two counts above.
                if (this.MirrorImage)
                {
                    this.TryReplicateFileSystem(TargetBasePath, SourceBasePath);
                }
                this.TryReplicateFileSystem(SourceBasePath, TargetBasePath);
            }
            catch (ThreadAbortException exception)
            {
                // An abort from Stop ends up here and closes the run without raising
                // ErrorOccurred; the finally block still reports completion.
                WriteDebugLine(exception.Message, "Replicating");
            }
            catch (System.Exception exception)
            {
                // Any other failure, such as failing to create the target root, is reported
                // against the target base path.
                this.OnErrorOcurred(new ErrorOccurredEventArgs(this.TargetBasePath, exception));
            }
            finally
            {
                // The value is forced to the maximum so that anything reading the counters
                // afterwards sees a finished run, even after an early return. No ProgressChanged
                // event is raised for this step.
                this.progressValue = this.progressMaximum;
                // Handlers receive the stored base paths, each ending in a separator.
                this.OnReplicationCompleted(new ReplicationCompletedEventArgs(this.sourceBasePath, this.targetBasePath));
            }
        }

        /// <summary>
        /// Pauses the replication and calculation threads, but only those in the Running state at
        /// this moment. A thread that is sleeping, waiting or blocked in a call is left running.
        /// </summary>
        [Obsolete(@"This method relies on Thread.Resume, which is obsolete.")]
        public void Suspend()
        {
            if ((this.replicationThread != null) && (this.replicationThread.ThreadState == ThreadState.Running))
            {
                this.replicationThread.Suspend();
            }
            if ((this.calculationThread != null) && (this.calculationThread.ThreadState == ThreadState.Running))
            {
                this.calculationThread.Suspend();
            }
        }
        /// <summary>
        /// Resumes whichever of the two threads is suspended, the counting thread first; threads in
        /// any other state are left alone.
        /// </summary>
        [Obsolete(@"This method relies on Thread.Resume, which is obsolete.")]
        public void Resume()
        {
            if ((this.calculationThread != null) && (this.calculationThread.ThreadState == ThreadState.Suspended))
            {
                this.calculationThread.Resume();
            }

            if ((this.replicationThread != null) && (this.replicationThread.ThreadState == ThreadState.Suspended))
            {
                this.replicationThread.Resume();
            }
        }
        /// <summary>
        /// Ends the watch, counting and replication threads in that order. Each is resumed if
        /// suspended, aborted, then joined, so the call returns only after each has finished. The
        /// watchers are not disabled here, so recording and auto-updates continue until Dispose or
        /// another Monitor call.
        /// </summary>
        [Obsolete(@"This method relies on Thread.Resume, which is obsolete.")]
        public void Stop()
        {
            if (this.fileSystemWatchThread != null)
            {
                if (this.fileSystemWatchThread.ThreadState == ThreadState.Suspended)
                {
                    this.fileSystemWatchThread.Resume();
                }

                this.fileSystemWatchThread.Abort();
                this.fileSystemWatchThread.Join();
            }
            if (this.calculationThread != null)
            {
                if (this.calculationThread.ThreadState == ThreadState.Suspended)
                {
                    this.calculationThread.Resume();
                }

                this.calculationThread.Abort();
                this.calculationThread.Join();
            }
            if (this.replicationThread != null)
            {
                if (this.replicationThread.ThreadState == ThreadState.Suspended)
                {
                    this.replicationThread.Resume();
                }

                this.replicationThread.Abort();
                this.replicationThread.Join();
            }
        }

        /// <summary>
        /// Stops all threads, drops every reference, and disables and disposes both watchers. The
        /// change lists become null, which is why the watcher handlers test them before adding. The
        /// base paths become null, so a later Replicating call returns at its blank-path check.
        /// </summary>
        public void Dispose()
        {
            this.Stop();
            this.fileSystemWatchThread = null;
            this.replicationThread = null;
            this.calculationThread = null;

            this.progressMaximum = 0;
            this.progressValue = 0;
            this.sourceBasePath = null;
            this.targetBasePath = null;
            this.alwaysCopyTheseFiles = null;
            this.neverCopyTheseFiles = null;
            this.neverCopyTheseFolders = null;
            this.lastSourceFolderFileSystemEventArgs = null;
            if (this.sourceFileSystemWatcher != null)
            {
                this.sourceFileSystemWatcher.EnableRaisingEvents = false;
                this.sourceFileSystemWatcher.Dispose();
                this.sourceFileSystemWatcher = null;
            }
            this.sourceFileSystemChanges = null;
            this.sourceFileSystemRenames = null;
            this.lastTargetFolderFileSystemEventArgs = null;
            if (this.targetFileSystemWatcher != null)
            {
                this.targetFileSystemWatcher.EnableRaisingEvents = false;
                this.targetFileSystemWatcher.Dispose();
                this.targetFileSystemWatcher = null;
            }
            this.targetFileSystemChanges = null;
            this.targetFileSystemRenames = null;
        }

        /// <summary>
        /// Capture the total file n folder count for the source path to replicate..
        /// </summary>
        private void CalculateTotalFilesNFolders(string sourcepath)
        {
            // Adds one to the total for every file and every subfolder below the given path,
            // recursing depth-first and raising a Calculating event per item. Example: a folder
            // holding 3 files and 2 subfolders with 1 file each adds 7, matching the 7 steps the
            // walk will take.
            var currentSourceDirectoryInfo = new DirectoryInfo(sourcepath);

            // An excluded folder contributes nothing below itself. Its parent has already counted
            // it once as a subfolder, just as the walk does.
            if (IsDirectoryExcluded(currentSourceDirectoryInfo, this.neverCopyTheseFolders))
            {
                return;
            }

            // Files and subfolders are listed in separate try blocks, so a failure listing one
            // still lets the other be counted; failures only shorten the total.
            try
            {
                foreach (var file in currentSourceDirectoryInfo.GetFiles())
                {
                    this.progressMaximum++;
                    this.OnProgressChanged(new ProgressChangedEventArgs(this.progressValue, this.progressMaximum, file.FullName, Actions.Calculating));
                }
            }
            catch (UnauthorizedAccessException exception)
            {
                WriteDebugLine(exception.Message, "CalculateTotalFilesNFolders");
            }
            catch (System.Exception exception)
            {
                WriteDebugLine(exception.Message, "CalculateTotalFilesNFolders");
            }

            try
            {
                foreach (var folder in currentSourceDirectoryInfo.GetDirectories())
                {
                    this.progressMaximum++;
                    this.OnProgressChanged(new ProgressChangedEventArgs(this.progressValue, this.progressMaximum, folder.FullName, Actions.Calculating));
                    this.CalculateTotalFilesNFolders(folder.FullName);
                }
            }
            catch (UnauthorizedAccessException exception)
            {
                WriteDebugLine(exception.Message, "CalculateTotalFilesNFolders");
            }
            catch (System.Exception exception)
            {
                WriteDebugLine(exception.Message, "CalculateTotalFilesNFolders");
            }
        }

        /// <summary>
        /// Wraps one subtree walk. A failure that escapes ReplicateFileSystem, such as a folder
        /// that cannot be listed, is reported with the subtree path and returned as false, so
        /// callers carry on with sibling folders.
        /// </summary>
        private  bool TryReplicateFileSystem(string sourcepath, string targetpath)
        {
            try
            {
                this.ReplicateFileSystem(sourcepath, targetpath);
                return true;
            }
            catch (System.Exception exception)
            {
                WriteDebugLine(exception.Message, "TryReplicateFileSystem");
                this.OnErrorOcurred(new ErrorOccurredEventArgs(sourcepath, exception));
                return false;
            }
        }
        /// <summary>
        /// Walks one folder: every file first, then every subfolder, recursing into each subfolder
        /// after its own folder step. Counterpart paths come from swapping the base-path prefix, so
        /// the same code serves both the copy pass and the mirror pass.
        /// </summary>
        private void ReplicateFileSystem(string sourcepath, string targetpath)
        {
            var currentSourceDirectoryInfo = new DirectoryInfo(sourcepath);
            var currentTargetDirectoryInfo = new DirectoryInfo(targetpath);

            // Excluded folders are skipped together with all their contents, and no progress step
            // is taken for the items inside.
            if (IsDirectoryExcluded(currentSourceDirectoryInfo, this.neverCopyTheseFolders))
            {
                return;
            }

            FileInfo[] sourceFiles = null;
            FileInfo sourceFile = null;
            FileInfo targetFile = null;
            try
            {
                sourceFiles = currentSourceDirectoryInfo.GetFiles();
                for (int filesLoopCounter = 0; filesLoopCounter <= (sourceFiles.Length - 1); filesLoopCounter++)
                {
                    // One step per file, matching the count made earlier.
                    this.progressValue++;

                    // evaluate source and target files.
                    sourceFile = (FileInfo)sourceFiles[filesLoopCounter];
                    // Example with bases "C:\A\" and "D:\B\": "C:\A\x\f.txt" maps to
                    // "D:\B\x\f.txt". In the mirror pass, "D:\B\old.txt" does not start with the
                    // source base and maps to "C:\A\old.txt".
                    targetFile = new FileInfo(sourceFile.FullName.StartsWith(this.sourceBasePath, StringComparison.OrdinalIgnoreCase) ? sourceFile.FullName.Replace(this.sourceBasePath, this.targetBasePath) : sourceFile.FullName.Replace(this.targetBasePath, this.sourceBasePath));

                    // Per-file errors are caught and reported inside TryReplicateFile, so one bad
                    // file does not stop the loop. The read-access wait is off during a full walk.
                    this.TryReplicateFile(sourceFile, targetFile, false);
                }
            }
            catch (ThreadAbortException exception)
            {
                WriteDebugLine(exception.Message, "CalculateTotalFilesNFolders");
                return;
            }
            catch
            {
                // What reaches here is a failure outside the per-file call, such as GetFiles
                // throwing. Rethrowing ends work on this folder, subfolders included, and
                // TryReplicateFileSystem reports it.
                throw;
            }
            finally
            {
                sourceFiles = null;
                sourceFile = null;
                targetFile = null;
            }

            DirectoryInfo[] sourceDirectories = null;
            DirectoryInfo sourceDirectory = null;
            DirectoryInfo targetDirectory = null;
            try
            {
                sourceDirectories = currentSourceDirectoryInfo.GetDirectories();
                for (int foldersLoopCounter = 0; foldersLoopCounter <= (sourceDirectories.Length - 1); foldersLoopCounter++)
                {
                    // One step per subfolder, matching the count made earlier.
                    this.progressValue++;

                    // evaluate source and target directories.
                    sourceDirectory = (DirectoryInfo)sourceDirectories[foldersLoopCounter];
                    targetDirectory = new DirectoryInfo(sourceDirectory.FullName.StartsWith(this.sourceBasePath, StringComparison.OrdinalIgnoreCase) ? sourceDirectory.FullName.Replace(this.sourceBasePath, this.targetBasePath) : sourceDirectory.FullName.Replace(this.targetBasePath, this.sourceBasePath));

                    // replicate individual directories.
                    Actions directoryReplicationAction;
                    // The walk descends only when the folder step did not throw, so a folder that
                    // could not be created is reported once and its contents are not attempted.
                    if (this.TryReplicateDirectory(sourceDirectory, targetDirectory, out directoryReplicationAction))
                    {
                        // go into the directory and replicate all the other directories and files.
                        sourceDirectory.Refresh();
                        // The folder step may have deleted this folder in the mirror pass, so its
                        // state is refreshed and recursion happens only when it still exists.
                        if (sourceDirectory.Exists)
                        {
                            // A separator is appended so that child paths keep the same form as
                            // the base paths used in the prefix swap.
                            this.TryReplicateFileSystem(sourceDirectory.FullName + System.IO.Path.DirectorySeparatorChar, targetDirectory.FullName + System.IO.Path.DirectorySeparatorChar);
                        }

                        // copy time last written from source to target folder.
                        try
                        {
                            // This runs after the contents are done because adding files to a
                            // folder updates its last write time; copying the source time at the
                            // end leaves the two folders matching. Folders reported as Ignored
                            // keep their own time.
                            if (directoryReplicationAction != Actions.Ignored)
                            {
                                targetDirectory.Refresh();
                                if (targetDirectory.Exists && IsNewer(sourceDirectory.LastWriteTime, targetDirectory.LastWriteTime, lastWriteTimeToleranceDifferenceInSeconds))
                                {
                                    targetDirectory.LastWriteTime = sourceDirectory.LastWriteTime;
                                }
                            }
                        }
                        catch (System.Exception exception)
                        {
                            WriteDebugLine(exception.Message, "ReplicateFileSystem");
                        }
                    }
                }
            }
            catch (ThreadAbortException exception)
            {
                WriteDebugLine(exception.Message, "ReplicateFileSystem");
                return;
            }
            catch
            {
                // Failures listing subfolders go up to TryReplicateFileSystem, as in the file
                // section.
                throw;
            }
            finally
            {
                sourceDirectories = null;
                sourceDirectory = null;
                targetDirectory = null;
            }
        }

        /// <summary>
        /// Instance shortcuts to the static decisions, filled from this object's base paths, hash
        /// flag and pattern lists; delete-if-missing is always off here.
        /// </summary>
        private RequiredFileActions DetermineReplicationAction(FileInfo sourceFile, FileInfo targetFile)
        {
            return DetermineReplicationAction(this.SourceBasePath, sourceFile, this.TargetBasePath, targetFile, this.checkCrc32HashCode, false, this.alwaysCopyTheseFiles, this.neverCopyTheseFiles);
        }
        private RequiredDirectoryActions DetermineReplicationAction(DirectoryInfo sourceDirectory, DirectoryInfo targetDirectory)
        {
            return DetermineReplicationAction(this.SourceBasePath, sourceDirectory, this.TargetBasePath, targetDirectory, false, this.neverCopyTheseFolders);
        }

        /// <summary>
        /// Runs one file step and reports any failure through ErrorOccurred with the source file
        /// path, including a failed retry; the result tells whether the step threw. It is called by
        /// both the full walk and the watcher handlers.
        /// </summary>
        private bool TryReplicateFile(FileInfo sourceFile, FileInfo targetFile, bool waitForReadAccess)
        {
            try
            {
                Actions actionTaken;
                ReplicateFile(sourceFile, targetFile, waitForReadAccess, out actionTaken);
                return true;
            }
            catch (System.Exception exception)
            {
                WriteDebugLine(exception.Message, "TryReplicateFile");
                this.OnErrorOcurred(new ErrorOccurredEventArgs(sourceFile.FullName, exception));
                return false;
            }
        }
        private void ReplicateFile(FileInfo sourceFile, FileInfo targetFile, bool waitForReadAccess)
        {
            Actions actionTaken;
            this.ReplicateFile(sourceFile, targetFile, waitForReadAccess, out actionTaken);
        }
        /// <summary>
        /// Carries out one file decision in phases: report Verifying, decide, report the planned
        /// step, do it, then report the result. When doing it throws, the step is retried once with
        /// overwrite allowed. Only a failure during that retry, or during the decision itself,
        /// reaches the caller.
        /// </summary>
        private void ReplicateFile(FileInfo sourceFile, FileInfo targetFile, bool waitForReadAccess, out Actions actionTaken)
        {
            Actions doingNow = Actions.Verifying;
            RequiredFileActions requiredAction = RequiredFileActions.None;
            actionTaken = Actions.None;

            try
            {
                OnProgressChanged(new ProgressChangedEventArgs(this.progressValue, this.progressMaximum, sourceFile.FullName, doingNow));

                //Evaluate prime action
                requiredAction = this.DetermineReplicationAction(sourceFile, targetFile);
                // Maps the decision onto a progress step. None records Verified at once because no
                // other step will run.
                switch (requiredAction)
                {
                    case RequiredFileActions.Copy:
                        doingNow = Actions.Copying; 
                        break;
                    case RequiredFileActions.Overwrite:
                        doingNow = Actions.Overwriting; 
                        break;
                    case RequiredFileActions.Delete:
                        doingNow = Actions.Deleting; 
                        break;
                    case RequiredFileActions.Ignore:
                        doingNow = Actions.Ignoring; 
                        break;
                    case RequiredFileActions.None:
                        doingNow = Actions.None;
                        actionTaken = Actions.Verified;
                        break;
                }

                // Progress names the target path for overwrites and the source path for every
                // other step.
                switch (doingNow)
                {
                    case Actions.Copying:
                    case Actions.Deleting:
                    case Actions.Ignoring:
                        OnProgressChanged(new ProgressChangedEventArgs(this.progressValue, this.progressMaximum, sourceFile.FullName, doingNow));
                        break;
                    case Actions.Overwriting:
                        OnProgressChanged(new ProgressChangedEventArgs(this.progressValue, this.progressMaximum, targetFile.FullName, doingNow));
                        break;
                    case Actions.None:
                        OnProgressChanged(new ProgressChangedEventArgs(this.progressValue, this.progressMaximum, sourceFile.FullName, actionTaken));
                        // Nothing to do, so Verified is reported and the method ends before any
                        // disk access.
                        return;
                    default:
                        OnProgressChanged(new ProgressChangedEventArgs(this.progressValue, this.progressMaximum, sourceFile.FullName, doingNow));
                        break;
                }

                switch (requiredAction)
                {
                    case RequiredFileActions.Copy:
                        // Watcher-driven copies wait until the source can be opened for reading,
                        // since the program writing it may still hold it open.
                        if (waitForReadAccess)
                        {
                            WaitForFileReadAccess(sourceFile);
                        }
                        // CopyTo without overwrite throws if the target appeared after the
                        // decision; the catch below then retries with overwrite allowed.
                        targetFile = sourceFile.CopyTo(targetFile.FullName);
                        SetFileAttributes(sourceFile, targetFile);
                        actionTaken = Actions.Copied;
                        break;
                    case RequiredFileActions.Overwrite:
                        try
                        {
                            // Replacing the attributes first removes a read-only flag that would
                            // make the overwriting copy fail. A failure here is ignored, and the
                            // copy is still tried.
                            targetFile.Attributes = FileAttributes.Offline;
                        }
                        catch (System.Exception exception)
                        {
                            WriteDebugLine(exception.Message, "ReplicateFile");
                        }
                        if (waitForReadAccess)
                        {
                            WaitForFileReadAccess(sourceFile);
                        }
                        targetFile = sourceFile.CopyTo(targetFile.FullName, true);
                        SetFileAttributes(sourceFile, targetFile);
                        actionTaken = Actions.Overwritten;
                        break;
                    case RequiredFileActions.Delete:
                        // Deletes the first file, which in the mirror pass is the one under the
                        // target base, sending it to the recycle bin. With OnlyErrorDialogs the
                        // library can show error dialogs, and DoNothing ignores a cancel.
                        Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(sourceFile.FullName, Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs, Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin, Microsoft.VisualBasic.FileIO.UICancelOption.DoNothing);
                        actionTaken = Actions.Deleted;
                        break;
                    case RequiredFileActions.Ignore:
                        actionTaken = Actions.Ignored;
                        break;
                }

                switch (actionTaken)
                {
                    case Actions.Copied:
                    case Actions.Deleted:
                    case Actions.Ignored:
                        OnProgressChanged(new ProgressChangedEventArgs(this.progressValue, this.progressMaximum, sourceFile.FullName, actionTaken));
                        break;
                    case Actions.Overwritten:
                        OnProgressChanged(new ProgressChangedEventArgs(this.progressValue, this.progressMaximum, targetFile.FullName, actionTaken));
                        break;
                    default:
                        OnProgressChanged(new ProgressChangedEventArgs(this.progressValue, this.progressMaximum, sourceFile.FullName, actionTaken));
                        break;
                }
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (System.Exception exception)
            {
                WriteDebugLine(exception.Message, "ReplicateFile");

                // Evaluate secondary action
                switch (doingNow)
                {
                    // The decision itself failed, so there is nothing to retry, and the original
                    // exception goes to the caller.
                    case Actions.Verifying: 
                        throw exception;
                    case Actions.Copying: 
                        // A failed copy is retried with overwrite allowed, since the first attempt
                        // may have left a target file behind.
                        doingNow = Actions.ReCopying; 
                        break;
                    case Actions.Overwriting: 
                        doingNow = Actions.ReOverwriting; 
                        break;
                    case Actions.Deleting: 
                        doingNow = Actions.ReDeleting; 
                        break;
                    default:
                        // Ignoring involves no disk work, so reaching this point with it, or with
                        // any other step, throws to the caller.
                        throw new Exception(string.Format("Unexpected file replication reperforming action '{0}'.", doingNow));
                }
                switch (doingNow)
                {
                    case Actions.ReOverwriting: 
                        OnProgressChanged(new ProgressChangedEventArgs(this.progressValue, this.progressMaximum, targetFile.FullName, doingNow)); 
                        break;
                    case Actions.ReCopying:
                    case Actions.ReDeleting: 
                        OnProgressChanged(new ProgressChangedEventArgs(this.progressValue, this.progressMaximum, sourceFile.FullName, doingNow)); 
                        break;
                    default: 
                        throw new Exception(string.Format("Unexpected file replication reperforming action '{0}'.", doingNow));
                }

                switch (doingNow)
                {
                    case Actions.ReCopying:
                        // The retry copies content only: attributes, access rules and the
                        // read-access wait are not repeated, and a failure here goes to the
                        // caller.
                        targetFile = sourceFile.CopyTo(targetFile.FullName, true);
                        actionTaken = Actions.Copied;
                        break;
                    case Actions.ReOverwriting:
                        targetFile = sourceFile.CopyTo(targetFile.FullName, true);
                        actionTaken = Actions.Overwritten;
                        break;
                    case Actions.ReDeleting:
                        Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(sourceFile.FullName, Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs, Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin, Microsoft.VisualBasic.FileIO.UICancelOption.DoNothing);
                        actionTaken = Actions.Deleted;
                        break;
                    default:
                        throw new Exception(string.Format("Unexpected file replication reperforming action '{0}'.", doingNow));
                }

                switch (actionTaken)
                {
                    case Actions.Overwritten:
                        OnProgressChanged(new ProgressChangedEventArgs(this.progressValue, this.progressMaximum, targetFile.FullName, actionTaken));
                        break;
                    case Actions.Copied:
                    case Actions.Deleted:
                        OnProgressChanged(new ProgressChangedEventArgs(this.progressValue, this.progressMaximum, sourceFile.FullName, actionTaken));
                        break;
                    default:
                        throw new Exception(string.Format("Unexpected file replication action retaken '{0}'.", actionTaken));
                }
            }
        }

        private bool TryReplicateDirectory(DirectoryInfo sourceDirectory, DirectoryInfo targetDirectory)
        {
            Actions actionTaken;
            return this.TryReplicateDirectory(sourceDirectory, targetDirectory, out actionTaken);
        }
        /// <summary>
        /// Runs one folder step and reports any failure with the source folder path. The out value
        /// lets the walk skip the timestamp copy for ignored folders; the overload above, used by
        /// the watcher handlers, discards it.
        /// </summary>
        private bool TryReplicateDirectory(DirectoryInfo sourceDirectory, DirectoryInfo targetDirectory, out Actions actionTaken)
        {
            actionTaken = Actions.None;
            try
            {
                ReplicateDirectory(sourceDirectory, targetDirectory, out actionTaken);
                return true;
            }
            catch (System.Exception exception)
            {
                WriteDebugLine(exception.Message, "TryReplicateFile");
                this.OnErrorOcurred(new ErrorOccurredEventArgs(sourceDirectory.FullName, exception));
                return false;
            }
        }
        private void ReplicateDirectory(DirectoryInfo sourceDirectory, DirectoryInfo targetDirectory)
        {
            Actions actionTaken;
            this.ReplicateDirectory(sourceDirectory, targetDirectory, out actionTaken);
        }
        /// <summary>
        /// Folder version of the phased step: decide, report, act, report, with one retry path.
        /// Create makes the folder and copies its metadata, and Overwrite only copies metadata.
        /// Delete sends the first folder and all its contents to the recycle bin, and Ignore does
        /// nothing.
        /// </summary>
        private void ReplicateDirectory(DirectoryInfo sourceDirectory, DirectoryInfo targetDirectory, out Actions actionTaken)
        {
            Actions doingNow = Actions.Verifying;
            RequiredDirectoryActions requiredAction = RequiredDirectoryActions.None;
            actionTaken = Actions.None;

            try
            {
                OnProgressChanged(new ProgressChangedEventArgs(this.progressValue, this.progressMaximum, sourceDirectory.FullName, doingNow));

                //Evaluate prime action
                requiredAction = this.DetermineReplicationAction(sourceDirectory, targetDirectory);
                switch (requiredAction)
                {
                    case RequiredDirectoryActions.Create:
                        doingNow = Actions.Creating; 
                        break;
                    case RequiredDirectoryActions.Overwrite:
                        doingNow = Actions.Overwriting; 
                        break;
                    case RequiredDirectoryActions.Delete:
                        doingNow = Actions.Deleting; 
                        break;
                    case RequiredDirectoryActions.Ignore:
                        doingNow = Actions.Ignoring; 
                        break;
                    case RequiredDirectoryActions.None:
                        doingNow = Actions.None;
                        actionTaken = Actions.Verified;
                        break;
                }

                switch (doingNow)
                {
                    case Actions.Deleting:
                    case Actions.Ignoring:
                        OnProgressChanged(new ProgressChangedEventArgs(this.progressValue, this.progressMaximum, sourceDirectory.FullName, doingNow));
                        break;
                    case Actions.Creating:
                    case Actions.Overwriting:
                        OnProgressChanged(new ProgressChangedEventArgs(this.progressValue, this.progressMaximum, targetDirectory.FullName, doingNow));
                        break;
                    case Actions.None:
                        OnProgressChanged(new ProgressChangedEventArgs(this.progressValue, this.progressMaximum, sourceDirectory.FullName, actionTaken));
                        return;
                    default:
                        OnProgressChanged(new ProgressChangedEventArgs(this.progressValue, this.progressMaximum, sourceDirectory.FullName, doingNow));
                        break;
                }

                switch (requiredAction)
                {
                    case RequiredDirectoryActions.Create:
                        // Create is followed by the metadata copy, so the new folder gets the
                        // source's access rules, time and attributes.
                        targetDirectory.Create();
                        SetDirectoryAttributes(sourceDirectory, targetDirectory);
                        actionTaken = Actions.Created;
                        break;
                    case RequiredDirectoryActions.Overwrite:
                        SetDirectoryAttributes(sourceDirectory, targetDirectory);
                        actionTaken = Actions.Overwritten;
                        break;
                    case RequiredDirectoryActions.Delete:
                        // In the mirror pass, the first folder is the one under the target base,
                        // and the library removes it with everything inside.
                        Microsoft.VisualBasic.FileIO.FileSystem.DeleteDirectory(sourceDirectory.FullName, Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs, Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin, Microsoft.VisualBasic.FileIO.UICancelOption.DoNothing);
                        actionTaken = Actions.Deleted;
                        break;
                    case RequiredDirectoryActions.Ignore:
                        actionTaken = Actions.Ignored;
                        break;
                }

                switch (actionTaken)
                {
                    case Actions.Copied:
                    case Actions.Deleted:
                    case Actions.Ignored:
                        OnProgressChanged(new ProgressChangedEventArgs(this.progressValue, this.progressMaximum, sourceDirectory.FullName, actionTaken));
                        break;
                    case Actions.Created:
                    case Actions.Overwritten:
                        OnProgressChanged(new ProgressChangedEventArgs(this.progressValue, this.progressMaximum, targetDirectory.FullName, actionTaken));
                        break;
                    default:
                        OnProgressChanged(new ProgressChangedEventArgs(this.progressValue, this.progressMaximum, sourceDirectory.FullName, actionTaken));
                        break;
                }
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (System.Exception exception)
            {
                WriteDebugLine(exception.Message, "ReplicateDirectory");

                // Evaluate secondary action
                switch (doingNow)
                {
                    // A failed create is retried with Directory.CreateDirectory, which also
                    // succeeds when the folder already exists; metadata is not copied on this
                    // path.
                    case Actions.Creating:
                        doingNow = Actions.ReCreating; 
                        break;
                    case Actions.Overwriting:
                        doingNow = Actions.ReOverwriting; 
                        break;
                    case Actions.Deleting:
                        doingNow = Actions.ReDeleting; 
                        break;
                }
                switch (doingNow)
                {
                    case Actions.ReOverwriting: 
                        OnProgressChanged(new ProgressChangedEventArgs(this.progressValue, this.progressMaximum, targetDirectory.FullName, doingNow)); 
                        break;
                    case Actions.ReCreating:
                    case Actions.ReDeleting: 
                        OnProgressChanged(new ProgressChangedEventArgs(this.progressValue, this.progressMaximum, sourceDirectory.FullName, doingNow)); 
                        break;
                    default: 
                        OnProgressChanged(new ProgressChangedEventArgs(this.progressValue, this.progressMaximum, sourceDirectory.FullName, doingNow)); 
                        break;
                }

                switch (doingNow)
                {
                    case Actions.ReCreating:
                        Directory.CreateDirectory(targetDirectory.FullName);
                        actionTaken = Actions.Created;
                        break;
                    // A failed metadata copy is not retried. It is reported as Ignored, so the
                    // walk then skips the timestamp copy for this folder.
                    case Actions.ReOverwriting:
                        actionTaken = Actions.Ignored;
                        break;
                    case Actions.ReDeleting:
                        Microsoft.VisualBasic.FileIO.FileSystem.DeleteDirectory(sourceDirectory.FullName, Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs, Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin, Microsoft.VisualBasic.FileIO.UICancelOption.DoNothing);
                        actionTaken = Actions.Deleted;
                        break;
                    default:
                        // A failure while verifying or ignoring reaches this point and is thrown
                        // to TryReplicateDirectory.
                        throw new Exception(string.Format("Unexpected directory replication action '{0}'.", doingNow));
                }

                switch (actionTaken)
                {
                    case Actions.Overwritten:
                        OnProgressChanged(new ProgressChangedEventArgs(this.progressValue, this.progressMaximum, targetDirectory.FullName, actionTaken));
                        break;
                    case Actions.Created:
                    case Actions.Deleted:
                        OnProgressChanged(new ProgressChangedEventArgs(this.progressValue, this.progressMaximum, sourceDirectory.FullName, actionTaken));
                        break;
                    default:
                        OnProgressChanged(new ProgressChangedEventArgs(this.progressValue, this.progressMaximum, sourceDirectory.FullName, actionTaken));
                        break;
                }
            }
        }

        /// <summary>
        /// Body of the watch thread. It checks that both base folders exist, throwing
        /// DirectoryNotFoundException otherwise, then sets up the source watcher followed by the
        /// target watcher.
        /// </summary>
        private void StartMonitoring()
        {
            if (!Directory.Exists(this.SourceBasePath))
            {
                throw new DirectoryNotFoundException("The Source base path does not exist.\n" + this.SourceBasePath);
            }
            if (!Directory.Exists(this.TargetBasePath))
            {
                throw new DirectoryNotFoundException("The Target base path does not exist.\n" + this.TargetBasePath);
            }

            this.SetupSourceFileSystemWatch(new DirectoryInfo(this.SourceBasePath));
            this.SetupTargetFileSystemWatch(new DirectoryInfo(this.TargetBasePath));
        }
        /// <summary>
        /// Creates the watcher on first use. It covers all subfolders with a 64 KB buffer and
        /// watches name and last-write changes. Later calls only re-point the existing watcher, so
        /// the handlers are never subscribed twice. A missing folder leaves everything unchanged.
        /// </summary>
        private void SetupSourceFileSystemWatch(DirectoryInfo directoryInfo)
        {
            if (directoryInfo.Exists)
            {
                if (this.sourceFileSystemWatcher == null)
                {
                    this.sourceFileSystemWatcher = new FileSystemWatcher();
                    this.sourceFileSystemWatcher.IncludeSubdirectories = true;
                    this.sourceFileSystemWatcher.Path = directoryInfo.FullName;
                    this.sourceFileSystemWatcher.InternalBufferSize = 64 * 1024;
                    this.sourceFileSystemWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite;
                    this.sourceFileSystemWatcher.Created += new FileSystemEventHandler(this.SourceFileSystem_Created);
                    this.sourceFileSystemWatcher.Changed += new FileSystemEventHandler(this.SourceFileSystem_Changed);
                    this.sourceFileSystemWatcher.Deleted += new FileSystemEventHandler(this.SourceFileSystem_Deleted);
                    this.sourceFileSystemWatcher.Renamed += new RenamedEventHandler(this.SourceFileSystem_Renamed);
                    this.sourceFileSystemWatcher.EnableRaisingEvents = true;
                }
                else
                {
                    // Raising is switched off while the path changes and switched back on
                    // afterwards.
                    this.sourceFileSystemWatcher.EnableRaisingEvents = false;
                    this.sourceFileSystemWatcher.Path = directoryInfo.FullName;
                    this.sourceFileSystemWatcher.EnableRaisingEvents = true;
                }
            }
        }
        /// <summary>
        /// Same setup for the target tree. Monitor never clears this watcher, so from the second
        /// call on only its path is reset.
        /// </summary>
        private void SetupTargetFileSystemWatch(DirectoryInfo directoryInfo)
        {
            if (directoryInfo.Exists)
            {
                if (this.targetFileSystemWatcher == null)
                {
                    this.targetFileSystemWatcher = new FileSystemWatcher();
                    this.targetFileSystemWatcher.IncludeSubdirectories = true;
                    this.targetFileSystemWatcher.Path = directoryInfo.FullName;
                    this.targetFileSystemWatcher.InternalBufferSize = 64 * 1024;
                    this.targetFileSystemWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite;
                    this.targetFileSystemWatcher.Created += new FileSystemEventHandler(this.TargetFileSystem_Created);
                    this.targetFileSystemWatcher.Changed += new FileSystemEventHandler(this.TargetFileSystem_Changed);
                    this.targetFileSystemWatcher.Deleted += new FileSystemEventHandler(this.TargetFileSystem_Deleted);
                    this.targetFileSystemWatcher.Renamed += new RenamedEventHandler(this.TargetFileSystem_Renamed);
                    this.targetFileSystemWatcher.EnableRaisingEvents = true;
                }
                else
                {
                    this.targetFileSystemWatcher.EnableRaisingEvents = false;
                    this.targetFileSystemWatcher.Path = directoryInfo.FullName;
                    this.targetFileSystemWatcher.EnableRaisingEvents = true;
                }
            }
        }

        /// <summary>
        /// Blocks until the file can be opened for reading, the file disappears, or five attempts
        /// have failed, whichever comes first. It returns quietly in every case, and the caller
        /// copies anyway.
        /// </summary>
        private void WaitForFileReadAccess(FileInfo fileInfo)
        {
            int retryCounter = 0;
            bool retry = true;

            // The pause between attempts is one millisecond per 5 KB, capped at 900,000 ms.
            // Example: a 10 MB file (10,240 KB) waits 2,048 ms; files under 5 KB wait 0 ms.
            int waitTime = Convert.ToInt32(Math.Min(900000L, ((fileInfo.Length / 1024) / 5)));
            while (retry && File.Exists(fileInfo.FullName))
            {
                try
                {
                    // Opening and closing the file at once only tests access; success ends the
                    // loop.
                    var file = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read);
                    file.Close();
                    file.Dispose();
                    break;
                }
                catch (FileNotFoundException)
                {
                    //exit out if the file or folder or one of its contents are not found.
                    break;
                }
                catch (System.IO.IOException)
                {
                    //Try for at most five times and wait for a  while after the every try.
                    retryCounter++;
                    // The counter reaches 5 on the fifth failure, so there are at most five
                    // attempts with four pauses between them. Other IOExceptions land here;
                    // FileNotFoundException, a subclass, is caught by the clause above.
                    retry = (retryCounter <= 4);
                    if (retry)
                    {
                        System.Threading.Thread.Sleep(waitTime);
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Records a creation under the source base and, with auto-update on, replicates new
        /// folders to the target. Only folders are replicated here; file contents are copied by the
        /// Changed handler. An event whose path no longer exists is ignored.
        /// </summary>
        private void SourceFileSystem_Created(object sender, FileSystemEventArgs e)
        {
            if (e == null) return;
            if (object.ReferenceEquals(e, this.lastSourceFolderFileSystemEventArgs)) return;
            if (string.IsNullOrEmpty(e.FullPath)) return;
            // A watcher can raise the same notification more than once for one change, so an event
            // whose type and path equal the previous source event is dropped.
            if ((this.lastSourceFolderFileSystemEventArgs != null) && (e.ChangeType == this.lastSourceFolderFileSystemEventArgs.ChangeType) && (e.FullPath == this.lastSourceFolderFileSystemEventArgs.FullPath)) return;

            // This field is shared by all four source handlers, so a repeat is dropped only when
            // no other source event came in between.
            this.lastSourceFolderFileSystemEventArgs = e;

            // exit if it's just a deletion of a file or folder that was supposed to be copied or moved.
            if (!File.Exists(e.FullPath) && !Directory.Exists(e.FullPath)) return;

            // record for fetching subsequently.
            if (this.sourceFileSystemChanges != null)
            {
                this.sourceFileSystemChanges.Add(e);
                this.OnFileSystemChanged(new FileSystemChangedEventArgs(Locations.Source, e));
            }

            if (this.autoUpdateChanges && (e.ChangeType == WatcherChangeTypes.Created))
            {
                try
                {
                    var directoryInfo = new DirectoryInfo(e.FullPath);
                    if (directoryInfo.Exists)
                    {
                        // The target watcher is paused while the folder is created there, so the
                        // copy is not seen as a new target change and sent back.
                        this.targetFileSystemWatcher.EnableRaisingEvents = false;
                        this.TryReplicateDirectory(directoryInfo, new DirectoryInfo(e.FullPath.Replace(this.sourceBasePath, this.targetBasePath)));
                        this.targetFileSystemWatcher.EnableRaisingEvents = true;
                    }
                }
                catch (System.Exception exception)
                {
                    // Errors are wrapped in a new exception whose message names the watcher and
                    // the event type, and are reported with the changed path.
                    this.OnErrorOcurred(new ErrorOccurredEventArgs(e.FullPath, new System.Exception("Exception raised from " + sender.ToString() + " on Event " + e.ChangeType.ToString() + "\n" + exception.Message)));
                }
            }
        }
        /// <summary>
        /// Records a source change and, with auto-update on, copies the changed file or refreshes
        /// the changed folder's metadata on the target. The filtering steps sit in their own try,
        /// so a failure there is reported as a pre-execute error and nothing is copied.
        /// </summary>
        private void SourceFileSystem_Changed(object sender, FileSystemEventArgs e)
        {
            try
            {
                if (e == null) return;
                if (object.ReferenceEquals(e, this.lastSourceFolderFileSystemEventArgs)) return;
                if (string.IsNullOrEmpty(e.FullPath)) return;
                if ((this.lastSourceFolderFileSystemEventArgs != null) && (e.ChangeType == this.lastSourceFolderFileSystemEventArgs.ChangeType) && (e.FullPath == this.lastSourceFolderFileSystemEventArgs.FullPath)) return;

                this.lastSourceFolderFileSystemEventArgs = e;

                // exit if it's just a deletion of a file or folder that was supposed to be copied or moved.
                if (!File.Exists(e.FullPath) && !Directory.Exists(e.FullPath)) return;

                // record for fetching subsequently.
                if (this.sourceFileSystemChanges != null)
                {
                    this.sourceFileSystemChanges.Add(e);
                    this.OnFileSystemChanged(new FileSystemChangedEventArgs(Locations.Source, e));
                }
            }
            catch (ArgumentNullException exception)
            {
                this.OnErrorOcurred(new ErrorOccurredEventArgs(e.FullPath, new System.Exception("ArgumentNullException raised from Source on Event " + e.ChangeType.ToString() + "\n" + exception.Message)));
                return;
            }
            catch (System.Exception exception)
            {
                this.OnErrorOcurred(new ErrorOccurredEventArgs(e.FullPath, new System.Exception("Pre-Execute Exception raised from Source on Event " + e.ChangeType.ToString() + "\n" + exception.Message)));
                return;
            }

            if (this.autoUpdateChanges && (e.ChangeType == WatcherChangeTypes.Changed))
            {
                try
                {
                    if (File.Exists(e.FullPath))
                    {
                        var file = new FileInfo(e.FullPath);
                        // Waits before copying in proportion to size: one millisecond per 20 KB,
                        // capped at 225,000 ms, followed by the read-access wait inside the file
                        // step. Example: a 10 MB file (10,240 KB) waits 512 ms; integer division
                        // gives 0 ms for anything under 20 KB.
                        System.Threading.Thread.Sleep((int)Math.Min(225000L, (file.Length / 1024L) / 5L / 4L));
                        this.targetFileSystemWatcher.EnableRaisingEvents = false;
                        // The file step applies the usual decision: a missing target becomes Copy,
                        // and an existing one is overwritten only when length, time, pattern or
                        // hash call for it.
                        this.TryReplicateFile(file, new FileInfo(e.FullPath.Replace(this.sourceBasePath, this.targetBasePath)), true);
                        this.targetFileSystemWatcher.EnableRaisingEvents = true;
                    }
                    else if (Directory.Exists(e.FullPath))
                    {
                        var directoryInfo = new DirectoryInfo(e.FullPath);
                        this.targetFileSystemWatcher.EnableRaisingEvents = false;
                        this.TryReplicateDirectory(directoryInfo, new DirectoryInfo(e.FullPath.Replace(this.sourceBasePath, this.targetBasePath)));
                        this.targetFileSystemWatcher.EnableRaisingEvents = true;
                    }
                }
                catch (System.Exception exception)
                {
                    this.OnErrorOcurred(new ErrorOccurredEventArgs(e.FullPath, new System.Exception("Exception raised from Source on Event " + e.ChangeType.ToString() + "\n" + exception.Message)));
                }
            }
        }
        /// <summary>
        /// Records a source deletion and, with auto-update on, removes the counterpart under the
        /// target base. The deleted path no longer exists, so there is no existence test before
        /// recording, and the counterpart is checked first as a file and then as a folder.
        /// </summary>
        private void SourceFileSystem_Deleted(object sender, FileSystemEventArgs e)
        {
            if (e == null) return;
            if (object.ReferenceEquals(e, this.lastSourceFolderFileSystemEventArgs)) return;
            if (string.IsNullOrEmpty(e.FullPath)) return;
            if ((this.lastSourceFolderFileSystemEventArgs != null) && (e.ChangeType == this.lastSourceFolderFileSystemEventArgs.ChangeType) && (e.FullPath == this.lastSourceFolderFileSystemEventArgs.FullPath)) return;

            this.lastSourceFolderFileSystemEventArgs = e;

            if (this.sourceFileSystemChanges != null)
            {
                this.sourceFileSystemChanges.Add(e);
                this.OnFileSystemChanged(new FileSystemChangedEventArgs(Locations.Source, e));
            }

            if (this.autoUpdateChanges && (e.ChangeType == WatcherChangeTypes.Deleted))
            {
                try
                {
                    if (File.Exists(e.FullPath.Replace(this.sourceBasePath, this.targetBasePath)))
                    {
                        var file = new FileInfo(e.FullPath.Replace(this.sourceBasePath, this.targetBasePath));
                        if (file.Exists)
                        {
                            this.targetFileSystemWatcher.EnableRaisingEvents = false;
                            // This delete is permanent, unlike the recycle-bin deletes of the
                            // replication walk. The target watcher is switched back on in finally
                            // even if the delete fails.
                            try { file.Delete(); }
                            finally { this.targetFileSystemWatcher.EnableRaisingEvents = true; }
                        }
                    }
                    else
                    {
                        var directoryInfo = new DirectoryInfo(e.FullPath.Replace(this.sourceBasePath, this.targetBasePath));
                        if (directoryInfo.Exists)
                        {
                            this.targetFileSystemWatcher.EnableRaisingEvents = false;
                            // The whole counterpart folder is removed together with its contents.
                            try { directoryInfo.Delete(true); }
                            finally { this.targetFileSystemWatcher.EnableRaisingEvents = true; }
                        }
                    }
                }
                catch (System.Exception exception)
                {
                    this.OnErrorOcurred(new ErrorOccurredEventArgs(e.FullPath, new System.Exception("Exception raised from " + sender.ToString() + " on Event " + e.ChangeType.ToString() + "\n" + exception.Message)));
                }
            }
        }
        /// <summary>
        /// Records a source rename and, with auto-update on, renames the counterpart under the
        /// target base from the old name to the new one. Nothing happens if the new path has
        /// already gone or the old counterpart does not exist.
        /// </summary>
        private void SourceFileSystem_Renamed(object sender, RenamedEventArgs e)
        {
            if (e == null) return;
            if (object.ReferenceEquals(e, this.lastSourceFolderFileSystemEventArgs)) return;
            if (string.IsNullOrEmpty(e.FullPath)) return;
            if (string.IsNullOrEmpty(e.OldFullPath)) return;
            if ((this.lastSourceFolderFileSystemEventArgs != null) && (e.ChangeType == this.lastSourceFolderFileSystemEventArgs.ChangeType) && (e.FullPath == this.lastSourceFolderFileSystemEventArgs.FullPath)) return;

            this.lastSourceFolderFileSystemEventArgs = e;

            // exit if it's just a deletion of a file or folder that was supposed to be copied or moved.
            if (!File.Exists(e.FullPath) && !Directory.Exists(e.FullPath)) return;

            // record for fetching subsequently.
            if (this.sourceFileSystemRenames != null)
            {
                this.sourceFileSystemRenames.Add(e);
                this.OnFileSystemRenamed(new FileSystemRenamedEventArgs(Locations.Source, e));
            }

            if (this.autoUpdateChanges && (e.ChangeType == WatcherChangeTypes.Renamed))
            {
                try
                {
                    // The new source path tells whether a file or a folder was renamed; anything
                    // that is not a file is handled as a folder.
                    if (File.Exists(e.FullPath))
                    {
                        // The target item is found under the old name and moved to the new name,
                        // both mapped by swapping the base prefix.
                        var file = new FileInfo(e.OldFullPath.Replace(this.sourceBasePath, this.targetBasePath));
                        if (file.Exists)
                        {
                            var newFile = new FileInfo(e.FullPath.Replace(this.sourceBasePath, this.targetBasePath));
                            this.targetFileSystemWatcher.EnableRaisingEvents = false;
                            try { file.MoveTo(newFile.FullName); }
                            finally { this.targetFileSystemWatcher.EnableRaisingEvents = true; }
                        }
                    }
                    else
                    {
                        var directoryInfo = new DirectoryInfo(e.OldFullPath.Replace(this.sourceBasePath, this.targetBasePath));
                        if (directoryInfo.Exists)
                        {
                            var newDirectoryInfo = new DirectoryInfo(e.FullPath.Replace(this.sourceBasePath, this.targetBasePath));
                            this.targetFileSystemWatcher.EnableRaisingEvents = false;
                            try { directoryInfo.MoveTo(newDirectoryInfo.FullName); }
                            finally { this.targetFileSystemWatcher.EnableRaisingEvents = true; }
                        }
                    }
                }
                catch (System.Exception exception)
                {
                    this.OnErrorOcurred(new ErrorOccurredEventArgs(e.FullPath, new System.Exception("Exception raised from " + sender.ToString() + " on Event " + e.ChangeType.ToString() + "\n" + exception.Message)));
                }
            }
        }
        
        /// <summary>
        /// Target version of the creation handler, with its own last-event field. A new target
        /// folder goes to the folder step with its counterpart under the source base. Since it lies
        /// under the target base, a missing source counterpart gives Delete, sending the new folder
        /// to the recycle bin, while an existing one gives no action.
        /// </summary>
        private void TargetFileSystem_Created(object sender, FileSystemEventArgs e)
        {
            if (e == null) return;
            if (object.ReferenceEquals(e, this.lastTargetFolderFileSystemEventArgs)) return;
            if (string.IsNullOrEmpty(e.FullPath)) return;
            if ((this.lastTargetFolderFileSystemEventArgs != null) && (e.ChangeType == this.lastTargetFolderFileSystemEventArgs.ChangeType) && (e.FullPath == this.lastTargetFolderFileSystemEventArgs.FullPath)) return;

            this.lastTargetFolderFileSystemEventArgs = e;

            // exit if it's just a deletion of a file or folder that was supposed to be copied or moved.
            if (!File.Exists(e.FullPath) && !Directory.Exists(e.FullPath)) return;

            // record for fetching subsequently.
            if (this.targetFileSystemChanges != null)
            {
                this.targetFileSystemChanges.Add(e);
                this.OnFileSystemChanged(new FileSystemChangedEventArgs(Locations.Target, e));
            }

            if (this.autoUpdateChanges && (e.ChangeType == WatcherChangeTypes.Created))
            {
                try
                {
                    var directoryInfo = new DirectoryInfo(e.FullPath);
                    if (directoryInfo.Exists)
                    {
                        // Pausing the source watcher keeps work done from this handler from
                        // raising source events.
                        this.sourceFileSystemWatcher.EnableRaisingEvents = false;
                        this.TryReplicateDirectory(directoryInfo, new DirectoryInfo(e.FullPath.Replace(this.targetBasePath, this.sourceBasePath)));
                        this.sourceFileSystemWatcher.EnableRaisingEvents = true;
                    }
                }
                catch (System.Exception exception)
                {
                    this.OnErrorOcurred(new ErrorOccurredEventArgs(e.FullPath, new System.Exception("Exception raised from " + sender.ToString() + " on Event " + e.ChangeType.ToString() + "\n" + exception.Message)));
                }
            }
        }
        /// <summary>
        /// Target version of the change handler. The file and folder steps receive the target item
        /// first, so by the mirror rules an existing source counterpart gives no action and a
        /// missing one deletes the target item. Target edits are not copied back to the source.
        /// </summary>
        private void TargetFileSystem_Changed(object sender, FileSystemEventArgs e)
        {
            try
            {
                if (e == null) return;
                if (object.ReferenceEquals(e, this.lastTargetFolderFileSystemEventArgs)) return;
                if (string.IsNullOrEmpty(e.FullPath)) return;
                if ((this.lastTargetFolderFileSystemEventArgs != null) && (e.ChangeType == this.lastTargetFolderFileSystemEventArgs.ChangeType) && (e.FullPath == this.lastTargetFolderFileSystemEventArgs.FullPath)) return;

                this.lastTargetFolderFileSystemEventArgs = e;

                // exit if it's just a deletion of a file or folder that was supposed to be copied or moved.
                if (!File.Exists(e.FullPath) && !Directory.Exists(e.FullPath)) return;

                // record for fetching subsequently.
                if (this.targetFileSystemChanges != null)
                {
                    this.targetFileSystemChanges.Add(e);
                    this.OnFileSystemChanged(new FileSystemChangedEventArgs(Locations.Target, e));
                }
            }
            catch (ArgumentNullException exception)
            {
                this.OnErrorOcurred(new ErrorOccurredEventArgs(e.FullPath, new System.Exception("ArgumentNullException raised from Target on Event " + e.ChangeType.ToString() + "\n" + exception.Message)));
                return;
            }
            catch (System.Exception exception)
            {
                this.OnErrorOcurred(new ErrorOccurredEventArgs(e.FullPath, new System.Exception("Pre-Execute Exception raised from Target on Event " + e.ChangeType.ToString() + "\n" + exception.Message)));
                return;
            }

            if (this.autoUpdateChanges && (e.ChangeType == WatcherChangeTypes.Changed))
            {
                try
                {
                    if (File.Exists(e.FullPath))
                    {
                        var file = new FileInfo(e.FullPath);
                        // Same size-based wait as on the source side: one millisecond per 20 KB,
                        // capped at 225,000 ms.
                        System.Threading.Thread.Sleep((int)Math.Min(225000L, (file.Length / 1024L) / 5L / 4L));
                        this.sourceFileSystemWatcher.EnableRaisingEvents = false;
                        this.TryReplicateFile(file, new FileInfo(e.FullPath.Replace(this.targetBasePath, this.sourceBasePath)), true);
                        this.sourceFileSystemWatcher.EnableRaisingEvents = true;
                    }
                    else if (Directory.Exists(e.FullPath))
                    {
                        var directoryInfo = new DirectoryInfo(e.FullPath);
                        this.sourceFileSystemWatcher.EnableRaisingEvents = false;
                        this.TryReplicateDirectory(directoryInfo, new DirectoryInfo(e.FullPath.Replace(this.targetBasePath, this.sourceBasePath)));
                        this.sourceFileSystemWatcher.EnableRaisingEvents = true;
                    }
                }
                catch (System.Exception exception)
                {
                    this.OnErrorOcurred(new ErrorOccurredEventArgs(e.FullPath, new System.Exception("Exception raised from Target on Event " + e.ChangeType.ToString() + "\n" + exception.Message)));
                }
            }
        }
        /// <summary>
        /// Target version of the deletion handler. With auto-update on, an item deleted under the
        /// target base has its counterpart under the source base permanently deleted, and a folder
        /// is deleted with all its contents.
        /// </summary>
        private void TargetFileSystem_Deleted(object sender, FileSystemEventArgs e)
        {
            if (e == null) return;
            if (object.ReferenceEquals(e, this.lastTargetFolderFileSystemEventArgs)) return;
            if (string.IsNullOrEmpty(e.FullPath)) return;
            if ((this.lastTargetFolderFileSystemEventArgs != null) && (e.ChangeType == this.lastTargetFolderFileSystemEventArgs.ChangeType) && (e.FullPath == this.lastTargetFolderFileSystemEventArgs.FullPath)) return;

            this.lastTargetFolderFileSystemEventArgs = e;

            if (this.targetFileSystemChanges != null)
            {
                this.targetFileSystemChanges.Add(e);
                this.OnFileSystemChanged(new FileSystemChangedEventArgs(Locations.Target, e));
            }

            if (this.autoUpdateChanges && (e.ChangeType == WatcherChangeTypes.Deleted))
            {
                try
                {
                    if (File.Exists(e.FullPath.Replace(this.targetBasePath, this.sourceBasePath)))
                    {
                        var file = new FileInfo(e.FullPath.Replace(this.targetBasePath, this.sourceBasePath));
                        if (file.Exists)
                        {
                            this.sourceFileSystemWatcher.EnableRaisingEvents = false;
                            try { file.Delete(); }
                            finally { this.sourceFileSystemWatcher.EnableRaisingEvents = true; }
                        }
                    }
                    else
                    {
                        var directoryInfo = new DirectoryInfo(e.FullPath.Replace(this.targetBasePath, this.sourceBasePath));
                        if (directoryInfo.Exists)
                        {
                            this.sourceFileSystemWatcher.EnableRaisingEvents = false;
                            try { directoryInfo.Delete(true); }
                            finally { this.sourceFileSystemWatcher.EnableRaisingEvents = true; }
                        }
                    }
                }
                catch (System.Exception exception)
                {
                    this.OnErrorOcurred(new ErrorOccurredEventArgs(e.FullPath, new System.Exception("Exception raised from " + sender.ToString() + " on Event " + e.ChangeType.ToString() + "\n" + exception.Message)));
                }
            }
        }
        /// <summary>
        /// Target version of the rename handler: the matching item under the source base is renamed
        /// to the new name, with the source watcher paused during the move.
        /// </summary>
        private void TargetFileSystem_Renamed(object sender, RenamedEventArgs e)
        {
            if (e == null) return;
            if (object.ReferenceEquals(e, this.lastTargetFolderFileSystemEventArgs)) return;
            if (string.IsNullOrEmpty(e.FullPath)) return;
            if (string.IsNullOrEmpty(e.OldFullPath)) return;
            if ((this.lastTargetFolderFileSystemEventArgs != null) && (e.ChangeType == this.lastTargetFolderFileSystemEventArgs.ChangeType) && (e.FullPath == this.lastTargetFolderFileSystemEventArgs.FullPath)) return;

            this.lastTargetFolderFileSystemEventArgs = e;

            // exit if it's just a deletion of a file or folder that was supposed to be copied or moved.
            if (!File.Exists(e.FullPath) && !Directory.Exists(e.FullPath)) return;

            // record for fetching subsequently.
            if (this.targetFileSystemRenames != null)
            {
                this.targetFileSystemRenames.Add(e);
                this.OnFileSystemRenamed(new FileSystemRenamedEventArgs(Locations.Target, e));
            }

            if (this.autoUpdateChanges && (e.ChangeType == WatcherChangeTypes.Renamed))
            {
                try
                {
                    if (File.Exists(e.FullPath))
                    {
                        var file = new FileInfo(e.OldFullPath.Replace(this.targetBasePath, this.sourceBasePath));
                        if (file.Exists)
                        {
                            var newFile = new FileInfo(e.FullPath.Replace(this.targetBasePath, this.sourceBasePath));
                            this.sourceFileSystemWatcher.EnableRaisingEvents = false;
                            try { file.MoveTo(newFile.FullName); }
                            finally { this.sourceFileSystemWatcher.EnableRaisingEvents = true; }
                        }
                    }
                    else
                    {
                        var directoryInfo = new DirectoryInfo(e.OldFullPath.Replace(this.targetBasePath, this.sourceBasePath));
                        if (directoryInfo.Exists)
                        {
                            var newDirectoryInfo = new DirectoryInfo(e.FullPath.Replace(this.targetBasePath, this.sourceBasePath));
                            this.sourceFileSystemWatcher.EnableRaisingEvents = false;
                            try { directoryInfo.MoveTo(newDirectoryInfo.FullName); }
                            finally { this.sourceFileSystemWatcher.EnableRaisingEvents = true; }
                        }
                    }
                }
                catch (System.Exception exception)
                {
                    this.OnErrorOcurred(new ErrorOccurredEventArgs(e.FullPath, new System.Exception("Exception raised from " + sender.ToString() + " on Event " + e.ChangeType.ToString() + "\n" + exception.Message)));
                }
            }
        }

        /// <summary>
        /// Raised once at the end of every Replicating run, from its finally block.
        /// </summary>
        public event ReplicationCompletedEventHandler ReplicationCompleted;
        /// <summary>
        /// Invokes each subscriber separately. The delegate is copied to a local first, so an
        /// unsubscribe on another thread cannot null it between the test and the call. A handler
        /// whose target implements ISynchronizeInvoke and needs it is called through Invoke, which
        /// blocks until the handler returns. An exception from any handler is swallowed, so later
        /// handlers still run.
        /// </summary>
        private void OnReplicationCompleted(ReplicationCompletedEventArgs e)
        {
            var currentDelegate = this.ReplicationCompleted;
            if (currentDelegate != null)
            {
                foreach (ReplicationCompletedEventHandler handler in currentDelegate.GetInvocationList())
                {
                    var synchronizer = handler.Target as ISynchronizeInvoke;
                    try
                    {
                        if ((synchronizer != null) && synchronizer.InvokeRequired)
                        {
                            synchronizer.Invoke(handler, new object[] { this, e });
                        }
                        else
                        {
                            handler(this, e);
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Raised many times per item from the counting thread, the replication thread and watcher
        /// threads, so handlers can run concurrently.
        /// </summary>
        public event ProgressChangedEventHandler ProgressChanged;
        /// <summary>
        /// Same per-subscriber dispatch as OnReplicationCompleted. Because Invoke is synchronous, a
        /// slow progress handler slows the copy it reports on.
        /// </summary>
        private void OnProgressChanged(ProgressChangedEventArgs e)
        {
            var currentDelegate = this.ProgressChanged;
            if (currentDelegate != null)
            {
                foreach (ProgressChangedEventHandler handler in currentDelegate.GetInvocationList())
                {
                    var synchronizer = handler.Target as ISynchronizeInvoke;
                    try
                    {
                        if ((synchronizer != null) && synchronizer.InvokeRequired)
                        {
                            synchronizer.Invoke(handler, new object[] { this, e });
                        }
                        else
                        {
                            handler(this, e);
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Raised for per-item failures during replication and for failures inside the watcher
        /// handlers; work continues after each report.
        /// </summary>
        public event ErrorOccurredEventHandler ErrorOccurred;
        /// <summary>
        /// Same dispatch; an exception thrown by an error handler is swallowed, so it never
        /// interrupts the operation that reported the error.
        /// </summary>
        private void OnErrorOcurred(ErrorOccurredEventArgs e)
        {
            var currentDelegate = this.ErrorOccurred;
            if (currentDelegate != null)
            {
                foreach (ErrorOccurredEventHandler handler in currentDelegate.GetInvocationList())
                {
                    var synchronizer = handler.Target as ISynchronizeInvoke;
                    try
                    {
                        if ((synchronizer != null) && synchronizer.InvokeRequired)
                        {
                            synchronizer.Invoke(handler, new object[] { this, e });
                        }
                        else
                        {
                            handler(this, e);
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Raised for creations, changes and deletions recorded by either watcher, after the event
        /// has been added to that side's list.
        /// </summary>
        public event FileSystemChangedEventHandler FileSystemChanged;
        /// <summary>
        /// Same dispatch, called from the watchers' threads.
        /// </summary>
        private void OnFileSystemChanged(FileSystemChangedEventArgs e)
        {
            var currentDelegate = this.FileSystemChanged;
            if (currentDelegate != null)
            {
                foreach (FileSystemChangedEventHandler handler in currentDelegate.GetInvocationList())
                {
                    var synchronizer = handler.Target as ISynchronizeInvoke;
                    try
                    {
                        if ((synchronizer != null) && synchronizer.InvokeRequired)
                        {
                            synchronizer.Invoke(handler, new object[] { this, e });
                        }
                        else
                        {
                            handler(this, e);
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Raised for renames recorded by either watcher; Location tells which tree the rename
        /// happened in.
        /// </summary>
        public event FileSystemRenamedEventHandler FileSystemRenamed;
        /// <summary>
        /// Same per-subscriber dispatch as the other raisers, with each handler's exceptions
        /// swallowed.
        /// </summary>
        private void OnFileSystemRenamed(FileSystemRenamedEventArgs e)
        {
            var currentDelegate = this.FileSystemRenamed;
            if (currentDelegate != null)
            {
                foreach (FileSystemRenamedEventHandler handler in currentDelegate.GetInvocationList())
                {
                    var synchronizer = handler.Target as ISynchronizeInvoke;
                    try
                    {
                        if ((synchronizer != null) && synchronizer.InvokeRequired)
                        {
                            synchronizer.Invoke(handler, new object[] { this, e });
                        }
                        else
                        {
                            handler(this, e);
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }
    }
}
