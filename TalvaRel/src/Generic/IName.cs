/*
 * Exposes a read-only name for an implementing object.
 */
using System;
namespace TalvaRel.Generic
{
    public interface IName
    {
        String Name { get; }
    }
}
