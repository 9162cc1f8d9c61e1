/*
 * Exposes a read-only textual description of an implementing object.
 */
using System;
namespace TalvaRel.Generic
{
    public interface IDescription
    {
        String Description { get; }
    }
}
