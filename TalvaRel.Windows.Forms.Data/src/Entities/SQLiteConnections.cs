namespace TalvaRel.Windows.Forms.Data.Entities
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// The remembered SQLite connections of the ConnectionForm, the last used first.
    /// </summary>
    public class SQLiteConnections : List<SQLiteConnection>
    {
    }

    /// <summary>
    /// One remembered SQLite database file. The password is not kept.
    /// </summary>
    public class SQLiteConnection
    {
        [XmlAttribute]
        public string File { get; set; }
    }
}
