namespace TalvaRel.Windows.Forms.Win32.SyntaxingTextbox
{
    /// <summary>
    /// How far the text a <see cref="SyntaxDescriptor"/> found is coloured.
    /// </summary>
    public enum SyntaxType
    {
        /// <summary>To the end of the line.</summary>
        ToEOL,
        /// <summary>The found text only (with an open/close token: up to and with the close token).</summary>
        Block
    }
}
