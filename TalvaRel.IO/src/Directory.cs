namespace TalvaRel.IO
{
    using System;
    using System.IO;
    using System.Security.AccessControl;

    public static class Directory
    {
        public static bool Exists(string path)
        {
            return System.IO.Directory.Exists(path);
        }

        public static DirectoryInfo CreateDirectory(string path)
        {
            return
                System.IO.Directory.CreateDirectory(
                    Runtime.StaticAnalysisObfuscator.AsUntainted(path,
                        Runtime.UntaintReason.PrimitiveParameter));
        }

        public static DirectoryInfo CreateDirectory(string path,
            DirectorySecurity directorySecurity)
        {
            return
                System.IO.Directory.CreateDirectory(
                    Runtime.StaticAnalysisObfuscator.AsUntainted(path,
                        Runtime.UntaintReason.PrimitiveParameter),
                    directorySecurity);
        }

        /// <summary>
        /// Gets the files.
        /// </summary>
        /// <param name="path">The path.</param>
        public static string[] GetFiles(string path)
        {
            return System.IO.Directory.GetFiles(path);
        }

        /// <summary>
        /// Gets the files.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="searchPattern">The search pattern.</param>
        public static string[] GetFiles(string path, string searchPattern)
        {
            return System.IO.Directory.GetFiles(path, searchPattern);
        }

        /// <summary>
        /// Gets the files.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="searchPattern">The search pattern.</param>
        /// <param name="searchOption">The search option.</param>
        public static string[] GetFiles(string path, string searchPattern, SearchOption searchOption)
        {
            return System.IO.Directory.GetFiles(path, searchPattern, searchOption);
        }

        /// <summary>
        /// Gets the valid name of the directory.
        /// </summary>
        /// <param name="directoryName">Name of the directory.</param>
        /// <exception cref="System.Exception">Valid directory name creation Error. " + ex.Message</exception>
        public static string GetValidDirectoryName(string directoryName)
        {
            try
            {
                // The file-name invalid set is used, so path separators are replaced too; on
                // Windows "a/b:c" becomes "a-b-c". A null name fails here and is rethrown wrapped.
                foreach (char item in Path.GetInvalidFileNameChars())
                {
                    directoryName = directoryName.Replace(item, '-');
                }

                return directoryName;
            }
            catch (Exception ex)
            {
                throw new Exception("Valid directory name creation Error. " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Copies the files recursive.
        /// </summary>
        /// <param name="sourceDirectory">The source directory.</param>
        /// <param name="targetDirectory">The target directory.</param>
        /// <param name="copyOnlyIfNever">if set to <c>true</c> [copy only if never].</param>
        /// <exception cref="System.Exception">Recursive file copy error. {0}</exception>
        public static void CopyFilesRecursive(DirectoryInfo sourceDirectory, DirectoryInfo targetDirectory,
            bool copyOnlyIfNever = false)
        {
            try
            {
                // Refresh makes the file and folder lists reflect the disk now rather than cached
                // state.
                sourceDirectory.Refresh();
                FileInfo targetFile = null;
                foreach (FileInfo inputFile in sourceDirectory.GetFiles())
                {
                    // The target keeps the source file's name inside the current target folder.
                    targetFile = new FileInfo(IO.Path.Combime(targetDirectory.FullName, inputFile.Name));

                    // With the flag false every file is copied; with it true a file is copied only
                    // if the target is missing or older, e.g. source written 10:05 and target
                    // 10:00 copies, while equal times skip.
                    if (!copyOnlyIfNever ||
                        !targetFile.Exists ||
                        (targetFile.Exists && inputFile.LastWriteTime > targetFile.LastWriteTime))
                    {
                        // CopyTo with overwrite fails on a read-only destination, so the attribute
                        // is cleared first; setting Normal also drops any other attributes.
                        if (targetFile.Exists && (targetFile.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        {
                            targetFile.Attributes = FileAttributes.Normal;
                        }

                        inputFile.CopyTo(targetFile.FullName, true);
                    }
                }

                foreach (DirectoryInfo innerDirectory in sourceDirectory.GetDirectories())
                {
                    // CreateSubdirectory returns the existing folder if it is already there, so
                    // repeated runs do not fail on it.
                    CopyFilesRecursive(innerDirectory, targetDirectory.CreateSubdirectory(innerDirectory.Name), copyOnlyIfNever);
                }
            }
            catch (Exception ex)
            {
                // Each recursion level wraps again, so a failure two folders deep carries the
                // prefix three times in its message.
                throw new Exception(string.Format("Recursive file copy error. {0}", ex.Message), ex);
            }
        }

        /// <summary>
        /// Deletes the recursive.
        /// </summary>
        /// <param name="path">The path.</param>
        public static void DeleteRecursive(string path)
        {
            var directoryPath = new DirectoryInfo(Runtime.StaticAnalysisObfuscator.AsUntainted(path, Runtime.UntaintReason.PrimitiveParameter));

            // A missing directory is treated as already deleted.
            if (!directoryPath.Exists)
            {
                return;
            }

            // This covers files at every depth, not only the top folder.
            foreach (var innerFileItem in directoryPath.GetFiles("*.*", SearchOption.AllDirectories))
            {
                // Replacing the attributes with Temporary removes ReadOnly, which would otherwise
                // make Delete fail.
                innerFileItem.Attributes = FileAttributes.Temporary;
                innerFileItem.Delete();
            }

            // Only folders remain at this point, and the recursive delete removes the whole tree.
            directoryPath.Delete(true);
        }
    }
}
