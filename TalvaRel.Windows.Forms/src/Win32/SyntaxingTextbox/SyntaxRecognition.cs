namespace TalvaRel.Windows.Forms.Win32.SyntaxingTextbox
{
    /// <summary>
    /// How a <see cref="SyntaxDescriptor"/> finds its text.
    /// </summary>
    public enum SyntaxRecognition
    {
        /// <summary>A whole word (between separators), compared ignoring case.</summary>
        RecognizeTokenIgnoreCase,
        /// <summary>An open token up to its close token (Block) or to the end of the line (ToEOL).</summary>
        RecognizeOpenCloseToken,
        /// <summary>A match of a regular expression (Block) or from it to the end of the line (ToEOL).</summary>
        RecognizeRegularExpression
    }
}
