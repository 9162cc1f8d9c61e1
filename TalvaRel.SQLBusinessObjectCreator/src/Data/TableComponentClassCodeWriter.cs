/*
 * Builds, as C# source text in a StringBuilder, one Component subclass per table that wraps the
 * table's generated business object. The constructor copies the database type, naming flags,
 * access modifier and nullable setting from another CodeWriter, so this output follows the same
 * settings as the table classes. Generate derives the namespaces and class name, then appends the
 * class line by line with "\n" breaks. The emitted code expects the business object class to offer
 * FilterExpression, SortExpression, DataSource and Dispose.
 */
using System;
using System.Text;

namespace TalvaRel.SQLBusinessObjectCreator.Data
{
    /// <summary>
    /// Writes a designer component (Tables\Components\&lt;class&gt;.cs) that wraps a table's
    /// business object, so the table can be dropped on a form and bound through DataSource.
    /// </summary>
    public class TableComponentClassCodeWriter : CodeWriter
    {
        /// <summary>
        /// May be null or empty; the root namespace is then just "Database".
        /// </summary>
        private readonly string defaultNameSpace;

        /// <summary>
        /// The first five settings pass through the base constructor; access modifier and nullable
        /// setting are assigned to the inherited fields afterwards.
        /// </summary>
        public TableComponentClassCodeWriter(CodeWriter codeWriter, string defaultNameSpace)
            : base(codeWriter.DatabaseType, codeWriter.IncludeTableSchemaName, codeWriter.IncludeTableNameOnColumn,
                codeWriter.IncludeFunctionSchemaName, codeWriter.IncludeProcedureSchemaName)
        {
            this.accessModifier = codeWriter.AccessModifier;
            this.supportNullableTypes = codeWriter.UseNullableTypes;
            this.defaultNameSpace = defaultNameSpace;
        }

        public StringBuilder Generate(Table table)
        {
            // E.g. "Acme.Data" gives "Acme.Data.Database"; an empty value gives "Database".
            string rootNameSpace = (String.IsNullOrEmpty(this.defaultNameSpace) ? "" : this.defaultNameSpace + ".") + "Database";
            // Must match the namespace the table class is generated in; with the schema flag on,
            // the schema passed through CSafe is appended as one more segment.
            string tableNameSpace = rootNameSpace + ".Tables" + (this.includeTableSchemaName ? "." + CodeWriter.CSafe(table.SchemaName) : "");
            // The same name as the business object class, which is why the field type below must
            // be fully qualified.
            string className = TableClassCodeWriter.toClassName(table);
            // global:: is needed because the component shares the class name, so an unqualified
            // name inside the component would resolve to the component itself.
            string tableType = "global::" + tableNameSpace + "." + className;

            StringBuilder code = new StringBuilder();
            code.Append("using System;\n");
            code.Append("using System.ComponentModel;\n");
            code.Append("\n");
            // This namespace never includes the schema segment, whatever the schema flag.
            code.Append("namespace " + rootNameSpace + ".Tables.Components\n");
            code.Append("{\n");
            code.Append(CodeWriter.toSummaryDescription("Component that gives design-time access to " + table.DisplayName + ".", "    "));
            // ToolboxItem(true) lets the generated component appear in the designer toolbox.
            code.Append("    [DesignerCategory(\"Component\"), ToolboxItem(true)]\n");
            code.Append("    " + CodeWriter.toAccessModifier(this.accessModifier) + " class " + className + " : Component\n");
            code.Append("    {\n");
            // The field initializer gives each component instance its own business object from
            // construction.
            code.Append("        private " + tableType + " businessObject = new " + tableType + "();\n");
            code.Append("\n");
            code.Append(CodeWriter.toSummaryDescription("Gets the business object of the table.", "        "));
            // Browsable(false) keeps this property and DataSource out of the property grid.
            code.Append("        [Browsable(false)]\n");
            code.Append("        public " + tableType + " BusinessObject\n");
            code.Append("        {\n");
            code.Append("            get { return this.businessObject; }\n");
            code.Append("        }\n");
            code.Append(CodeWriter.toSummaryDescription("Gets or Sets the FilterExpression used to fill the DataSource.", "        "));
            // DefaultValue("") lets the designer treat an empty filter as unchanged.
            code.Append("        [DefaultValue(\"\")]\n");
            code.Append("        public string FilterExpression\n");
            code.Append("        {\n");
            code.Append("            get { return this.businessObject.FilterExpression; }\n");
            code.Append("            set { this.businessObject.FilterExpression = value; }\n");
            code.Append("        }\n");
            code.Append(CodeWriter.toSummaryDescription("Gets or Sets the SortExpression used to fill the DataSource.", "        "));
            code.Append("        [DefaultValue(\"\")]\n");
            code.Append("        public string SortExpression\n");
            code.Append("        {\n");
            code.Append("            get { return this.businessObject.SortExpression; }\n");
            code.Append("            set { this.businessObject.SortExpression = value; }\n");
            code.Append("        }\n");
            code.Append(CodeWriter.toSummaryDescription("Gets a Data Source that offers complex data binding.", "        "));
            code.Append("        [Browsable(false)]\n");
            code.Append("        public object DataSource\n");
            code.Append("        {\n");
            code.Append("            get { return this.businessObject.DataSource; }\n");
            code.Append("        }\n");
            code.Append("\n");
            code.Append("        protected override void Dispose(bool disposing)\n");
            code.Append("        {\n");
            // Nulling the field after disposing means a second Dispose call skips the business
            // object.
            code.Append("            if (disposing && this.businessObject != null)\n");
            code.Append("            {\n");
            code.Append("                this.businessObject.Dispose();\n");
            code.Append("                this.businessObject = null;\n");
            code.Append("            }\n");
            code.Append("            base.Dispose(disposing);\n");
            code.Append("        }\n");
            code.Append("    }\n");
            code.Append("}\n");
            // Only the text is returned; nothing is written to disk here.
            return code;
        }
    }
}
