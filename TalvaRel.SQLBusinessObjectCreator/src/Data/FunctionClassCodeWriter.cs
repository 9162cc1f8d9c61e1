/*
 * Turns a list of database function descriptions into C# method source text and splices it into a
 * class template at the "//Public Methods" marker. Generate walks the functions in order. For each
 * one it uses the private helpers to build the method name, the C# parameter list, a documentation
 * comment, the parameter-collection code and the SQL call text, then emits one method for a scalar
 * function and six chained overloads for a table-valued one. The helpers read the base-class
 * settings includeFunctionSchemaName and supportNullableTypes, so the same function can yield
 * different names and parameter types depending on those flags. Parameters at ordinal position 0
 * are skipped by every helper, and OUT parameters are left out of the C# signatures and forwarding
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace TalvaRel.SQLBusinessObjectCreator.Data
{
    /// <summary>
    /// Writes the public-method section of a generated class for database functions; codeTemplate
    /// and the two flags it reads come from ClassCodeWriterBase.
    /// </summary>
    public class FunctionClassCodeWriter : ClassCodeWriterBase
    {
        public FunctionClassCodeWriter(CodeTemplate codeTemplate, CodeWriter codeWriter)
            : base(codeTemplate, codeWriter)
        {
        }

        /// <summary>
        /// Builds the C# method name from the CSafe form of the schema and name, joined by an
        /// underscore when includeFunctionSchemaName is set. For schema dbo and name GetTotal this
        /// gives dbo_GetTotal, if CSafe leaves both unchanged. A null name yields UnknownFunction,
        /// so a method name is still produced.
        /// </summary>
        private string toMethodName(Function function)
        {
            return function.Name != null ?
                (includeFunctionSchemaName ? CodeWriter.CSafe(function.Schema) + "_" : "") + CodeWriter.CSafe(function.Name) :
                "UnknownFunction";
        }

        /// <summary>
        /// Builds the comma-separated C# parameter declarations for the generated signature. Only
        /// parameters with ordinal above 0 and a mode other than OUT are included. Because a
        /// separate counter, not the ordinal, decides where commas go, skipped entries leave no
        /// stray separators.
        /// </summary>
        private string toMethodParameters(Function function)
        {
            if (function.Parameters.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                int count = 0;

                foreach (Parameter p in function.Parameters)
                {
                    if ((p.OrdinalPosition > 0) && (p.ParameterMode != Parameter.Modes.OUT))
                    {
                        if (count > 0)
                            sb.Append(", ");

                        // With supportNullableTypes the declared type comes from
                        // toCSharpNullableDataType, and the generated parameter code later tests
                        // such values with HasValue when the type is not reported as nullable.
                        if (supportNullableTypes)
                            sb.Append(CodeWriter.toCSharpNullableDataType(p.DbType) + " " + CodeWriter.toLocalPropertyName(p));
                        else
                            sb.Append(CodeWriter.toCSharpDataType(p.DbType) + " " + CodeWriter.toLocalPropertyName(p));

                        count++;
                    }
                }

                return sb.ToString();
            }

            // A function with no parameters yields an empty list, giving a signature such as
            // GetTotal().
            return string.Empty;
        }

        /// <summary>
        /// Produces the function name as written inside generated SQL and event strings:
        /// schema-qualified with a dot when includeFunctionSchemaName is set, e.g. dbo.GetTotal,
        /// and without CSafe. The null-name fallback holds escaped quotes and plus signs. Because
        /// the result is placed inside generated string literals, it closes the literal,
        /// concatenates an identifier named unknownFunction, and reopens the literal.
        /// </summary>
        private string toSqlExpressionFunctionName(Function function)
        {
            return (function.Name != null) ?
                (includeFunctionSchemaName ? function.Schema + "." : string.Empty) + function.Name :
                "[\"+unknownFunction+\"]";
        }

        /// <summary>
        /// Emits code that declares a collection named parameters and adds one entry for each
        /// parameter with ordinal above 0. Each entry holds the database parameter name, a value
        /// expression and CodeWriter.toStringValue of the user-defined type. Every line is prefixed
        /// with indent to match the generated method body, and the variable name parameters is what
        /// the ExecuteScalar and ExecuteDataTable calls written by Generate refer to.
        /// </summary>
        private string toSqlParameterCollection(string indent, Function function)
        {
            StringBuilder sb = new StringBuilder(indent + "Parameters parameters = new Parameters();\n");

            foreach (Parameter p in function.Parameters)
            {
                if (p.OrdinalPosition > 0)
                {
                    // With nullable support, types reported as nullable are tested against null
                    // and the rest are tested with HasValue. Either way a missing value becomes
                    // DBNull.Value. The cast to object gives both branches of the generated
                    // conditional one common type.
                    if (supportNullableTypes)
                        sb.Append(indent + "parameters.Add(\"" + p.ParameterName + "\", " + (CodeWriter.isCSharpDataTypeNullable(p.DbType) ? (CodeWriter.toLocalPropertyName(p) + " != null ? (object)" + CodeWriter.toLocalPropertyName(p) + " : DBNull.Value") : (CodeWriter.toLocalPropertyName(p) + ".HasValue ? (object)" + CodeWriter.toLocalPropertyName(p) + " : DBNull.Value")) + ", " + CodeWriter.toStringValue(p.UserDefinedType) + ");\n");
                    else
                        sb.Append(indent + "parameters.Add(\"" + p.ParameterName + "\", " + (CodeWriter.isCSharpDataTypeNullable(p.DbType) ? (CodeWriter.toLocalPropertyName(p) + " != null ? (object)" + CodeWriter.toLocalPropertyName(p) + " : DBNull.Value") : CodeWriter.toLocalPropertyName(p)) + ", " + CodeWriter.toStringValue(p.UserDefinedType) + ");\n");
                }
            }

            return sb.ToString();
        }

        private string toSqlParameterNames(Function function)
        {
            StringBuilder sb = new StringBuilder();
            int count = 0;

            foreach (Parameter p in function.Parameters)
            {
                if (p.OrdinalPosition > 0)
                {
                    if (count > 0)
                        sb.Append(", ");

                    sb.Append(p.ParameterName);
                    count++;
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Builds the XML documentation block for one generated method. When helpText is true, the
        /// function's HelpText lines are first copied, right-trimmed, into a CDATA block. Generate
        /// requests this only for the first method of each function, so the text appears once per
        /// function.
        /// </summary>
        static private string toSummaryDescription(Function function, string indent, bool helpText)
        {
            StringBuilder sb = new StringBuilder();

            if (helpText)
            {
                sb.Append(indent + "/// <![CDATA[\n");
                foreach (string line in function.HelpText.Lines)
                    sb.Append(indent + "/// " + line.TrimEnd() + "\n");
                sb.Append(indent + "/// ]]>\n");
            }

            // Description
            sb.Append(indent + "/// <summary>\n");
            // The summary line holds the name, prefixed by the schema whenever one is set,
            // regardless of includeFunctionSchemaName. With no parameters the line ends here with
            // "();". Otherwise it is left open, so the parenthesised list below continues on the
            // same line.
            sb.Append(indent + "/// " + ((string.IsNullOrEmpty(function.Schema)) ? string.Empty : (function.Schema + ".")) + function.Name + ((function.Parameters.Count == 0) ? "();\n" : string.Empty));

            if (function.Parameters.Count > 0)
            {
                sb.Append("(");
                foreach (Parameter p in function.Parameters)
                    if (p.OrdinalPosition > 0)
                    {
                        // IN parameters show their constraint info and INOUT ones add OUTPUT; OUT
                        // parameters write nothing here but still go through the separator check.
                        switch (p.ParameterMode)
                        {
                            case Parameter.Modes.IN: sb.Append(CodeWriter.toParameterConstraintInfo(p)); break;
                            case Parameter.Modes.INOUT: sb.Append(CodeWriter.toParameterConstraintInfo(p) + " OUTPUT"); break;
                        }

                        // The separator depends on the ordinal rather than a counter: with
                        // ordinals 1 and 2 and Parameters.Count of 2, a comma follows only
                        // parameter 1.
                        if (p.OrdinalPosition < function.Parameters.Count)
                            sb.Append(", ");
                    }
                sb.Append(");\n");
            }

            sb.Append(indent + "/// </summary>\n");


            // Parameters
            foreach (Parameter p in function.Parameters)
                if (p.OrdinalPosition > 0)
                    sb.Append(indent + "/// <param name=\"" + CodeWriter.toLocalPropertyName(p) + "\">" + CodeWriter.toParameterConstraintInfo(p) + "</param>\n");

            // A returns tag is added only when the first parameter is an OUT entry flagged
            // IsResult; its constraint info describes the returned value.
            if((function.Parameters.Count > 0) && (function.Parameters[0].ParameterMode == Parameter.Modes.OUT) && (function.Parameters[0].IsResult))
                sb.Append(indent + "/// <returns>" + CodeWriter.toParameterConstraintInfo(function.Parameters[0]) + "</returns>\n");

            return sb.ToString();
        }

        /// <summary>
        /// Builds the methods for all functions in list order and substitutes them for the template
        /// marker. The method name and parameter list are computed once per function and reused by
        /// every overload. Function types other than Scalar, InlineTable and MultiStatementTable
        /// add no code but still count toward the separators.
        /// </summary>
        public StringBuilder Generate(List<Function> functions)
        {
            StringBuilder methodsCode = new StringBuilder();
            // Counts processed functions so that a line break is written between methods but not
            // after the last one.
            int count = 0;

            foreach (Function function in functions)
            {
                string methodName = toMethodName(function);
                string methodParameters = toMethodParameters(function);

                switch (function.Type)
                {
                    // A scalar function becomes a single method that returns the non-nullable C#
                    // form of ReturnType. It runs "select name(args)" through ExecuteScalar,
                    // between OnExecuting and OnExecuted calls that both receive the same
                    // startedAt.
                    case Function.Types.Scalar:
                        methodsCode.Append(toSummaryDescription(function, "        ", true));
                        methodsCode.Append("        public " + CodeWriter.toCSharpDataType(function.ReturnType) + " " + methodName + "(" + methodParameters + ")\n");
                        methodsCode.Append("        {\n");
                        methodsCode.Append("            DateTime startedAt = System.DateTime.Now;\n");
                        methodsCode.Append(toSqlParameterCollection("            ", function));
                        methodsCode.Append("\n");
                        methodsCode.Append("            OnExecuting(\"" + toSqlExpressionFunctionName(function) + "\", startedAt);\n");
                        methodsCode.Append("            Object obj = this.command.ExecuteScalar(\"select " + toSqlExpressionFunctionName(function) + "(" + toSqlParameterNames(function) + ")\", parameters.ToArray());\n");
                        methodsCode.Append("            OnExecuted(\"" + toSqlExpressionFunctionName(function) + "\", startedAt);\n");
                        methodsCode.Append("\n");
                        // Both null and DBNull.Value return toCSharpDefaultValue of the return
                        // type; any other value is converted from obj by toCSharpConvertDataType.
                        methodsCode.Append("            if (obj == null || obj == DBNull.Value)\n");
                        methodsCode.Append("                return " + CodeWriter.toCSharpDefaultValue(function.ReturnType) + ";\n");
                        methodsCode.Append("            else\n");
                        methodsCode.Append("                return " + CodeWriter.toCSharpConvertDataType(function.ReturnType, "obj") + ";\n");
                        methodsCode.Append("        }");
                        break;

                    // Table-valued functions get six DataTable overloads. The arguments-only
                    // overload passes string.Empty as the filter, the filter overload adds null
                    // filterParameters, and the next one adds an empty sort. The sort overload
                    // inserts "*" as the select expression, and the select/filter/sort overload
                    // passes null filterParameters. All of them end in the last overload, which
                    // runs the query.
                    case Function.Types.InlineTable:
                    case Function.Types.MultiStatementTable:
                        methodsCode.Append(toSummaryDescription(function, "        ", true));
                        methodsCode.Append("        /// <returns>A Populated DataTable.</returns>\n");
                        methodsCode.Append("        public DataTable " + methodName + "(" + methodParameters + ")\n");
                        methodsCode.Append("        {\n");
                        methodsCode.Append("           return this." + methodName + "(");
                        // Each forwarding call lists the C# local names of the same parameters
                        // that toMethodParameters declared. The comma test uses <=, which holds
                        // for ordinals 1 through Count, so each argument is followed by a comma
                        // and the trailing literal completes the list. With arguments a and b this
                        // writes this.GetTotal(a, b, string.Empty).
                        foreach (Parameter p in function.Parameters)
                            if ((p.OrdinalPosition > 0) && (p.ParameterMode != Parameter.Modes.OUT))
                            {
                                methodsCode.Append(CodeWriter.toLocalPropertyName(p));
                                if (p.OrdinalPosition <= function.Parameters.Count)
                                    methodsCode.Append(", ");
                            }
                        methodsCode.Append("string.Empty);\n");
                        methodsCode.Append("        }\n");

                        methodsCode.Append(toSummaryDescription(function, "        ", false));
                        methodsCode.Append("        /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
                        methodsCode.Append("        /// <returns>A Populated DataTable.</returns>\n");
                        // CommaSeparateParams receives the function's parameter list, which may be
                        // empty, along with the extra parameter text for this overload.
                        methodsCode.Append("        public DataTable " + methodName + "(" + CodeWriter.CommaSeparateParams(methodParameters, "string filterExpression") + ")\n");
                        methodsCode.Append("        {\n");
                        methodsCode.Append("           return this." + methodName + "(");
                        foreach (Parameter p in function.Parameters)
                            if ((p.OrdinalPosition > 0) && (p.ParameterMode != Parameter.Modes.OUT))
                            {
                                methodsCode.Append(CodeWriter.toLocalPropertyName(p));
                                if (p.OrdinalPosition <= function.Parameters.Count)
                                    methodsCode.Append(", ");
                            }
                        methodsCode.Append("filterExpression, null);\n");
                        methodsCode.Append("        }\n");

                        methodsCode.Append(toSummaryDescription(function, "        ", false));
                        methodsCode.Append("        /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
                        methodsCode.Append("        /// <param name=\"filterParameters\">The Filter Parameters.</param>\n");
                        methodsCode.Append("        /// <returns>A Populated DataTable.</returns>\n");
                        methodsCode.Append("        public DataTable " + methodName + "(" + CodeWriter.CommaSeparateParams(methodParameters, "string filterExpression, Parameters filterParameters") + ")\n");
                        methodsCode.Append("        {\n");
                        methodsCode.Append("           return this." + methodName + "(");
                        foreach (Parameter p in function.Parameters)
                            if ((p.OrdinalPosition > 0) && (p.ParameterMode != Parameter.Modes.OUT))
                            {
                                methodsCode.Append(CodeWriter.toLocalPropertyName(p));
                                if (p.OrdinalPosition <= function.Parameters.Count)
                                    methodsCode.Append(", ");
                            }
                        methodsCode.Append("filterExpression, filterParameters, string.Empty);\n");
                        methodsCode.Append("        }\n");

                        methodsCode.Append(toSummaryDescription(function, "        ", false));
                        methodsCode.Append("        /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
                        methodsCode.Append("        /// <param name=\"filterParameters\">The Filter Parameters.</param>\n");
                        methodsCode.Append("        /// <param name=\"sortExpression\">The Sort Expression.</param>\n");
                        methodsCode.Append("        /// <returns>A Populated DataTable.</returns>\n");
                        methodsCode.Append("        public DataTable " + methodName + "(" + CodeWriter.CommaSeparateParams(methodParameters, "string filterExpression, Parameters filterParameters, string sortExpression") + ")\n");
                        methodsCode.Append("        {\n");
                        methodsCode.Append("           return this." + methodName + "(");
                        // Same argument loop as the other overloads; the "*" placed after the
                        // arguments becomes the select expression of the final overload.
                        foreach (Parameter p in function.Parameters)
                            if ((p.OrdinalPosition > 0) && (p.ParameterMode != Parameter.Modes.OUT))
                            {
                                methodsCode.Append(CodeWriter.toLocalPropertyName(p));
                                if (p.OrdinalPosition <= function.Parameters.Count)
                                    methodsCode.Append(", ");
                            }
                        methodsCode.Append("\"*\", filterExpression, filterParameters, sortExpression);\n");
                        methodsCode.Append("        }\n");

                        methodsCode.Append(toSummaryDescription(function, "        ", false));
                        methodsCode.Append("        /// <param name=\"selectExpression\">The Select Expression.</param>\n");
                        methodsCode.Append("        /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
                        methodsCode.Append("        /// <param name=\"sortExpression\">The Sort Expression.</param>\n");
                        methodsCode.Append("        /// <returns>A Populated DataTable.</returns>\n");
                        methodsCode.Append("        public DataTable " + methodName + "(" + CodeWriter.CommaSeparateParams(methodParameters, "string selectExpression, string filterExpression, string sortExpression") + ")\n");
                        methodsCode.Append("        {\n");
                        methodsCode.Append("           return this." + methodName + "(");
                        foreach (Parameter p in function.Parameters)
                            if ((p.OrdinalPosition > 0) && (p.ParameterMode != Parameter.Modes.OUT))
                            {
                                methodsCode.Append(CodeWriter.toLocalPropertyName(p));
                                if (p.OrdinalPosition <= function.Parameters.Count)
                                    methodsCode.Append(", ");
                            }
                        methodsCode.Append("selectExpression, filterExpression, null, sortExpression);\n");
                        methodsCode.Append("        }\n");

                        methodsCode.Append(toSummaryDescription(function, "        ", false));
                        methodsCode.Append("        /// <param name=\"selectExpression\">The Select Expression.</param>\n");
                        methodsCode.Append("        /// <param name=\"filterExpression\">The Filter Expression.</param>\n");
                        methodsCode.Append("        /// <param name=\"filterParameters\">The Filter Parameters.</param>\n");
                        methodsCode.Append("        /// <param name=\"sortExpression\">The Sort Expression.</param>\n");
                        methodsCode.Append("        /// <returns>A Populated DataTable.</returns>\n");
                        // The final overload binds the function arguments first and then appends
                        // any filterParameters to the same collection passed to ExecuteDataTable.
                        // It replaces an empty select with *, then builds "select X from
                        // name(args)" with optional where and order by clauses.
                        methodsCode.Append("        public DataTable " + methodName + "(" + CodeWriter.CommaSeparateParams(methodParameters, "string selectExpression, string filterExpression, Parameters filterParameters, string sortExpression") + ")\n");
                        methodsCode.Append("        {\n");
                        methodsCode.Append(toSqlParameterCollection("           ", function));
                        methodsCode.Append("           DateTime startedAt = System.DateTime.Now;\n");
                        methodsCode.Append("           DataTable result;\n");
                        methodsCode.Append("\n");
                        methodsCode.Append("           if(filterParameters != null)\n");
                        methodsCode.Append("               parameters.AddRange(filterParameters);\n");
                        methodsCode.Append("\n");
                        methodsCode.Append("           if(string.IsNullOrEmpty(selectExpression))\n");
                        methodsCode.Append("               selectExpression = \"*\";\n");
                        methodsCode.Append("\n");
                        methodsCode.Append("           StringBuilder cmd = new StringBuilder();\n");
                        // The filter and sort texts are appended directly to the command text,
                        // while function arguments go through the parameter collection, e.g.
                        // "select * from dbo.GetTotal(@a) where x > 1 order by x".
                        methodsCode.Append("           cmd.Append(\"select \"+  selectExpression +\" from " + toSqlExpressionFunctionName(function) + "(" + toSqlParameterNames(function) + ")\");\n");
                        methodsCode.Append("\n");
                        methodsCode.Append("           if(!string.IsNullOrEmpty(filterExpression))\n");
                        methodsCode.Append("               cmd.Append(\" where \"+ filterExpression);\n");
                        methodsCode.Append("\n");
                        methodsCode.Append("           if(!string.IsNullOrEmpty(sortExpression))\n");
                        methodsCode.Append("               cmd.Append(\" order by \"+ sortExpression);\n");
                        methodsCode.Append("\n");
                        // OnExecuting and OnExecuted receive the startedAt captured near the top
                        // of the generated method and bracket the ExecuteDataTable call.
                        methodsCode.Append("           OnExecuting(\"" + toSqlExpressionFunctionName(function) + "\", startedAt);\n");
                        methodsCode.Append("           result = this.command.ExecuteDataTable(cmd.ToString(), parameters.ToArray());\n");
                        methodsCode.Append("           OnExecuted(\"" + toSqlExpressionFunctionName(function) + "\", startedAt);\n");
                        methodsCode.Append("\n");
                        methodsCode.Append("           return result;\n");
                        methodsCode.Append("        }");
                        break;
                }

                // No line break follows the last function's code.
                count++;
                if (count < functions.Count)
                    methodsCode.Append("\n");
            }
            // StringBuilder.Replace changes the template's Code in place and replaces every
            // occurrence of the marker. The same builder is returned, so the marker has already
            // been replaced in that template after one call.
            codeTemplate.Code.Replace("//Public Methods", methodsCode.ToString());
            return codeTemplate.Code;
        }
    }
}
