namespace TalvaRel.Net.Scraping
{
    /// <summary>
    /// Kind of a scraped media item. Zero is the default a deserialised item without a type
    /// takes.
    /// </summary>
    public enum MediaTypes
    {
        Unknown = 0,
        Image,
        Video,
        Audio
    }
}
