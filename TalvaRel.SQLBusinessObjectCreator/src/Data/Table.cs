using System.Linq;

namespace TalvaRel.SQLBusinessObjectCreator.Data
{
    /// <summary>
    /// A table or, with <see cref="Type"/> View, a view. Keys and the identity column are read
    /// from the column flags.
    /// </summary>
    public class Table
    {
        public Table()
        {
            this.Columns = new Columns();
        }

        public string Name { get; set; }
        public string SchemaName { get; set; }
        public EntityType Type { get; set; }
        public HelpText HelpText { get; set; }
        public Columns Columns { get; private set; }

        public string QuotedName { get { return "[" + this.Name + "]"; } }
        public string QuotedSchemaName { get { return "[" + this.SchemaName + "]"; } }

        public Columns PrimaryKeys { get { return new Columns(this.Columns.Where(column => column.IsPrimaryKey)); } }
        public Columns ForeignKeys { get { return new Columns(this.Columns.Where(column => column.IsForeignKey)); } }
        public bool HasPrimaryKeys { get { return this.Columns.Any(column => column.IsPrimaryKey); } }
        public bool HasForeignKeys { get { return this.Columns.Any(column => column.IsForeignKey); } }
        public bool HasIdentityColumn { get { return this.IdentityColumn != null; } }
        public Column IdentityColumn { get { return this.Columns.FirstOrDefault(column => column.IsIdentity); } }

        /// <summary>
        /// "schema.name", or the name alone when there is no schema (SQLite); shown in the pickers.
        /// </summary>
        public string DisplayName
        {
            get { return string.IsNullOrEmpty(this.SchemaName) ? this.Name : this.SchemaName + "." + this.Name; }
        }
    }
}
