using System;
using System.ComponentModel;
using System.IO;
using TalvaRel.Xml;

namespace TalvaRel.Msi
{
	/// <summary>Contains the definition for the MsiInfo class.</summary>
	[Serializable]
	public class MsiInfo : Serializer<MsiInfo>
	{
		private string fileName;
		private string fileHash;
		private string author;
		private string manufacturer;
		private string manufacturerUrl;
		private string upgradeCode;
		private string productName;
		private string productDescription;
		private string productVersion;
		private string productCode;
		private string productReleaseNotes;
		private string frameworkVersion;
		private DateTime modifiedDate;

		/// <summary>Initializes a new instance of the <see cref="MsiInfo" /> class.</summary>
		public MsiInfo()
		{
		}
		
		/// <summary>Initializes a new instance of the <see cref="MsiInfo" /> class.</summary>
		/// <param name="msiFile">The MSI file.</param>
		public MsiInfo(FileInfo msiFile)
		{
			FileInfo sourceFile = null;

			// Either the metadata file itself or the package can be passed. The extension check
			// ignores case, so "Notes.XML" is read directly.
			if (msiFile.Extension.Equals(".xml", StringComparison.OrdinalIgnoreCase))
			{
				sourceFile = new FileInfo(msiFile.FullName);
			}
			else
			{
				// The metadata sits beside the package under the package's full name plus ".xml".
				// For example, "C:\Rel\Setup.msi" is read from "C:\Rel\Setup.msi.xml".
				sourceFile = new FileInfo((msiFile.FullName + ".xml"));
			}

			// Fail before deserializing so that a missing metadata file is reported as
			// FileNotFoundException naming the file that was passed in.
			if (!sourceFile.Exists)
			{
				throw new FileNotFoundException("Msi info not found.", msiFile.FullName);
			}

			var payload = (Serializer<MsiInfo>.Deserialize(sourceFile) as MsiInfo);

			// The file name always comes from the file passed in, never from the stored metadata.
			// Passing "Setup.msi.xml" therefore gives FileName "Setup.msi.xml", not "Setup.msi".
			this.fileName = msiFile.Name;
			// Every other value is copied from the deserialized metadata. A field added to this
			// class must also be copied here, or this constructor leaves it at its default (null,
			// or DateTime.MinValue for the date).
			this.fileHash = payload.FileHash;
			this.author = payload.author;
			this.manufacturer = payload.manufacturer;
			this.manufacturerUrl = payload.manufacturerUrl;
			this.upgradeCode = payload.upgradeCode;
			this.productName = payload.productName;
			this.productDescription = payload.productDescription;
			this.productVersion = payload.productVersion;
			this.productCode = payload.productCode;
			this.productReleaseNotes = payload.productReleaseNotes;
			this.frameworkVersion = payload.frameworkVersion;
			this.modifiedDate = payload.modifiedDate;
		}

		/// <summary>Gets or sets the Author Name.</summary>
		/// <value>The author name.</value>
		[Category("Manufacturer")]
		[DisplayName("Author")]
		[Description("The Author's name")]
		[ReadOnly(true)]
		public string Author
		{
			get
			{
				return author;
			}
			set
			{
				this.author = value;
			}
		}

		/// <summary>Gets or sets the Manufacturer Name.</summary>
		/// <value>The manufacturer.</value>
		[Category("Manufacturer")]
		[DisplayName("Company")]
		[Description("The Manufacture's name")]
		[ReadOnly(true)]
		public string Manufacturer
		{
			get
			{
				return manufacturer;
			}
			set
			{
				this.manufacturer = value;
			}
		}

		/// <summary>Gets or sets the Manufacturer's Website.</summary>
		/// <value>The manufacturer URL.</value>
		[Category("Manufacturer")]
		[DisplayName("Website")]
		[Description("The Manufacture's Website")]
		[ReadOnly(true)]
		public string ManufacturerUrl
		{
			get
			{
				return manufacturerUrl;
			}
			set
			{
				this.manufacturerUrl = value;
			}
		}

		/// <summary>Gets or sets the Installer's File Name.</summary>
		/// <value>The name of the file.</value>
		[Category("Installer")]
		[DisplayName("File Name")]
		[Description("The installer file name")]
		[ReadOnly(true)]
		public string FileName
		{
			get
			{
				return fileName;
			}
			set
			{
				this.fileName = value;
			}
		}

		/// <summary>Gets or sets the Installer's Hash.</summary>
		/// <value>The file hash.</value>
		[Category("Installer")]
		[DisplayName("File Hash")]
		[Description("The installer file hash")]
		[ReadOnly(true)]
		public string FileHash {
			get
			{
				return fileHash;
			}
			set
			{
				this.fileHash = value;
			}
		}

		/// <summary>Gets or sets the installer's upgrade code.</summary>
		/// <value>The upgrade code.</value>
		[Category("Installer")]
		[DisplayName("Upgrade Code")]
		[Description("The installer upgrade code to identify the previous installations.")]
		[ReadOnly(true)]
		public string UpgradeCode
		{
			get
			{
				return upgradeCode;
			}
			set
			{
				this.upgradeCode = value;
			}
		}

		/// <summary>Gets or sets the Modified Date.</summary>
		/// <value>The modified date.</value>
		[Category("Installer")]
		[DisplayName("Modified Date")]
		[Description("The last modifed date of the installer file")]
		[ReadOnly(true)]
		public DateTime ModifiedDate
		{
			get
			{
				return modifiedDate;
			}
			set
			{
				this.modifiedDate = value;
			}
		}

		/// <summary>Gets or sets the Product Name.</summary>
		/// <value>The name of the product.</value>
		[Category("Product")]
		[DisplayName("Name")]
		[Description("The name of the Product")]
		[ReadOnly(true)]
		public string ProductName {
			get
			{
				return productName;
			}
			set
			{
				this.productName = value;
			}
		}

		/// <summary>Gets or sets the Product Description.</summary>
		/// <value>The product description.</value>
		[Category("Product")]
		[DisplayName("Description")]
		[Description("The product description")]
		[ReadOnly(true)]
		public string ProductDescription
		{
			get
			{
				return productDescription;
			}
			set
			{
				this.productDescription = value;
			}
		}

		/// <summary>Gets or sets the Product Version.</summary>
		/// <value>The product version.</value>
		[Category("Product")]
		[DisplayName("Version")]
		[Description("The product version")]
		[ReadOnly(true)]
		public string ProductVersion
		{
			get
			{
				return productVersion;
			}
			set
			{
				this.productVersion = value;
			}
		}

		/// <summary>Gets or sets the Product Code.</summary>
		/// <value>The product code.</value>
		[Category("Product")]
		[DisplayName("Code")]
		[Description("The product code, unique to every new version")]
		[ReadOnly(true)]
		public string ProductCode
		{
			get
			{
				return productCode;
			}
			set
			{
				this.productCode = value;
			}
		}

		/// <summary>Gets or sets the Product Release Notes.</summary>
		/// <value>The product release notes.</value>
		[Category("Product")]
		[DisplayName("Release Notes")]
		[Description("The product release notes")]
		[ReadOnly(false)]
		public string ProductReleaseNotes
		{
			get
			{
				return productReleaseNotes;
			}
			set
			{
				this.productReleaseNotes = value;
			}
		}

		/// <summary>Gets or sets the .Net framework version.</summary>
		/// <value>The framework version.</value>
		[Category(".Net Framework")]
		[DisplayName(".Net Version")]
		[Description("The .Net Framework Version that the Setup requires.")]
		[ReadOnly(true)]
		public string FrameworkVersion {
			get
			{
				return frameworkVersion;
			}
			set
			{
				this.frameworkVersion = value;
			}
		}
	}
}
