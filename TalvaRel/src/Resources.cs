/*
 * Reads resources embedded in an assembly's manifest, found by a suffix of their full name, and
 * returns them as text, a stream or an image, or copies them to disk. Overloads without an
 * assembly argument pass Assembly.GetCallingAssembly(), so they search the assembly whose code
 * called them. GetText, GetStream and GetImage resolve the short name through GetResourceFullname,
 * which throws when nothing matches. SaveToDirectory builds a file path and hands off to
 * SaveToFile, which reads through GetStream. The class keeps no state between calls.
 */
using System;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Collections.Generic;
namespace TalvaRel
{
    public static class Resources
    {
        #region Helpers
        /// <summary>
        /// Returns the first manifest name, in the order GetManifestResourceNames gives, that
        /// equals resourceName or ends with it; for example "logo.png" resolves to
        /// "App.Images.logo.png". Throws when no name matches, so callers never get an empty name
        /// back.
        /// </summary>
        static string GetResourceFullname(string resourceName, Assembly assembly)
        {
            string retStr = string.Empty;
            string[] resources = assembly.GetManifestResourceNames();
            for (int i = 0; i < resources.Length; i++)
            {
                if (resources[i].Length >= resourceName.Length)
                {
                    if (resources[i] == resourceName || resources[i].EndsWith(resourceName))
                    {
                        retStr = resources[i];
                        break;
                    }
                }
            }
            if (string.IsNullOrEmpty(retStr))
            {
                throw new Exception("Resource '" + resourceName + "' could not be found in " + assembly.GetName().Name);
            }
            return retStr;
        }
        #endregion
        #region GetResourcesByResourcePath Function
        public static string[] GetResourcesByResourcePath(string resourcePath)
        {
            return GetResourcesByResourcePath(resourcePath, Assembly.GetCallingAssembly());
        }

        /// <summary>
        /// Unlike the lookups by name, this matches any manifest name that contains resourcePath
        /// anywhere, so "Images" returns every resource whose full name includes that text, in
        /// manifest order. The result may be an empty array, but an assembly with no resources at
        /// all gives null, so callers must handle both.
        /// </summary>
        public static string[] GetResourcesByResourcePath(string resourcePath, Assembly assembly)
        {
            List<string> ret = null;            
            string[] resources = assembly.GetManifestResourceNames();
            if (resources.Length <= 0)
            {
                return null;
            }
            ret = new List<string>();
            for (int i = 0; i < resources.Length; i++)
            {
                if (resources[i].Length >= resourcePath.Length)
                {
                    if (resources[i] == resourcePath || resources[i].Contains(resourcePath))
                    {
                        ret.Add(resources[i]);
                    }
                }
            }
            return ret.ToArray();
        } 
        #endregion
        #region Exists Function
        public static bool Exists(string resourceName)
        {
            return Exists(resourceName, Assembly.GetCallingAssembly());
        }

        /// <summary>
        /// Uses the same equal-or-suffix rule as GetResourceFullname but answers false instead of
        /// throwing, so it can guard calls to GetText or GetStream.
        /// </summary>
        public static bool Exists(string resourceName, Assembly assembly)
        {
            string[] resources = assembly.GetManifestResourceNames();
            for (int i = 0; i < resources.Length; i++)
            {
                if (resources[i].Length >= resourceName.Length)
                {
                    if (resources[i] == resourceName || resources[i].EndsWith(resourceName))
                    {
                        return true;
                    }
                }
            }
            return false;
        } 
        #endregion
        #region GetText Function
        public static string GetText(string resourceName)
        {
            return GetText(resourceName, Assembly.GetCallingAssembly());
        }

        /// <summary>
        /// The outer using disposes the resource stream after ReadToEnd. Any failure while reading
        /// is reported with the same not-found message as a name that does not resolve.
        /// </summary>
        public static string GetText(string resourceName, Assembly assembly)
        {
            using (Stream fs = assembly.GetManifestResourceStream(GetResourceFullname(resourceName, assembly)))
            {
                try
                {
                    using (StreamReader sr = new StreamReader(fs))
                    {
                        return sr.ReadToEnd();
                    }
                }
                catch
                {
                    throw new Exception("Resource '" + resourceName + "' could not be found in " + assembly.GetName().Name);
                }
            }
        }
        #endregion
        #region GetStream Function
        public static Stream GetStream(string resourceName)
        {
            return GetStream(resourceName, Assembly.GetCallingAssembly());
        }

        /// <summary>
        /// The caller owns the returned stream and must dispose it. A name that does not resolve
        /// surfaces as the not-found exception from the catch.
        /// </summary>
        public static Stream GetStream(string resourceName, Assembly assembly)
        {
            Stream ret = null;
            try
            {
                ret = assembly.GetManifestResourceStream(GetResourceFullname(resourceName, assembly));
            }
            catch
            {
                throw new Exception("Resource '" + resourceName + "' could not be found in " + assembly.GetName().Name);
            }
            return ret;
        } 
        #endregion
        #region GetImage Function
        public static Image GetImage(string resourceName)
        {
            return GetImage(resourceName, Assembly.GetCallingAssembly());
        }

        /// <summary>
        /// Failures in Image.FromStream, such as data that is not an image, are rethrown with the
        /// not-found message.
        /// </summary>
        public static Image GetImage(string resourceName, Assembly assembly)
        {
            // The stream stays open: the image reads from it for as long as the image lives.
            Stream fs = assembly.GetManifestResourceStream(GetResourceFullname(resourceName, assembly));
            try
            {
                return Image.FromStream(fs);
            }
            catch
            {
                throw new Exception("Resource '" + resourceName + "' could not be found in " + assembly.GetName().Name);
            }
        } 
        #endregion
        #region SaveToFile Function
        /// <summary>
        /// Without overwrite, an existing target file makes the save fail instead of replacing it.
        /// </summary>
        public static FileInfo SaveToFile(string resourceName, FileInfo outPutFile)
        {
            return SaveToFile(resourceName, outPutFile, Assembly.GetCallingAssembly());
        }

        public static FileInfo SaveToFile(string resourceName, FileInfo outPutFile, bool overwrite)
        {
            return SaveToFile(resourceName, outPutFile, overwrite, Assembly.GetCallingAssembly());
        }

        public static FileInfo SaveToFile(string resourceName, FileInfo outPutFile, Assembly assembly)
        {
            return SaveToFile(resourceName, outPutFile, false, assembly);
        }

        public static FileInfo SaveToFile(string resourceName, FileInfo outPutFile, bool overwrite, Assembly assembly)
        {
            try
            {
                try
                {
                    // Re-creating the FileInfo refreshes its cached state, so Exists reflects the
                    // disk at this moment. Setting Normal attributes first lets Delete remove a
                    // read-only file. Errors here are swallowed, and the FileStream open below
                    // then decides whether the save goes ahead.
                    outPutFile = new FileInfo(outPutFile.FullName);
                    if (outPutFile.Exists & overwrite)
                    {
                        outPutFile.Attributes = FileAttributes.Normal;
                        outPutFile.Delete();
                    }
                }
                catch
                {
                }
                // With overwrite, FileMode.Create creates the file or truncates it to zero length;
                // otherwise FileMode.CreateNew fails if the file already exists.
                using (FileStream fs = new FileStream(outPutFile.FullName, overwrite ? FileMode.Create : FileMode.CreateNew))
                {
                    // Copies in 32 KB chunks, with count advancing by the full buffer size on each
                    // pass. For a 70,000-byte resource the loop runs three times (count 0, 32768,
                    // 65536), and the last read writes the remaining 4,464 bytes.
                    Stream str = GetStream(resourceName, assembly);
                    int size = 1024 * 32;
                    byte[] buffer = new byte[size];
                    int count = 0;
                    while (count < str.Length)
                    {
                        int sizeRead = 0;
                        sizeRead = str.Read(buffer, 0, size);
                        fs.Write(buffer, 0, sizeRead);
                        count = count + size;
                    }
                    fs.Flush();
                    fs.Close();
                }
            }
            catch (Exception e)
            {

                // Errors from the open, read or write steps are wrapped in one exception whose
                // message includes the inner message, with the original kept as InnerException.
                throw new Exception("Unable to save Resource '" + resourceName + "' to File. " + e.Message, e);
            }
            // A fresh FileInfo is returned so that Length and Exists describe the file as written.
            return new FileInfo(outPutFile.FullName);
        }

        public static FileInfo SaveToDirectory(string resourceName, DirectoryInfo outPutDirectory)
        {
            return SaveToDirectory(resourceName, outPutDirectory, Assembly.GetCallingAssembly());
        }

        public static FileInfo SaveToDirectory(string resourceName, DirectoryInfo outPutDirectory, bool overwrite)
        {
            return SaveToDirectory(resourceName, outPutDirectory, overwrite, Assembly.GetCallingAssembly());
        }

        public static FileInfo SaveToDirectory(string resourceName, DirectoryInfo outPutDirectory, Assembly assembly)
        {
            return SaveToDirectory(resourceName, outPutDirectory, false, assembly);
        }

        public static FileInfo SaveToDirectory(string resourceName, DirectoryInfo outPutDirectory, bool overwrite, Assembly assembly)
        {
            // The resource name exactly as given becomes the file name, joined to the directory
            // with a backslash; for directory "out" and "logo.png" the target is "out\logo.png".
            // The short name is used here, not the full manifest name it resolves to.
            return SaveToFile(resourceName, new FileInfo(outPutDirectory.FullName + "\\" + resourceName), overwrite, assembly);
        }
        #endregion
    }
}
