/*
 * Holds connection settings that round-trip through XML as a "Connections" root element, with the
 * default connection kind as an attribute and one child element per connection collection. The
 * parameterless constructor supplies the defaults, so a document missing any part still yields
 * usable values after deserialization.
 */
namespace TalvaRel.Windows.Forms.Data
{
    using TalvaRel.Windows.Forms.Data.Entities;
    using TalvaRel.Xml;
    using System.Xml.Serialization;

    [XmlRoot(ElementName = "Connections")]
    public class ConnectionFormSettings
        : Serializer<ConnectionFormSettings>
    {
        /// <summary>
        /// XmlSerializer calls this constructor before reading, so these values stay in place
        /// wherever the XML omits the attribute or an element.
        /// </summary>
        public ConnectionFormSettings()
        {
            this.defaultConnection = "Sql";
            this.sqlConnections = new TalvaRel.Windows.Forms.Data.Entities.SqlConnections();
            this.oleConnections = new TalvaRel.Windows.Forms.Data.Entities.OleConnections();
            this.csvConnections = new TalvaRel.Windows.Forms.Data.Entities.CsvConnections();
            this.sQLiteConnections = new TalvaRel.Windows.Forms.Data.Entities.SQLiteConnections();
        }

        private string defaultConnection;
        [XmlAttribute(AttributeName = "DefaultConnection")]
        public string DefaultConnection
        {
            get
            {
                return this.defaultConnection;
            }
            set
            {
                this.defaultConnection = value;
            }
        }
        private SqlConnections sqlConnections;
        public SqlConnections SqlConnections
        {
            get
            {
                return this.sqlConnections;
            }
            set
            {
                this.sqlConnections = value;
            }
        }
        private OleConnections oleConnections;
        /// <summary>
        /// XmlSerializer names each child element after the property, not its type, so renaming
        /// OleConnection, CsvConnection or SQLiteConnection changes the XML; sections in older
        /// files would then be ignored and left at their defaults.
        /// </summary>
        public OleConnections OleConnection
        {
            get
            {
                return this.oleConnections;
            }
            set
            {
                this.oleConnections = value;
            }
        }
        private CsvConnections csvConnections;
        public CsvConnections CsvConnection
        {
            get
            {
                return this.csvConnections;
            }
            set
            {
                this.csvConnections = value;
            }
        }
        private SQLiteConnections sQLiteConnections;
        public SQLiteConnections SQLiteConnection
        {
            get
            {
                return this.sQLiteConnections;
            }
            set
            {
                this.sQLiteConnections = value;
            }
        }
    }
}
