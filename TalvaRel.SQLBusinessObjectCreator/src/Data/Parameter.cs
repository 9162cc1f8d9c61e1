/*
 * Plain metadata for one parameter with no behavior of its own; length, precision and scale are
 * kept as strings, and the type is held twice, as a DbType and as a SqlDbType, each set on its
 * own.
 */
using System.Data;

namespace TalvaRel.SQLBusinessObjectCreator.Data
{
    /// <summary>
    /// A function or procedure parameter; OrdinalPosition 0 is a function's return value.
    /// </summary>
    public class Parameter
    {
        public enum Modes
        {
            IN,
            OUT,
            INOUT
        }

        public Parameter() { }

        public string ParameterName { get; set; }
        public string SqlType { get; set; }
        public string UserDefinedType { get; set; }
        public string MaxLength { get; set; }
        public string NumericPrecision { get; set; }
        public string NumericScale { get; set; }
        public DbType DbType { get; set; }
        public SqlDbType SqlDbType { get; set; }
        public int OrdinalPosition { get; set; }
        public Modes ParameterMode { get; set; }
        public bool IsResult { get; set; }
    }
}
