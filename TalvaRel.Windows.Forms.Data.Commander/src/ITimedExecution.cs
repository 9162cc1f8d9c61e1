using System;

namespace TalvaRel.Windows.Forms.Data.Commander
{
    /// <summary>
    /// A schedule for repeated command execution: the first run is at DateTimeToExcute, then
    /// Repeats runs in all, at least Interval milliseconds apart.
    /// </summary>
    public interface ITimedExecution
    {
        DateTime DateTimeToExcute { get; }
        int Repeats { get; }
        /// <summary>
        /// Milliseconds between two runs; at least 1, as a Windows Forms Timer needs.
        /// </summary>
        int Interval { get; }
    }
}
