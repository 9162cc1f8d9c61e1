/*
 * Turns a list of procedure descriptions into C# source text and splices it into a code template.
 * Generate walks the list, keeps only stored procedures, and writes five public Int32 overloads
 * for each one. The first is a plain call; the others return the rows affected, a DataTable, a
 * DataSet or a SqlDataReader through an out parameter. The private helpers each render one piece
 * of that source: signature parameters, forwarded arguments, XML doc comments, the code that
 * builds parameters and the code that copies InOut values back. They rely on shared generated
 * local names such as parameters, return_Value and out_ followed by the local property name. The
 * base-class flags includeProcedureSchemaName and supportNullableTypes change what is written.
 */
using TalvaRel.Windows.Forms;
using TalvaRel.Windows.Forms.Data;
using System;
using System.Collections.Generic;
using System.Text;
namespace TalvaRel.SQLBusinessObjectCreator.Data
{
    public class ProcedureClassCodeWriter : ClassCodeWriterBase
    {

        /// <summary>
        /// Builds the argument list that the first overload uses to forward its own arguments to
        /// the responseValue overload. Parameters at ordinal 0 and OUT parameters are skipped, the
        /// same filter toMethodParameters applies, so the arguments line up with the signature.
        /// INOUT parameters are forwarded with ref. For an IN a followed by an INOUT b, this yields
        /// "a, ref b", with each name taken from toLocalPropertyName.
        /// </summary>
        private static string toMethodCallParameters(Procedure procedure)
        {
            // With no parameters the result is empty, and Generate tests for that to decide
            // whether a comma goes before the appended out argument.
            if (procedure.Parameters.Count > 0)
            {
                StringBuilder builder = new StringBuilder();
                // Counts only the arguments actually written, so skipped entries never cause a
                // leading or doubled comma.
                int parameterCount = 0;
                foreach (Parameter parameter in procedure.Parameters)
                {
                    if (parameter.OrdinalPosition > 0 && parameter.ParameterMode != Parameter.Modes.OUT)
                    {
                        if (parameterCount > 0) builder.Append(", ");
                        if (parameter.ParameterMode == Parameter.Modes.INOUT) builder.Append("ref ");
                        builder.Append(CodeWriter.toLocalPropertyName(parameter));
                        parameterCount++;
                    }
                }
                return builder.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Renders the XML doc comment placed above each generated overload, prefixing every line
        /// with indent and ///. Only the first overload passes helpText, so the procedure's source
        /// text appears once per procedure. additionalParams are raw doc lines, used for the out
        /// parameter that each later overload adds.
        /// </summary>
        private static string toSummaryDescription(Procedure procedure, string indent, bool helpText, params string[] additionalParams)
        {
            StringBuilder builder = new StringBuilder();

            if (helpText)
            {
                // The help text is wrapped in CDATA so characters such as < or & in the procedure
                // source don't break the XML doc. Trailing whitespace is trimmed from each line.
                builder.Append(indent + "/// <![CDATA[\n");
                foreach (string line in procedure.HelpText.Lines)
                {
                    builder.Append(indent + "/// " + line.TrimEnd() + "\n");
                }
                builder.Append(indent + "/// ]]>\n");
            }

            builder.Append(indent + "/// <summary>\n");
            // The summary shows the qualified name and omits the schema when it is empty. With no
            // parameters the line closes here with (); otherwise the list is appended to the same
            // line with no new indent.
            builder.Append(indent + "/// " + (string.IsNullOrEmpty(procedure.Schema) ? string.Empty : procedure.Schema + ".") + procedure.Name + (procedure.Parameters.Count == 0 ? "()\n" : string.Empty));
            if (procedure.Parameters.Count > 0)
            {
                builder.Append("(");
                foreach (Parameter parameter in procedure.Parameters)
                {
                    if (parameter.OrdinalPosition > 0)
                    {
                        // IN parameters show their constraint info and INOUT ones add OUTPUT.
                        // Other modes print nothing but still get a separator below.
                        switch (parameter.ParameterMode)
                        {
                            case Parameter.Modes.IN:
                                builder.Append(CodeWriter.toParameterConstraintInfo(parameter));
                                break;
                            case Parameter.Modes.INOUT:
                                builder.Append(CodeWriter.toParameterConstraintInfo(parameter) + " OUTPUT");
                                break;
                        }
                        // A comma follows a parameter whose ordinal is below the collection count;
                        // with ordinals 1, 2 and 3 and a Count of 3, commas follow 1 and 2 only.
                        if (parameter.OrdinalPosition < procedure.Parameters.Count) builder.Append(", ");
                    }
                }
                builder.Append(");\n");
            }
            builder.Append(indent + "/// </summary>\n");

            // Unlike the summary line and the method signature, param tags are written for every
            // parameter, whatever its ordinal or mode.
            foreach (Parameter item in procedure.Parameters)
            {
                builder.Append(indent + "/// <param name=\"" + CodeWriter.toLocalPropertyName(item) + "\">" + CodeWriter.toParameterConstraintInfo(item) + "</param>\n");
            }
            foreach (string item in additionalParams)
            {
                builder.Append(indent + "/// " + item + "\n");
            }
            builder.Append(indent + "/// <returns>The Procedure's return value.</returns>\n");
            return builder.ToString();
        }

        /// <summary>
        /// Emits the code that runs after execution and copies each INOUT value back into the ref
        /// argument of the same local name. It reads the out_ variable that
        /// toSqlParameterCollection declared. A DBNull value leaves the caller's argument
        /// unchanged; any other value is converted with toCSharpConvertDataType for the parameter's
        /// DbType.
        /// </summary>
        private static string toSqlParameterCollectionPropertySet(string indent, Procedure procedure)
        {
            if (procedure.Parameters.Count > 0)
            {
                int parameterCount = 0;
                StringBuilder builder = new StringBuilder();
                foreach (Parameter parameter in procedure.Parameters)
                {
                    if (parameter.OrdinalPosition > 0)
                    {
                        if (parameter.ParameterMode == Parameter.Modes.INOUT)
                        {
                            // A blank line goes before the first copy-back block only, separating
                            // it from the OnExecuted call.
                            if (parameterCount <= 0) builder.Append("\n");
                            builder.Append(indent + "if (out_" + CodeWriter.toLocalPropertyName(parameter) + ".Value != DBNull.Value)\n");
                            builder.Append(indent + "    " + CodeWriter.toLocalPropertyName(parameter) + " = " + CodeWriter.toCSharpConvertDataType(parameter.DbType, "out_" + CodeWriter.toLocalPropertyName(parameter) + ".Value") + ";\n");
                            parameterCount++;
                        }
                    }
                }
                // This trailing newline is added whenever there are parameters, even if none is
                // INOUT. With no parameters at all, the method returns nothing.
                builder.Append("\n");
                return builder.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Both arguments go straight to the base class, which supplies the codeTemplate that
        /// Generate writes into.
        /// </summary>
        public ProcedureClassCodeWriter(CodeTemplate codeTemplate, CodeWriter codeWriter)
            : base(codeTemplate, codeWriter)
        {
        }

        /// <summary>
        /// Gives the C# method name shared by all five overloads of a procedure. When
        /// includeProcedureSchemaName is set, the schema and the name are each passed through CSafe
        /// and joined with an underscore, so a schema prefix tells apart procedures that share a
        /// name. A null name yields UnknownProcedure.
        /// </summary>
        private string toMethodName(Procedure procedure)
        {
            if (procedure.Name != null)
            {
                return (includeProcedureSchemaName ? CodeWriter.CSafe(procedure.Schema) + "_" : "") + CodeWriter.CSafe(procedure.Name);
            }
            return "UnknownProcedure";
        }

        /// <summary>
        /// Builds the typed parameter list of the generated signatures, using the same filter and
        /// ref rule as toMethodCallParameters so the first overload's forwarding call matches. With
        /// supportNullableTypes each parameter gets the nullable C# type for its DbType; otherwise
        /// it gets the plain type. Generate appends each overload's out parameter after this list.
        /// </summary>
        private string toMethodParameters(Procedure procedure)
        {
            if (procedure.Parameters.Count > 0)
            {
                StringBuilder builder = new StringBuilder();
                int parameterCount = 0;
                foreach (Parameter parameter in procedure.Parameters)
                {
                    if (parameter.OrdinalPosition > 0 && parameter.ParameterMode != Parameter.Modes.OUT)
                    {
                        if (parameterCount > 0) builder.Append(", ");
                        if (parameter.ParameterMode == Parameter.Modes.INOUT) builder.Append("ref ");
                        if (supportNullableTypes)
                        {
                            builder.Append(CodeWriter.toCSharpNullableDataType(parameter.DbType) + " " + CodeWriter.toLocalPropertyName(parameter));
                        }
                        else
                        {
                            builder.Append(CodeWriter.toCSharpDataType(parameter.DbType) + " " + CodeWriter.toLocalPropertyName(parameter));
                        }
                        parameterCount++;
                    }
                }
                return builder.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Gives the name written inside the quoted literals passed to OnExecuting, OnExecuted and
        /// the command calls, as schema.name when includeProcedureSchemaName is set. Unlike
        /// toMethodName it is not passed through CSafe, because this text is the database object
        /// name.
        /// </summary>
        private string toSqlExpressionProcedureName(Procedure procedure)
        {
            if (procedure.Name != null) return (includeProcedureSchemaName ? procedure.Schema + "." : string.Empty) + procedure.Name;
            // With no name, the returned text closes the surrounding generated literal and
            // concatenates an identifier unknownProcedure between brackets.
            return "[\"+unknownProcedure+\"]";
        }

        /// <summary>
        /// Emits the code that builds the Parameters collection passed to every command call. IN
        /// parameters are added by name with their value and the user-defined type. INOUT
        /// parameters get a named SqlParameter variable, out_ plus the local name, so
        /// toSqlParameterCollectionPropertySet can read it back after execution. Parameters at
        /// ordinal 0 and in other modes produce no code here. A return_Value parameter is always
        /// added last.
        /// </summary>
        private string toSqlParameterCollection(string indent, Procedure procedure)
        {
            StringBuilder builder = new StringBuilder("\n");
            builder.Append(indent + "Parameters parameters = new Parameters();\n");

            foreach (Parameter parameter in procedure.Parameters)
            {
                if (parameter.OrdinalPosition > 0)
                {
                    switch (parameter.ParameterMode)
                    {
                        case Parameter.Modes.IN:
                            // Types that isCSharpDataTypeNullable accepts are tested with != null.
                            // Other types, which the signature declares as nullable under
                            // supportNullableTypes, are tested with HasValue, and an absent value
                            // becomes DBNull.
                            if (supportNullableTypes)
                            {
                                builder.Append(indent + "parameters.Add(\"" + parameter.ParameterName + "\", " + (CodeWriter.isCSharpDataTypeNullable(parameter.DbType) ? CodeWriter.toLocalPropertyName(parameter) + " != null ? (object)" + CodeWriter.toLocalPropertyName(parameter) + " : DBNull.Value" : CodeWriter.toLocalPropertyName(parameter) + ".HasValue ? (object)" + CodeWriter.toLocalPropertyName(parameter) + " : DBNull.Value") + ", " + CodeWriter.toStringValue(parameter.UserDefinedType) + ");\n");
                            }
                            else
                            {
                                // Without nullable support, value-type arguments are passed
                                // unchanged and so can never become DBNull; only types that
                                // isCSharpDataTypeNullable accepts are null-checked.
                                builder.Append(indent + "parameters.Add(\"" + parameter.ParameterName + "\", " + (CodeWriter.isCSharpDataTypeNullable(parameter.DbType) ? CodeWriter.toLocalPropertyName(parameter) + " != null ? (object)" + CodeWriter.toLocalPropertyName(parameter) + " : DBNull.Value" : CodeWriter.toLocalPropertyName(parameter)) + ", " + CodeWriter.toStringValue(parameter.UserDefinedType) + ");\n");
                            }
                            break;
                        case Parameter.Modes.INOUT:
                            // The size argument is written only when MaxLength has text. That text
                            // is inserted verbatim as a C# expression, so it must be a valid
                            // numeric literal.
                            if (string.IsNullOrEmpty(parameter.MaxLength))
                            {
                                builder.Append(indent + "SqlParameter out_" + CodeWriter.toLocalPropertyName(parameter) + " = new SqlParameter(\"" + parameter.ParameterName + "\", " + CodeWriter.toSqlDbType(parameter) + ");\n");
                            }
                            else
                            {
                                builder.Append(indent + "SqlParameter out_" + CodeWriter.toLocalPropertyName(parameter) + " = new SqlParameter(\"" + parameter.ParameterName + "\", " + CodeWriter.toSqlDbType(parameter) + ", " + parameter.MaxLength + ");\n");
                            }
                            builder.Append(indent + "out_" + CodeWriter.toLocalPropertyName(parameter) + ".Direction = ParameterDirection.InputOutput;\n");
                            if (supportNullableTypes)
                            {
                                builder.Append(indent + "out_" + CodeWriter.toLocalPropertyName(parameter) + ".Value = " + (CodeWriter.isCSharpDataTypeNullable(parameter.DbType) ? CodeWriter.toLocalPropertyName(parameter) + " != null ? (object)" + CodeWriter.toLocalPropertyName(parameter) + " : DBNull.Value" : CodeWriter.toLocalPropertyName(parameter) + ".HasValue ? (object)" + CodeWriter.toLocalPropertyName(parameter) + " : DBNull.Value") + ";\n");
                            }
                            else
                            {
                                // Casting to object before ?? turns a null reference into DBNull
                                // and boxes a value type unchanged.
                                builder.Append(indent + "out_" + CodeWriter.toLocalPropertyName(parameter) + ".Value = (object)" + CodeWriter.toLocalPropertyName(parameter) + " ?? DBNull.Value;\n");
                            }
                            builder.Append(indent + "parameters.Add(out_" + CodeWriter.toLocalPropertyName(parameter) + ");\n");
                            break;
                    }
                }
            }
            builder.Append("\n");
            // The return value is always declared as an Int with ReturnValue direction. The
            // generated methods read it through return_Value and convert it with Convert.ToInt32
            // after the call.
            builder.Append(indent + "SqlParameter return_Value = new SqlParameter(\"@RETURN_VALUE\", SqlDbType.Int);\n");
            builder.Append(indent + "return_Value.Direction = ParameterDirection.ReturnValue;\n");
            builder.Append(indent + "parameters.Add(return_Value);\n");
            builder.Append("\n");
            return builder.ToString();
        }

        /// <summary>
        /// Writes five overloads for each stored procedure in the list and inserts them in place of
        /// the //Public Methods marker in the template's Code builder, which is also the return
        /// value. Because Replace changes that builder in place and removes the marker, a second
        /// call on the same template finds no marker and adds nothing.
        /// </summary>
        public StringBuilder Generate(List<Procedure> procedures)
        {
            StringBuilder builder = new StringBuilder();
            int procedureCount = 0;
            //Public Methods
            foreach (Procedure procedure in procedures)
            {
                // Entries of any other Types value are passed over and don't count toward
                // procedureCount.
                if (procedure.Type == Procedure.Types.StoredProcedure)
                {
                    // Procedures after the first are set apart by a blank line. The last overload
                    // of each procedure ends without a newline, so this separator also ends the
                    // previous one.
                    if (procedureCount > 0) builder.Append("\n\n");
                    // Both lists are computed once and reused by every overload of this procedure.
                    // When a list is empty, no comma is put before the appended out parameter or
                    // argument.
                    string methodParameters = toMethodParameters(procedure), methodCallParameters = toMethodCallParameters(procedure);

                    /** Int32 procedure(); **/
                    builder.Append(toSummaryDescription(procedure, "        ", true));
                    // The first overload forwards to the responseValue overload and discards
                    // responseValue, so it runs ExecuteNonQuery and returns the procedure's return
                    // value. INOUT values come back through the ref arguments it passes on.
                    builder.Append("        public Int32 " + toMethodName(procedure) + "(" + methodParameters + ")\n");
                    builder.Append("        {\n");
                    builder.Append("            Int32 responseValue = 0;\n");
                    builder.Append("            return this." + toMethodName(procedure) + "(" + methodCallParameters + (string.IsNullOrEmpty(methodCallParameters) ? "" : ", ") + "out responseValue);\n");
                    builder.Append("        }");
                    builder.Append("\n");

                    /** Int32 procedure(out Int32 responseValue); **/
                    builder.Append(toSummaryDescription(procedure, "        ", false, "<param name=\"responseValue\">The amount of records affected.</param>"));
                    builder.Append("        public Int32 " + toMethodName(procedure) + "(" + methodParameters + (string.IsNullOrEmpty(methodParameters) ? "" : ", ") + "out Int32 responseValue)\n");
                    builder.Append("        {\n");
                    builder.Append("            Int32 returnValue = 0;\n");
                    // startedAt is taken before the parameters are built and passed to both
                    // OnExecuting and OnExecuted, so both events get the same start time.
                    builder.Append("            DateTime startedAt = System.DateTime.Now;\n");
                    builder.Append(this.toSqlParameterCollection("            ", procedure));
                    builder.Append("            OnExecuting(\"" + toSqlExpressionProcedureName(procedure) + "\", startedAt);\n");
                    // responseValue receives whatever ExecuteNonQuery returns, which the doc
                    // describes as records affected. The procedure's own return value comes from
                    // return_Value instead.
                    builder.Append("            responseValue = this.command.ExecuteNonQuery(\"" + toSqlExpressionProcedureName(procedure) + "\", CommandType.StoredProcedure, parameters.ToArray());\n");
                    builder.Append("            OnExecuted(\"" + toSqlExpressionProcedureName(procedure) + "\", startedAt);\n");
                    // INOUT values are copied back after OnExecuted and before the return value is
                    // read. This relies on the out_ variables declared earlier in the same
                    // generated method.
                    builder.Append(toSqlParameterCollectionPropertySet("            ", procedure));
                    builder.Append("            returnValue = Convert.ToInt32(return_Value.Value);\n");
                    builder.Append("\n");
                    builder.Append("            return returnValue;\n");
                    builder.Append("        }");
                    builder.Append("\n");

                    /** Int32 procedure(out DataTable dataTable); **/
                    builder.Append(toSummaryDescription(procedure, "        ", false, "<param name=\"dataTable\">The populated DateTable.</param>"));
                    builder.Append("        public Int32 " + toMethodName(procedure) + "(" + methodParameters + (string.IsNullOrEmpty(methodParameters) ? "" : ", ") + "out DataTable dataTable)\n");
                    builder.Append("        {\n");
                    builder.Append("            Int32 returnValue = 0;\n");
                    builder.Append("            DateTime startedAt = System.DateTime.Now;\n");
                    builder.Append(this.toSqlParameterCollection("            ", procedure));
                    builder.Append("            OnExecuting(\"" + toSqlExpressionProcedureName(procedure) + "\", startedAt);\n");
                    builder.Append("            dataTable = this.command.ExecuteDataTable(\"" + toSqlExpressionProcedureName(procedure) + "\", CommandType.StoredProcedure, parameters.ToArray());\n");
                    builder.Append("            OnExecuted(\"" + toSqlExpressionProcedureName(procedure) + "\", startedAt);\n");
                    builder.Append("\n");
                    // The table is named tbl_ plus the CSafe form of the bare procedure name,
                    // without the schema even when includeProcedureSchemaName is set.
                    builder.Append("            dataTable.TableName = \"tbl_" + CodeWriter.CSafe(procedure.Name) + "\";\n");
                    builder.Append(toSqlParameterCollectionPropertySet("            ", procedure));
                    builder.Append("            returnValue = Convert.ToInt32(return_Value.Value);\n");
                    builder.Append("\n");
                    builder.Append("            return returnValue;\n");
                    builder.Append("        }");
                    builder.Append("\n");

                    /** Int32 procedure(out DataSet dataSet); **/
                    builder.Append(toSummaryDescription(procedure, "        ", false, "<param name=\"dataSet\">The populated DateSet.</param>"));
                    builder.Append("        public Int32 " + toMethodName(procedure) + "(" + methodParameters + (string.IsNullOrEmpty(methodParameters) ? "" : ", ") + "out DataSet dataSet)\n");
                    builder.Append("        {\n");
                    builder.Append("            Int32 returnValue = 0;\n");
                    builder.Append("            DateTime startedAt = System.DateTime.Now;\n");
                    builder.Append(this.toSqlParameterCollection("            ", procedure));
                    builder.Append("            OnExecuting(\"" + toSqlExpressionProcedureName(procedure) + "\", startedAt);\n");
                    builder.Append("            dataSet = this.command.ExecuteDataSet(\"" + toSqlExpressionProcedureName(procedure) + "\", CommandType.StoredProcedure, parameters.ToArray());\n");
                    builder.Append("            OnExecuted(\"" + toSqlExpressionProcedureName(procedure) + "\", startedAt);\n");
                    builder.Append("\n");
                    // The data set is named the same way, with a ds_ prefix.
                    builder.Append("            dataSet.DataSetName = \"ds_" + CodeWriter.CSafe(procedure.Name) + "\";\n");
                    builder.Append(toSqlParameterCollectionPropertySet("            ", procedure));
                    builder.Append("            returnValue = Convert.ToInt32(return_Value.Value);\n");
                    builder.Append("\n");
                    builder.Append("            return returnValue;\n");
                    builder.Append("        }");
                    builder.Append("\n");

                    /** Int32 procedure(out SqlDataReader dataReader); **/
                    builder.Append(toSummaryDescription(procedure, "        ", false, "<param name=\"dataReader\">The DataReader that will be returned.</param>"));
                    builder.Append("        public Int32 " + toMethodName(procedure) + "(" + methodParameters + (string.IsNullOrEmpty(methodParameters) ? "" : ", ") + "out SqlDataReader dataReader)\n");
                    builder.Append("        {\n");
                    builder.Append("            Int32 returnValue = 0;\n");
                    builder.Append("            DateTime startedAt = System.DateTime.Now;\n");
                    builder.Append(this.toSqlParameterCollection("            ", procedure));
                    builder.Append("            OnExecuting(\"" + toSqlExpressionProcedureName(procedure) + "\", startedAt);\n");
                    // The reader goes to the caller through the out parameter and is not closed in
                    // the generated method, so closing it is left to the caller.
                    builder.Append("            dataReader = this.command.ExecuteReader(\"" + toSqlExpressionProcedureName(procedure) + "\", CommandType.StoredProcedure, parameters.ToArray());\n");
                    builder.Append("            OnExecuted(\"" + toSqlExpressionProcedureName(procedure) + "\", startedAt);\n");
                    builder.Append(toSqlParameterCollectionPropertySet("            ", procedure));
                    builder.Append("            returnValue = Convert.ToInt32(return_Value.Value);\n");
                    builder.Append("\n");
                    builder.Append("            return returnValue;\n");
                    builder.Append("        }");

                    // Counted only after all five overloads are written, so the separator check
                    // sees stored procedures alone.
                    procedureCount++;
                }
            }
            // Replace swaps every occurrence of the marker in the template's own builder, and that
            // same builder is returned.
            this.codeTemplate.Code.Replace("//Public Methods", builder.ToString());
            return this.codeTemplate.Code;
        }
    }

}
