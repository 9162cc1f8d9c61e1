namespace TalvaRel.Windows.Forms
{
    /// <summary>
    /// The colours text can be inserted in with <see cref="RichTextBox.InsertTextAsRtf"/>.
    /// </summary>
    public enum RtfColor
    {
        Black,
        Blue,
        Green,
        Red,
        Grayish
    }
}
