using System;
using System.IO;

namespace TalvaRel.IO
{
    /// <summary>
    /// Public Module Path
    /// </summary>
    public static class Path
    {
        /// <summary>
        /// Gets the shortened path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="maxLength">The max length.</param>
        public static string GetShortenedPath(string path, int maxLength)
        {

            if (path.Length <= maxLength)
                return path;

            // Wrappers here defer to System.IO.Path.GetPathRoot, so "C:\dir\f" gives the
            // three-character root "C:\".
            string pathRoot = Path.GetPathRoot(path);
            
            // Roots longer than three characters, such as UNC shares, come back without a trailing
            // separator. Appending one keeps it out of the first split part.
            if (pathRoot.Length > 3)
                pathRoot += System.IO.Path.DirectorySeparatorChar.ToString();

            // Both separator kinds are split on, and empty entries are kept.
            string[] pathParts = path.Substring(pathRoot.Length).Split(new[] { System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar });
            int pathPartMaxIndex = pathParts.GetLength(0) - 1;

            // special case #1, there is no subpart

            if (pathParts.GetLength(0) == 1)
            {
                // A single part of five characters or fewer is returned unchanged, even when it
                // exceeds maxLength.
                if (pathParts[0].Length <= 5)
                    return path;
                else if (pathRoot.Length + 6 >= maxLength)
                    return pathRoot + pathParts[0].Substring(0, 3) + "...";
                else
                    return path.Substring(0, maxLength - 3) + "...";
            }

            // special case #2, compacting the first and last part would be sufficient

            else if (pathRoot.Length + pathParts[pathPartMaxIndex].Length + 4 > maxLength)
            {

                // The ellipsis stands in for every folder, and it always uses a backslash.
                pathRoot += @"...\";

                int filenameLength = pathParts[pathPartMaxIndex].Length;

                // Names under six characters are kept whole, whatever maxLength is.
                if (filenameLength < 6)
                    return pathRoot + pathParts[pathPartMaxIndex];

                // At least three characters of the name survive. With maxLength 20 and root
                // "C:\...\" (7 characters), 20 - 7 - 3 = 10 are kept, giving exactly 20.
                if (pathRoot.Length + 6 >= maxLength)
                    filenameLength = 3;
                else
                    filenameLength = maxLength - pathRoot.Length - 3;

                return pathRoot + pathParts[pathPartMaxIndex].Substring(0, filenameLength) + "...";
            }

            // special case #3, there is two subparts in path

            else if(pathParts.GetLength(0) == 2)
            {
                // The only folder is dropped, and the file name stays whole.
                return pathRoot + "...\\" + pathParts[1];
            }

            // common case, parsing the whole path

            else
            {

                // Only folders are scanned; the file name at pathPartMaxIndex is skipped. On a
                // tie, the first longest folder wins.
                int biggestSize = 0;
                int biggestIndex = 0;

                // search the longest part of the path

                for (int i = 0; i < pathPartMaxIndex; i++)
                {
                    if (pathParts[i].Length > biggestSize)
                    {
                        biggestIndex = i;
                        biggestSize = pathParts[i].Length;
                    }
                }

                // evaluate the real length of the path (shortened, the three dots counted)
                int actualPathLength = path.Length - biggestSize + 3;

                // Parts from beforeIndex up to, but not including, afterIndex are replaced by the
                // ellipsis.
                int beforeIndex = biggestIndex;
                int afterIndex = biggestIndex + 1;

                // The range widens alternately left then right, re-checking between sides so no
                // more parts go than needed.
                while (actualPathLength > maxLength)
                {

                    if (beforeIndex > 0)
                        actualPathLength -= pathParts[--beforeIndex].Length + 1;

                    if (actualPathLength <= maxLength)
                        break;

                    if (afterIndex < pathPartMaxIndex)
                        actualPathLength -= pathParts[afterIndex++].Length + 1;
                    
                    // Once only the root and file name are left, the loop stops even if the result
                    // is still too long.
                    if (beforeIndex == 0 && afterIndex == pathPartMaxIndex)
                        break;
                }

                for (int i = 0; i < beforeIndex; i++)
                    pathRoot += pathParts[i] + '\\';

                pathRoot += @"...\";

                for (int i = afterIndex; i < pathPartMaxIndex; i++)
                    pathRoot += pathParts[i] + '\\';

                return pathRoot + pathParts[pathPartMaxIndex];
            }
        }
        /// <summary>
        /// Gets the name of the file.
        /// </summary>
        /// <param name="path">The path.</param>
        public static string GetFileName(string path) { return System.IO.Path.GetFileName(path); }
        /// <summary>
        /// Gets the name of the directory.
        /// </summary>
        /// <param name="path">The path.</param>
        public static string GetDirectoryName(string path) { return System.IO.Path.GetDirectoryName(path); }
        /// <summary>
        /// Gets the full path.
        /// </summary>
        /// <param name="path">The path.</param>
        public static string GetFullPath(string path) { return System.IO.Path.GetFullPath(path); }
        /// <summary>
        /// Gets the name of the file without extension.
        /// </summary>
        /// <param name="path">The path.</param>
        public static String GetFileNameWithoutExtension(string path) { return System.IO.Path.GetFileNameWithoutExtension(path); }
        /// <summary>
        /// Gets the extension.
        /// </summary>
        /// <param name="path">The path.</param>
        public static String GetExtension(string path) { return System.IO.Path.GetExtension(path); }
        /// <summary>
        /// Gets the invalid file name chars.
        /// </summary>
        public static Char[] GetInvalidFileNameChars() { return System.IO.Path.GetInvalidFileNameChars(); }
        /// <summary>
        /// Gets the path root.
        /// </summary>
        /// <param name="path">The path.</param>
        public static string GetPathRoot(string path) { return System.IO.Path.GetPathRoot(path); }
        /// <summary>
        /// Changes the extension.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="extension">The extension.</param>
        public static String ChangeExtension(string path, String extension) { return System.IO.Path.ChangeExtension(path, extension); }
        /// <summary>
        /// Combimes the specified path1.
        /// </summary>
        /// <param name="path1">The path1.</param>
        /// <param name="path2">The path2.</param>
        public static string Combime(string path1, string path2) { return System.IO.Path.Combine(path1, path2); }
    }
}
