/*
 * Exposes a read-only integer identifier for an implementing object.
 */
namespace TalvaRel.Generic
{
    public interface IID
    {
        int ID { get; }
    }
}
