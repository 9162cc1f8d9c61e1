/*
 * Holds metadata about an application file that is read from an XML file beside it. The file-based
 * constructor finds that XML file and deserializes it through the inherited
 * Serializer<MsaInfo>.Deserialize. It then copies the loaded values onto the new instance, except
 * the file name, which it takes from the given file. The component-model attributes group and
 * label the properties for designer tools such as a property grid. They mark every property
 * read-only except the release notes.
 */
#region Namespaces

using TalvaRel.Xml;
using System;
using System.ComponentModel;
using System.IO;

#endregion

namespace TalvaRel.Msa
{
    /// <summary>
    /// Defines Msa App Information
    /// </summary>
    [Serializable]
    public class MsaInfo : Serializer<MsaInfo>
    {
        #region Private Members

        /// <summary>
        /// Every string field stays null until the file constructor or a setter assigns it.
        /// </summary>
        private string fileName = null;
        private string fileHash = null;
        private string assemblyGuid = null;
        private string productName = null;
        private string productDescription = null;
        private string productVersion = null;
        private string productReleaseNotes = null;
        private string frameworkVersion = null;
        /// <summary>
        /// A new DateTime() is DateTime.MinValue, so an unloaded instance reports that as its
        /// modified date.
        /// </summary>
        private DateTime modifiedDate = new DateTime();

        #endregion

        #region Constructor

        /// <summary>
        /// Leaves every field at its default, so a caller must fill the properties itself.
        /// </summary>
        public MsaInfo()
        {

        }

        /// <summary>
        /// Accepts either the XML file itself or the application file it describes.
        /// </summary>
        public MsaInfo(FileInfo asmFile)
        {

            FileInfo asmInfoFile = null;
            // The extension test ignores case, so "Info.XML" is used as given, while "App.msa" is
            // mapped to "App.msa.xml".
            if (asmFile.Extension.Equals(".xml", StringComparison.OrdinalIgnoreCase))
            {
                asmInfoFile = new FileInfo(asmFile.FullName);
            }
            else
            {
                asmInfoFile = new FileInfo(asmFile.FullName + ".xml");
            }

            if (!asmInfoFile.Exists)
            {
                // The exception reports the path passed in, not the XML path that was actually
                // checked.
                throw new FileNotFoundException("Msa info not found.", asmFile.FullName);
            }

            MsaInfo info = Serializer<MsaInfo>.Deserialize(asmInfoFile);
            // The name comes from the argument rather than the XML data, so passing "App.msa.xml"
            // directly yields a FileName that ends in ".xml".
            fileName = asmFile.Name;
            // This copies through the FileHash property, while the lines below copy private fields
            // directly; both read the same stored value.
            fileHash = info.FileHash;
            assemblyGuid = info.assemblyGuid;
            productName = info.productName;
            productDescription = info.productDescription;
            productVersion = info.productVersion;
            productReleaseNotes = info.productReleaseNotes;
            frameworkVersion = info.frameworkVersion;
            modifiedDate = info.modifiedDate;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// In a designer, the Category value groups this property under "Assembler" and the
        /// DisplayName value becomes its label.
        /// </summary>
        [CategoryAttribute("Assembler"),
        DisplayName("File Name"),
        DescriptionAttribute("The file name"),
        ReadOnly(true)]
        public string FileName
        {
            get { return this.fileName; }
            set { this.fileName = value; }
        }


        [CategoryAttribute("Assembler"),
        DisplayName("File Hash"),
        DescriptionAttribute("The package file hash"),
        ReadOnly(true)]
        public string FileHash
        {
            get { return this.fileHash; }
            set { this.fileHash = value; }
        }


        /// <summary>
        /// The label reads "Upgrade Code", although the backing field is the assembly GUID string.
        /// </summary>
        [CategoryAttribute("Assembler"),
        DisplayName("Upgrade Code"),
        DescriptionAttribute("The application guid to identify it uniquely."),
        ReadOnly(true)]
        public string AssemblyGuid
        {
            get { return this.assemblyGuid; }
            set { this.assemblyGuid = value; }
        }


        [CategoryAttribute("Assembler"),
        DisplayName("Modified Date"),
        DescriptionAttribute("The last modifed date of the application file"),
        ReadOnly(true)]
        public DateTime ModifiedDate
        {
            get { return this.modifiedDate; }
            set { this.modifiedDate = value; }
        }


        [CategoryAttribute("Product"),
        DisplayName("Name"),
        DescriptionAttribute("The name of the Product"),
        ReadOnly(true)]
        public string ProductName
        {
            get { return this.productName; }
            set { this.productName = value; }
        }

        [CategoryAttribute("Product"),
        DisplayName("Description"),
        DescriptionAttribute("The product description"),
        ReadOnly(true)]
        public string ProductDescription
        {
            get { return this.productDescription; }
            set { this.productDescription = value; }
        }

        [CategoryAttribute("Product"),
        DisplayName("Version"),
        DescriptionAttribute("The product version"),
        ReadOnly(true)]
        public string ProductVersion
        {
            get { return this.productVersion; }
            set { this.productVersion = value; }
        }

        /// <summary>
        /// This is the only property marked ReadOnly(false), so the release notes are the only
        /// value a property grid lets the user edit.
        /// </summary>
        [CategoryAttribute("Product"),
        DisplayName("Release Notes"),
        DescriptionAttribute("The product release notes"),
        ReadOnly(false)]
        public string ProductReleaseNotes
        {
            get { return this.productReleaseNotes; }
            set { this.productReleaseNotes = value; }
        }

        [CategoryAttribute(".Net Framework"),
        DisplayName(".Net Version"),
        DescriptionAttribute("The .Net Framework Version that the Setup requires."),
        ReadOnly(true)]
        public string FrameworkVersion
        {
            get { return this.frameworkVersion; }
            set { this.frameworkVersion = value; }
        }

        #endregion

    }
}
