using TalvaRel.Generic;
using TalvaRel.Runtime;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Linq.Expressions;

namespace TalvaRel.Data.Provider
{
	/// <summary>
    /// Microsoft Jet OLE DB provider interface containing
    /// methods to for OLE DB connectivity to delimited text files. 
	/// </summary>
    public class CsvDatabase : iDatabase
	{
		#region Data Members

			// public(read only) - member variables
			//
            public static readonly string[] FileExtensions = new string[] { ".txt", ".csv", ".tab", ".asc", ".rpt" };

			// private - member variables
			//
            private List<string> csvExtensions = new List<string>(FileExtensions);
            private FileInfo fileInfo;
            private DirectoryInfo directoryInfo;
			private OleDbConnection ocn;
            private FileInfo schemaFile;

            private bool headerDataRow          = false;
            private bool treatMixedDataAsText   = true;
            private FileFormats fileFormat      = FileFormats.Delimited;
            private string delimiter            = ",";
            private int maxScanRows             = 0;
            private string decimalSymbol        = ".";
            private string currencyThousandSymbol = ",";
            private bool numberLeadingZeros     = false;
            

            private CharacterSets characterSet  = CharacterSets.ANSI;
            private string characterSetCustom  = null;

            // used to specify custom schemaColumns by file
            private FileHeaders fileHeaders           = null;

            // Provide support for multiple methodologies
            private  TableRetrievalMethods tableRetrievalMethod                 = TableRetrievalMethods.OleDbSchemaTable;
            private  TableColumnsRetrievalMethods tableColumnsRetrievalMethod   = TableColumnsRetrievalMethods.OleDbSchemaTable;
         

            //  Used in OleDbSchemaTableHeaderOnly  - does not retain any data type information
            private DirectoryInfo tempDirectoryInfo = null;
            private CsvDatabase tempCsvDatabase     = null;

            #endregion Data Members

        #region Csv File/Header Utilities

            /// <summary>
            /// Gets the FORMAT values defined in schema.ini
            /// </summary>
            public enum FileFormats
            {
              Delimited         = 0,
              FixedLength       = 1,
              CSVDelimited      = 2,
              TabDelimited      = 3
            }

            /// <summary>
            /// Character sets allowed by Microsoft text driver usage of the schema.ini
            /// </summary>
            public enum CharacterSets
            {
                ANSI            = 0,
                OEM            = 1,
                Unicode        = 2,
                UTF7        = 65000,
                UTF8        = 65001,
                CUSTOM        = int.MaxValue
            };

            /// <summary>
            /// Used internally when ordinal values used for the Microsoft Jet OleDbSchemaGuid 
            /// methodology. The OleDbSchemaGuid methodology by nature will only retrieve column
            /// information for a given data source(file) via looking at the ORDINAL_POSITION value
            /// provided by the OleDb schema methodology. To get the complete and accurate list of
            /// all headers within a given file source. We use a custom FileTextFieldParser which
            /// reads the header row of a csv file and returns a array of all defined header names.
            /// 
            /// For more insight refer to http://support.microsoft.com/kb/291292
            ///     Fix: A positional value is returned for defined column name after header row 
            /// </summary>
            public enum TableRetrievalMethods
            {
                /// <summary>
                /// Method of retrieving table rows via OleDbSchemaGuid 
                /// </summary>
                OleDbSchemaTable        = 0,

                /// <summary>
                /// Method of retrieving table rows via FileName Parser
                /// </summary>
                FileNameParser         = 1
            }

            /// <summary>
            /// Used internally when ordinal values used for the Microsoft Jet OleDbSchemaGuid 
            /// methodology. The OleDbSchemaGuid methodology by nature will only retrieve column
            /// information for a given data source(file) via looking at the ORDINAL_POSITION value
            /// provided by the OleDb schema methodology. To get the complete and accurate list of
            /// all headers within a given file source. We use a custom FileTextFieldParser which
            /// reads the header row of a csv file and returns a array of all defined header names.
            /// 
            /// For more insight refer to http://support.microsoft.com/kb/291292
            ///     Fix: A positional value is returned for defined column name after header row 
            /// </summary>
            public enum TableColumnsRetrievalMethods
            {
                /// <summary>
                /// Method of retrieving table columns via OleDbSchemaGuid 
                /// </summary>
                OleDbSchemaTable        = 0,
            
                /// <summary>
                /// Method of retrieving table columns via OleDbSchemaId(Columns) with TABLE_NAME parameter defined
                /// </summary>
                OleDbSchemaTableHeaderOnly = 1,

				/// <summary>
				/// Method of retrieving table columns via FileTextFieldParser, requires header data row
				/// </summary>
                FileTextFieldParser = 2
            }
            
            /// <summary>
            /// Files are collected once per extension in FileExtensions order. The static list is
            /// used here, not the instance CsvExtensions.
            /// </summary>
            private static FileInfo[] GetSourceFiles(DirectoryInfo directoryInfo)
            {
                List<FileInfo> sourceFiles = new List<FileInfo>();

                List<string> csvExtensions = new List<string>(FileExtensions);
                foreach(string csvExtension in csvExtensions)
                {
                    sourceFiles.AddRange(directoryInfo.GetFiles("*" + csvExtension));
                }

                return sourceFiles.ToArray();
            }

            /// <summary>
            /// Gets the  columns (field headers) for a specified Microsoft Jet supported delimited 
            /// file source (u.data,*.txt,*.csv,*.tab,*.etc...). As cursory look at the TextFieldParser
            /// is in order to understand that we could return a few different properties for each column(field).
            /// </summary>
            /// <param name="sourceFile">The file source</param>
            /// <param name="fileFormat">Gets the file format for the data source</param>
            /// <param name="delimiter">Gets the delimiter used in the file source</param>
            /// <param name="useQuotedIdentifiers">Gets whether or not this utility should use quoted identifiers</param>
            /// <returns>A list of header fields FileHeader.TableField</returns>
            private static iDatabase.Table.ColumnCollection GetFileHeaderColumns(FileInfo sourceFile, FileFormats fileFormat            = FileFormats.Delimited, 
                                                                                                               string delimiter     = ",", 
                                                                                                               bool useQuotedIdentifiers = true)
            {
                
                iDatabase.Table.ColumnCollection columnCollection = new iDatabase.Table.ColumnCollection();

                  // Verify the source file does exists
                if (!sourceFile.Exists)
                {
                    throw new Exception("Unable to retrieve file headers, the file name could not be determined or does not exist.");
                }

                    // setup the text field parser
                string[] headerRow = null;

                // Used for the formatted column names
                string sourceFileExtension = null;
                // Jet exposes a table named after a file, such as "data.csv", as "data#csv". This
                // builds the "#ext" suffix that is used for the column's table name.
                if (sourceFile.Extension.StartsWith("."))
                {
                    sourceFileExtension = string.Format("#{0}", sourceFile.Extension.Remove(0,1));
                }
                else
                {
                    sourceFileExtension = string.Format("#{0}", sourceFile.Extension);
                }

                using (StreamReader reader = new StreamReader(sourceFile.FullName))
                {
                    // An empty file, or one whose first line is empty, gives an empty collection
                    // instead of an error.
                    if (reader.EndOfStream)
                    {
                        return columnCollection;
                    }
                    else
                    {
                        // Read a single line from the file
                        string line = reader.ReadLine();
                        if (string.IsNullOrEmpty(line))
                        {
                            return columnCollection;
                        }
                        else
                        {
                            // Parse the header fields
                            try
                            {
                                using (TextFieldParser tfp = new TextFieldParser(new StringReader(line)))
                                {
                                    switch (fileFormat)
                                    {
                                        case FileFormats.Delimited:
                                        {
                                            tfp.TextFieldType = FieldType.Delimited;
                                            // An empty delimiter falls back to a comma, the same
                                            // default the constructor applies.
                                            tfp.SetDelimiters(new string[] { string.IsNullOrEmpty(delimiter) ? "," : delimiter });
                                            break;
                                        }
                                        case FileFormats.CSVDelimited:
                                        {
                                            tfp.TextFieldType = FieldType.Delimited;
                                            tfp.SetDelimiters(new string[] { "," });
                                            break;
                                        }
                                        case FileFormats.TabDelimited:
                                        {
                                            tfp.TextFieldType = FieldType.Delimited;
                                            tfp.SetDelimiters(new string[] { "\t" });
                                            break;
                                        }
                                        // FixedLength has no delimiter to split on, so it falls
                                        // into the default case and is rejected.
                                        default:
                                        {
                                            throw new NotSupportedException("Unsupported file format " + fileFormat.ToString() + ".");
                                        }
                                    }
                                    tfp.HasFieldsEnclosedInQuotes = useQuotedIdentifiers;
                                    if (!tfp.EndOfData)
                                    {
                                        headerRow = tfp.ReadFields();
                                    }
                                    tfp.Close();
                                }
                                // Every header is reported as VarChar 255 with ordinal positions
                                // starting at 0. No type is inferred from the data.
                                for (int position = 0; position < headerRow.Length; position++)
                                {
                                    columnCollection.Add(null, Path.GetFileNameWithoutExtension(sourceFile.Name) + sourceFileExtension, position, headerRow[position], 
                                        null, OleDbType.VarChar.ToString(), DbType.String, "255",
                                        null, null, null, true, false,
                                        null, null);
                                }
                            }
                            catch (Exception doh)
                            {
                                // Every parsing failure is wrapped in a new exception that keeps
                                // the original as its inner exception.
                                throw new Exception("File header parsing exception. " + doh.Message, doh);
                            }
                        }
                    }
                }
                return columnCollection;
            }

            /// <summary>
            /// Gets the CSV file headers contained within a source directory. 
            /// Useful for custom defining table headers by customizing the 
            /// schema.ini
            /// </summary>
            /// <param name="directoryInfo">Represents a directory location</param>
            /// <param name="defaultType">Specifies the default type for the column
            /// that will used for each column.</param>
            /// <returns>CsvFileHeader.FileHeaders where each instance of FileHeader
            /// represents a file within that directory and includes its TableFields</returns>
            public static FileHeaders GetFileHeaders(DirectoryInfo directoryInfo, string defaultType = "Text")
            {
                FileHeaders fileHeaders = new FileHeaders();

                FileInfo[] sourceFiles = GetSourceFiles(directoryInfo);
                
                foreach(FileInfo sourceFile in sourceFiles)
                {
                    fileHeaders.Add(GetFileHeader(sourceFile, defaultType));
                }

                return fileHeaders;
            }

            /// <summary>
            /// Gets the CSV file headers contained within a source file. 
            /// Useful for custom defining table headers by customizing the 
            /// schema.ini
            /// </summary>
            /// <param name="sourceFile">Represents a source file</param>
            /// <param name="defaultType">Specifies the default type for the column
            /// that will used for each column.</param>
            /// <returns>FileHeader represents a file within that directory and includes its TableFields</returns>
            public static FileHeader GetFileHeader(FileInfo sourceFile, string defaultType = "Text")
            {
                List<string> fields = new List<string>();

                // Headers are always read as comma-delimited with quoted fields, whatever format
                // the instance uses.
                iDatabase.Table.ColumnCollection fileFields = CsvDatabase.GetFileHeaderColumns(sourceFile, FileFormats.Delimited, ",", true);
                foreach (iDatabase.Table.Column fileField in fileFields)
                {
                    fields.Add(fileField.Name);
                }

                // Add it to FileHeaders
                return new FileHeader(sourceFile.Name, fields.ToArray(), defaultType);
            }

            /// <summary>
            /// Gets the CSV file headers contained within a source file. 
            /// Useful for custom defining table headers by customizing the 
            /// schema.ini
            /// </summary>
            /// <param name="sourceFile">Represents a source file</param>
            /// <param name="defaultType">Specifies the default type for the column
            /// that will used for each column.</param>
            /// <returns>FileHeaders represents a collection of file headers within that directory and includes its TableFields</returns>
            public static FileHeaders GetFileHeaders(FileInfo sourceFile, string defaultType = "Text")
            {
                return new FileHeaders(new FileHeader[] { CsvDatabase.GetFileHeader(sourceFile, defaultType) });
            }

            /// <summary>
            /// Defines a CSV source file
            /// </summary>
            public class FileHeader
            {
                public class TableField
                {
                    private string  fieldName;
                    private string  fieldType;
                    private int     fieldLength;

                    /// <summary>
                    /// Initializes a new instance of the FileHeader.TableField
                    /// </summary>
                    /// <param name="name">Specifies the field name</param>
                    /// <param name="type">Specifies the field type</param>
                    /// <param name="length">Specifies the field length</param>
                    public TableField(string name, string type, int length)
                    {
                        this.fieldName      = name;
                        this.fieldType      = type;
                        this.fieldLength    = length;
                    }

                    /// <summary>
                    /// Gets or sets field name
                    /// </summary>
                    public string Name
                    {
                        get
                        {
                            return this.fieldName;
                        }
                        set
                        {
                            this.fieldName = value;
                        }
                    }

                    /// <summary>
                    /// Gets or sets field type
                    /// </summary>
                    public string Type
                    {
                        get
                        {
                            return this.fieldType;
                        }
                        set
                        {
                            this.fieldType = value;
                        }
                    }

                    /// <summary>
                    /// Gets or sets field length
                    /// </summary>
                    public int Length
                    {
                        get
                        {
                            return this.fieldLength;
                        }
                        set
                        {
                            this.fieldLength = value;
                        }
                    }

                    /// <summary>
                    /// String representation of this object
                    /// </summary>
                    /// <returns>string</returns>
                    public override string ToString()
                    {
                        return fieldName + " " + fieldType + (fieldLength > 0 ? " " + fieldLength.ToString() : "");
                    }
                }
                public class TableFields : List<TableField>
                {
                    public void Add(string name, string type, int length)
                    {
                        base.Add(new TableField(name, type, length));
                    }
                }
                private string      fileName;
                private TableFields fields;

                /// <summary>
                /// Initializes a new instance of the CsvFileHeader.FileHeader
                /// </summary>
                /// <param name="fileName">Specifies the source file for this header</param>
                /// <param name="fields">Specifies a array of string fields that will
                /// be represented as header rows within the source file.</param>
                /// <param name="defaultType">The default type used for sources</param>
                public FileHeader(string fileName, string[] fields, string defaultType = "Text")
                {
                    this.fileName   = fileName;
                    this.fields     = new TableFields();

                    for (int index = 0; index < fields.Length; index++)
                    {
                        // Each field gets defaultType with a length of 0, which means no width is
                        // written into schema.ini.
                        this.fields.Add(fields[index], defaultType, 0);
                    }
                }

                /// <summary>
                /// Initializes a new instance of the CsvFileHeader.FileHeader
                /// </summary>
                /// <param name="fileName">Specifies the source file for this header</param>
                /// <param name="fields">Specifies a list the specific header fields that will
                /// be represented as header rows within the source file.</param>
                public FileHeader(string fileName, TableFields fields)
                {
                    this.fileName   = fileName;
                    this.fields     = fields;
                }

                /// <summary>
                /// Gets or sets the file name
                /// </summary>
                public string FileName
                {
                    get
                    {
                        return this.fileName;
                    }
                    set
                    {
                        this.fileName = value;
                    }
                }

                /// <summary>
                /// Gets or sets the fields
                /// </summary>
                public TableFields Fields
                {
                    get
                    {
                        return this.fields;
                    }
                    set
                    {
                        this.fields = value;
                    }
                }

                /// <summary>
                /// Returns a string representation of this object
                /// </summary>
                /// <returns>string</returns>
                public override string ToString()
                {
                    return fileName + " { " + fields.Count.ToString() + " fields }";
                }
            }

            /// <summary>
            /// Represents a list of FileHeader objects
            /// </summary>
            public class FileHeaders : List<FileHeader>
            {
                /// <summary>
                /// Initializes a new instance of the CsvFileHeader.FileHeaders
                /// </summary>
                public FileHeaders()
                {
                }

                /// <summary>
                /// Initializes a new instance of the CsvFileHeader.FileHeaders
                /// </summary>
                /// <param name="collection"></param>
                public FileHeaders(IEnumerable<FileHeader> collection)
                {
                    AddRange(collection);
                }

                /// <summary>
                /// Adds a new CsvFileHeader.FileHeader instance within this collection
                /// </summary>
                /// <param name="fileName">Specifies the source file for this header</param>
                /// <param name="fields">Specifies a array of string fields that will
                /// be represented as header rows within the source file.</param>
                /// <param name="defaultType">The default type used for sources</param>
                public new void Add(string fileName, string[] fields, string defaultType = "Text")
                {
                    base.Add(new FileHeader(fileName, fields, defaultType));
                }

                /// <summary>
                /// Gets the column headers for a specific file definition
                /// </summary>
                /// <param name="fileName">Specifies the file name</param>
                /// <returns>CsvFileHeader.FileHeader instance containing all header fields</returns>
                public FileHeader GetTableFields(string fileName)
                {
                    for (int index = 0; index < this.Count; index++)
                    {
                        // File names are compared without regard to case, and the first match
                        // wins.
                        if (this[index].FileName.ToLower() == fileName.ToLower())
                        {
                            return this[index];
                        }
                    }
                    return null;
                }
            }
        #endregion Csv File/Header Utilities

		#region Constructor
            #region Warning 
                /// <summary>
                /// Use of this constructor to the Csv Provider is risky. You must provide a valid ConnectionString
                /// referring to the data source. Our team can not validate that ConnectionString submitted at this
                /// time.  Long term we need to look into developing a set of Utilities to CRUD create, read, update 
                /// and delete our connection string. Developing a ConnectionString CRUD utility will be especially 
                /// helpful as we implement cross provider type features.
                /// </summary>
            #endregion Warning
            /// <summary>
            /// Initializes a new instance of the TalvaRel.Data.Provider.CsvDatabase class.
            /// </summary>
            /// <param name="connectionString">
            /// You must provide a valid ConnectionString referring to the data source. Our team can not validate 
            /// that ConnectionString submitted at this time. 
            /// </param>
            public CsvDatabase(string connectionString)
                : base(connectionString)
            {
                this.connectionString = connectionString;
            }

            #region File/Directory based constructors
                /// <summary>
                /// Initializes a new instance of the TalvaRel.Data.Provider.CsvDatabase class.
                /// </summary>
                /// <param name="directoryInfo">
                /// System.IO.DirectoryInfo instance containing the path to the 
                /// CSV source text file where each file within the directory is 
                /// processed as a schema Table.
                /// <remarks>
                /// Table data will default as text unless a schema.ini exists with explicit
                /// column type determinations.
                /// </remarks>
                /// </param>
                public CsvDatabase(DirectoryInfo directoryInfo)
                    :this(directoryInfo, true)
                {
                }

                /// <summary>
                /// Initializes a new instance of the TalvaRel.Data.Provider.CsvDatabase class.
                /// </summary>
                /// <param name="directoryInfo">
                /// System.IO.DirectoryInfo instance containing the path to the 
                /// CSV source text file where each file within the directory is 
                /// processed as a schema Table.
                /// <remarks>
                /// Table data will default as text unless a schema.ini exists with explicit
                /// column type determinations.
                /// </remarks>
                /// </param>
                /// <param name="headerDataRow">True if the first row in each source(csv) file is header data,false otherwise</param>
                public CsvDatabase(DirectoryInfo directoryInfo, bool headerDataRow)
                    :this(directoryInfo, headerDataRow, true)
                {
                }

                /// <summary>
                /// Initializes a new instance of the TalvaRel.Data.Provider.CsvDatabase class.
                /// </summary>
                /// <param name="directoryInfo">System.IO.DirectoryInfo instance containing the path to the 
                /// CSV source text file where each file within the directory is 
                /// processed as a schema Table.
                /// <remarks>
                /// Table data will default as text unless a schema.ini exists with explicit
                /// column type determinations.
                /// </remarks>
                /// </param>
                /// <param name="headerDataRow">True if the first row in each source(csv) file is header data,false otherwise</param>
                /// <param name="treatMixedDataAsText">True if the column type does not uniformally appear as 
                /// the same type (column mixed) this flag forces it to be treated as text based otherwise mixed
                /// type columns will be null'ed out within the recordset. Neither value is a fail-safe.</param>
                public CsvDatabase(DirectoryInfo directoryInfo, bool headerDataRow, bool treatMixedDataAsText)
                    : this(directoryInfo, headerDataRow, treatMixedDataAsText, FileFormats.Delimited, null)
                {
                }

                /// <summary>
                /// Initializes a new instance of the TalvaRel.Data.Provider.CsvDatabase class.
                /// </summary>
                /// <param name="directoryInfo">
                /// System.IO.DirectoryInfo instance containing the path to the 
                /// CSV source text file where each file within the directory is 
                /// processed as a schema Table.
                /// <remarks>
                /// Table data will default as text unless a schema.ini exists with explicit
                /// column type determinations.
                /// </remarks>
                /// </param>
                /// <param name="headerDataRow">True if the first row in each source(csv) file is header data,false otherwise</param>
                /// <param name="fileFormat">Enum referring to whether or not the file source will be a delimited or fixed length</param>
                /// <param name="treatMixedDataAsText">Enum referring to whether or not to treat mixed data as text </param>
                /// <param name="delimiter">The character that will be used as a delimiter for Delimited imports; ignored for FixedWidth imports</param>
                public CsvDatabase(DirectoryInfo directoryInfo, bool headerDataRow, bool treatMixedDataAsText, FileFormats fileFormat, string delimiter = null)
                {
                    // A new DirectoryInfo is created from the full path, so later changes to the
                    // caller's instance do not affect this one.
                    this.directoryInfo = new DirectoryInfo(directoryInfo.FullName);
                    this.headerDataRow = headerDataRow;
                    this.treatMixedDataAsText = treatMixedDataAsText;
                    this.fileFormat = fileFormat;
                    // The stored delimiter defaults to a comma. The FMT value below is built from
                    // the raw argument instead, so a null argument gives "Delimited" with no
                    // character.
                    this.delimiter = string.IsNullOrEmpty(delimiter) ? "," : delimiter;

                    if (this.directoryInfo.Exists)
                    {
                          string format = null;
                          switch (fileFormat)
                          {
                              case FileFormats.CSVDelimited:
                              {
                                  format = "Delimited(,)"; 
                                  break;
                              }
                              case FileFormats.TabDelimited:
                              {
                                  format = "TabDelimited"; 
                                  break;
                              }
                              case FileFormats.FixedLength:
                              {
                                  format = "Fixed";
                                  break;
                              }
                              case FileFormats.Delimited:
                              {
                                  format = string.IsNullOrEmpty(delimiter) ? "Delimited" : string.Format("Delimited({0})", delimiter);
                                  break;
                              }
                              default:
                              {
                                  break;
                              }
                          }
                          
                        // For example, a folder with HDR true, IMEX 1 and a null delimiter gives:
                        // Extended properties="text;HDR=Yes; IMEX=1;FMT=Delimited;";
                        connectionString =    "Provider=Microsoft.Jet.OLEDB.4.0;" + 
                                              "Data Source=" + this.directoryInfo.FullName + ";" + 
                                              "Extended properties=\"text;" + 
                                              "HDR=" + (headerDataRow ? "Yes; " : "No; ") + 
                                              "IMEX=" + (treatMixedDataAsText ? "1;" : "0;") + 
                                              "FMT=" + (string.IsNullOrEmpty(format) ? "Delimited" : format) + ";\";";
                    }
                    else
                    {
                        // The connection string is built only here, so a missing directory fails
                        // at construction time rather than at first use.
                        throw new DirectoryNotFoundException("Data Source does not exists. " + this.directoryInfo.FullName);
                    }
                }

                /// <summary>
                /// Initializes a new instance of the TalvaRel.Data.Provider.CsvDatabase class.
                /// </summary>
                /// <param name="directoryInfo">
                /// System.IO.DirectoryInfo instance containing the path to the 
                /// CSV source text file where each file within the directory is 
                /// processed as a schema Table.
                /// <remarks>
                /// Table data will default as text unless a schema.ini exists with explicit
                /// column type determinations.
                /// </remarks>
                /// </param>
                /// <param name="fileHeaders">
                /// Csv.FileHeaders object containing header information that will be used to create a
                /// schema.ini file that defines the table header column types.
                /// </param>
                /// <param name="treatMixedDataAsText">
                /// Enum referring to whether or not to treat mixed data as text
                /// </param>
                /// <param name="fileFormat">
                /// Enum referring to whether or not the file source will be a delimited or fixed length
                /// </param> 
                /// <param name="delimiter">
                /// The character that will be used as a delimiter for Delimited imports; ignored for FixedWidth imports.
                /// </param>
                public CsvDatabase(DirectoryInfo directoryInfo, FileHeaders fileHeaders, bool treatMixedDataAsText, FileFormats fileFormat, string delimiter)
                    : this(directoryInfo, fileHeaders, false, treatMixedDataAsText, fileFormat, delimiter)
                {
                }

                /// <summary>
                /// Initializes a new instance of the TalvaRel.Data.Provider.CsvDatabase class.
                /// </summary>
                /// <param name="directoryInfo">
                /// System.IO.DirectoryInfo instance containing the path to the 
                /// CSV source text file where each file within the directory is 
                /// processed as a schema Table.
                /// <remarks>
                /// Table data will default as text unless a schema.ini exists with explicit
                /// column type determinations.
                /// </remarks>
                /// </param>
                /// <param name="fileHeaders">
                /// Csv.FileHeaders object containing header information that will be used to create a
                /// schema.ini file that defines the table header column types.
                /// </param>
                /// <param name="headerDataRow">
                /// True if the first row in each source(csv) file is header data,false otherwise
                /// </param>
                /// <param name="treatMixedDataAsText">
                /// Enum referring to whether or not to treat mixed data as text
                /// </param>
                /// <param name="fileFormat">
                /// Enum referring to whether or not the file source will be a delimited or fixed length
                /// </param> 
                /// <param name="delimiter">
                /// The character that will be used as a delimiter for Delimited imports; ignored for FixedWidth imports.
                /// </param>
                public CsvDatabase(DirectoryInfo directoryInfo, FileHeaders fileHeaders, bool headerDataRow, bool treatMixedDataAsText, FileFormats fileFormat, string delimiter)
                    : this(directoryInfo, headerDataRow, treatMixedDataAsText, fileFormat, delimiter)
                {
                    // This is assigned after the chained constructor runs. It is only read later,
                    // when schema.ini is written.
                    this.fileHeaders = fileHeaders;
                }

                #region File Based Constructors
            
                    /// <summary>
                    /// Initializes a new instance of the TalvaRel.Data.Provider.CsvDatabase class.
                    /// </summary>
                    /// <param name="fileInfo">
                    /// System.IO.FileInfo instance containing the path to the 
                    /// CSV source file.
                    /// <remarks>
                    /// Table data will default as text unless a schema.ini exists with explicit
                    /// column type determinations.
                    /// </remarks>
                    /// </param>
                    public CsvDatabase(FileInfo fileInfo)
                        : this(fileInfo.Directory)
                    {
                        // The directory-based constructor runs first. Setting fileInfo afterwards
                        // limits tables and schema sections to this one file.
                        this.fileInfo = fileInfo;
                    }

                    /// <summary>
                    /// Initializes a new instance of the TalvaRel.Data.Provider.CsvDatabase class.
                    /// </summary>
                    /// <param name="fileInfo">
                    /// System.IO.FileInfo instance containing the path to the 
                    /// CSV source file.
                    /// <remarks>
                    /// Table data will default as text unless a schema.ini exists with explicit
                    /// column type determinations.
                    /// </remarks>
                    /// </param>
                    /// <param name="headerDataRow">True if the first row in each source(csv) file is header data,false otherwise</param>
                    public CsvDatabase(FileInfo fileInfo, bool headerDataRow)
                        : this(fileInfo.Directory, headerDataRow)
                    {
                        this.fileInfo = fileInfo;
                    }

                    /// <summary>
                    /// Initializes a new instance of the TalvaRel.Data.Provider.CsvDatabase class.
                    /// </summary>
                    /// <param name="fileInfo">
                    /// System.IO.FileInfo instance containing the path to the 
                    /// CSV source file.
                    /// <remarks>
                    /// Table data will default as text unless a schema.ini exists with explicit
                    /// column type determinations.
                    /// </remarks>
                    /// </param>
                    /// <param name="headerDataRow">True if the first row in each source(csv) file is header data,false otherwise</param>
                    /// <param name="treatMixedDataAsText">
                    /// True if the column type does not uniformally appear as 
                    /// the same type (column mixed) this flag forces it to be treated as text based otherwise mixed
                    /// type columns will be null'ed out within the recordset. Neither value is a fail-safe.
                    /// </param>
                    public CsvDatabase(FileInfo fileInfo, bool headerDataRow, bool treatMixedDataAsText)
                        : this(fileInfo.Directory, headerDataRow, treatMixedDataAsText)
                    {
                        this.fileInfo = fileInfo;
                    }

                    /// <summary>
                    /// Initializes a new instance of the TalvaRel.Data.Provider.CsvDatabase class.
                    /// </summary>
                    /// <param name="fileInfo">
                    /// System.IO.FileInfo instance containing the path to the 
                    /// CSV source file.
                    /// <remarks>
                    /// Table data will default as text unless a schema.ini exists with explicit
                    /// column type determinations.
                    /// </remarks>
                    /// </param>
                    /// <param name="headerDataRow">True if the first row in each source(csv) file is header data,false otherwise</param>
                    /// <param name="treatMixedDataAsText">
                    /// True if the column type does not uniformally appear as 
                    /// the same type (column mixed) this flag forces it to be treated as text based otherwise mixed
                    /// type columns will be null'ed out within the recordset. Neither value is a fail-safe.
                    /// </param>
                    /// <param name="fileFormat">
                    /// Specifies the file format Formats
                    /// </param>
                    public CsvDatabase(FileInfo fileInfo, bool headerDataRow, bool treatMixedDataAsText, FileFormats fileFormat)
                        : this(fileInfo.Directory, headerDataRow, treatMixedDataAsText, fileFormat, null)
                    {
                        this.fileInfo = fileInfo;
                    }

                    /// <summary>
                    /// Initializes a new instance of the TalvaRel.Data.Provider.CsvDatabase class.
                    /// </summary>
                    /// <param name="fileInfo">
                    /// System.IO.FileInfo instance containing the path to the 
                    /// CSV source file.
                    /// <remarks>
                    /// Table data will default as text unless a schema.ini exists with explicit
                    /// column type determinations.
                    /// </remarks>
                    /// </param>
                    /// <param name="headerDataRow">True if the first row in each source(csv) file is header data,false otherwise</param>
                    /// <param name="treatMixedDataAsText">
                    /// True if the column type does not uniformally appear as 
                    /// the same type (column mixed) this flag forces it to be treated as text based otherwise mixed
                    /// type columns will be null'ed out within the recordset. Neither value is a fail-safe.
                    /// </param>
                    /// <param name="fileFormat">
                    /// Specifies the file format Formats
                    /// </param>
                    /// <param name="delimiter">
                    /// Define a delimiter other than the default or system defined a several file format types
                    /// allow for the use of a delimiter. In the absence of explicitly defined dalimiter we rely
                    /// on the system defined delimiter e.g. null.
                    /// </param>
                    public CsvDatabase(FileInfo fileInfo, bool headerDataRow, bool treatMixedDataAsText, FileFormats fileFormat, string delimiter)
                        : this(fileInfo.Directory, headerDataRow, treatMixedDataAsText, fileFormat, delimiter)
                    {
                        this.fileInfo = fileInfo;
                    }

                    /// <summary>
                    /// Initializes a new instance of the TalvaRel.Data.Provider.CsvDatabase class.
                    /// </summary>
                    /// <param name="fileInfo">
                    /// System.IO.FileInfo instance containing the path to the 
                    /// CSV source file.
                    /// <remarks>
                    /// Table data will default as text unless a schema.ini exists with explicit
                    /// column type determinations.
                    /// </remarks>
                    /// </param>
                    /// <param name="fileHeaders">
                    /// Csv.FileHeaders object containing header information that will be used to create a
                    /// schema.ini file that defines the table header column types.
                    /// </param>
                    /// <param name="headerDataRow">True if the first row in each source(csv) file is header data,false otherwise</param>
                    /// <param name="treatMixedDataAsText">
                    /// True if the column type does not uniformally appear as 
                    /// the same type (column mixed) this flag forces it to be treated as text based otherwise mixed
                    /// type columns will be null'ed out within the recordset. Neither value is a fail-safe.
                    /// </param>
                    /// <param name="fileFormat">
                    /// Specifies the file format Formats
                    /// </param>
                    /// <param name="delimiter">
                    /// Define a delimiter other than the default or system defined a several file format types
                    /// allow for the use of a delimiter. In the absence of explicitly defined dalimiter we rely
                    /// on the system defined delimiter e.g. null.
                    /// </param>
                    public CsvDatabase(FileInfo fileInfo, FileHeaders fileHeaders, bool headerDataRow, bool treatMixedDataAsText, FileFormats fileFormat, string delimiter)
                        : this(fileInfo.Directory, fileHeaders, headerDataRow, treatMixedDataAsText, fileFormat, delimiter)
                    {
                        this.fileInfo = fileInfo;
                    }
                #endregion File Based Constructors
            #endregion File/Directory based constructors
		
        #endregion Constructor

		#region Properties
		
            /// <summary>
            /// Overridable. Gets the provider specific database object syntax (DbConnection) derived from DbConnection.
            /// </summary>
            /// <exception cref="System.Data.SqlClient.SqlException">
            /// An error occurred attempting to establish a connection or execution command.
            /// </exception>
            public override DbConnection Connection
            {
                get
                {
                    // The first access creates and opens the connection, which also writes
                    // schema.ini.
                    if (ocn == null)
                    {
                        InitializeConnection();
                    }
                    return ocn;
                }
            }

            public DirectoryInfo SourceDirectory
            {
                get
                {
                    return this.directoryInfo;
                }
            }

            /// <summary>
            /// Gets or sets the file extensions that the data source engine should look for in determining 
            /// whether or not a file is indeed a table or data source. This allows for custom defining which
            /// data sources should be evaluated.
            /// <example>.txt,.csv,.tab,.asc,.rpt,etc...</example>
            /// </summary>
            public List<string> CsvExtensions
            {
                get
                {
                    return csvExtensions;
                }
                set
                {
                    this.csvExtensions = value;
                }
            }

            /// <summary>
            /// Gets or sets whether or not the query data will be read in as the 
            /// field name values. When true, Microsoft Jet will read the first row as
            /// field identifiers (column names).
            /// 
            /// The Microsoft Jet database engine uses the value you provide to determine the contents of the 
            /// first row.
            /// 
            /// If HDR is Yes
            /// The first row contains field names, not data. The driver, therefore, omits the first row when it 
            /// samples the data types in the column. In addition, the sheet cannot be appended, because the 
            /// sheet's first row is assumed to contain field names instead of data.
            /// 
            /// If HDR is No
            /// Microsoft Jet treats the contents of the first row as column data as well as field name values. 
            /// That is, the driver samples the data in the first row of the sheet in order to determine the data 
            /// types of the various columns. Leaving out this setting is the same as specifying this value. 
            /// </summary>
            public bool HeaderDataRow
            {
                get
                {
                    return headerDataRow;
                }
                set
                {
                    headerDataRow = value;
                }
            }

            /// <summary>
            /// Gets or sets whether or not to treat the data within the query as mixed or raw
            /// data. Raw would indicate that the provider would base the column type upon the
            /// first column data row, where as mixed would return whichever type includes the majority
            /// of the data within the column. 
            /// <example>
            /// If a FileHeader.ColumnType were specified as OleDbType.Integer and the data contained within the
            /// memory representing the table was processed with IMEX = 1; (0 - means treat as defined, 1 - means treat mixed data as text)
            /// 
            /// Setting IMEX to 1 will force the database provider to treat the column data as OleDbType.Char. The engine will actually
            /// evaluate each row of data and if a string is encountered within a column defined as numeric, the value will 
            /// be returned as type string, double, GUID, Timestamp, or date.  The engine also samples the right column before 
            /// determining the predominant data type in a column. For example, if the string columns outnumber the numeric columns, 
            /// the column is assigned a data type of Char. If numeric columns are the most numerous, then the column is assigned 
            /// a data type of Double.
            /// 
            /// Setting IMEX to 0 will force the column data to be explicitly typed to the defined column data type. 
            /// </example>
            /// <remarks>True means mixed data should be treated as text</remarks>
            /// </summary>
            public bool TreatMixedDataAsText
            {
                get
                {
                    return treatMixedDataAsText;
                }
                set
                {
                    treatMixedDataAsText = value;
                }
            }
            
            /// <summary>
            /// Gets or sets the FileFormat Enum. 
            /// </summary>
            public FileFormats FileFormat
            {
                get
                {
                    return fileFormat;
                }
                set
                {
                    fileFormat = value;
                }
            }

            /// <summary>
            /// Gets or sets the character that will act as a delimiter for all files within the source directory.
            /// This default to "," and is used to define a column when the database equals CsvDatabase.FileFormats.Delimited.
            /// 
            /// Note: This setting is ignored on fixed length.
            /// </summary>
            /// <remarks>
            /// Setting this property will override any Csv.FileHeader settings.
            /// </remarks>
            public string ColumnDelimiter
            {
                get
                {
                    return delimiter;
                }
                set
                {
                    delimiter = value;
                }
            }

            /// <summary>
            /// Optional. A numeric value specifying the number of rows used to determine information about the data type
            /// for all columns in a text file. (The data type for each column is determined by examining values in rows
            /// evenly spaced throughout each file.) If this entry is not included, the default of 25 rows is used.
            /// Set MaxScanRows to 0 to scan all rows, while a value from 1 to 16 sets the number of rows scanned explicitly;
            /// values above 16 are ignored. A value of 0 bypasses type guessing, which means that column types are treated
            /// as mixed.
            /// 
            /// Number of Rows
            /// The Microsoft Jet database engine uses values that you specify for this entry to determine the number of rows
            /// to scan, whether or not to include type information, and the data type.
            /// 
            /// DataType 
            /// Specifies the data type for the column. When FMT=Delimited, the DataType can be Byte, Float, Double, Short, Long,
            /// Integer, Currency, DateTime, Text, or Memo.When FMT=FixedLength, the DataType can be Byte, Float, Double, Short, 
            /// Long, Integer, Currency, DateTime, Text (Char), Memo (LongChar), or Decimal. Even when type provisions are
            /// specified by a schema.ini file, Microsoft Jet Installable ISAM still samples the data (as specified by the 
            /// MaxScanRows or ScanTotalRows keys) to determine the data type. Because of this, the schema.ini type specification
            /// is not absolute.For example, the method by which the native driver samples the table can indicate that the column 
            /// is Text, no matter what data types are in the schema.ini file.
            /// 
            /// ScannedRows
            /// Specifies the number of rows to scan, with values in the range from 0 through 16. When ScannedRows is set to 0, 
            /// Microsoft Jet Installable ISAM scans all rows. An explicit setting of 1 through 16 scans that number of rows. 
            /// When MaxScanRows is set to 0, the driver treats all columns as type Text, regardless of the setting of MaxScanRows.
            /// You cannot set this value in the schema.inifile. To scan all rows, set MaxScanRows to 0. By default, Microsoft
            /// Jet Installable ISAM scans up to 25 rows.
            /// </summary>
            public int MaxScanRows
            {
                get
                {
                    return maxScanRows;
                }
                set
                {
                    maxScanRows = value;
                }
            }

            /// <summary>
            /// Gets or sets whether or not the source Code Page will be ANSI,OEM, Platform, or a custom user defined codepage.
            /// An optional entry that specifies the table's Code Page.The possible values are the standard Windows Code Pages,
            /// such as 1252 for Windows, 850 for MS-DOS, 65001 for UTF-8, 65500 for UTF-7, 65501 for UTF-16-LE, and 
            /// 25501 for UTF-16-BE. If this entry is not included, the Microsoft Jet 4.0 Text ISAM uses the file's default 
            /// Code Page. (For Visual Basic users, the default Code Page is the same as the value for the system's ANSI 
            /// Code Page.) You cannot use invalid or non-installed Code Pages.
            /// </summary>
            public CharacterSets CharacterSet
            {
                get
                {
                    return characterSet;
                }
                set
                {
                    characterSet = value;
                }
            }

            /// <summary>
            /// Gets or sets whether or not the source Code Page will be ANSI,OEM, Platform, or a custom user defined codepage.
            /// An optional entry that specifies the table's Code Page.The possible values are the standard Windows Code Pages,
            /// such as 1252 for Windows, 850 for MS-DOS, 65001 for UTF-8, 65500 for UTF-7, 65501 for UTF-16-LE, and 
            /// 25501 for UTF-16-BE. If this entry is not included, the Microsoft Jet 4.0 Text ISAM uses the file's default 
            /// Code Page. (For Visual Basic users, the default Code Page is the same as the value for the system's ANSI 
            /// Code Page.) You cannot use invalid or non-installed Code Pages.
            /// </summary>
            public string CharacterSetCustom
            {
                get
                {
                    return characterSetCustom;
                }
                set
                {
                    characterSetCustom = value;
                }
            }

            /// <summary>
            /// Gets or sets the decimal symbol that Jet uses when converting from decimal 
            /// to numeric data types. Default symbol is ".".
            /// <example>
            /// 1000.0    -- in the USA
            /// 1000,0    -- in France
            /// </example>
            /// </summary>
            public string DecimalSymbol
            {
                get
                {
                    return decimalSymbol;
                }
                set
                {
                    decimalSymbol = value;
                }
            }

            /// <summary>
            /// Gets or sets the currency symbol that Jet uses when converting currency 
            /// from decimal to numeric data types. Default symbol is ",".
            /// <example>
            /// 1,000.00  -- in the USA
            /// 1.000 00  -- in France
            /// </example>
            /// </summary>
            public string CurrencyThousandSymbol
            {
                get
                {
                    return currencyThousandSymbol;
                }
                set
                {
                    currencyThousandSymbol = value;
                }
            }

            /// <summary>
            /// Gets or sets whether or not Numbers with leading zeros should be considered a number.
            /// If true the column will be assigned as OleDbType.Integer. If false it will be assigned
            /// the default OleDbType.String value.
            /// </summary>
            public bool NumberLeadingZeros
            {
                get
                {
                    return numberLeadingZeros;
                }
                set
                {
                    numberLeadingZeros = value;
                }
            }
                            
            /// <summary>
            /// Gets or sets the method used to retrieve table rows.
            /// </summary>
            /// <default>TableRetrievalMethods.OleDbSchemaTable</default>
            public TableRetrievalMethods TableRetrievalMethod
            {
                get
                {
                    return this.tableRetrievalMethod;
                }
                set
                {
                    // FileNameParser builds the table name from fileInfo, so it needs a file-based
                    // constructor.
                    if ((value == TableRetrievalMethods.FileNameParser) && (fileInfo == null))
                    {
                        throw new Exception("Only supported when source file was specified.");
                    }

                    this.tableRetrievalMethod = value;
                }
            }

            /// <summary>
            /// Gets or sets the method used to retrieve table column data (header row names).
            /// </summary>
            /// <default>TableColumnsRetrievalMethods.OleDbSchemaTable</default>
            public TableColumnsRetrievalMethods TableColumnsRetrievalMethod
            {
                get
                {
                    return this.tableColumnsRetrievalMethod;
                }
                set
                {
                    switch(value)
                    {
                        case TableColumnsRetrievalMethods.OleDbSchemaTableHeaderOnly:
                        {
                            if(this.directoryInfo == null)
                            {
                                throw new Exception("Only supported when source directory was specified.");
                            }
                            break;
                        }
                        case TableColumnsRetrievalMethods.FileTextFieldParser:
                        {
                            if(this.directoryInfo == null)
                            {
                                throw new Exception("Only supported when source directory was specified.");
                            }
                            // The text parser treats the first line as header names, which is only
                            // valid when HDR is on.
                            if(!this.headerDataRow) 
                            {
                                throw new Exception("Only supported when header data row is set to true.");
                            }
                            break;
                        }
                    }
                    this.tableColumnsRetrievalMethod = value;
                }
            }

        #endregion Properties

		#region Internal - Methods

		    private DataTable GetSchemaTable(Guid schema, object[] restrictions)
		    {
				// This returns the provider's schema rowset for the given Guid. It uses ocn
				// directly, so InitializeConnection must have run first.
				return StaticAnalysisObfuscator.Eval(() => (DataTable)ocn.GetOleDbSchemaTable(schema, restrictions));
            }

            private FileInfo[] GetSourceFiles()
            {
                // When a single file was given and it exists, only that file is used. Otherwise
                // every file in the directory with a listed extension is used.
                if (fileInfo != null && fileInfo.Exists)
                {
                    return new FileInfo[] { fileInfo };
                }
                return CsvDatabase.GetSourceFiles(directoryInfo);
            }

            private void CreateSchemaFile()
            {
                try
                {
                    FileInfo[] sourceFiles = this.GetSourceFiles();

                    this.schemaFile = new FileInfo(directoryInfo.FullName + "\\schema.ini");
                    // A schema.ini that is both Hidden and Temporary is taken to be one this class
                    // wrote earlier. It is deleted and rebuilt from the current settings. Any
                    // other schema.ini is left in place and only gets sections appended for files
                    // it does not yet name.
                    if (schemaFile.Exists && (schemaFile.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden
                                          && (schemaFile.Attributes & FileAttributes.Temporary) == FileAttributes.Temporary)
                    {
                        // Just delete it and force the schema file to be created again. 
                        schemaFile.Delete();
                        // Refresh is needed so that the Exists check below sees the deletion and
                        // the whole file is written again.
                        schemaFile.Refresh();
                    }
                    else if(schemaFile.Exists)
                    {
                        // Check to see of there are any new source files that do not exist
                        // within our internal schema file
                        FileInfo[] filesNotIncluded = this.GetFilesUndefinedInSchemaFile(sourceFiles);
                        if (filesNotIncluded.Length > 0)
                        {
                            // With append set to true, new sections are added after the existing
                            // ones, and existing entries are never rewritten.
                            this.WriteToSchemaFile(filesNotIncluded, true);
                        }
                    }    

                    // Write out our internal schema file only if it does not exist
                    if (!schemaFile.Exists)
                    {
                        this.WriteToSchemaFile(sourceFiles);
                        // A fresh FileInfo is taken because the cached one still reports Exists as
                        // false from before the write.
                        this.schemaFile = new FileInfo(schemaFile.FullName);

                        // Hidden and temporary
                        if (schemaFile.Exists)
                        {
                            // Marking the file Hidden and Temporary is how both this method and
                            // Dispose later recognise it as generated. A schema.ini written by
                            // someone else never carries both flags, so it is never deleted.
                            schemaFile.Attributes = FileAttributes.Hidden | FileAttributes.Temporary;
                        }
                    }
                }
                catch (Exception doh)
                {
                    throw new Exception("Unable to create Csv schema file. " + doh.Message);
                }
            }

            /// <summary>
            /// Each source file gets one section headed by its file name, for example
            /// "[orders.csv]", followed by key=value lines. A blank line ends each section. With
            /// append false, any existing file is overwritten.
            /// </summary>
            private void WriteToSchemaFile(FileInfo[] sourceFiles, bool append = false)
            {
                using (StreamWriter writer = new StreamWriter(schemaFile.FullName, append))
                {

                    foreach(FileInfo sourceFile in sourceFiles)
                    {
                        writer.WriteLine("[" + sourceFile.Name + "]");

                        switch (characterSet)
                        {
                            case CharacterSets.ANSI:
                            case CharacterSets.OEM:
                            case CharacterSets.Unicode:
                            { 
                                writer.WriteLine("CharacterSet=" + characterSet.ToString());
                                break;
                            }
                            case CharacterSets.UTF7:
                            case CharacterSets.UTF8:
                            {
                                // Treat the set as the user defined int value
                                writer.WriteLine("CharacterSet=" + ((int)characterSet).ToString());
                                break;
                            }
                            case CharacterSets.CUSTOM:
                            {
                                // When CUSTOM has no custom value, the CharacterSet line is
                                // omitted and the driver falls back to its own default.
                                if (!string.IsNullOrEmpty(characterSetCustom))
                                {
                                    writer.WriteLine("CharacterSet=" + characterSetCustom);
                                }
                                break;
                            }
                        }

                        switch (fileFormat)
                        {
                            case FileFormats.Delimited:
                            {
                                if (string.IsNullOrEmpty(delimiter))
                                {
                                    writer.WriteLine("Format=Delimited");
                                }
                                else
                                {
                                    writer.WriteLine("Format=Delimited(" + delimiter + ")");
                                }
                                break;
                            }
                            case FileFormats.FixedLength:
                            {
                                writer.WriteLine("Format=FixedLength");
                                break;
                            }
                            default:
                            {
                                // CSVDelimited and TabDelimited are written by their enum names,
                                // which become "Format=CSVDelimited" and "Format=TabDelimited".
                                writer.WriteLine("Format=" + fileFormat.ToString());
                                break;
                            }
                        }

                        if (headerDataRow)
                        {
                            writer.WriteLine("ColNameHeader=True");
                        }
                        else
                        {
                            writer.WriteLine("ColNameHeader=False");
                        }

                        // The check always passes for the default of 0, so "MaxScanRows=0" is
                        // written unless a negative value has been set.
                        if (maxScanRows >= 0)
                        {
                            writer.WriteLine("MaxScanRows=" + maxScanRows.ToString());
                        }

                        if (!string.IsNullOrEmpty(decimalSymbol))
                        {
                            writer.WriteLine("DecimalSymbol=" + decimalSymbol);
                        }

                        if (!string.IsNullOrEmpty(currencyThousandSymbol))
                        {
                            writer.WriteLine("CurrencyThousandSymbol=" + currencyThousandSymbol);
                        }

                        if (numberLeadingZeros)
                        {
                            writer.WriteLine("NumberLeadingZeros=True");
                        }

                        if (fileHeaders != null)
                        {
                            // Write out the Col schema, Col#=Header Type Width
                            CsvDatabase.FileHeader fileHeader = fileHeaders.GetTableFields(sourceFile.Name);
                            if (fileHeader != null)
                            {
                                if (fileHeader.Fields != null)
                                {
                                    for (int index = 0; index < fileHeader.Fields.Count; index++)
                                    {
                                        // Columns are numbered from 1. For example, index 0 with
                                        // field "Id", type "Long" and length 0 gives "Col1=Id
                                        // Long". A positive length is appended after the type.
                                        writer.WriteLine("Col" + (index + 1).ToString() + "=" + fileHeader.Fields[index].Name + " " +
                                                                                                fileHeader.Fields[index].Type +
                                                                                               (fileHeader.Fields[index].Length > 0 ? " " + fileHeader.Fields[index].Length.ToString() : ""));
                                    }
                                }
                            }
                        }
                        // The blank line separates this section from the next file's section.
                        writer.WriteLine(string.Empty);
                    }
                    
                    // Cleanup the StreamWriter
                    writer.Flush();
                    writer.Close();
                }
            }

            private FileInfo[] GetFilesUndefinedInSchemaFile(FileInfo[] sourceFiles)
            {
                List<FileInfo> undefinedSourceFiles = new List<FileInfo>(sourceFiles);

                using (StreamReader reader = new StreamReader(schemaFile.FullName))
                {
                    while (!reader.EndOfStream)
                    {
                        // Read a single line from the file
                        string line = reader.ReadLine();

                        if (!string.IsNullOrWhiteSpace(line))
                        {
                            line = line.Trim();
                            if (line.StartsWith("[") && line.EndsWith("]"))
                            {
                                // Remove any file that was defined within this schema 
                                // file as it clearly is not undefined at this point
                                undefinedSourceFiles.RemoveAll(file => line.Contains(file.Name));
                            }
                        }
                    }
                    reader.Close();
                }
                return undefinedSourceFiles.ToArray();
            }

            /// <summary>
            /// Some DataSource will render an error when there are no rows.
            /// This method copies the source files into a temporary
            /// directory and if a file does have a header data row will
            /// write that out otherwise nothing is written out allowing us to still
            /// return column data for those headers as needed.
            /// 
            /// Even when not using headers, specifying a column width in the schema.ini
            /// will leave blank columns affecting the output.
            /// </summary>
            private DirectoryInfo CreateDummyFiles()
            {
                // Only the first line of each source file is copied. The driver can then report
                // column headers from files that hold no data rows.
                try
                {
                    FileInfo[] sourceFiles = this.GetSourceFiles();

                    // Each call creates a new directory with a GUID-based name under the
                    // application data folder, so separate instances never share temporary files.
                    DirectoryInfo tempDirectoryInfo = new DirectoryInfo(Path.Combine(
                                                                        AppData.GetDirectory(AppData.Location.Application, true).FullName, 
                                                                        "CsvDatabase-" + Guid.NewGuid().ToString("N")));
                    if (!tempDirectoryInfo.Exists)
                    {
                        tempDirectoryInfo.Create();
                    }

                    foreach (FileInfo sourceFile in sourceFiles)
                    {
                        using (StreamReader reader = new StreamReader(sourceFile.OpenRead()))
                        {
                            // Empty source files are not copied, so they do not appear as tables
                            // in the temporary directory.
                            if (!reader.EndOfStream)
                            {
                                // The copy keeps the encoding the reader detected, so the header
                                // text is read back the same way it was read from the source.
                                using (StreamWriter writer = new StreamWriter(Path.Combine(tempDirectoryInfo.FullName, sourceFile.Name), false, reader.CurrentEncoding))
                                {
                                    writer.WriteLine(reader.ReadLine());
                                    writer.Flush();
                                    writer.Close();
                                }
                            }
                            reader.Close();
                        }
                    }
                    return tempDirectoryInfo;
                }
                catch(Exception doh)
                {
                    throw new Exception("Unable to create temporary source files. " + doh.Message);
                }
            }

            private iDatabase.Table.ColumnCollection GetFileHeaders(string tableSchema, string tableName)
            {
                if(fileInfo != null && fileInfo.Exists)
                {
                    // When a single file is set, it is always used, whatever tableName is.
                    // A fixed-length file has no delimiter of its own, so its header is split on commas.
                    return this.fileFormat == FileFormats.FixedLength ? CsvDatabase.GetFileHeaderColumns(fileInfo) : CsvDatabase.GetFileHeaderColumns(fileInfo, this.fileFormat, this.delimiter);
                }
                else
                {
                    // Look for the file with a specific tablename delimited extensions
                    string tableSource = this.GetFileName(tableName);
                    if (string.IsNullOrEmpty(tableSource))
                    {
                        throw new Exception("Unable to retrieve file headers, the file name could not be determined or does not exist.");
                    }
                    else
                    {
                        return this.fileFormat == FileFormats.FixedLength ? CsvDatabase.GetFileHeaderColumns(new FileInfo(tableSource)) : CsvDatabase.GetFileHeaderColumns(new FileInfo(tableSource), this.fileFormat, this.delimiter);
                    }
                }
            }
		
            /// <summary>
            /// Initializes the connection data member combining attributes of the
            /// InitializeComand method.
            /// </summary>
            internal void InitializeConnection()
            {
                // Only create a new instance of the OleDbConnection if it is null.
                if(ocn == null)
                {
                    
                    // Verify that we create a schema file being that it does not
                    // i.e. One doesn't already exist. 
                    if (this.directoryInfo != null)
                    {
                        this.CreateSchemaFile();
                    }

                    // Do we even have a connection string
                    if (string.IsNullOrEmpty(connectionString))
                    {
                        throw new Exception("Connection string was empty.");
                    }

                    ocn = new OleDbConnection(connectionString);
                    // Removing each handler before adding it keeps a handler from being attached
                    // twice.
                    ocn.Disposed -= new EventHandler(ocn_Disposed);
				    ocn.Disposed += new EventHandler(ocn_Disposed);
                
			        ocn.StateChange -= new StateChangeEventHandler(ocn_StateChange);
			        ocn.StateChange += new StateChangeEventHandler(ocn_StateChange);

			        ocn.InfoMessage -= new OleDbInfoMessageEventHandler(ocn_InfoMessage);
			        ocn.InfoMessage += new OleDbInfoMessageEventHandler(ocn_InfoMessage);
                }

                // Only open the connect when its closed, no double checking
                if(ocn.State != System.Data.ConnectionState.Open)
                {
                    ocn.Open();
                }
            }
            
            /// <summary>
            /// Gets the execution plan with the specified query and parameters based upon specified criteria
            /// </summary>
            internal OleDbCommand PrepareCommand(string sql, CommandType type, int timeout, params DbParameter[] parameters)
            {
                // The command is bound to ocn, so InitializeConnection must have run first.
                OleDbCommand clonedCommand = new OleDbCommand(sql, ocn);
                clonedCommand.CommandTimeout = timeout;
				clonedCommand.CommandType = type;

                if (parameters != null)
				{
					// Each parameter has to be an OleDbParameter, because the loop casts every
					// item.
					foreach (OleDbParameter parameter in parameters)
					{
						clonedCommand.Parameters.Add(parameter);
					}
				}
                return clonedCommand;
            }

		#endregion Internal - Methods
			
		#region Public - Methods

            /// <summary>
            /// Gets a files legal file name. This method is necessary due to the weird methodology has of storing
            /// a file name with special extended character set '#' within its database table name property
            /// </summary>
            /// <param name="tableName"></param>
            /// <returns></returns>
            public string GetFileName(string tableName)
            {
                string szDosName        = null;
			    string dataExtension    = null;
			    string formattedColumnName  = null;

                foreach(string fileExtension in this.CsvExtensions)
			    {
				    if(fileExtension.StartsWith("."))
				    {
					    dataExtension = fileExtension;
					    formattedColumnName = string.Format("#{0}", fileExtension.Remove(0,1));
				    }
				    else
				    {
					    dataExtension = string.Format(".{0}", fileExtension);
					    formattedColumnName = string.Format("#{0}", fileExtension);
				    }
			
				    // A name without '#' is tried with each extension in turn. For example, "data"
				    // matches "data.csv" if that file exists.
				    if(!tableName.Contains("#"))
				    {
					    szDosName = Path.Combine(this.directoryInfo.FullName, tableName + dataExtension);
					    if(File.Exists(szDosName))
					    {
						    return szDosName;
					    }
				    }
				    else
				    {
				        if(tableName.EndsWith(formattedColumnName, StringComparison.OrdinalIgnoreCase))
				        {
						    // For example, "data#csv" has its 4-character suffix "#csv" removed
						    // and becomes "data.csv" in the source directory.
						    szDosName = Path.Combine(this.directoryInfo.FullName, tableName.Remove(tableName.Length - formattedColumnName.Length) + dataExtension);
						    if(File.Exists(szDosName))
						    {
							    return szDosName;
						    }
				        }
				    }
			    }
			    // This returns null when no file with a listed extension exists, and callers treat
			    // null as "not found".
			    return null;
            }

            public string GetTableNameWithoutExtension(string tableName)
            {
			    string formattedColumnName = null;

                foreach(string fileExtension in this.CsvExtensions)
			    {
				    if(fileExtension.StartsWith("."))
				    {
					    formattedColumnName = string.Format("#{0}", fileExtension.Remove(0,1));
				    }
				    else
				    {
					    formattedColumnName = string.Format("#{0}", fileExtension);
				    }
			
				    // Only the first matching suffix is removed. For example, "data#csv" becomes
				    // "data", and a name with no known suffix comes back unchanged.
				    if(tableName.EndsWith(formattedColumnName, StringComparison.OrdinalIgnoreCase))
				    {
					    tableName = tableName.Remove(tableName.Length - formattedColumnName.Length);
					    break;
				    }
			    }
			    return tableName;
            }

			/// <summary>
            /// Gets a TalvaRel.Data.iDatabase.Database instance containing all pertinent database 
            /// conceptual model (schema) data points. 
			/// </summary>
			/// <exception cref="System.Data.SqlClient.SqlException">
			/// An error occurred attempting to establish a connection or execution command.
			/// </exception>
            /// <returns>TalvaRel.Data.iDatabase.Database object</returns>
			public override iDatabase.Database GetDatabaseInfo()
			{
				return new iDatabase.Database();
			}

			/// <summary>
			/// Retrieves schema information
			/// </summary>
			/// <param name="schemaName"></param>
			/// <returns></returns>
			/// <exception cref="System.Data.SqlClient.SqlException">
			/// An error occurred attempting to establish a connection or execution command.
			/// </exception>
			public override iDatabase.Schema GetSchema(string schemaName)
			{
				return null;
			}

			/// <summary>
			/// Returns all schemas
			/// </summary>
			/// <returns>IDLibrary.Database.SchemaCollection</returns>
			/// <exception cref="System.Data.SqlClient.SqlException">
			/// An error occurred attempting to establish a connection or execution command.
			/// </exception>
			public override iDatabase.SchemaCollection GetSchemas()
			{
				return new iDatabase.SchemaCollection();
			}

			/// <summary>
			/// Retrieves properties for the specified schema (HelpText)
			/// </summary>
			/// <param name="schemaName"></param>
			/// <returns>Collection of HelpText objects</returns>
			/// <exception cref="System.Data.SqlClient.SqlException">
			/// An error occurred attempting to establish a connection or execution command.
			/// </exception>
			public override iDatabase.Schema.HelpText GetSchemaHelpText(string schemaName)
			{
				return null;
			}

            #region Tables
            /// <summary>
            /// Returns all tables
            /// </summary>
            /// <returns>IDLibrary.Database.TableCollection</returns>
            /// <exception cref="System.Data.SqlClient.SqlException">
            /// An error occurred attempting to establish a connection or execution command.
            /// </exception>
            public override iDatabase.TableCollection GetTables()
            {
				this.InitializeConnection();
			
				iDatabase.TableCollection remarks = new iDatabase.TableCollection();
			
				// Check the table retrieval methodology
                if (this.tableRetrievalMethod == TableRetrievalMethods.FileNameParser)
				{
                    string fileExtension = null;
                    // fileInfo is not null here, because the property setter only allows
                    // FileNameParser when a source file was given.
                    if (fileInfo.Extension.StartsWith("."))
                    {
                        fileExtension = string.Format("#{0}", fileInfo.Extension.Remove(0, 1));
                    }
                    else
                    {
                        fileExtension = string.Format("#{0}", fileInfo.Extension);
                    }
                    remarks.Add(null, Path.GetFileNameWithoutExtension(this.fileInfo.Name) + fileExtension, null);
                }
				else
				{
					DataTable dataSchema = this.GetSchemaTable(OleDbSchemaGuid.Tables,
						null);
						
					// Must create a copy being of a table being altered within a loop causes 
					// System.InvalidOperationException due to shared memory with the dataReader
					foreach(DataRow dataRow in dataSchema.Select("", "TABLE_SCHEMA, TABLE_NAME"))
					{
						remarks.Add(dataRow["TABLE_SCHEMA"].ToString(), 
									dataRow["TABLE_NAME"].ToString(),
									string.Empty);
					}

                    if (this.fileInfo != null)
                    {
                        // With a single source file, every table except "name#ext" is dropped. For
                        // example, report.txt keeps only "report#txt".
                        remarks.RemoveAll(table => table.Name != Path.GetFileNameWithoutExtension(this.fileInfo.Name) + 
                                                               "#" + (string.IsNullOrEmpty(fileInfo.Extension) ? string.Empty : fileInfo.Extension.Substring(1)));
                    }
				}
				return remarks;
            }

            /// <summary>
            /// Returns all columns within a ADOX table
            /// </summary>
            /// <returns>IDLibrary.Database.Table.ColumnCollection</returns>
            /// <exception cref="System.Data.SqlClient.SqlException">
            /// An error occurred attempting to establish a connection or execution command.
            /// </exception>
            public iDatabase.Table.ColumnCollection GetTableColumns()
            {
				this.InitializeConnection();
			
				iDatabase.Table.ColumnCollection remarks = new iDatabase.Table.ColumnCollection();

				// Need to perform the evalaution this way due to the fact that
				// we are only interested in the table/view columns and therefore
				// wish to re-write the criteria with a row filter
				DataTable dataSchema = this.GetSchemaTable(OleDbSchemaGuid.Columns,
					new object[4]);

				DataRow[] dataRows = dataSchema.Select("", "ORDINAL_POSITION");
				
				foreach(DataRow dataRow in dataRows)
				{
					// Sample the data to determine & specify the column data types
                    // Complex because we need to infer the column date with OleDB
					// because it only reports String/Char data types.
                    remarks.Add(OleDatabase.ConstructColumn(dataRow["TABLE_SCHEMA"].ToString(), dataRow["TABLE_NAME"].ToString(), dataRow));
				}
                return remarks;
            }

            /// <summary>
            /// Returns all columns within a Csv file
            /// </summary>
			/// <param name="tableSchema">Specifies the table schema</param>
            /// <param name="tableName">Specifies the column references table name</param>
            /// <returns>iDatabase.Table.ColumnCollection</returns>
            /// <exception cref="System.Data.SqlClient.SqlException">
            /// An error occurred attempting to establish a connection or execution command.
            /// </exception>
            public override iDatabase.Table.ColumnCollection GetTableColumns(string tableSchema, string tableName)
            {
				this.InitializeConnection();
			
				iDatabase.Table.ColumnCollection remarks = new iDatabase.Table.ColumnCollection();

				// Need to perform the evalaution this way due to the fact that
				// we are only interested in the table/view columns and therefore
				// wish to re-write the criteria with a row filter
				switch(this.tableColumnsRetrievalMethod)
                {
                    case TableColumnsRetrievalMethods.OleDbSchemaTableHeaderOnly:
                    {
                        if(this.tempDirectoryInfo == null)
                        {
                            this.tempDirectoryInfo = this.CreateDummyFiles();
                        }

                        if(this.tempCsvDatabase == null)
                        {
                            // The temporary database is created once and then reused for later
                            // calls. It passes false for treatMixedDataAsText, which gives IMEX=0
                            // on that connection.
                            this.tempCsvDatabase = new CsvDatabase(this.tempDirectoryInfo, this.headerDataRow, false, this.fileFormat, this.delimiter);
                        }
                        
                        // The table name is passed unchanged to the temporary database. This works
                        // because the copies keep their original file names.
                        remarks.AddRange(this.tempCsvDatabase.GetTableColumns(tableSchema, tableName));
                        break;
                    }
                    case TableColumnsRetrievalMethods.FileTextFieldParser:
                    {       
                        remarks.AddRange(this.GetFileHeaders(tableSchema, tableName));
                        break;
                    }
                    default:
                    {
				        DataTable dataSchema = this.GetSchemaTable(OleDbSchemaGuid.Columns,
					        new object[]{null, string.IsNullOrEmpty(tableSchema) ? null : tableSchema , tableName, null});

				        DataRow[] dataRows = dataSchema.Select("", "ORDINAL_POSITION");
				
				        foreach(DataRow dataRow in dataRows)
				        {
					        // Sample the data to determine & specify the column data types
                            // Complex because we need to infer the column date with OleDB
					        // because it only reports String/Char data types.
					        remarks.Add(OleDatabase.ConstructColumn(tableSchema, tableName, dataRow));
				        }
                        break;
                    }
                }

                return remarks;
            }

			/// <summary>
			/// Gets the table identity column definition
			/// </summary>
			/// <param name="tableSchema">Specifies the table schema containing the identity column</param>
			/// <param name="tableName">Specifies the table name containing the identity column</param>
			/// <returns>IDLibrary.Database.Table.Column instance containing the identity column definition</returns>
			/// <exception cref="System.Data.SqlClient.SqlException">
			/// An error occurred attempting to establish a connection or execution command.
			/// </exception>
			public override iDatabase.Table.Column GetTableIdentityColumn(string tableSchema, string tableName)
			{
				this.InitializeConnection();
			
				iDatabase.Table.Column remarks = null;

				// 1) See if there is a primary key
				iDatabase.Table.PrimaryKeyCollection primaryKeys = this.GetTablePrimaryKeys(tableSchema, tableName);

				// 1.1) Only if there is a primary key and that PK does 
				// not involve more than one column which is a PK.
				if((primaryKeys.Count == 1) && (primaryKeys[0].Columns.Count == 1))
				{
					// 2) Get the table columns. Specify the column that 
					// is the identity
					remarks = this.GetTableColumns(tableSchema, tableName).Find(primaryKeys[0].Columns[0].ColumnName);
				}

				return remarks;
			}

            /// <summary>
            /// Returns a collection PRIMARY KEY and all associated jointed columns
            /// </summary>
            /// <param name="tableSchema">Specifies the table schema containing the PK's</param>
            /// <param name="tableName">Specifies the table name containing the PK's</param>
            /// <returns>IDLibrary.Database.Table.PrimaryKeyCollection</returns>
            /// <exception cref="System.Data.SqlClient.SqlException">
            /// An error occurred attempting to establish a connection or execution command.
            /// </exception>
            public override iDatabase.Table.PrimaryKeyCollection GetTablePrimaryKeys(string tableSchema, string tableName)
            {
                this.InitializeConnection();
			
	            iDatabase.Table.PrimaryKeyCollection remarks = new iDatabase.Table.PrimaryKeyCollection();

                DataTable dataSchema = this.GetSchemaTable(OleDbSchemaGuid.Primary_Keys,
                    new object[]{null, string.IsNullOrEmpty(tableSchema) ? null : tableSchema, tableName});

                // Each key row becomes its own entry holding one column, in ORDINAL order.
                foreach(DataRow dataRow in dataSchema.Select("", "ORDINAL"))
                {
	                iDatabase.Table.IndexedColumns indexedColumns = new iDatabase.Table.IndexedColumns();
	                indexedColumns.Add(new iDatabase.Table.IndexedColumn(dataRow["COLUMN_NAME"].ToString(), true));
					
	                remarks.Add(tableSchema
                               ,tableName
                               ,indexedColumns
                               ,Convert.ToInt32(dataRow["ORDINAL"].ToString())
                               ,dataRow["PK_NAME"].ToString()
                               ,null
                               ,false
                    );
                }
                return remarks;
            }

			/// <summary>
			/// Returns all FOREIGN KEY relations for the specified table
			/// </summary>
			/// <param name="tableSchema">Specifies the table schema containing the PK's</param>
			/// <param name="tableName">Specifies the table name containing the PK's</param>
			/// <returns>IDLibrary.Database.Table.Key.ForeignKeyCollection collection with relationships</returns>
			/// <exception cref="System.Data.SqlClient.SqlException">
			/// An error occurred attempting to establish a connection or execution command.
			/// </exception>
			public override iDatabase.Table.ForeignKeyCollection GetTableForeignKeys(string tableSchema, string tableName)
			{
                return new iDatabase.Table.ForeignKeyCollection();
 			}
            #endregion Tables

            #region Indexes
            /// <summary>
            /// Gets the Indexes and the Foreign Keys for a specified table name
            /// </summary>
            /// 
            /// <param name="tableSchema">
            /// Specifies the table schema
            /// </param>
            /// 
            /// <param name="tableName">
            /// Specifies the name of the table.
            /// </param>
            /// 
            /// <exception cref="System.Data.SqlClient.SqlException">
            /// An error occurred attempting to establish a connection or execution command.
            /// </exception>
			/// 
            public override iDatabase.Table.IndexCollection GetTableIndexes(string tableSchema, string tableName)
            {
				this.InitializeConnection();

				iDatabase.Table.Index index = null;
				iDatabase.Table.IndexCollection remarks = new iDatabase.Table.IndexCollection();

				// Need to perform the evalaution this way due to the fact that
				// we are only interested in the table/view columns and therefore
				// wish to re-write the criteria with a row filter
				DataTable dataSchema = this.GetSchemaTable(OleDbSchemaGuid.Indexes,
					new string[] { null, null, null, string.IsNullOrEmpty(tableSchema) ? null : tableSchema, tableName });
				
				// Sorting by index name, then ordinal position, means that after the first row of
				// an index, the rows that follow add its remaining columns in order.
				foreach(DataRow dataSchemaRow in dataSchema.Select("", "PRIMARY_KEY desc, UNIQUE desc, CLUSTERED desc, INDEX_NAME, ORDINAL_POSITION"))
				{
                    index = remarks.Find(dataSchemaRow["INDEX_NAME"].ToString());
					if (index == null)
                    {
                        iDatabase.Table.IndexedColumns indexedColumns = new iDatabase.Table.IndexedColumns();
                        indexedColumns.Add(new iDatabase.Table.IndexedColumn(dataSchemaRow["COLUMN_NAME"].ToString(), true));

					    remarks.Add(tableSchema,
						    tableName,
						    indexedColumns,
						    Convert.ToInt32(dataSchemaRow["ORDINAL_POSITION"].ToString()),
						    dataSchemaRow["INDEX_NAME"].ToString(),
						    dataSchemaRow["PRIMARY_KEY"].ToString().ToUpper() == "YES" || dataSchemaRow["PRIMARY_KEY"].ToString().ToUpper() == "TRUE",
						    dataSchemaRow["UNIQUE"].ToString().ToUpper() == "YES" || dataSchemaRow["UNIQUE"].ToString().ToUpper() == "TRUE",
						    dataSchemaRow["CLUSTERED"].ToString().ToUpper() == "YES"  || dataSchemaRow["CLUSTERED"].ToString().ToUpper() == "TRUE",
						    null,
						    false,
						    false);
                    }
                    else
                    {
                        index.AddColumn(dataSchemaRow["COLUMN_NAME"].ToString(), true);
                    }
				}
                return remarks;
            }
            #endregion Indexes
            
            #region Help Text
            /// <summary>
            /// Gets the  help text for a specified table.
			/// </summary>
			/// <param name="tableSchema">Specifies the table schema containing the PK's</param>
			/// <param name="tableName">Specifies the table name containing the PK's</param>
			/// <returns>IDLibrary.Table.HelpText containing the specified help text</returns>
			/// <exception cref="System.Data.SqlClient.SqlException">
			/// An error occurred attempting to establish a connection or execution command.
			/// </exception>       
			public override iDatabase.Table.HelpText GetTableHelpText(string tableSchema, string tableName)
			{
				return null;
			}
            #endregion Help Text
            #endregion Tables

            #region Views
            /// <summary>
            /// Returns all views
            /// </summary>
            /// <returns>IDLibrary.Database.ViewCollection</returns>
            /// <exception cref="System.Data.SqlClient.SqlException">
            /// An error occurred attempting to establish a connection or execution command.
            /// </exception>
            public override iDatabase.ViewCollection GetViews()
            {
                return new iDatabase.ViewCollection();
            }

            /// <summary>
            /// Gets the ADOX View columns
            /// </summary>
            /// <exception cref="System.Data.SqlClient.SqlException">
            /// An error occurred attempting to establish a connection or execution command.
            /// </exception>
            public override iDatabase.Table.ColumnCollection GetViewColumns(string viewSchema, string viewName)
            {
                return new iDatabase.Table.ColumnCollection();
            }

			/// <summary>
			/// Retrieves the help text for the specified view
			/// </summary>
			/// <param name="viewSchema">Specifies the schema</param>
			/// <param name="viewName">Specifies the view</param>
			/// <returns>HelpText containing the specified help text</returns>
			/// <exception cref="System.Data.SqlClient.SqlException">
			/// An error occurred attempting to establish a connection or execution command.
			/// </exception>
			public override iDatabase.View.HelpText GetViewHelpText(string viewSchema, string viewName)
			{
                return null;
			}
            #endregion Views


			#region Functions
            /// <summary>
            /// Returns all functions
            /// </summary>
            /// <returns>IDLibrary.Database.FunctionCollection</returns>
            /// <exception cref="System.Data.SqlClient.SqlException">
            /// An error occurred attempting to establish a connection or execution command.
            /// </exception>
            public override iDatabase.FunctionCollection GetFunctions()
            {
                return new iDatabase.FunctionCollection();
            }

			/// <summary>
			/// Gets all function parameters
			/// </summary>
			/// <param name="functionSchema">Specifies the functions schema</param>
			/// <param name="functionName">Specifies the function name</param>
			/// <returns>IDLibrary.Function.ParameterCollection</returns>
			public override iDatabase.Function.ParameterCollection GetFunctionParameters(string functionSchema, string functionName)
			{
                return new iDatabase.Function.ParameterCollection();
			}

			/// <summary>
			/// Gets the help text for a specified function 
			/// </summary>
			/// <param name="functionSchema">Specifies the functions schema</param>
			/// <param name="functionName">Specifies the function name</param>
			/// <returns>IDLibrary.Function.HelpText</returns>
            public override iDatabase.Function.HelpText GetFunctionHelpText(string functionSchema, string functionName)
			{
                return null;
			}
            #endregion Functions


            #region Stored Procedures
            /// <summary>
            /// Retrieves all stored procedures
            /// </summary>
            /// <returns>IDLibrary.Database.ProcedureCollection</returns>
            /// <exception cref="System.Data.SqlClient.SqlException">
            /// An error occurred attempting to establish a connection or execution command.
            /// </exception>
            public override iDatabase.ProcedureCollection GetProcedures()
            {
                return new iDatabase.ProcedureCollection();
            }

			/// <summary>
			/// Gets all stored procedure parameters
			/// </summary>
			/// <param name="procedureSchema">Specifies the functions schema</param>
			/// <param name="procedureName">Specifies the function name</param>
			/// <returns>IDLibrary.Procedure.ParameterCollection</returns>
			public override iDatabase.Procedure.ParameterCollection GetProcedureParameters(string procedureSchema, string procedureName)
			{
				return new iDatabase.Procedure.ParameterCollection();
			}

			/// <summary>
			/// Gets the help text for a specified stored procedure 
			/// </summary>
			/// <param name="procedureSchema">Specifies the functions schema</param>
			/// <param name="procedureName">Specifies the function name</param>
			/// <returns>IDLibrary.Procedure.HelpText</returns>
            public override iDatabase.Procedure.HelpText GetProcedureHelpText(string procedureSchema, string procedureName)
			{
				return null;
			}
            #endregion Stored Procedures


            #region Methods
            /// <summary>
            /// Overridable. Imports the specified DataReader table data into 
			/// the destination table within the database
            /// </summary>
			/// <param name="dbDataReader">DataReader containing all source table records</param>
            /// <param name="recordCount">Total number of records expecting 
            /// to be transferred</param>
			/// <param name="destinationTableSchema">Specifies the destination
			/// table schema (dbo, etc...)</param>
		    /// <param name="destinationTableName">Specifies the table name 
			/// the information will be transferred</param>

            public override void ImportTable(DbDataReader dbDataReader,
                                             long recordCount,
                                             string destinationTableSchema,
                                             string destinationTableName,
                                             iDatabase.ImportOptions importOptions=null)
            {
                if (importOptions == null)
                {
                    importOptions = new iDatabase.ImportOptions();
                }

				bool deleteExistingData         = importOptions.DeleteExistingData;
				long recordsWritten             = 0;
				string tableDbName              = null;
				string tempFileName             = null;
				DateTime startedAt              = DateTime.Now;

				try
				{
					if(dbDataReader == null)
					{
						throw new NullReferenceException("DataReader was null.");
					}
					
					// The destination is always a .csv file in the source directory, named
					// "schema.table.csv" when a schema is given.
					tableDbName = Path.Combine(this.directoryInfo.FullName, (string.IsNullOrEmpty(destinationTableSchema) ? "" : destinationTableSchema + ".") + destinationTableName + ".csv");
					// A GUID is added to the temporary file name, so concurrent imports to the
					// same table use different temporary files.
					tempFileName = Path.Combine(this.directoryInfo.FullName, Path.GetFileNameWithoutExtension(tableDbName) + "." + Guid.NewGuid().ToString("N") + ".tmp");
					
					// If the file already exists delete it
					if(File.Exists(tempFileName))
					{
						File.Delete(tempFileName);
					}

					// When existing data is kept, the current file is copied first. Because it is
					// a copy, the original is untouched if the write fails.
					if(!deleteExistingData)
					{
						if(File.Exists(tableDbName))
						{
							File.Copy(tableDbName, tempFileName);
						}
					}

					// Output is written in code page 1252, comma-separated and quoted with ", and
					// includes a header row only when headerDataRow is true.
					using (CsvWriter csvWriter = new CsvWriter(tempFileName, System.Text.Encoding.GetEncoding(1252), this.headerDataRow, ",", "\""))
					{
						csvWriter.RecordWritten += (sender, e) =>
						{
							// Propogate the event
							this.OnRecordImported(new iDatabase.RecordImportedEventArgs(destinationTableSchema, destinationTableName, e.RecordsTransferred, e.RecordTotal
								, e.StartedAt));
						};
						
						csvWriter.Write(dbDataReader, recordCount);
					}

					// If the file exists delete it then move the write data as our target file
					if(File.Exists(tableDbName))
					{
						File.Delete(tableDbName);
					}
					
					// Move the temp file name to an actual tablename
					if(File.Exists(tempFileName))
					{
						File.Move(tempFileName, tableDbName);
					}
				}
				catch(Exception doh)
				{
					string innerMessage = null;
					if(recordsWritten <= 0)
					{
						innerMessage = "An exception occurred trying to import a record into table " + 
							(string.IsNullOrEmpty(destinationTableSchema) ? "" : "[" + destinationTableSchema + "].") + "[" + destinationTableName + "]. " +
							doh.Message;
					}
					else
					{
						innerMessage = "An exception occurred trying to import record " + recordsWritten.ToString() + 
							" into table " + (string.IsNullOrEmpty(destinationTableSchema) ? "" : "[" + destinationTableSchema + "].") + "[" + destinationTableName + "]. " +
							doh.Message;
					}
					throw new Exception(innerMessage, doh);
				}
				finally
				{
					// On failure the temporary file is removed. After a successful move, it no
					// longer exists.
					if(File.Exists(tempFileName))
					{
						File.Delete(tempFileName);
					}
				}
            }

			/// <summary>
			/// Given a command text and a command type, creates(executes) and returns a collection of data rows within a DataSet
			/// </summary>
			/// <param name="command">Specifies a valid command text for this implementation i.e. T-SQL, PLSQL, MSACCESS, etc...</param>
			/// <param name="type">Specifies a valid command type that will be used for resolving the command param</param>
			/// <param name="timeout">Specifies a the default timeout override set by the Command.TimeoutSeconds property setting</param>
			/// <param name="parameters">A set of run-time arguments to pass to the command text</param>
			/// <returns>DataSet</returns>
			public override DataSet ExecuteDataSet(string command, CommandType type, int timeout, params DbParameter[] parameters)
			{
				this.InitializeConnection();
			
				DataSet remarks = new DataSet();

					using (OleDbCommand cloned = this.PrepareCommand(command, type, timeout, parameters))
					{
						using (OleDbDataAdapter dataAdapter = new OleDbDataAdapter(cloned))
						{
							dataAdapter.Fill(remarks);
						}
					}
				return remarks;
			}

			/// <summary>
			/// Given a command text and a command type, creates(executes) and returns a collection of data rows within a DataTable
			/// </summary>
			/// <param name="command">Specifies a valid command text for this implementation i.e. T-SQL, PLSQL, MSACCESS, etc...</param>
			/// <param name="type">Specifies a valid command type that will be used for resolving the command param</param>
			/// <param name="timeout">Specifies a the default timeout override set by the Command.TimeoutSeconds property setting</param>
			/// <param name="parameters">A set of run-time arguments to pass to the command text</param>
			/// <returns>DataTable</returns>
			public override DataTable ExecuteDataTable(string command, CommandType type, int timeout, params DbParameter[] parameters)
			{
				this.InitializeConnection();
			
				DataTable remarks = new DataTable();

					using (OleDbCommand cloned = this.PrepareCommand(command, type, timeout, parameters))
					{
						using (OleDbDataAdapter dataAdapter = new OleDbDataAdapter(cloned))
						{
							dataAdapter.Fill(remarks);
						}
					}
				return remarks;
			}

			/// <summary>
			/// Given a command text and a command type, creates(executes) and returns an OleDbDataReader
			/// </summary>
			/// <param name="command">Specifies a valid command text for this implementation i.e. T-SQL, PLSQL, MSACCESS, etc...</param>
			/// <param name="type">Specifies a valid command type that will be used for resolving the command param</param>
			/// <param name="timeout">Specifies a the default timeout override set by the Command.TimeoutSeconds property setting</param>
			/// <param name="parameters">A set of run-time arguments to pass to the command text</param>
			/// <returns>OleDbDataReader</returns>
            public override DbDataReader ExecuteReader(string command, CommandType type, int timeout, params DbParameter[] parameters)
			{
				this.InitializeConnection();

				DbDataReader remarks;

					using (OleDbCommand clonedCommand = this.PrepareCommand(command, type, timeout, parameters))
					{
						// The reader is returned after the command is disposed. The caller owns
						// the reader and must close it.
						remarks = clonedCommand.ExecuteReader();
					}
				return remarks;
			}
			
			/// <summary>
			/// Given a command text and a command type, creates(executes) and returns rows affected
			/// </summary>
			/// <param name="command">Specifies a valid command text for this implementation i.e. T-SQL, PLSQL, MSACCESS, etc...</param>
			/// <param name="type">Specifies a valid command type that will be used for resolving the command param</param>
			/// <param name="timeout">Specifies a the default timeout override set by the Command.TimeoutSeconds property setting</param>
			/// <param name="parameters">A set of run-time arguments to pass to the command text</param>
			/// <returns>Integer</returns>
			public override int ExecuteNonQuery(string command, CommandType type, int timeout, params DbParameter[] parameters)
			{
				this.InitializeConnection();

				int remarks = 0;

					using (OleDbCommand cloned = this.PrepareCommand(command, type, timeout, parameters))
					{
						remarks = cloned.ExecuteNonQuery();
					}
				return remarks;
			}
			
			/// <summary>
			/// Given a command text and a command type, creates(executes) and returns a single value
			/// </summary>
			/// <param name="command">Specifies a valid command text for this implementation i.e. T-SQL, PLSQL, MSACCESS, etc...</param>
			/// <param name="type">Specifies a valid command type that will be used for resolving the command param</param>
			/// <param name="timeout">Specifies a the default timeout override set by the Command.TimeoutSeconds property setting</param>
			/// <param name="parameters">A set of run-time arguments to pass to the command text</param>
			/// <returns>Object</returns>
			public override object ExecuteScalar(string command, CommandType type, int timeout, params DbParameter[] parameters)
			{
				this.InitializeConnection();

				// When the query returns no rows, ExecuteScalar gives null, which replaces this
				// placeholder.
				object remarks = new object();

					using (OleDbCommand cloned = this.PrepareCommand(command, type, timeout, parameters))
					{
						remarks = cloned.ExecuteScalar();
					}
				return remarks;
			}

			/// <summary>
			/// Given a command text and a command type (implementation specific), creates(executes) and returns rows affected
			/// </summary>
			/// <param name="scriptText">Specifies a a block valid command text providing a set of SQL
			/// statements delimited by a GO statement</param>
			/// <param name="timeout">Specifies a the default timeout override set by the Command.TimeoutSeconds property setting</param>
			public override void ExecuteScript(string scriptText, int timeout)
			{
				this.InitializeConnection();

					// The whole script is sent as one command text. It is not split on GO lines.
					using (OleDbCommand clonedCommand = this.PrepareCommand(scriptText, CommandType.Text, timeout, null))
					{
						clonedCommand.ExecuteNonQuery();
					}
			}

            #region Events
			private void ocn_StateChange(object sender, StateChangeEventArgs e)
			{
				// Propogate the event
				this.OnStateChange(e);
			}

			private void ocn_InfoMessage(object sender, OleDbInfoMessageEventArgs e)
			{
				// Copy the OleDbErrors to the collection
				iDatabase.ErrorMessageCollection errorMessages = new iDatabase.ErrorMessageCollection();
				for(int index = 0; index < e.Errors.Count; index++)
				{
					errorMessages.Add(e.Errors[index].Source,
						e.Errors[index].Message,
						e.Errors[index]);
				}

				// Propogate the event
				this.OnInfoMessage(new iDatabase.InfoMessageEventArgs(e.Source,
					e.Message,
					errorMessages));
			}

			private void ocn_Disposed(object sender, EventArgs e)
			{
				// Propogate the event
				this.OnDisposed();
			}
            #endregion Events
			#region Additional Methods
			/// <summary>
			/// Creates a new instance of Database.Database
			/// </summary>
			/// <returns>Database.Database</returns>
			public override object Clone()
			{
				CsvDatabase clone   = null;
                if (this.fileInfo != null)
                {
                    // Clone rebuilds the connection settings from the fields, then copies the
                    // remaining state from this instance.
                    clone = new CsvDatabase(this.fileInfo, headerDataRow, treatMixedDataAsText, fileFormat, delimiter);
                }
                else if (this.directoryInfo != null)
				{
                    clone = new CsvDatabase(this.directoryInfo, headerDataRow, treatMixedDataAsText, fileFormat, delimiter);
				}
                else
                {
                    clone = new CsvDatabase(this.connectionString);
                }
				Converter.PopulateEntity<CsvDatabase>(clone, this);
				return clone;
			}

            /// <summary>
            /// Must override in order to disconnect a cached connection and allow data provider
            /// connection pooling.
            /// </summary>
            public override void Dispose()
            {
				// Delete the CSV schema file
				try
				{
					// Only a schema.ini marked Hidden and Temporary is deleted, which is how
					// CreateSchemaFile marks the file it writes.
					if ((this.schemaFile != null) && 
						this.schemaFile.Exists && this.schemaFile.Exists 
						&& (this.schemaFile.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden 
						&& (this.schemaFile.Attributes & FileAttributes.Temporary) == FileAttributes.Temporary)
					{
						// Just delete it and force the schema file to be created again. 
						this.schemaFile.Delete();
					}
				}
				catch
				{
				}

				// Delete any temp directory data or data files as necessary
				try
				{
					if(this.tempCsvDatabase != null)
					{
						this.tempCsvDatabase.Dispose();
						this.tempCsvDatabase = null;
					}
				}
				catch
				{
				}

				try
				{
					// The temporary directory is deleted, and then each parent folder is deleted
					// in turn for as long as it is left empty.
					if(this.tempDirectoryInfo != null)
					{
                        DirectoryInfo temp = this.tempDirectoryInfo;
                        do
                        {
						    temp.Delete(true);
                            temp = temp.Parent;
                            temp.Refresh();
                        } while ((temp.GetDirectories().Length == 0) && (temp.GetFiles().Length == 0));
					}
				}
				catch
				{
				}

				// Close the OLE Connection
				if(ocn != null)
				{
					try
					{
						if(this.ocn.State == System.Data.ConnectionState.Open)
						{
							ocn.Close();
						}
					}
					catch
					{
					}
					// When a connection exists, its Disposed handler raises OnDisposed. When no
					// connection was created, the event is raised directly below.
					ocn.Dispose();
					ocn = null;
				}
				else
				{
					// Propogate the event
					this.OnDisposed();
				}
            }
            #endregion Additional Methods
		#endregion Public Methods
    }
}
