/*
 * Script builder for change scripts that takes its batch separator from the given options and can
 * write session SET statements as a header.
 */
namespace TalvaRel.Data.Database.Scripting
{
    class ChangeScriptBuilder : ScriptBuilder
    {
        public ChangeScriptBuilder(ChangeScriptOptions changeScriptOptions)
            : base(changeScriptOptions.BatchSeparator)
        {
            ChangeScriptOptions = changeScriptOptions;
        }

        public ChangeScriptOptions ChangeScriptOptions { get; }

        /// <summary>
        /// Each enabled setting is followed by AppendBatchSeparator. When UseTransaction is on, the
        /// options supply a null separator, so this writes only a line break; otherwise it writes a
        /// GO line.
        /// </summary>
        public void AppendHeaderOptions()
        {
            if (ChangeScriptOptions.ANSINulls)
            {
                Append("SET ANSI_NULLS ON");
                AppendBatchSeparator();
            }
            if (ChangeScriptOptions.QuotedIdentifier)
            {
                Append("SET QUOTED_IDENTIFIER ON");
                AppendBatchSeparator();
            }
        }
    }
}
