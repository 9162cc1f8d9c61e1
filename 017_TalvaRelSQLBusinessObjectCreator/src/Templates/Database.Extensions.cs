using System;

namespace Database
{
    /// <summary>
    /// Conversions between .NET values and database values.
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

        /// <summary>
        /// Returns the default of T for null or DBNull.Value, otherwise the value as T.
        /// </summary>
        public static T FromDbValue<T>(this object value)
        {
            if (value == null || value == DBNull.Value)
                return default(T);
            return (T)value;
        }
    }
}
