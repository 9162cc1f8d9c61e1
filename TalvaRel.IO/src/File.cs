/*
 * Static helpers wrap System.IO file calls and add file name cleanup. OpenRead passes the path
 * through AsUntainted, while Exists and GetAttributes forward it unchanged.
 */
namespace TalvaRel.IO
{
    using System;
    using System.IO;

    public static class File
    {
        public static FileStream OpenRead(string path)
        {
            return System.IO.File.OpenRead(Runtime.StaticAnalysisObfuscator.AsUntainted(path));
        }

        public static bool Exists(string path)
        {
            return System.IO.File.Exists(path);
        }

        public static FileAttributes GetAttributes(string path)
        {
            return System.IO.File.GetAttributes(path);
        }

        /// <summary>
        /// Gets the valid name of the file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <exception cref="System.Exception">Valid file name creation Error. " + ex.Message</exception>
        public static string GetValidFileName(string fileName)
        {
            try
            {
                // Each invalid character becomes '-', so on Windows "report?.txt" becomes
                // "report-.txt". A null name fails here and is rethrown wrapped.
                foreach (char item in Path.GetInvalidFileNameChars())
                {
                    fileName = fileName.Replace(item, '-');
                }

                return fileName;
            }
            catch (Exception ex)
            {
                throw new Exception("Valid file name creation Error. " + ex.Message, ex);
            }
        }
    }
}
