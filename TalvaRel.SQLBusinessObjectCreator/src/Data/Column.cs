/*
 * Holds one column's schema facts as settable properties, with length, precision, scale and
 * default kept as strings, and derives a bracketed name for use in SQL text.
 */
using System.Data;

namespace TalvaRel.SQLBusinessObjectCreator.Data
{
    /// <summary>
    /// A table or view column as the code writers read it; OrdinalPosition starts at 1.
    /// </summary>
    public class Column
    {
        public Column() { }

        public string Name { get; set; }
        public string SqlType { get; set; }
        public DbType DbType { get; set; }
        public string MaxLength { get; set; }
        public string NumericPrecision { get; set; }
        public string NumericScale { get; set; }
        public string DefaultValue { get; set; }
        public bool IsNullAble { get; set; }
        public bool IsIdentity { get; set; }
        public bool IsPrimaryKey { get; set; }
        public bool IsForeignKey { get; set; }
        public int OrdinalPosition { get; set; }

        /// <summary>
        /// "Order" becomes "[Order]", so reserved words and names with spaces can go into SQL text;
        /// a null Name gives "[]".
        /// </summary>
        public string QuotedName { get { return "[" + this.Name + "]"; } }
    }
}
