/*
 * A plain list of Parameter objects, owned by each Function and Procedure.
 */
using System.Collections.Generic;

namespace TalvaRel.SQLBusinessObjectCreator.Data
{
    public class Parameters : List<Parameter> { }
}
