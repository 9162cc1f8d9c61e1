namespace TalvaRel.Windows.Forms.Data.Entities
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// The remembered CSV connections of the ConnectionForm, the last used first.
    /// </summary>
    public class CsvConnections : List<CsvConnection>
    {
    }

    /// <summary>
    /// One remembered folder of CSV files (each file is a table).
    /// </summary>
    public class CsvConnection
    {
        [XmlAttribute]
        public string Directory { get; set; }

        [XmlAttribute]
        public bool HeaderDataRow { get; set; }
    }
}
