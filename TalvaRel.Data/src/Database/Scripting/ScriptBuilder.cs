/*
 * Accumulates script text in a StringBuilder and writes batch separators according to the
 * separator chosen at construction. Generators append text and call AppendBatchSeparator between
 * batches. Insert, Remove and Append(ScriptBuilder) let helpers such as WrapInIfExist rebuild the
 * contents in place. The Spc and Tab helpers give derived builders indentation strings.
 */
using System;
using System.Text;

namespace TalvaRel.Data.Database.Scripting
{
    class ScriptBuilder
    {
        protected const string NL = "\r\n";
        internal const string GO = "\r\nGO\r\n";
        private StringBuilder script;

        /// <summary>
        /// Defaults to GO. Passing null or blank text makes AppendBatchSeparator write only a line
        /// break.
        /// </summary>
        public ScriptBuilder(string batchSeparator = GO)
        {
            BatchSeparator = batchSeparator;

            script = new StringBuilder();
        }

        internal string BatchSeparator { get; private set; }
        public int Length => script.Length;

        protected string Spc(bool spc = true)
        {
            return Spc(spc ? 1 : 0);
        }

        /// <summary>
        /// PadRight pads to a total width, so Spc(3) gives three spaces and Tab(2) gives two tabs.
        /// Zero or negative counts give null, which appends as nothing.
        /// </summary>
        protected string Spc(int spcs)
        {
            if (spcs <= 0)
                return null;
            return " ".PadRight(spcs, ' ');
        }

        protected string Tab(bool tab = true)
        {
            return Tab(tab ? 1 : 0);
        }

        protected string Tab(int tabs)
        {
            if (tabs <= 0)
                return null;
            return "\t".PadRight(tabs, '\t');
        }

        public void Insert(int index, string value)
        {
            script.Insert(index, value);
        }

        public void Append(string value)
        {
            script.Append(value);
        }

        public void Append(ScriptBuilder value)
        {
            script.Append(value.ToString());
        }

        public void AppendFormat(string format, params object[] args)
        {
            script.AppendFormat(format, args);
        }

        /// <summary>
        /// useGO forces a GO line even when the builder was created without a separator.
        /// </summary>
        public void AppendBatchSeparator(bool useGO = false)
        {
            var separator = useGO ? GO : BatchSeparator;
            if (string.IsNullOrWhiteSpace(separator))
            {
                script.Append(NL);
                return;
            }

            // TrimStart with no characters trims whitespace, so after text ending in "\n" only
            // "GO\r\n" is added, which avoids a blank line. Otherwise the leading CRLF first ends
            // the current line.
            if (script.Length > 0 && script.ToString(script.Length - 1, 1).Equals("\n"))
                script.Append(separator.TrimStart(Array.Empty<char>()));
            else
                script.Append(separator);
        }

        public void Remove(int startIndex, int length)
        {
            script.Remove(startIndex, length);
        }

        public override string ToString()
        {
            return script.ToString();
        }
    }
}
