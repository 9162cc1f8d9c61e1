using System;
using System.Linq;

namespace TalvaRel.SQLBusinessObjectCreator.Data
{
    /// <summary>
    /// Source text of a database object, kept line by line as the code writers read it.
    /// </summary>
    public class HelpText
    {
        public HelpText()
            : this(new string[0]) { }

        public HelpText(string text)
            : this((text ?? string.Empty).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None)) { }

        public HelpText(string[] lines)
        {
            this.Lines = lines ?? new string[0];
        }

        public string[] Lines { get; set; }

        /// <summary>
        /// The lines joined with the platform line break; line breaks kept at the end of a line
        /// (as sp_helptext returns them) are not doubled.
        /// </summary>
        public override string ToString()
        {
            return string.Join(Environment.NewLine, this.Lines.Select(line => (line ?? string.Empty).TrimEnd('\r', '\n')));
        }
    }
}
