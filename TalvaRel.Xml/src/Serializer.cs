/*
 * Turns objects into XML and back, either as an in-memory string or as a file on disk. It uses
 * XmlSerializer for the object's runtime type. The file overloads build a default path of
 * directory plus type name plus ".sdo". They ensure the folder exists and make an existing file
 * writable before writing. After the write they apply the requested FileAttributes. The string and
 * file serialize paths and the file deserialize path all run under one static lock. Failures are
 * rethrown with a descriptive prefix and the original exception kept as the inner exception.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System;
using System.Diagnostics;

namespace TalvaRel.Xml
{
    /// <summary>
    /// A non-generic base class that simplifies XML serialization and deserialization.
    /// </summary>
    [DebuggerStepThrough]
    public abstract class
    Serializer
    {
        /// <summary>
        /// Attributes applied by the instance Serialize(FileInfo) overload; it starts as Normal.
        /// </summary>
        internal FileAttributes SerializationFileAttributes
        {
            get
            {
                return serializationFileAttributes;
            }

            set
            {
                serializationFileAttributes = value;
            }
        }

        private FileAttributes serializationFileAttributes = FileAttributes.Normal;

        /// <summary>
        /// Decodes bytes as UTF-8 so the serialized stream can be returned as a string.
        /// </summary>
        private static string UTF8ByteArrayToString(byte[] bytes)
        {
            UTF8Encoding utf8Encoding = new UTF8Encoding();

            return utf8Encoding.GetString(bytes);
        }

        /// <summary>
        /// Encodes text as UTF-8 bytes so Deserialize can read it from a MemoryStream.
        /// </summary>
        private static byte[] StringToUTF8ByteArray(string text)
        {
            UTF8Encoding utf8Encoding = new UTF8Encoding();

            return utf8Encoding.GetBytes(text);
        }

        /// <summary>
        /// Serializes the object to an XML string using its runtime type, so a derived instance
        /// keeps its own members; the result is trimmed.
        /// </summary>
        public static string Serialize(object instance)
        {
            // Shares objLock with the file overloads, so only one serialization or file read runs
            // at a time across the process.
            lock (objLock)
            {
                try
                {
                    string encodedString = null;

                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        XmlSerializer serializer = new XmlSerializer(instance.GetType());
                        XmlTextWriter writer = new XmlTextWriter(memoryStream, Encoding.UTF8);
                        XmlSerializerNamespaces namespaces = new XmlSerializerNamespaces();

                        // The serializer declares only the prefixes in this collection rather than
                        // its default namespace set.
                        namespaces.Add("x", "xml");

                        serializer.Serialize(writer, instance, namespaces);

                        // BaseStream is the same memoryStream the writer was created on, so its
                        // bytes hold the whole document.
                        using (MemoryStream encodedStream = (MemoryStream)writer.BaseStream)
                        {
                            encodedString = UTF8ByteArrayToString(encodedStream.ToArray());

                            encodedStream.Close();
                        }

                        memoryStream.Close();

                        writer = null;
                        namespaces = null;
                    }

                    return encodedString.Trim();
                }
                catch (Exception exception)
                {
                    // Any failure, including a null instance, surfaces as a plain Exception with
                    // the cause as InnerException.
                    throw new Exception("Object Serialization failed. " + exception.Message, exception);
                }
            }
        }

        public static FileInfo Serialize(object instance, DirectoryInfo directory)
        {
            return Serialize(instance,
                directory,
                FileAttributes.Normal);
        }

        /// <summary>
        /// Builds the path as directory + "\" + type name + ".sdo"; for a Settings instance and
        /// C:\data this is C:\data\Settings.sdo.
        /// </summary>
        public static FileInfo Serialize(object instance, DirectoryInfo directory, FileAttributes attributes)
        {
            return Serialize(instance,
                new FileInfo(directory.FullName + "\\" + instance.GetType().Name + ".sdo"),
                attributes);
        }

        public static FileInfo Serialize(object instance, FileInfo file)
        {
            return Serialize(instance,
                file,
                FileAttributes.Normal);
        }

        /// <summary>
        /// Writes the XML to the file, overwriting any existing content, then applies the requested
        /// attributes and returns a fresh FileInfo.
        /// </summary>
        public static FileInfo Serialize(object instance, FileInfo file, FileAttributes attributes)
        {
            lock (objLock)
            {
                try
                {
                    // A missing folder is created; only when the folder already exists is an
                    // existing file's attribute set checked.
                    if (!file.Directory.Exists)
                    {
                        file.Directory.Create();
                    }
                    else if (file.Exists && ((file.Attributes & FileAttributes.Normal) != FileAttributes.Normal))
                    {
                        file.Attributes = FileAttributes.Normal;
                    }

                    XmlSerializer serializer = new XmlSerializer(instance.GetType());

                    using (FileStream fileStream = file.Open(FileMode.Create, FileAccess.Write))
                    {
                        try
                        {
                            serializer.Serialize(fileStream, instance);
                            fileStream.Flush();
                            fileStream.Close();
                        }
                        catch (Exception exception)
                        {
                            fileStream.Close();
                            throw exception;
                        }
                    }

                    // Recreated so the attributes read below reflect the file just written, not
                    // values cached earlier.
                    file = new FileInfo(file.FullName);

                    // Attributes are replaced wholesale when any requested flag is missing; asking
                    // for ReadOnly on a file marked Archive leaves it ReadOnly only.
                    if ((file.Attributes & attributes) != attributes)
                    {
                        file.Attributes = attributes;
                    }

                    return new FileInfo(file.FullName);
                }
                catch (Exception exception)
                {
                    throw new Exception("Serialization failed. " + exception.Message, exception);
                }
            }
        }

        /// <summary>
        /// Parses a trimmed XML string into a new instance of the given type; unlike the other
        /// overloads, this one does not take objLock.
        /// </summary>
        public static object Deserialize(Type type, string text)
        {
            try
            {
                object instance = null;

                XmlSerializer serializer = new XmlSerializer(type);

                using (MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(text.Trim())))
                {
                    XmlTextWriter writer = new XmlTextWriter(memoryStream, Encoding.UTF8);

                    try
                    {
                        instance = serializer.Deserialize(memoryStream);
                        memoryStream.Flush();
                        memoryStream.Close();
                    }
                    catch (Exception exception)
                    {
                        memoryStream.Close();
                        throw exception;
                    }
                }

                return instance;
            }
            catch (Exception exception)
            {
                throw new Exception("Object Deserialization failed. " + exception.Message, exception);
            }
        }

        /// <summary>
        /// Reads the same type-name + ".sdo" path that the directory Serialize overload writes, so
        /// the two pair up only when the type matches.
        /// </summary>
        public static object Deserialize(Type type, DirectoryInfo directory)
        {
            return Deserialize(type,
                new FileInfo(directory.FullName + "\\" + type.Name + ".sdo"));
        }

        public static object Deserialize(Type type, FileInfo file)
        {
            lock (objLock)
            {
                FileStream fileStream = null;
                object instance = new object();

                try
                {
                    // A fresh FileInfo avoids acting on stale cached state from the caller's
                    // object.
                    file = new FileInfo(file.FullName);

                    XmlSerializer serializer = new XmlSerializer(type);

                    // FileShare.Read lets other readers open the file at the same time but blocks
                    // writers until the stream closes.
                    fileStream = file.Open(FileMode.Open, FileAccess.Read, FileShare.Read);

                    instance = serializer.Deserialize(fileStream);
                }
                catch (FileNotFoundException exception)
                {
                    throw new FileNotFoundException("Deserialization failed. " + exception.Message, exception);
                }
                catch (DirectoryNotFoundException exception)
                {
                    throw new DirectoryNotFoundException("Deserialization failed. " + exception.Message, exception);
                }
                catch (UnauthorizedAccessException exception)
                {
                    throw new UnauthorizedAccessException("Deserialization failed. " + exception.Message, exception);
                }
                catch (Exception exception)
                {
                    throw new Exception("Deserialization failed. " + exception.Message, exception);
                }
                finally
                {
                    // Closes the stream on both success and failure; it stays null if Open threw.
                    if (fileStream != null)
                    {
                        fileStream.Close();
                    }
                }

                return instance;
            }
        }

        public string Serialize()
        {
            return Serialize(this);
        }

        /// <summary>
        /// Goes through the static directory overload, which always applies Normal rather than
        /// SerializationFileAttributes.
        /// </summary>
        public FileInfo Serialize(DirectoryInfo directory)
        {
            return Serialize(this,
                directory);
        }

        public FileInfo Serialize(DirectoryInfo directory, FileAttributes attributes)
        {
            return Serialize(this,
                directory,
                attributes);
        }

        /// <summary>
        /// The only instance overload here that honours SerializationFileAttributes.
        /// </summary>
        public FileInfo Serialize(FileInfo file)
        {
            return Serialize(this,
                file,
                serializationFileAttributes);
        }

        public FileInfo Serialize(FileInfo file, FileAttributes attributes)
        {
            return Serialize(this,
                file,
                attributes);
        }

        /// <summary>
        /// Returns a new deserialized object of this instance's runtime type; this instance itself
        /// is not changed.
        /// </summary>
        public object Deserialize(string text)
        {
            return Deserialize(this.GetType(),
                text);
        }

        public object Deserialize(DirectoryInfo directory)
        {
            return Deserialize(this.GetType(),
                directory);
        }

        public object Deserialize(FileInfo file)
        {
            return Deserialize(this.GetType(),
                file);
        }

        /// <summary>
        /// Single static lock shared by every Serializer and every derived type.
        /// </summary>
        private static object objLock = new object();
    }
}
