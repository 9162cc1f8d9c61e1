/*
 * Plain model of a database function: name, schema, kind, return DbType, its parameter list and
 * its source text, with no behavior beyond the display name.
 */
using System.Data;

namespace TalvaRel.SQLBusinessObjectCreator.Data
{
    public class Function
    {
        public enum Types
        {
            Scalar,
            InlineTable,
            MultiStatementTable
        }

        public Function()
        {
            this.Parameters = new Parameters();
            this.HelpText = new HelpText();
        }

        public string Name { get; set; }
        public string Schema { get; set; }
        public Types Type { get; set; }
        public DbType ReturnType { get; set; }
        public Parameters Parameters { get; private set; }
        public HelpText HelpText { get; set; }

        public string DisplayName
        {
            // E.g. Schema "dbo" and Name "GetAge" give "dbo.GetAge"; a null or empty schema gives
            // the name alone.
            get { return string.IsNullOrEmpty(this.Schema) ? this.Name : this.Schema + "." + this.Name; }
        }
    }
}
