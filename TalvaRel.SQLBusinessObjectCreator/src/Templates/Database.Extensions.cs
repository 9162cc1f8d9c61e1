using System;

namespace Database
{
    /// <summary>
    /// Conversion of .NET values to database values.
    /// </summary>
    internal static class Extensions
    {
        /// <summary>
        /// Returns DBNull.Value for null, otherwise the value.
        /// </summary>
        public static object ToDbValue(this object value)
        {
            return value ?? DBNull.Value;
        }
    }
}
