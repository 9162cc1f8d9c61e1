/*
 * A plain list of Function objects, exported by ScriptWriter.ExportFunctions.
 */
using System.Collections.Generic;

namespace TalvaRel.SQLBusinessObjectCreator.Data
{
    public class Functions : List<Function> { }
}
