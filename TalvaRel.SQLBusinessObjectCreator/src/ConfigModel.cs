/*
 * Holds per-project settings kept as JSON in a .sbocc file; three strings are persisted, while
 * ProjectDirectory is filled in after loading from the folder holding that file.
 */
using System.Runtime.Serialization;

namespace TalvaRel.SQLBusinessObjectCreator
{
    [DataContract]
    public class ConfigModel
    {
        public ConfigModel() { }
        public ConfigModel(string @namespace, string connectionStringName)
        {

            Namespace = @namespace;
            ConnectionStringName = connectionStringName;
        }

        [DataMember]
        public string Namespace { get; set; }
        [DataMember]
        public string ConnectionStringName { get; set; }
        [DataMember]
        public string ConnectionString { get; set; }


        [IgnoreDataMember]
        public string ProjectDirectory { get; set; }

        /// <summary>
        /// True only when all three persisted strings are non-empty.
        /// </summary>
        public bool IsValid { get { return !string.IsNullOrEmpty(Namespace) && !string.IsNullOrEmpty(ConnectionStringName) && !string.IsNullOrEmpty(ConnectionString); } }
    }
}
