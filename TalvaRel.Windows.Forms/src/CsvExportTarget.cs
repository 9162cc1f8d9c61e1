namespace TalvaRel.Windows.Forms
{
    /// <summary>
    /// Where a CSV export is written; the options dialog asks for a file name only for File.
    /// </summary>
    public enum CsvExportTarget
    {
        File
    }
}
