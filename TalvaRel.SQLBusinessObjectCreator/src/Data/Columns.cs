/*
 * A plain list of Column with a constructor that copies any sequence.
 */
using System.Collections.Generic;

namespace TalvaRel.SQLBusinessObjectCreator.Data
{
    public class Columns : List<Column>
    {
        public Columns() { }

        public Columns(IEnumerable<Column> columns) : base(columns) { }
    }
}
