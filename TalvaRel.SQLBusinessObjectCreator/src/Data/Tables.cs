/*
 * A plain list of Table objects, used for tables and views.
 */
using System.Collections.Generic;

namespace TalvaRel.SQLBusinessObjectCreator.Data
{
    public class Tables : List<Table> { }
}
