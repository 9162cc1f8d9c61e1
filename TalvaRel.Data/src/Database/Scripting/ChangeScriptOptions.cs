/*
 * Holds the switches that steer change-script generation, with defaults set in the constructor,
 * and derives the batch separator that script builders receive. The Category and Description
 * attributes from System.ComponentModel group and label the properties in property-grid style
 * editors. SqlDatabaseChangeScriptHelper reads the drop and rename switches, ChangeScriptBuilder
 * reads ANSINulls and QuotedIdentifier, and BatchSeparator ties UseTransaction to whether GO lines
 * are written.
 */
using System.ComponentModel;

namespace TalvaRel.Data.Database.Scripting
{
    public class ChangeScriptOptions
    {
        /// <summary>
        /// The defaults lean towards a cautious script: data-loss checks and a transaction are on,
        /// while the drops of target-only objects and the renames of keys, constraints and indexes
        /// set here are off.
        /// </summary>
        public ChangeScriptOptions()
        {
            IncludeDescriptiveHeaders = false;

            UseDatabaseStatement = false;
            PreventDataLoss = true;
            UseTransaction = true;

            ANSIPadding = true;
            ANSINulls = true;
            QuotedIdentifier = true;

            IgnoreIndexFilegroup = true;

            DropSchemaWhenOnlyInTargetSchema = false;
            DropTablesWhenOnlyInTargetSchema = false;
            DropTableColumnsWhenOnlyInTargetSchema = false;
            DropViewsWhenOnlyInTargetSchema = false;
            DropFunctionsWhenOnlyInTargetSchema = false;
            DropProceduresWhenOnlyInTargetSchema = false;

            RenamePrimaryKeys = false;
            RenameUniqueConstraints = false;
            RenameIndexes = false;
        }

        [Category("General")]
        public bool IncludeDescriptiveHeaders { get; set; }
        [Category("General")]
        [Description("Generate ANSI Padding Statements")]
        public bool ANSIPadding { get; set; }
        [Category("General")]
        public bool ANSINulls { get; set; }
        [Category("General")]
        public bool QuotedIdentifier { get; set; }
        [Category("General")]
        public bool UseDatabaseStatement { get; set; }
        [Category("General")]
        public bool UseTransaction { get; set; }
        [Category("General")]
        public bool PreventDataLoss { get; set; }
        [Category("General")]
        public bool IgnoreIndexFilegroup { get; set; }
        [Category("General")]
        public bool DropSchemaWhenOnlyInTargetSchema { get; set; }
        [Category("General")]
        public bool DropTablesWhenOnlyInTargetSchema { get; set; }
        [Category("General")]
        public bool DropTableColumnsWhenOnlyInTargetSchema { get; set; }
        [Category("General")]
        public bool DropViewsWhenOnlyInTargetSchema { get; set; }
        [Category("General")]
        public bool DropFunctionsWhenOnlyInTargetSchema { get; set; }
        [Category("General")]
        public bool DropProceduresWhenOnlyInTargetSchema { get; set; }
        /// <summary>
        /// Not assigned in the constructor, so it starts as false, the default for bool.
        /// </summary>
        [Category("General")]
        public bool DropIndexesWhenOnlyInTargetSchema { get; set; }
        [Category("General")]
        public bool RenamePrimaryKeys { get; set; }
        [Category("General")]
        public bool RenameUniqueConstraints { get; set; }
        [Category("General")]
        public bool RenameIndexes { get; set; }

        /// <summary>
        /// A separator is wanted only when the script does not run in a transaction.
        /// </summary>
        private bool AppendBatchSeparator => !UseTransaction;
        /// <summary>
        /// Null when UseTransaction is true, so ScriptBuilder.AppendBatchSeparator falls back to a
        /// plain line break. Otherwise it is a GO line wrapped in CRLF pairs, the same text as
        /// ScriptBuilder.GO.
        /// </summary>
        internal string BatchSeparator => !AppendBatchSeparator ? null : "\r\nGO\r\n";
    }
}
