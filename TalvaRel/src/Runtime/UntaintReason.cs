/*
 * Enumerates untaint reasons and selects between system time and a provider time source.
 */
namespace TalvaRel.Runtime
{
    public enum UntaintReason
    {
        Unspecified = 0,
        Trusted = 1,
        NoContext = 2,
        PrimitiveParameter = 3,
    }
}
namespace TalvaRel
{
    public enum TimeSource
    {
        System,
        Provider
    }
}
