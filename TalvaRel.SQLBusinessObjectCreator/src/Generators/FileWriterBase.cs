/*
 * Base for writers of one generated file, named relative to Context.OutputDirectory;
 * CreateExportFile prepares that path for subclasses.
 */
using System;
using System.IO;

namespace TalvaRel.SQLBusinessObjectCreator.Generators
{
    public abstract class FileWriterBase : IDisposable
    {
        protected readonly string fileName;
        public FileWriterBase(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>
        /// For example, "Orders.cs" gives "Orders".
        /// </summary>
        public string Name { get { return Path.GetFileNameWithoutExtension(fileName); } }
        public string FileName { get { return fileName; } }

        protected FileInfo CreateExportFile()
        {
            var exportFile = new FileInfo(Path.Combine(Context.OutputDirectory.FullName, fileName));
            if (!exportFile.Directory.Exists) exportFile.Directory.Create();
            // Deleting an existing file leaves the returned FileInfo pointing at no file, so the
            // output starts fresh.
            if (exportFile.Exists) exportFile.Delete();
            return exportFile;
        }

        public virtual void Dispose()
        {

        }
    }
}
