/*
 * Supplies a DateTime through an interface method that implementations define.
 */
using System;


namespace TalvaRel
{
    public interface IDateTimeProvider
    {
        DateTime GetDateTime();
    }
}
