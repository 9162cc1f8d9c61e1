/*
 * Typed front end over the non-generic Serializer: every call delegates to it, and Deserialize
 * results are cast to entity. The static overloads take an entity instance, and the Deserialize
 * overloads use typeof(entity) for the type and the default file name. The instance overloads pass
 * this, so the object's runtime type decides the XML shape and the default file name. Both
 * directory and file instance overloads without explicit attributes apply
 * SerializationFileAttributes.
 */
using System.Diagnostics;
using System.IO;

namespace TalvaRel.Xml
{
    [DebuggerStepThrough]
    public abstract class
    Serializer<entity>
    {
        /// <summary>
        /// Attributes used by the instance Serialize overloads that take no explicit attributes;
        /// defaults to Normal.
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

        public static string Serialize(entity instance)
        {
            return Serializer.Serialize(instance);
        }

        public static FileInfo Serialize(entity instance, DirectoryInfo directory)
        {
            return Serializer.Serialize(instance,
                directory);
        }

        public static FileInfo Serialize(entity instance, DirectoryInfo directory, FileAttributes attributes)
        {
            return Serializer.Serialize(instance,
                directory,
                attributes);
        }

        public static FileInfo Serialize(entity instance, FileInfo file)
        {
            return Serializer.Serialize(instance,
                file);
        }

        public static FileInfo Serialize(entity instance, FileInfo file, FileAttributes attributes)
        {
            return Serializer.Serialize(instance,
                file,
                attributes);
        }

        /// <summary>
        /// The default file name comes from entity's own name, so a subclass instance saved under
        /// its runtime type name is not found by the directory overload.
        /// </summary>
        public static entity Deserialize(string text)
        {
            // The cast throws InvalidCastException if the deserialized object cannot be converted
            // to entity.
            return (entity)Serializer.Deserialize(typeof(entity),
                text);
        }

        public static entity Deserialize(DirectoryInfo directory)
        {
            return (entity)Serializer.Deserialize(typeof(entity),
                directory);
        }

        public static entity Deserialize(FileInfo file)
        {
            return (entity)Serializer.Deserialize(typeof(entity),
                file);
        }

        public virtual string Serialize()
        {
            return Serializer.Serialize(this);
        }

        /// <summary>
        /// Unlike the non-generic directory overload, this applies SerializationFileAttributes
        /// instead of Normal.
        /// </summary>
        public virtual FileInfo Serialize(DirectoryInfo directory)
        {
            return Serializer.Serialize(this,
                directory,
                serializationFileAttributes);
        }

        public virtual FileInfo Serialize(DirectoryInfo directory, FileAttributes attributes)
        {
            return Serializer.Serialize(this,
                directory,
                attributes);
        }

        public virtual FileInfo Serialize(FileInfo file)
        {
            return Serializer.Serialize(this,
                file,
                serializationFileAttributes);
        }

        public virtual FileInfo Serialize(FileInfo file, FileAttributes attributes)
        {
            return Serializer.Serialize(this,
                file,
                attributes);
        }
    }
}
