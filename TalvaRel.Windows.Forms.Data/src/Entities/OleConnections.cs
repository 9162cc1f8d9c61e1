namespace TalvaRel.Windows.Forms.Data.Entities
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// The remembered OLE DB connections of the ConnectionForm, the last used first.
    /// </summary>
    public class OleConnections : List<OleConnection>
    {
    }

    /// <summary>
    /// One remembered OLE DB connection string.
    /// </summary>
    public class OleConnection
    {
        [XmlAttribute]
        public string ConnectionString { get; set; }
    }
}
