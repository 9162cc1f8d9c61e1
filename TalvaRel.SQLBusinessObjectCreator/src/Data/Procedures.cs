/*
 * A plain list of Procedure objects, exported by ScriptWriter.ExportProcedures.
 */
using System.Collections.Generic;

namespace TalvaRel.SQLBusinessObjectCreator.Data
{
    public class Procedures : List<Procedure> { }
}
