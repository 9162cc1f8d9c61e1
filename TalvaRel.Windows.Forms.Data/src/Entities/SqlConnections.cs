namespace TalvaRel.Windows.Forms.Data.Entities
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// The remembered SQL Server connections of the ConnectionForm, the last used first.
    /// </summary>
    public class SqlConnections : List<SqlConnection>
    {
    }

    /// <summary>
    /// One remembered SQL Server connection. The password is not kept.
    /// </summary>
    public class SqlConnection
    {
        [XmlAttribute]
        public string Server { get; set; }

        [XmlAttribute]
        public string Database { get; set; }

        [XmlAttribute]
        public bool IntegratedSecurity { get; set; }

        [XmlAttribute]
        public string UserId { get; set; }
    }
}
